/*
 * Runs a boss enemy as a set of named State objects stored in allStates, switching between them
 * and driving its NavMeshAgent, Animator and health bar. Awake caches components and scene
 * managers, Start hooks Health and room-activation events, and LateStart waits 0.1 s, hooks
 * game-end events, builds the states and starts in idle. Each Update refreshes the health bar,
 * asks the current state for the next one and switches through StateChangeHandler, unless the boss
 * is dead, attacking or the game is over. Health damage and death events force the hit or die
 * state, and the states call the public animation methods to move and animate the boss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using CalviVex.EnemyBossAI;
using UnityEngine.AI;
using System;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.Animations.Rigging;
using TMPro;


public class BossNpcController : MonoBehaviour
{

    #region movementVariables

    public float walkSpeed = 5;
    public float walkAnimatorSpeed = 5;
    public float runSpeed = 10;
    public float runAnimatorSpeed = 2;
    public float rotateSpeed = 240;

    #endregion

    #region generalVariables
    public ParticleSystem hitParticle;
    public ParticleSystem dieParticle;
    public float hitAnimatorSpeed = 1;
    public float timeBetweenHitEvents = 2;
    public float deathAnimatorSpeed = 1;
    [HideInInspector]
    public DateTime lastAttack1Time;
    public int bossType;

    public Slider healthBar;
    #endregion

    #region Zombie-Wander-Variables

    public float secondsBetweenWanderStateChanges = 3;
    public float travelDistanceBetweenStateChanges = 5;

    #endregion

    #region Zombie-Chase-Variables
    public float targetResetTime = 2;

    public float minPlayerChaseDistance = 5;
    public float minFriendlyChaseDistance = 10;

    public float aggitatedMultiplier = 2;

    #endregion

    #region Zombie-Attack-Variables

    public float minAttack1Distance = 1.8f;
    public float attack1AnimatorSpeed = 1;
    public float attack1PlayTime = .5f;
    public float attack1CoolDown = .5f;

    protected SoundEffect BigSwoosh = SoundEffect.BigSwoosh;
    /// <summary>
    /// Throttles hit-state transitions; it is set in Awake, so hits within timeBetweenHitEvents of
    /// spawning play effects but do not enter the hit state.
    /// </summary>
    private DateTime lastHitEvent;
    #endregion

    protected SoundEffect ZombieBigDie = SoundEffect.ZombieBigDie;
    protected SoundEffect ZombieTakesHit = SoundEffect.ZombieGetHit;

    public bool isAggitated { get; set; }
    public bool gameOver;
    public bool isAttacking { get; set; }
    public bool isActivated { get; set; }
    private bool isDead;

    public State currentState;
    public State previousState;

    /// <summary>
    /// Filled in InitializeStates during LateStart under the keys idle, wander, chase, attack, hit,
    /// die and globalTransition; until then currentState is null and Update skips state logic.
    /// </summary>
    public Dictionary<string, State> allStates;

    #region RequiredComponents
    [HideInInspector]
    public LevelSystemManager LSM;

    [HideInInspector]
    public GameSystemManager GSM;

    private SceneManagerSystem SMS;
    protected Animator animator;

    [HideInInspector]
    public NavMeshAgent agent;
    private AttackerSystem attacker;
    private PlayerInput controls;


    #endregion

    Vector3 currentDestination;
    private Health health;

    #region Unity-Methods
    private void Awake()
    {
        this.animator = GetComponent<Animator>();
        this.agent = GetComponent<NavMeshAgent>();
        this.health = GetComponent<Health>();

        LSM = FindObjectOfType<LevelSystemManager>();
        GSM = FindObjectOfType<GameSystemManager>();
        // The AttackerSystem is read from the LevelSystemManager object, so a LevelSystemManager
        // must exist in the scene when Awake runs.
        attacker = LSM.GetComponent<AttackerSystem>();
        isAggitated = false;
        lastHitEvent = DateTime.Now;
    }

    private void Start()
    {
        agent.angularSpeed = rotateSpeed;
        health.onActionDamage += HitListener;
        health.onActionDie += DieListener;

        this.allStates = new Dictionary<string, State>();

        LSM.roomManager.onActivateOccupant += myOccupantActivateListener;

        // Started by name, so the string must match the coroutine method name exactly.
        StartCoroutine("LateStart");
    }

    IEnumerator LateStart()
    {
        yield return new WaitForSeconds(0.1f);

        GSM.playerState.health.onActionDie += myWinGameListener;
        GSM.onWinGame += myWinGameListener;
        GSM.onFriendliesDead += myWinGameListener;

        InitializeStates();
        currentState = this.allStates["idle"];

        // Shows the bar only when the boss starts damaged; a boss that starts with health at or
        // below zero hides it and jumps to the end of its death animation.
        if (health.currentHealth < health.maxHealth)
        {
            healthBar.gameObject.SetActive(true);
        }
        else
        {
            healthBar.gameObject.SetActive(false);
        }

        if (health.currentHealth <= 0)
        {
            healthBar.gameObject.SetActive(false);
            isDead = true;
            FastForwardDeath();
        }

    }

    /// <summary>
    /// Shared handler for player death, winning the game and all friendlies dying; it makes the
    /// boss dance and sets isDead and gameOver, so Update stops running states and later hit or die
    /// events are ignored.
    /// </summary>
    private void myWinGameListener()
    {
        if (isDead == true)
        {
            return;
        }
        currentState.ExitState();

        if (agent == null)
        {
            return;
        }
        if (agent.enabled)
        {
            agent.isStopped = true;
        }
        healthBar.gameObject.SetActive(false);
        ResetAnimator();

        isDead = true;
        gameOver = true;

        StartCoroutine("WinGame");
    }

    IEnumerator WinGame()
    {
        StartDancing();
        yield return null;
    }

    public void StartDancing()
    {
        if (agent.enabled)
        {
            agent.isStopped = true;
        }
        ResetAnimator();
        animator.speed = 1;
        // The integer overload excludes the maximum, so the dance type is 0 or 1.
        var type = UnityEngine.Random.Range(0, 2);
        animator.SetTrigger("Dance");
        animator.SetInteger("DanceType", type);
        animator.speed = 1;
    }

    /// <summary>
    /// The activation event is raised for any occupant, so only a match with this GameObject
    /// counts; the handler unsubscribes after the first match, and a boss already wandering is not
    /// re-entered.
    /// </summary>
    private void myOccupantActivateListener(GameObject occupant)
    {
        if (gameObject != occupant)
        {
            return;
        }

        LSM.roomManager.onActivateOccupant -= myOccupantActivateListener;
        isActivated = true;

        if (this.currentState == this.allStates["wander"])
        {
            return;
        }

        currentState.ExitState();
        currentState = this.allStates["wander"];
        currentState.EnterState();
    }

    /// <summary>
    /// Calls the activation handler directly on every zombie and human NPC in this room and its
    /// neighbours, passing each NPC its own GameObject so the equality check passes; each must
    /// carry a BossNpcController.
    /// </summary>
    void WakeAdjacentRoomNPC()
    {
        List<Room> myRoomsAndNeighbors = LSM.roomManager.GetMyRoomsAndNeighbors(this.gameObject);

        List<GameObject> zombieNPCsInRooms = LSM.roomManager.GetZombiesInRooms(myRoomsAndNeighbors);
        List<GameObject> humanNPCsInRooms = LSM.roomManager.GetHumanNPCsInRooms(myRoomsAndNeighbors);

        foreach (var zombieNpc in zombieNPCsInRooms)
        {
            zombieNpc.GetComponent<BossNpcController>().myOccupantActivateListener(zombieNpc);
        }

        foreach (var humanNPC in humanNPCsInRooms)
        {
            humanNPC.GetComponent<BossNpcController>().myOccupantActivateListener(humanNPC);
        }
    }

    public void FastForwardDeath()
    {
        // Normalized time 1 puts the die state at its last frame, so the boss appears already dead
        // without playing the animation.
        animator.Play("die", 0, 1);
        isDead = true;
    }

    /// <summary>
    /// The isDead guard stops a second death event from restarting the die state or the scene
    /// change.
    /// </summary>
    private void DieListener()
    {
        if (isDead == true)
        {
            return;
        }

        StartCoroutine("GameWon");

        currentState.ExitState();
        currentState = this.allStates["die"];
        currentState.EnterState();
        isAttacking = false;
        isDead = true;
    }

    /// <summary>
    /// One second after death, a type 0 boss in build index 0 moves the player to (96, 0, 10) with
    /// scene argument 1, and a type 1 boss in build index 1 moves them to (285, 0, 47) with scene
    /// argument 2; any other combination does nothing.
    /// </summary>
    IEnumerator GameWon()
    {
        yield return new WaitForSeconds(1);

        if (bossType == 0)
        {

            if (SceneManager.GetActiveScene().buildIndex == 0)
            {
                GSM.SMS.ChangeScenes(GSM.playerState.playerTransform.gameObject, new Vector3(96, 0, 10), 1);
                yield break;
            }
        }

        else if (bossType == 1)
        {
            if (SceneManager.GetActiveScene().buildIndex == 1)
            {
                GSM.SMS.ChangeScenes(GSM.playerState.playerTransform.gameObject, new Vector3(285, 0, 47), 2);
            }
        }
    }

    /// <summary>
    /// Only an activated boss leaves idle; the current state is replaced without ExitState, and
    /// isDead and isAttacking are cleared so Update runs states again.
    /// </summary>
    public void BreakIdleState()
    {
        if (isActivated)
        {
            isAttacking = false;
            isDead = false;
            currentState = this.allStates["wander"];
            currentState.EnterState();
        }
    }

    /// <summary>
    /// Like BreakIdleState, this replaces the current state without calling ExitState on it.
    /// </summary>
    public void TransitionToZombie()
    {
        currentState = this.allStates["globalTransition"];
        currentState.EnterState();
    }

    void UpdateHealthBar()
    {
        // Casting to float makes the ratio land in 0..1 for the slider. For example, 30 of 120 gives
        // 0.25.
        healthBar.value = (float)health.currentHealth / health.maxHealth;
    }

    private void Update()
    {
        // The bar is shown and updated only while health is between zero and max; at full health
        // it is left as it is.
        if (health.currentHealth < health.maxHealth)
        {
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

        // While isAttacking is set, states are frozen until CompleteAttack clears it.
        if (isDead || isAttacking || gameOver)
        {
            return;
        }

        if (currentState != null)
        {
            State nextState = currentState.UpdateState();
            StateChangeHandler(nextState);
        }
    }
    #endregion
    private void InitializeStates()
    {
        Idle idle = new Idle();
        Wander wander = new Wander();
        Chase chase = new Chase();

        Attack attack = new Attack();
        Hit hit = new Hit();
        Die die = new Die();
        GlobalTransition globalTransition = new GlobalTransition();

        this.allStates["idle"] = idle;
        this.allStates["wander"] = wander;
        this.allStates["chase"] = chase;

        this.allStates["attack"] = attack;
        this.allStates["hit"] = hit;
        this.allStates["die"] = die;
        this.allStates["globalTransition"] = globalTransition;

        idle.Init(this);
        wander.Init(this);
        chase.Init(this);

        attack.Init(this);
        hit.Init(this);
        die.Init(this);
        globalTransition.Init(this);
    }

    /// <summary>
    /// States are compared by reference; a state returning itself from UpdateState means stay, so
    /// no exit or enter happens.
    /// </summary>
    protected void StateChangeHandler(State stateTransition)
    {
        if (stateTransition != currentState)
        {
            currentState.ExitState();
            currentState = stateTransition;
            currentState.EnterState();
        }
    }
    /// <summary>
    /// Effects and sound play on every hit, but the hit state is entered at most once per
    /// timeBetweenHitEvents: with 2 s, hits 0.5 s and 1.5 s after the last hit event only play
    /// effects, while one at 2.1 s enters the hit state. Being hit also activates the boss, and a
    /// hit while idle records chase as previousState.
    /// </summary>
    private void HitListener()
    {
        if (isDead)
        {
            return;
        }
        PlayHitParticle();
        GSM.soundManager.PlaySoundEffect(ZombieTakesHit);

        if ((DateTime.Now - lastHitEvent).TotalSeconds < timeBetweenHitEvents)
        {
            return;
        }

        lastHitEvent = DateTime.Now;
        isAggitated = true;
        isAttacking = false;
        isActivated = true;
        LSM.roomManager.onActivateOccupant -= myOccupantActivateListener;

        if (currentState == this.allStates["idle"])
        {
            previousState = this.allStates["chase"];
        }
        else
        {
            previousState = currentState;
        }

        currentState.ExitState();
        currentState = this.allStates["hit"];
        currentState.EnterState();
    }

    #region animationMethods
    public void StopMovement()
    {
        // Setting the destination to the current position clears any remaining path before the
        // agent is stopped.
        agent.SetDestination(transform.position);
        agent.isStopped = true;
        ResetAnimator();
        animator.speed = 1;
    }
    public void StartWalking()
    {
        agent.isStopped = false;
        // ResetAnimator runs first so only one of the Walk and Run bools is set at a time.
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

    /// <summary>
    /// Setting isAttacking stops Update from advancing states until CompleteAttack runs.
    /// </summary>
    public virtual void StartAttack()
    {
        isAttacking = true;
        agent.isStopped = true;
        ResetAnimator();
        animator.SetBool("Attack", true);
        animator.speed = attack1AnimatorSpeed;
    }

    public void CompleteAttack()
    {
        isAttacking = false;
        animator.SetBool("Attack", false);
        agent.isStopped = false;
        // Goes through StateChangeHandler, so the current state's ExitState runs before chase is
        // entered.
        StateChangeHandler(allStates["chase"]);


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
        GSM.soundManager.PlaySoundEffect(ZombieBigDie);
        isDead = true;
        agent.isStopped = true;
        ResetAnimator();
        animator.SetBool("Dead", true);
        animator.speed = deathAnimatorSpeed;
    }

    public void PlayHitParticle()
    {
        // Spawns the effect 2 units above the boss and destroys it after 3 seconds.
        ParticleSystem hitEffect = Instantiate(hitParticle, transform.position + new Vector3(0,2f, 0), Quaternion.identity);
        hitEffect.Play();
        Destroy(hitEffect.gameObject, 3);
    }

    public void PlayDeathParticle()
    {
        // Places the effect 1.5 units up plus one transform.up plus two transform.forward from the
        // boss, so for an upright boss it sits 2.5 units up and 2 units ahead.
        ParticleSystem deathEffect = Instantiate(dieParticle, transform.position + new Vector3(0, 1.5f,0) + 2*transform.forward + transform.up, Quaternion.identity);
        deathEffect.Play();
        Destroy(deathEffect.gameObject, 5);
    }

    public float GetHealth()
    {
        return health.currentHealth;
    }

    public float GetHealthPercentage()
    {
        return (health.currentHealth / health.maxHealth);
    }

    public void HitPlayer()
    {
        // Fires the AttackerSystem's zombiePunch from the boss position along its facing
        // direction.
        LSM.GetComponent<AttackerSystem>().FireMeleeContact(attacker.zombiePunch, transform.position, transform.forward);
        GSM.soundManager.PlaySoundEffect(BigSwoosh);
    }

    public void GoTo(Vector3 destination)
    {
        agent.destination = destination;
    }

    public bool IsNavigable(Vector3 position)
    {
        NavMeshPath path = new NavMeshPath();
        agent.CalculatePath(position, path);

        // Only a complete path counts; partial or invalid paths return false.
        if (path.status == NavMeshPathStatus.PathComplete)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Needs all three checks to pass: no path is still being computed, the remaining distance is
    /// within stoppingDistance, and either there is no path or the agent has stopped moving. For
    /// example, remainingDistance 0.3 with stoppingDistance 0.5 and zero velocity returns true.
    /// </summary>
    public bool ReachedDestination()
    {

        if (!agent.pathPending)
        {
            if (agent.remainingDistance <= agent.stoppingDistance)
            {
                if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Clears the bool parameters only; the Hit and Dance triggers are not reset here.
    /// </summary>
    public void ResetAnimator()
    {
        animator.SetBool("Walk", false);
        animator.SetBool("Run", false);
        animator.SetBool("Attack", false);
        animator.SetBool("Eat", false);
        animator.SetBool("Dead", false);
    }



    /// <summary>
    /// Removes the Health subscriptions made in Start.
    /// </summary>
    void OnDestroy()
    {
        health.onActionDamage -= HitListener;
        health.onActionDie -= DieListener;
    }
    #endregion
}
