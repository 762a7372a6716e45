/*
 * Drives a boss enemy through a dictionary of named states, which is built 0.1 seconds after
 * Start. Each frame Update advances the current state unless the boss is dead, attacking or the
 * game is over, and StateChangeHandler switches states by calling ExitState on the old one and
 * EnterState on the new one. Health events go to HitListener, which limits how often the boss
 * reacts to hits and routes through the hit state, and to DieListener, which enters the die state
 * and starts the game win if the linked boss2 object is already dead. Room activation wakes the
 * boss into wander, and the player-death, friendlies-dead and win events send it into a dance. The
 * Start methods set agent and animator parameters for each behavior, and CompleteAttack hands
 * control to evade.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using CalviVex.EnemyBoss3AI; // Import the state machine namespace

public class Boss3Controller : MonoBehaviour
{
    public float minAttack2Distance = 1.8f;
    public float attack2AnimatorSpeed = 1f;
    public float attack2PlayTime = 0.5f;
    public float attack2CoolDown = 0.5f;
    [HideInInspector]
    public DateTime lastAttack2Time;

    public float minAttack3Distance = 1.8f;
    public float attack3AnimatorSpeed = 1f;
    public float attack3PlayTime = 0.5f;
    public float attack3CoolDown = 0.5f;
    [HideInInspector]
    public DateTime lastAttack3Time;

    public ParticleSystem hitParticle;
    public ParticleSystem dieParticle;

    public float walkSpeed = 5f;
    public float walkAnimatorSpeed = 5f;
    public float runSpeed = 10f;
    public float runAnimatorSpeed = 2f;
    public float rotateSpeed = 240f;
    public float hitAnimatorSpeed = 1f;
    /// <summary>
    /// Inside this window HitListener still plays the hit particle but skips the hit state; with
    /// the default 3, a second hit 1.5 seconds after the first only spawns particles.
    /// </summary>
    public float timeBetweenHitEvents = 3f;
    public float deathAnimatorSpeed = 1f;
    public float secondsBetweenWanderStateChanges = 3f;
    public float travelDistanceBetweenStateChanges = 5f;
    public float targetResetTime = 2f;
    public float minPlayerChaseDistance = 5f;
    public float minFriendlyChaseDistance = 10f;
    public float aggitatedMultiplier = 2f;

    public float minAttack1Distance = 1.8f;
    public float attack1AnimatorSpeed = 1f;
    public float attack1PlayTime = 0.5f;
    public float attack1CoolDown = 0.5f;
    [HideInInspector]
    public DateTime lastAttack1Time;

    public float minRangedAttackDistance = 10f;
    public float rangedCooldownTime = 5f;
    [HideInInspector]
    public DateTime lastRangedAttackTime;

    public GameObject greenWeaponAttack;
    public Transform greenWeaponSpawnPoint;

    public int bossType;//0 for boss2, 1 for boss3

    public bool isAggitated { get; set; }
    /// <summary>
    /// Each StartAttack method sets it, and CompleteAttack, HitListener and DieListener clear it;
    /// while it is true, Update does not advance the state machine.
    /// </summary>
    public bool isAttacking { get; set; }

    public Slider healthBar;
    /// <summary>
    /// Starts at Awake time, so a hit that lands within timeBetweenHitEvents of Awake is limited as
    /// though a hit had just happened.
    /// </summary>
    DateTime lastHitEvent;

    /// <summary>
    /// Once it is true, the hit, die and win listeners return early and Update stops; DieListener,
    /// StartDeath, FastForwardDeath, LateStart and the win listener set it.
    /// </summary>
    private bool isDead;

    public bool isActivated;
    public bool gameOver;

    // state machine
    public State currentState;
    public State previousState;
    /// <summary>
    /// InitializeStates fills this during LateStart, and every key looked up elsewhere must match
    /// one registered there, because a missing key throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, State> allStates;

    [HideInInspector]
    public LevelSystemManager LSM;
    [HideInInspector]
    public GameSystemManager GSM;
    protected Animator animator;
    [HideInInspector]
    public NavMeshAgent agent;
    private AttackerSystem attacker;
    private PlayerInput controls;
    private Vector3 currentDestination;
    private Health health;
    /// <summary>
    /// Must reference an object that carries a Boss3Controller, because DieListener reads that
    /// component's isDead.
    /// </summary>
    public GameObject boss2;
    private bool isBoss2Dead;

    void Awake()
    {
        animator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        health = GetComponent<Health>();

        LSM = FindObjectOfType<LevelSystemManager>();
        GSM = FindObjectOfType<GameSystemManager>();
        // The attacker system sits on the LevelSystemManager's object, so Awake needs a
        // LevelSystemManager in the scene.
        attacker = LSM.GetComponent<AttackerSystem>();

        isAggitated = false;

        lastHitEvent = System.DateTime.Now;
    }

    void Start()
    {
        agent.angularSpeed = rotateSpeed;
        // These two health handlers are removed again in OnDestroy.
        health.onActionDamage += HitListener;
        health.onActionDie += DieListener;
        allStates = new Dictionary<string, State>();
        LSM.roomManager.onActivateOccupant += myOccupantActivateListener;

        // The state dictionary stays empty until LateStart runs 0.1 seconds later.
        StartCoroutine("LateStart");
    }

    IEnumerator LateStart()
    {
        yield return new WaitForSeconds(0.1f); // give game system manager time to init
        InitializeStates();
        GSM.playerState.health.onActionDie += myWinGameListener;
        GSM.onFriendliesDead += myWinGameListener;
        GSM.onWinGame += myWinGameListener;
        // Idle is assigned directly without EnterState, so no entry behavior runs for the first
        // state.
        currentState = allStates["idle"];
        // The bar shows only for a damaged boss that is still alive; at full or zero health it
        // stays hidden.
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
            // A boss that is already at zero health on load jumps straight to the final death pose
            // instead of playing the death sequence.
            FastForwardDeath();
        }
    }

    private void myWinGameListener()
    {
        if (isDead)
        {
            return;
        }
        if (agent == null)
        {
            return; // not sure why original GSM calls this after scene changes
        }
        // Idle is restored without EnterState, and setting isDead and gameOver below stops Update
        // and makes later hit and death events return early.
        currentState.ExitState();
        currentState = allStates["idle"];
        // isStopped is only set on an enabled agent, because Unity reports an error when it is set
        // on an inactive agent.
        if (agent.enabled)
        {
            agent.isStopped = true;
        }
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
        // Random.Range with integer bounds leaves out the upper bound, so danceType is 0 or 1.
        int danceType = UnityEngine.Random.Range(0, 2);
        animator.SetTrigger("Dance");
        animator.SetInteger("DanceType", danceType);
        animator.speed = 1.0f;
    }


    private void UpdateHealthBar()
    {
        // The cast avoids integer division; e.g. 30 of 120 health gives a slider value of 0.25.
        healthBar.value = (float)health.currentHealth / health.maxHealth;
    }

    private void myOccupantActivateListener(GameObject occupant)
    {
        // The event carries the activated occupant and reaches every subscriber, so each boss
        // ignores calls meant for other objects.
        if (this.gameObject != occupant)
        {
            return;
        }

        isActivated = true;
        // Unsubscribing makes room activation a one-time wake-up for this boss; HitListener also
        // unsubscribes.
        LSM.roomManager.onActivateOccupant -= myOccupantActivateListener;
        // wake up!!! but not permanently
        if (currentState == allStates["wander"])
        {
            return;
        }
        currentState.ExitState();
        currentState = allStates["wander"];
        currentState.EnterState();
    }

    private void WakeAdjacentRoomNPC()
    {
        List<Room> adjRooms = LSM.roomManager.GetMyRoomsAndNeighbors(this.gameObject);
        List<GameObject> zombies = LSM.roomManager.GetZombiesInRooms(adjRooms);
        List<GameObject> civs = LSM.roomManager.GetHumanNPCsInRooms(adjRooms);
        foreach (GameObject zombie in zombies)
        {
            // Passing each object as its own argument passes the self-check in
            // myOccupantActivateListener; every zombie and civilian in these rooms needs a
            // Boss3Controller component.
            zombie.GetComponent<Boss3Controller>().myOccupantActivateListener(zombie);
        }
        foreach (GameObject civ in civs)
        {
            civ.GetComponent<Boss3Controller>().myOccupantActivateListener(civ);
        }
    }

    private void DieListener()
    {

        if (isDead)
        {
            return;
        }

        // isDead is private but can be read here because the other object is the same class. The
        // check runs before this boss marks itself dead, so only the boss that dies second sees
        // its partner dead; for example, if boss2 died first, this boss starts GameWon.
        isBoss2Dead = boss2.GetComponent<Boss3Controller>().isDead;
        if (isBoss2Dead)
        {
            StartCoroutine("GameWon");
        }

        currentState.ExitState();
        currentState = allStates["die"];
        currentState.EnterState();

        isAttacking = false;
        isDead = true;
    }

    // coroutine to wait for 1 second before game wins
    IEnumerator GameWon()
    {
        yield return new WaitForSeconds(1f);
        GSM.GameWon();
    }


    public void TransitionToZombie()//this method should be called by the civ boss
    {
        // The previous state is replaced without ExitState, so any cleanup it would do is skipped.
        currentState = allStates["globalTransition"];
        currentState.EnterState();
    }

    void Update()
    {
        // The bar is refreshed every frame: a damaged living boss shows and updates it, a boss at
        // zero health or below hides it, and a full-health boss leaves it as it was.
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
        // Of these flags only isAttacking is cleared again, by CompleteAttack or HitListener, so
        // death and game over stop the state machine for good.
        if (isDead || isAttacking || gameOver)
        {
            // isAttacking is updated by animation state machine
            return;
        }

        if (currentState != null)
        {
            // UpdateState returns the state to run next; returning the current state keeps it, and
            // any other state causes a switch.
            State stateTransition = currentState.UpdateState();
            StateChangeHandler(stateTransition);
        }
    }

    // careful this method can be called multiple times
    public void BreakIdleState()
    {
        // Wander is entered without exiting the current state, and only after room activation.
        if (isActivated)
        {
            currentState = allStates["wander"];
            currentState.EnterState();
        }
    }
    private void InitializeStates()
    {
        // All nine states are created new for each boss and registered before any Init call, and
        // each Init receives this controller.
        Idle idleState = new Idle();
        Wander wanderState = new Wander();
        Chase chaseState = new Chase();
        Attack attackState = new Attack();
        Hit hitState = new Hit();
        Die dieState = new Die();
        GlobalTransition globalTransitionState = new GlobalTransition();
        RangedAttack rangedAttackState = new RangedAttack();
        Evade evadeState = new Evade();

        allStates["idle"] = idleState;
        allStates["wander"] = wanderState;
        allStates["chase"] = chaseState;
        allStates["attack"] = attackState;
        allStates["hit"] = hitState;
        allStates["die"] = dieState;
        allStates["globalTransition"] = globalTransitionState;
        allStates["rangedAttack"] = rangedAttackState;
        allStates["evade"] = evadeState;

        idleState.Init(this);
        wanderState.Init(this);
        chaseState.Init(this);
        attackState.Init(this);
        hitState.Init(this);
        dieState.Init(this);
        globalTransitionState.Init(this);
        rangedAttackState.Init(this);
        evadeState.Init(this);
    }

    protected void StateChangeHandler(State stateTransition)
    {
        // This compares references, so a state that returns itself causes no ExitState and
        // EnterState pair.
        if (stateTransition != currentState)
        {
            currentState.ExitState();
            currentState = stateTransition;
            currentState.EnterState();
        }
    }

    public void isStuck()
    {
        // Does nothing before activation; with health at zero or below it routes to die, otherwise
        // to evade.
        if (isActivated)
        {
            if (health.currentHealth <= 0)
            {
                StateChangeHandler(allStates["die"]);
                return;
            }
            StateChangeHandler(allStates["evade"]);
            return;
        }
    }



    private void HitListener()
    {
        if (isDead)
        {
            return;
        }

        PlayHitParticle();

        // Particles play on every hit, but the state change is limited; for example, with
        // timeBetweenHitEvents at 3, hits at 0 s and 2 s give one hit reaction, and a hit at 3.5 s
        // gives the next.
        if ((System.DateTime.Now - lastHitEvent).TotalSeconds < timeBetweenHitEvents)
        {
            // return if it's too early for an other hit event
            return;
        }
        lastHitEvent = System.DateTime.Now;

        isAggitated = true;
        isAttacking = false; // cancel any queued attacks
        isActivated = true;
        agent.velocity = Vector3.zero; // cancel running if wandering
        // we've been attacked, wake up the room
        LSM.roomManager.onActivateOccupant -= myOccupantActivateListener;
        // previousState records the state the boss was in before the hit, and an idle boss is
        // recorded as evade instead.
        if (currentState == allStates["idle"])
        {
            previousState = allStates["evade"];
        }
        else
        {
            previousState = currentState;
        }
        currentState.ExitState();
        currentState = allStates["hit"];
        currentState.EnterState();
    }

    public void StopMovement()
    {
        // Setting the destination to the current position drops the old target before stopping,
        // and the animator speed goes back to normal.
        agent.SetDestination(transform.position);
        agent.isStopped = true;
        ResetAnimator();
        animator.speed = 1.0f;
    }

    // Start walking
    public void StartWalking()
    {
        agent.isStopped = false;
        ResetAnimator();
        agent.speed = walkSpeed;
        animator.SetBool("Walk", true);
        animator.speed = walkAnimatorSpeed;
    }

    // Start running
    public void StartRunning()
    {
        agent.isStopped = false;
        ResetAnimator();
        agent.speed = runSpeed;
        animator.SetBool("Run", true);
        animator.speed = runAnimatorSpeed;
    }


    // Reset the animator so it can transition to another stat
    public void CompleteAttack()
    {
        // Control goes to evade after every attack, whichever state started it.
        isAttacking = false;
        ResetAnimator();
        agent.isStopped = false;
        StateChangeHandler(allStates["evade"]);
    }

    // Play hit animation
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
        agent.isStopped = true;
        ResetAnimator();
        animator.SetBool("Dead", true);
        animator.speed = deathAnimatorSpeed;
    }

    public void PlayHitParticle()
    {
        // Spawned 2 units above the boss with no parent, so it stays where the hit happened while
        // the boss moves.
        ParticleSystem newParticle = Instantiate(hitParticle, transform.position + new Vector3(0, 2f, 0), Quaternion.identity);
        newParticle.Play();
        // This removes the particle's GameObject after 3 s.
        Destroy(newParticle.gameObject, 3.0f);
    }

    public void PlayDeathParticle()
    {
        // The offset adds 1.5 up, one transform.up and two units along the facing, so the
        // particles appear ahead of and above the boss.
        ParticleSystem newParticle = Instantiate(dieParticle, transform.position + new Vector3(0, 1.5f, 0) + 2 * transform.forward + transform.up, Quaternion.identity);
        newParticle.Play();
        // This removes the particle's GameObject after 5 s.
        Destroy(newParticle.gameObject, 5.0f);
    }

    public float GetHealth()
    {
        return health.currentHealth;
    }

    public float GetHealthPercentage()
    {
        return health.currentHealth / health.maxHealth;
    }

    public void HitPlayer()
    {
        // Fires a melee contact with the zombiePunch attack from the boss's position along its
        // facing.
        LSM.GetComponent<AttackerSystem>().FireMeleeContact(attacker.zombiePunch, transform.position, transform.forward);
    }


    public void GoTo(Vector3 destination)
    {
        agent.destination = destination;
    }

    // determines if the destination is reachable
    public bool IsNavigable(Vector3 position)
    {
        // Partial or invalid paths count as unreachable; only a complete path returns true.
        NavMeshPath path = new NavMeshPath();
        agent.CalculatePath(position, path);
        return path.status == NavMeshPathStatus.PathComplete;
    }

    // determines if the zombie is at its destination
    public bool ReachedDestination()
    {
        // True only once the path is computed, the remaining distance is within the stopping
        // distance, and the agent has no path or has stopped moving.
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

    public void ResetAnimator()
    {
        // Only these five bools are cleared; the Hit and Dance triggers and the AttackType and
        // DanceType integers keep their values.
        animator.SetBool("Walk", false);
        animator.SetBool("Run", false);
        animator.SetBool("Attack", false);
        animator.SetBool("Eat", false);
        animator.SetBool("Dead", false);
    }


    void OnDestroy()
    {
        health.onActionDamage -= HitListener;
        health.onActionDie -= DieListener;
    }

    public void StartAttack()
    {
        isAttacking = true;
        agent.isStopped = true;
        agent.velocity = Vector3.zero;
        // Unlike the other attacks, this one turns to face the player before animating.
        transform.LookAt(GSM.playerState.playerTransform.position);
        ResetAnimator();
        animator.SetBool("Attack", true);
        animator.SetInteger("AttackType", 0);
        animator.speed = attack1AnimatorSpeed;

        GSM.soundManager.PlaySoundEffect(SoundEffect.Boss3kick);
    }

    public void StartAttack2()
    {
        isAttacking = true;
        agent.isStopped = true;
        agent.velocity = Vector3.zero;
        ResetAnimator();
        animator.SetBool("Attack", true);
        animator.SetInteger("AttackType", 1);
        animator.speed = attack2AnimatorSpeed;
        //play sound effect
        GSM.soundManager.PlaySoundEffect(SoundEffect.Boss3slap1);
    }

    public void StartAttack3()
    {
        isAttacking = true;
        agent.isStopped = true;
        agent.velocity = Vector3.zero;
        ResetAnimator();
        animator.SetBool("Attack", true);
        animator.SetInteger("AttackType", 2);
        animator.speed = attack2AnimatorSpeed;
        GSM.soundManager.PlaySoundEffect(SoundEffect.Boss3slap2);
    }

    public void StartAttack4()
    {
        isAttacking = true;
        agent.isStopped = true;
        agent.velocity = Vector3.zero;
        ResetAnimator();
        animator.SetBool("Attack", true);
        animator.SetInteger("AttackType", 3);
        animator.speed = attack3AnimatorSpeed;
        // Stores the time of this ranged attack in lastRangedAttackTime.
        lastRangedAttackTime = System.DateTime.Now;
        GSM.soundManager.PlaySoundEffect(SoundEffect.Boss3FireBreath);
    }

    public void FireSmokeWeapon()
    {
        // The smoke is parented to the boss's parent rather than the boss, so it does not follow
        // the boss; it faces opposite the spawn point's forward and is destroyed after 5 seconds.
        GameObject smoke = Instantiate(greenWeaponAttack, greenWeaponSpawnPoint.position, Quaternion.identity, transform.parent);
        smoke.transform.forward = -greenWeaponSpawnPoint.forward;
        smoke.GetComponent<ParticleSystem>().Play();
        Destroy(smoke, 5f);
    }

    public void FastForwardDeath()
    {
        // Jumps the base layer to the end of the die state (normalized time 1), so the death pose
        // shows without the animation playing.
        animator.Play("die", 0, 1.0f);
        isDead = true;
    }
}
