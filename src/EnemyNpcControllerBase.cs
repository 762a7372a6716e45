using CalviVex.EnemyAI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EnemyNpcControllerBase : MonoBehaviour
{
  // Movement
  [HideInInspector] public LevelSystemManager LSM; // single instance scene manager shortcut
  [HideInInspector] public GameSystemManager GSM; // single instance scene manager shortcut
  [HideInInspector] public NavMeshAgent agent; // NPC character/bot
  public float walkSpeed = 5.0f; // constant traveling speed
  public float walkAnimatorSpeed = 5.0f; // animator walk speed
  public float runSpeed = 10.0f; // constant running speed
  public float runAnimatorSpeed = 2f; // animator run speed
  public float rotateSpeed = 240; // rotation turning speed
  public ParticleSystem hitParticle;
  public ParticleSystem dieParticle;
  protected Animator animator;
  public float attackAnimatorSpeed = 1.0f; // animator attack speed
  public float hitAnimatorSpeed = 1.0f; // animator hit speed
  public float eatAnimatorSpeed = 1.0f; // animator eat speed
  public float deathAnimatorSpeed = 1.0f; // animator death speed
  public float secondsBetweenWanderStateChanges = 3f; // how frequently you change state when wandering
  public float travelDistanceBetweenStateChanges = 5f;
  public float chanceStraight = 50f; // percent out of 100 chance to move straight
  public float chanceTurn = 25f; // percent out of 100 chance to turn
  public float turnDegrees = 90; // how many degrees the controller is allowed to turn
  public float minAttackDistance = 1.8f;
  public float minPlayerChaseDistance = 5f; // chase player if distance less than this amount
  public float minFriendlyChaseDistance = 10f; // chase friendly NPC if distance less than this amount
  public float aggitatedMultiplier = 2.0f; // all NPC distances are multiplied by this variable when hit, improves distance checks after being hit
  public float targetResetTime = 1f; // attempt to reset target path every second (if zombie)
  public float foodResetTime = 1f; // look for new food every second (if zombie)
  public float minFoodDistance = 1.8f;
  public float eatInterval = 1f; // consume n-times per second
  public int eatAmount = 20; // eat how many health points per interval
  public Vector3 attractPoint;
  public float attractorTime = 3f;
  private FleeSource fleeObject;
  public bool isActivated; // used to break the Idle state when the zombie has been activated
  public bool isAttacking;
  public bool isTransitioned; // if true the character transitions into a zombie
  public bool isDead;
  public Slider healthBar;
  public bool isAggitated { get; set; }
  public bool isHungry { get; set; }
  public float timeBetweenHitEvents = 2f;
  private System.DateTime lastHitEvent;
  // Statemachines and tracking
  public State currentState;
  public State previousState;
  public Dictionary<string, State> allStates;
  [HideInInspector] public GameObject currentFoodTarget;
  private AttackerSystem attacker;
  private PlayerInput controls;
  private Vector3 currentDestination; // used to compare NPC's destintation
  // Components
  private Health health;
  private Food food;
  private bool gameOver;

  private void Awake()
  {
    animator = GetComponent<Animator>();
    agent = GetComponent<NavMeshAgent>();
    health = GetComponent<Health>();
    food = GetComponent<Food>();
    LSM = FindObjectOfType<LevelSystemManager>();
    GSM = FindObjectOfType<GameSystemManager>();
    attacker = LSM.GetComponent<AttackerSystem>();
    agent.angularSpeed = rotateSpeed;
    isAggitated = false;
    isHungry = false;
    allStates = new Dictionary<string, State>();
    // The health bar is only shown once the NPC is damaged. A full-health NPC starts with it
    // hidden.
    if (health.currentHealth < health.maxHealth)
    {
      healthBar.gameObject.SetActive(true);
    }
    else
    {
      healthBar.gameObject.SetActive(false);
    }

    // An NPC placed with zero health is snapped straight into its final death pose instead of
    // running the state machine.
    if (health.currentHealth <= 0)
    {
      healthBar.gameObject.SetActive(false);
      isDead = true;
      FastForwardDeath();
    }

    // When a scene loads, NPCs with no health are put back into the dead pose.
    SceneManager.sceneLoaded += onSceneChange;
  }

  void onSceneChange(Scene scene, LoadSceneMode mode)
  {
    if (health.currentHealth <= 0)
    {
      if (healthBar != null)
        healthBar.gameObject.SetActive(false);
      isDead = true;
      FastForwardDeath();
    }
  }

  public void DeathCheck()
  {
    if (isDead)
    {
      isAttacking = false;
      animator.StopPlayback();
      ResetAnimator();
      // Forces the die state even from the middle of an attack. Attack flags and animator bools
      // are cleared first.
      currentState.ExitState();
      currentState = allStates["die"];
      currentState.EnterState();
    }
  }
  private void Start()
  {
    // event subscriptions
    health.onActionDamage += HitListener;
    health.onActionDie += DieListener;
    LSM.roomManager.onActivateOccupant += myOccupantActivateListener;
    LSM.attacker.onZombieFleeSource += myZombieFleeSourceListener;
    LSM.attacker.onZombieAttractSource += myZombieAttractSourceListener;
    lastHitEvent = System.DateTime.Now;

    StartCoroutine(nameof(LateStart));
  }

  private void UpdateHealthBar()
  {
    // The cast avoids integer division. For example 30 / 100 gives 0.3 rather than 0.
    healthBar.value = health.currentHealth / (float)health.maxHealth;
  }


  void myZombieAttractSourceListener(AttractSource attractSource)
  {
    // if this is currently a dead zombie, no need to react, if this is a human being incited, ignore (since this should only apply to enemies)
    if (isDead)
    {
      return;
    }
    attractorTime = attractSource.duration;
    // if this NPC is within the Attractor's radius, it should also look for food (keep in mind all zombies including offscreen in adjacent rooms are notified)
    if (Vector3.Distance(transform.position, attractSource.position) < attractSource.radius)
    {
      attractPoint = attractSource.position;
      // Idle, hit and attract are not used as return states. The NPC returns to wander after the
      // attractor instead.
      if (currentState == allStates["idle"] || currentState == allStates["hit"] ||currentState == allStates["attract"])
      {
        // attempt to restart the flee behavior which fell into a loop, forcing NPC to wander after hit or attracted
        previousState = allStates["wander"];
      }
      else
      {
        // Records the state to go back to once the attractor ends.
        previousState = currentState;
      }
      currentState.ExitState();
      currentState = allStates["attract"];
      currentState.EnterState();
    }
  }

  IEnumerator LateStart()
  {
    // Builds the state dictionary a moment after Start. Until then allStates is empty and
    // currentState is null, so Update skips the state machine.
    yield return new WaitForSeconds(0.01f); // actually only needs a tiny cycle
    // AI State Machine initialization
    if (!isTransitioned && !isDead)
    {
      // NPCs that are already transitioned or dead skip this. TransitionToZombie builds the states
      // itself, and dead NPCs keep the pose set by FastForwardDeath.
      InitializeStates();
      currentState = allStates["idle"];
    }

    GSM.playerState.health.onActionDie += playerDeathListener;
    GSM.onWinGame += myWinGameListener;
    GSM.onFriendliesDead += myWinGameListener;
  }

  void myWinGameListener()
  {
    // The current state is exited before the agent null check, so it is left even when this method
    // returns early. A zombie put straight into its dead pose never had states.
    currentState?.ExitState();
    if (agent == null)
      return;
    if (agent.enabled)
      agent.enabled = false;
    healthBar.gameObject.SetActive(false);
    ResetAnimator();
    // Marking the NPC dead makes the attract, flee, hit and player-death listeners ignore it after
    // the game ends.
    isDead = true;
    gameOver = true;
    StartCoroutine(nameof(WinGame));
  }
  IEnumerator WinGame()
  {
    // Random.Range with ints excludes the upper bound, so this draws 0..199. Integer division by
    // 100 then gives a delay of exactly 0 or 1 second (e.g. 150 / 100 = 1, 99 / 100 = 0), which
    // staggers when NPCs start dancing.
    int delayStart = Random.Range(0, 200) / 100;
    yield return new WaitForSeconds(delayStart);
    StartDancing();
  }

  private void playerDeathListener()
  {
    if (isDead)
    {
      return;
    }

    // we need to track what state this NPC was previously and return to it after finishing "eatPlayer,"
    //  but when current state is "fleeFromObject" it actually returns to "transition" then gets stuck in a loop
    previousState = currentState;
    // This goes through StateChangeHandler, so nothing happens if the NPC is already in eatPlayer.
    StateChangeHandler(allStates["eatPlayer"]);
  }

  // when objects are first created, the health is set to zero so that the NPC is completely dead (used for friendlies)
  // this is a special call that still allows the NPC to animate dying
  // DO NOT CALL FOR LIVING OBJECTS UNDER ANY CIRCUMSTANCE!  THE CODE BASE SHOULD PREVENT THIS
  public void FastForwardDeath()
  {
    if (animator == null)
      return;
    // Normalized time 1 jumps to the last frame of the "die" clip, so no dying animation is
    // played.
    animator.Play("die", 0, 1);
    isDead = true;
    agent.enabled = false; // we must have started this NPC at Idle, which allows health = 0
    // otherwise the logic is such that the health would be 100 and the state would be Wander...  NEVER CALL!
  }

  public void StartDancing()
    {
        if (agent.enabled)
        {
            agent.isStopped = true;
        }
        ResetAnimator();
        animator.speed = 1;
        // The integer overload excludes the upper bound, so DanceType is 0 or 1.
        int danceType = Random.Range(0, 2);
        animator.SetTrigger("Dance");
        animator.SetInteger("DanceType", danceType);
        animator.speed = 1;
    }

  // wake only this NPC when its room is first entered (event is from the player or an NPC entering any a room)
  void myOccupantActivateListener(GameObject occupant)
  {
    if(isDead)
    {
      return;
    }
    if (gameObject != occupant || isDead || health.currentHealth <= 0)
      return; // only for this zombie
    isActivated = true;
    // Unsubscribing after the first match means later room-entry events no longer reach this NPC,
    // so it wakes only once.
    LSM.roomManager.onActivateOccupant -= myOccupantActivateListener; // this allows us to wake but only once per zombie
    // An NPC that is already wandering is left alone, which avoids an exit and re-entry of the
    // same state.
    if (currentState == allStates["wander"])
      return; // isActivated causes ExitSate call, which if not exception should ALWAYS force us to Wander
    currentState.ExitState();
    currentState = allStates["wander"];
    currentState.EnterState();
  }

  private void WakeAdjacentRoomNPC()
  {
    // Wake everything once we start wandering
    // get a list of all rooms that we can walk to from the current room we're in
    List<Room> rooms = LSM.roomManager.GetMyRoomsAndNeighbors(gameObject);
    // get a list of all zombies in adjacent rooms
    List<GameObject> zombies = LSM.roomManager.GetZombiesInRooms(rooms);
    // get a list of all npcs in adjacent rooms
    List<GameObject> npcs = LSM.roomManager.GetHumanNPCsInRooms(rooms);
    // wake all these zombies up
    foreach (GameObject occupant in zombies)
    {
      // The occupant is passed as its own argument so the gameObject == occupant check in the
      // listener matches.
      occupant.GetComponent<Enemy1Controller>().myOccupantActivateListener(occupant);
    }
    // wake all these human npcs up
    foreach (GameObject occupant in npcs)
    {
      occupant.GetComponent<Enemy1Controller>().myOccupantActivateListener(occupant);
    }
  }

  private void DieListener()
  {
    if (isDead)
    {
      return;
    }
    isDead = true;
    currentState.ExitState();
    currentState = allStates["die"];
    currentState.EnterState();
  }

  public void TransitionToZombie()
  {
    isTransitioned = true;
    isActivated = true;
    InitializeStates();
    currentState = allStates["transition"];
    currentState.EnterState();
  }

  public void BreakIdleState()
  {
    if (isActivated)
    {
      currentState = allStates["wander"];
      currentState.EnterState();
    }
  }

  void Update()
  {
    if (gameOver)
      return;
    if (health.currentHealth < health.maxHealth)
    {
      isHungry = true;
      // At zero health the bar is hidden instead of showing an empty value.
      if (health.currentHealth > 0)
      {
        healthBar.gameObject.SetActive(true);
        UpdateHealthBar();
      }
      else
      {
        healthBar.gameObject.SetActive(false);
      }
    }
    // isActivated is tested first, so the "idle" lookup only runs once activation has happened.
    if (isActivated && currentState == allStates["idle"])
    {
      currentState = allStates["wander"];
      currentState.EnterState();
    }
    if (currentState != null)
    {
      State stateTransition = currentState.UpdateState();
      StateChangeHandler(stateTransition);
    }
  }
  private void InitializeStates()
  {
    // Initialize State Variables
    Idle idleState = new Idle();
    Wander wanderState = new Wander();
    Chase chaseState = new Chase();
    Eat eatState = new Eat();
    Attack attackState = new Attack();
    Hit hitState = new Hit();
    Transition transitionState = new Transition();
    Die dieState = new Die();
    ZombieFood zombieFoodState = new ZombieFood();
    ChaseFood chaseFoodState = new ChaseFood();
    GlobalTransition globalTransitionState = new GlobalTransition();
    FleeFromObject fleeFromObjectState = new FleeFromObject();
    EatPlayer eatPlayerState = new EatPlayer();
    Attractor attractorState = new Attractor();

    // Setup dictionary of states
    allStates["idle"] = idleState;
    allStates["wander"] = wanderState;
    allStates["chase"] = chaseState;
    allStates["eat"] = eatState;
    allStates["attack"] = attackState;
    allStates["hit"] = hitState;
    allStates["transition"] = transitionState;
    allStates["die"] = dieState;
    allStates["food"] = zombieFoodState;
    allStates["chasefood"] = chaseFoodState;
    allStates["globalTransition"] = globalTransitionState;
    allStates["fleeFromObject"] = fleeFromObjectState;
    allStates["eatPlayer"] = eatPlayerState;
    allStates["attract"] = attractorState;

    // Initialize states
    idleState.Init(this);
    wanderState.Init(this);
    chaseState.Init(this);
    eatState.Init(this);
    attackState.Init(this);
    hitState.Init(this);
    transitionState.Init(this);
    dieState.Init(this);
    // Each state is initialised with this controller before the machine runs. The order between
    // states is not relied on here.
    chaseFoodState.Init(this);
    zombieFoodState.Init(this);
    globalTransitionState.Init(this);
    fleeFromObjectState.Init(this);
    eatPlayerState.Init(this);
    attractorState.Init(this);
  }

  private void StateChangeHandler(State stateTransition)
  {
    // When UpdateState returns the current state, nothing changes. Exit and Enter only run on a
    // real change.
    if (stateTransition != currentState)
    {
      currentState.ExitState();
      currentState = stateTransition;
      currentState.EnterState();
    }
  }

  private void HitListener()
  {
    if (isDead || health.currentHealth <= 0)
      return; // don't waste the shift into the Hit state if it is already dead or being destroyed
    // Hits inside the cooldown are ignored. With the default of 2 s, a second hit 1.5 s after the
    // first changes no state.
    if ((System.DateTime.Now - lastHitEvent).TotalSeconds < timeBetweenHitEvents)
      return; // wait a few seconds before reacting to another hit
    // The cooldown restarts only when a hit is acted on, not on ignored hits.
    lastHitEvent = System.DateTime.Now;
    isAttacking = false;
    isAggitated = true;
    isHungry = true;
    // Idle is never used as a return state after a hit, so the NPC resumes wandering.
    if (currentState == allStates["idle"])
    {
      // attempt to restart the flee behavior which fell into a loop, forcing NPC to wander after hit or attracted
      previousState = allStates["wander"];
    }
    else
    {
      // track the state we leave to come to the Hit state
      previousState = currentState;
    }
    currentState.ExitState();
    currentState = allStates["hit"];
    currentState.EnterState();
  }

  void myZombieFleeSourceListener(FleeSource fleeObject)
  {
    if (isDead)
    {
      return;
    }

    // Stored for the fleeFromObject state, which reads it through GetFleeObject.
    this.fleeObject = fleeObject;
    currentState.ExitState();
    currentState = allStates["fleeFromObject"];
    currentState.EnterState();
  }

  public FleeSource GetFleeObject()
  {
    return fleeObject;
  }

  // Animator Methods
  public void StartEating()
  {
    agent.isStopped = true;
    ResetAnimator();
    animator.SetBool("Eat", true);
    animator.speed = 1;
  }

  public void StopMovement()
  {
    // SetDestination and isStopped need an agent placed on the NavMesh, so this returns early
    // otherwise.
    if (agent == null || !agent.isOnNavMesh)
      return;
    // Targeting its own position clears the old destination, so resuming does not walk back to the
    // old target.
    agent.SetDestination(transform.position);
    agent.isStopped = true;
    ResetAnimator();
    animator.speed = 1;
  }

  public void StartWalking()
  {
    agent.isStopped = false;
    ResetAnimator();
    agent.speed = walkSpeed;
    animator.SetBool("Walk", true);
    animator.speed = walkAnimatorSpeed;
  }

  public void StartRunning()
  {
    agent.isStopped = false;
    ResetAnimator();
    agent.speed = runSpeed;
    animator.SetBool("Run", true);
    animator.speed = runAnimatorSpeed;
  }

  public void StartTransition()
  {
    agent.isStopped = true;
    ResetAnimator();
    animator.SetTrigger("Transition");
    animator.speed = 1;
  }
  public void StartAttract()
  {
    agent.isStopped = false;
    ResetAnimator();
    agent.speed = runSpeed;
    animator.SetBool("Run", true);
    animator.speed = runAnimatorSpeed;
  }
  public virtual void StartAttack()
  {
    isAttacking = true;
    agent.isStopped = true;
    ResetAnimator();
    animator.SetBool("Attack", true);
    animator.speed = attackAnimatorSpeed;
  }

  // avoid interrupting any follow on attack actions, which happen with client server interactions
  public void CompleteAttack()
  {
    // reenable the movement... it would work but this is more accurate logically
    if (!isDead && agent != null)
    {
      agent.isStopped = false;
    }
    // The next frame can set this to true again if an attack is signalled once more.
    isAttacking = false; // overwrittern next frame if a neighbor also signals
    ResetAnimator(); // overwrittern next FixedUpdate if actually attacking
  }

  public void StartHit()
  {
    agent.isStopped = true;
    ResetAnimator();
    animator.SetTrigger("Hit");
    animator.speed = hitAnimatorSpeed;
  }

  public void StartDeath()
  {
    isDead = true;
    // The agent can already be disabled (for example by FastForwardDeath), so isStopped is only set
    // while it is enabled.
    if (agent.enabled)
      agent.isStopped = true;
    // The agent stays enabled briefly while the death animation starts, then FinishDeath disables
    // it.
    StartCoroutine(nameof(FinishDeath));
    ResetAnimator();
    animator.SetBool("Dead", true);
    animator.speed = deathAnimatorSpeed;
  }

  IEnumerator FinishDeath()
  {
    // The one-second delay is tied to the length of the death animation.
    yield return new WaitForSeconds(1.0f); // longest death animation in the menu system is just over 1s
    agent.enabled = false;
  }

  public void PlayHitParticle()
  {
    // Spawned 1.5 units above the pivot and destroyed after 3 s, so no particle objects pile up.
    ParticleSystem particle = Instantiate(hitParticle, this.transform.position + new Vector3(0f, 1.5f, 0f), Quaternion.identity);
    particle.Play();
    Destroy(particle.gameObject, 3.0f);
  }

  public void PlayDeathParticle()
  {
    // Spawned half a unit up and one unit in front of the NPC, and removed after 5 s.
    ParticleSystem particle = Instantiate(dieParticle, this.transform.position + new Vector3(0f, 0.5f, 0f) + this.transform.forward, Quaternion.identity);
    particle.Play();
    Destroy(particle.gameObject, 5.0f);
  }

  public void StartEat()
  {
    agent.isStopped = true;
    ResetAnimator();
    animator.SetBool("Eat", true);
    animator.speed = eatAnimatorSpeed;
  }

  // Health Methods
  public int BeingEaten(int points)
  {
    return food.Consume(points);
  }

  public void HealZombie(int points)
  {
    health.Heal(points);
  }

  public int GetHealth()
  {
    return health.currentHealth;
  }

  public float GetHealthPercentage()
  {
    return health.currentHealth / (float)health.maxHealth;
  }

  public void HitPlayer()
  {
    // The punch is fired from the NPC's position along its facing direction.
    LSM.GetComponent<AttackerSystem>().FireMeleeContact(attacker.zombiePunch, transform.position, transform.forward);
    GSM.soundManager.PlaySoundEffect(SoundEffect.ZombieSwipe);
  }

  // MotionController methods
  public void GoTo(Vector3 destination)
  {
    agent.destination = destination;
  }

  // lookup class attached to NavMeshAgent...
  public bool IsNavigable(Vector3 position)
  {
    // define new PATH!
    NavMeshPath navMeshPath = new NavMeshPath();
    // calcuate path to position, save to PATH!
    agent.CalculatePath(position, navMeshPath);
    // return PATH partial yes/no
    return navMeshPath.status == UnityEngine.AI.NavMeshPathStatus.PathComplete;
  }

  // calculates whether the NPC is close enough to the target (used primarily by attacks)
  public bool ReachedDestination()
  {
    // While a path is still being calculated, remainingDistance is not reliable, so this first
    // waits for pathPending to clear.
    if (!agent.pathPending)
    {
      if (agent.remainingDistance <= agent.stoppingDistance)
      {
        // "Arrived" means inside the stopping distance and either without a path or fully stopped.
        // A moving agent inside the radius does not count.
        if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f)
        {
          return true;
        }
      }
    }
    return false;
  }

  // Same as being in idle
  public void ResetAnimator()
  {
    animator.SetBool("Walk", false);
    animator.SetBool("Run", false);
    animator.SetBool("Attack", false);
    animator.SetBool("Eat", false);
    animator.SetBool("Dead", false);
  }

  private void OnDestroy()
  {
    health.onActionDamage -= HitListener;
    health.onActionDie -= DieListener;
    SceneManager.sceneLoaded -= onSceneChange;
  }
}
