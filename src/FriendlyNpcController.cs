using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using CalviVex.FriendlyAI;
using CalviVex.SavingSystem;

/// <summary>
/// Controls the behavior of Human NPC's in the scene
/// </summary>

public class FriendlyNpcController : MonoBehaviour
{
    // movement
    public float walkSpeed = 5.0f;
    public float walkAnimatorSpeed = 5.0f;
    public float runSpeed = 10.0f;
    public float runAnimatorSpeed = 2.0f;
    public float rotateSpeed = 240.0f;
    public float hitAnimatorSpeed = 1.0f;
    public float transitionAnimatorSpeed = 1.0f;
    // wander
    public float secondsBetweenWanderStateChanges = 3.0f;
    public float travelDistanceBetweenStateChanges = 5.0f;
    public float chanceStraight = 50;
    public float chanceTurn = 25;
    public float turnDegrees = 90;
    // flee
    public float minFleeDistance = 5f;
    public float minFleeTravelDistance = 10f;
    public float targetResetTime = 1.0f;

    public GameObject friendlyMesh;
    public GameObject enemyPrefab;
    public GameObject greenSmoke;
    public ParticleSystem greenFumes;
    public float zombieSpawnDelay = 4.5f;
    public float transitionDelay = 0.5f;
    public float transitionSmokeDelay = 1f;

    public SkinnedMeshRenderer skin;
    public int friendlyVarient = 1;

    private FleeSource fleeObject;

    // health bar - UI's above the player's head
    public Slider healthBar;

    // current state
    public State currentState;
    public Dictionary<string, State> allStates;

    // game system manager, level system manager
    [HideInInspector]
    public LevelSystemManager LSM;
    [HideInInspector]
    public RoomManager RSM;

    // components
    private Animator animator;
    private NavMeshAgent agent;
    private AttackerSystem attacker;
    private Health health;
    private PlayerInput controls;

    // current destination
    private Vector3 currentDestination;

    // particle damage
    public float timeBetweenParticleEffectDamage = 2f; // 2 seconds
    public int damagePerParticleEffectHit = 10;
    private bool isDead;
    private bool isActivated;
    private bool gameOver;

    private List<Color> skinTones;
    private Color currentSkinColor;

    private DateTime lastTimeParticleHit;

    // sounds:
    protected SoundEffect humanToZombieSound = SoundEffect.HumanTurnToZombie;

    // spawner vars:
    public Vector3 attractPoint;
    public float attractorTime;


    public GameSystemManager GSM;

    /// <summary>
    /// Component lookups happen here rather than in Start so they are set before any state or
    /// listener can use them, including on freshly instantiated copies.
    /// </summary>
    private void Awake()
    {
        // get these components now because the instantiate may not call the start correctly?
        animator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        health = GetComponent<Health>();
        // initialize the dictionary
        allStates = new Dictionary<string, State>();
        // init player skintones
        InitializeSkinTones();
        // Starting the particle-hit clock at spawn time means the first particle hit is measured
        // from when this NPC appeared.
        lastTimeParticleHit = DateTime.Now;
    }

    private void myHealListener()
    {
        if (health.currentHealth >= health.maxHealth)
        {
            healthBar.gameObject.SetActive(false);
        }
        SetSkinTone();
    }

    /// <summary>
    /// Runs when health reaches zero; the isDead guard keeps a second die event from restarting the
    /// transition.
    /// </summary>
    private void myDieListener()
    {
        if (isDead)
        {
            return; // prevent re-entry for any reason
        }
        else
        {
            // set the currentState to the transition state
            currentState.ExitState();
            currentState = allStates["transition"];
            currentState.EnterState();
        }
    }

    /// <summary>
    /// Any damage wakes the NPC and interrupts whatever state it is in with the hit state, even
    /// before a room has activated it.
    /// </summary>
    private void myDamageListener()
    {
        if (isDead)
        {
            return;
        }
        // trigger the activation
        isActivated = true;
        // set the currentState to the hit state
        currentState.ExitState();
        currentState = allStates["hit"];
        currentState.EnterState();
        SetSkinTone();
    }

    private void InitializeSkinTones()
    {
        skinTones = new List<Color>();
        // Entries run from healthy to fully green, one per health band used by SetSkinTone; the
        // trailing numbers are the percentage each tone stands for.
        skinTones.Add(new Color(1f, 1f, 1f, 1f)); // 100
        skinTones.Add(new Color(.69411767f, .8862745f, .68235296f, 1)); // 80
        skinTones.Add(new Color(.5294118f, .85882354f, .5137255f, 1f)); // 60
        skinTones.Add(new Color(.34509805f, .7529412f, .3254902f, 1f)); // 40
        skinTones.Add(new Color(1.5686275E-01f, 5.882353E-01f, 1.3725491E-01f, 1)); // 20
        skinTones.Add(new Color(5.882353E-02f, 3.882353E-01f, 4.3137256E-02f, 1f));

        currentSkinColor = skinTones[0];
    }

    /// <summary>
    /// Maps health to one of six tones by percentage, e.g. 55 of 100 health gives 0.55, which falls
    /// in the above-40% band and uses tone 3.
    /// </summary>
    public void SetSkinTone()
    {
        if (skin == null)
        {
            return;
        }

        float currentHealth = health.currentHealth;
        float maxHealth = health.maxHealth;
        // Both values are cast to float first, so integer division cannot collapse the ratio to 0.
        float healthPercentage = currentHealth / maxHealth;

        // friendlyVarient picks which material slot holds the skin; a slot past the end is
        // silently ignored.
        if (friendlyVarient >= skin.materials.Length) return;

        //Gradiant Colors to show damage

        //Above 90% health -> Full Skin
        if (healthPercentage > .9f)
        {
            // Each band shows its tone at once, and currentSkinColor records it.
            skin.materials[friendlyVarient].color = skinTones[0];
            currentSkinColor = skinTones[0];
            greenFumes.Stop();

        }

        //Above 80% health -> 80% Skin
        else if (healthPercentage > .8f)
        {
            skin.materials[friendlyVarient].color = skinTones[1];
            currentSkinColor = skinTones[1];
            greenFumes.Stop();
        }

        //Above 60% Health -> 60% Skin
        else if (healthPercentage > .6f)
        {
            skin.materials[friendlyVarient].color = skinTones[2];
            currentSkinColor = skinTones[2];
            greenFumes.Stop();
        }

        //Above 40% Health -> 40% Skin
        else if (healthPercentage > .4f)
        {
            skin.materials[friendlyVarient].color = skinTones[3];
            currentSkinColor = skinTones[3];
            greenFumes.Stop();
        }

        // Above 20% -> Start Changing
        else if (healthPercentage > .2f)
        {
            // Fumes start once health is at or below 40% and stop again if healing lifts it back
            // above that.
            skin.materials[friendlyVarient].color = skinTones[4];
            currentSkinColor = skinTones[4];
            greenFumes.Play();
        }


        // Otherwise -> Full Zombie
        else
        {
            skin.materials[friendlyVarient].color = skinTones[5];
            currentSkinColor = skinTones[5];
            greenFumes.Play();
        }
    }

    // Start is called before the first frame update
    void Start()
    {


        // set references
        LSM = FindObjectOfType<LevelSystemManager>();
        // Start depends on a LevelSystemManager being in the scene; the attacker, room manager and
        // event sources all come from it.
        attacker = LSM.GetComponent<AttackerSystem>();
        RSM = LSM.roomManager;
        GSM = FindObjectOfType<GameSystemManager>();

        // initialize the state dictionary
        InitializeStates();
        // set the currentState to the idle state
        currentState = allStates["idle"];
        // set global angular and linear speeds
        agent.angularSpeed = rotateSpeed;


        // Start listening for events

        // damage
        health.onActionDamage += myDamageListener;
        health.onActionDie += myDieListener;
        health.onActionHeal += myHealListener;

        // activate occupant
        LSM.roomManager.onActivateOccupant += myOccupantActivateListener;

        // flee from human
        LSM.attacker.onHumanFleeSource += myHumanFleeSourceListener;

        // Tone and health bar are set from current health so NPCs that spawn already damaged or
        // dead look right immediately.
        SetSkinTone();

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
            // An NPC that begins at zero health is marked dead so Update never runs its states.
            isDead = true;
        }

        // Subscribing to the win event is delayed by 0.1 seconds, after other Start methods have
        // run.
        StartCoroutine("LateStart");
    }

    private IEnumerator LateStart()
    {
        yield return new WaitForSeconds(.1f);

        GSM.onWinGame += myWinGameListener;
    }

    /// <summary>
    /// On a win the NPC is frozen, fully healed to the normal skin, and marked dead and game-over
    /// so no further damage, flee or update logic runs.
    /// </summary>
    private void myWinGameListener()
    {
        currentState.ExitState();
        if (agent.enabled) agent.enabled = false;
        ResetAnimator();
        isDead = true;
        gameOver = true;
        // SO HAPPY HEHE
        health.currentHealth = health.maxHealth;
        healthBar.gameObject.SetActive(false);
        SetSkinTone();
        StartCoroutine("WinGame");
    }

    private IEnumerator WinGame()
    {

        // Integer division makes the delay a whole 0 or 1 second, so dancers start in two
        // staggered groups.
        int delay = UnityEngine.Random.Range(0, 200) / 100;
        yield return new WaitForSeconds(delay);

        StartDancing();
    }

    public void StartDancing()
    {
        // Range with int arguments excludes the upper bound, so DanceType is 0 or 1.
        int danceType = UnityEngine.Random.Range(0, 2);
        animator.SetTrigger("Dance");
        animator.SetInteger("DanceType", danceType);
        animator.speed = 1f;        
    }

    private void UpdateHealthBar()
    {
        // calculate the value
        float percentageOfMaxHealth = (float)health.currentHealth / health.maxHealth;
        healthBar.value = percentageOfMaxHealth;
    }

    private void myOccupantActivateListener(GameObject occupant)
    {
        // Inactive NPCs ignore activation only if they are already dead; the destroyed-object
        // check guards against events arriving after destruction.
        if (isDead) return;

        //destructed
        try { if (this.gameObject == null) return; }
        catch { return; }

        // make sure it refers to me
        if (this.gameObject != occupant)
            return; // don't handle these events
        // remove the listener
        LSM.roomManager.onActivateOccupant -= myOccupantActivateListener;
        // mark the state as activated
        isActivated = true;
        // prevent multiple triggers
        if (currentState == allStates["wander"])
            return;
        // stop what I'm doing - typically idle, then wander
        currentState.ExitState();
        // start wandering
        currentState = allStates["wander"];
        currentState.EnterState();
    }

    private void WakeAdjacentRoomNPC()
    {
        // get all rooms for me and my adjacent neighbors
        List<Room> myRooms = LSM.roomManager.GetMyRoomsAndNeighbors(this.gameObject);
        // get all the zombies in those rooms
        List<GameObject> rmZombies = LSM.roomManager.GetZombiesInRooms(myRooms);
        // get all the humans in those rooms
        List<GameObject> rmHumans = LSM.roomManager.GetHumanNPCsInRooms(myRooms);
        // activate them all by passing each occupant its own GameObject
        foreach (GameObject z in rmZombies)
        {
            // Each occupant is passed as its own GameObject so the identity check in the listener
            // accepts the call.
            z.GetComponent<FriendlyNpcController>().myOccupantActivateListener(z);
        }
        foreach (GameObject h in rmHumans)
        {
            h.GetComponent<FriendlyNpcController>().myOccupantActivateListener(h);
        }
    }

    private void myHumanFleeSourceListener(FleeSource fleeObject)
    {
        if (isDead)
        {
            return;
        }

        // Stored so the flee-from-object state can read it through GetFleeObject after entering.
        this.fleeObject = fleeObject;
        // go into the flee from source state
        currentState.ExitState();
        currentState = allStates["fleeFromObject"];
        currentState.EnterState();
        
    }

    public FleeSource GetFleeObject()
    {
        return fleeObject;
    }

    // Update is called once per frame
    void Update()
    {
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

        // The health bar still updates for dead or game-over NPCs, but the state machine does not.
        if (isDead || gameOver)
        {
            return;
        }


        if (currentState != null)
        {
            // Each state returns the state to run next; returning itself means no change.
            State stateTransition = currentState.UpdateState();
            StateChangeHandler(stateTransition);
        }
    }

    // Initialize the state dictionary - called at Start()
    private void InitializeStates()
    {
        // instantiate all the states - concrete instances of CalviVex.FriendlyAI.State
        Idle idleState = new Idle();
        Wander wanderState = new Wander();
        Flee fleeState = new Flee();
        Hit hitState = new Hit();
        Transition transitionState = new Transition();
        GlobalTransition globalTransitionState = new GlobalTransition();
        FleeFromObject fleeFromObjectState = new FleeFromObject();
        Attractor attractorState = new Attractor();

        // populate the dictionary
        allStates["idle"] = idleState;
        allStates["wander"] = wanderState;
        allStates["flee"] = fleeState;
        allStates["hit"] = hitState;
        allStates["transition"] = transitionState;
        allStates["globalTransition"] = globalTransitionState;
        allStates["fleeFromObject"] = fleeFromObjectState;
        allStates["attractor"] = attractorState;


        // pass self to the states
        idleState.Init(this);
        wanderState.Init(this);
        fleeState.Init(this);
        hitState.Init(this);
        transitionState.Init(this);
        globalTransitionState.Init(this);
        fleeFromObjectState.Init(this);
        attractorState.Init(this);

        // init the state
        currentState = allStates["idle"];
    }

    // manage state changes
    private void StateChangeHandler(State stateTransition)
    {
        // Exit and Enter run only when the state actually changes, so a state returning itself is
        // not re-entered every frame.
        if (stateTransition != currentState)
        {
            // don't call this for the global transition
            if (currentState != null)
            {
                currentState.ExitState();
            }
            currentState = stateTransition;
            currentState.EnterState();
        }
    }

    /// <summary>
    /// Spawned NPCs skip room activation and run straight to the attract point with the given time
    /// budget.
    /// </summary>
    public void SpawnHandler(Vector3 attractPt, float attractTime)
    {
        // set the attract point and time balance
        attractPoint = attractPt;
        attractorTime = attractTime;
        // stop listening for an occupant to activate this agent
        LSM.roomManager.onActivateOccupant -= myOccupantActivateListener;
        // set the activate flag
        isActivated = true;
        // go to the attractor state
        StateChangeHandler(allStates["attractor"]);
    }
    /// <summary>
    /// Called from idle; only activated NPCs are allowed to leave idle for wander.
    /// </summary>
    public void BreakIdel()
    {
        if (isActivated)
        {
            StateChangeHandler(allStates["wander"]);
        }
    }

    public int GetCurrentHealth()
    {
        return health.currentHealth;
    }

    public void StopMovement()
    {
        // Setting the destination to the current position clears any remaining path before
        // stopping.
        agent.SetDestination(this.transform.position);
        agent.isStopped = true;

        // reset animator and set new values for this state
        ResetAnimator();
        // Play the Idle animation
        animator.speed = 1f;
    }

    public void StartWalking()
    {
        // set agent's walking speed, set isStopped to false
        agent.isStopped = false;
        // the animator uses walking or running Boolean flags from the 
        // animation window - we need to reset these here at the start of this method
        ResetAnimator();
        // set agent's velocity
        agent.speed = this.walkSpeed;
        // adjust animator rate
        animator.SetBool("Walk", true);
        animator.speed = this.walkAnimatorSpeed;
    }

    public void StartRunning()
    {
        // follow the same pattern as in StartWalking, but adjust velocity and animator adjustments
        // to adjust to "running" speeds
        agent.isStopped = false;
        ResetAnimator();
        agent.speed = this.runSpeed;
        animator.SetBool("Run", true);
        animator.speed = this.runAnimatorSpeed;
    }

    /// <summary>
    /// Marking dead first stops Update and all listeners from changing state during the transition.
    /// </summary>
    public void StartTransition()
    {
        // enter read-only or no-control mode
        isDead = true;
        if (agent.enabled) agent.enabled = false;
        ResetAnimator();
        // only play the animation
        animator.SetBool("Transition", true);
        StartCoroutine("PlaySmoke");
        StartCoroutine("SpawnZombie");
    }

    private IEnumerator SpawnZombie()
    {
        GSM.soundManager.PlaySoundEffect(humanToZombieSound);

        // wait for animation delay
        yield return new WaitForSeconds(zombieSpawnDelay);
        // spawn a zombie here with a new GUID string as its SaveSystem ID
        GameObject myZombie = Instantiate(enemyPrefab,
            this.transform.position,
            Quaternion.identity);

        // Each spawned zombie gets a fresh GUID so the save system does not confuse it with
        // another entity.
        myZombie.GetComponent<SaveableEntity>().SetUniqueIdentifier(Guid.NewGuid().ToString());
        myZombie.transform.LookAt(this.transform.position + this.transform.forward);

        // hide the friendlyNPC's mesh content
        friendlyMesh.SetActive(false);


        // tell the spawned zombie's controller to play its transition
        myZombie.GetComponent<EnemyNpcControllerBase>().TransitionToZombie();

        // wait for transition delay
        yield return new WaitForSeconds(transitionDelay);

        // remove me from the RoomManager
        RSM.RemoveHumanNPC(this.gameObject);
        Destroy(this.gameObject);

        yield return null;
    }

    private IEnumerator PlaySmoke()
    {
        GameObject smoke = Instantiate(greenSmoke, this.transform.position, Quaternion.identity);
        smoke.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(transitionSmokeDelay);
        smoke.GetComponent<ParticleSystem>().Stop();
    }


    /// <summary>
    /// Stops the agent and plays the hit animation
    /// </summary>
    public void StartHit()
    {
        // stop the agent's movement
        agent.isStopped = true;

        // reset animators, to remove unused animator elements
        ResetAnimator();

        // set the animator's hit state to play the hit animation
        animator.SetTrigger("Hit");
        animator.speed = this.hitAnimatorSpeed;
    }

    /// <summary>
    /// Fire the damageable object contact.  Goes through the LevelSystemManager/AttackerSystem 
    /// to help decouple making the attack contact from the collision system.
    /// </summary>
    public void HitPlayer()
    {
        // fire the onMeleeContact in AttackerSystem by calling FireMeleeContact()
        LSM.GetComponent<AttackerSystem>().FireMeleeContact(attacker.zombiePunch,
            this.transform.position,
            this.transform.forward);
    }

    /// <summary>
    /// Position the agent to the required destination.  Should be resolved
    /// in the game navmesh.
    /// </summary>
    /// <param name="destination">Vector3 location to move to</param>
    public void GoTo(Vector3 destination)
    {
        // Set the agent's destination to "destination"
        agent.destination = destination;
    }

    /// <summary>
    /// Returns true if there is a complete path from this agent's
    /// current position to the position.  False otherwise.
    /// </summary>
    /// <param name="position"></param>
    public bool IsNavigable(Vector3 position)
    {
        // store the path solution
        NavMeshPath path = new NavMeshPath();
        agent.CalculatePath(position, path);
        // if the path status is "complete", return true, else return false
        return path.status == NavMeshPathStatus.PathComplete;
    }

    public void StartAttract()
    {

        // set agent's velocity
        agent.isStopped = false;
        // the animator uses walking or running Boolean flags from the 
        // animation window - we need to reset these here at the start of this method
        ResetAnimator();
        // set agent's velocity
        agent.speed = this.runSpeed;
        // adjust animator rate
        animator.SetBool("Run", true);
        animator.speed = this.runAnimatorSpeed;
    }

    /// <summary>
    /// Returns true if the path has been completed
    /// </summary>
    public bool ReachedDestination()
    {
        // test if the agent has arrived at the desired location
        if (!agent.pathPending)
        {
            if (agent.remainingDistance <= agent.stoppingDistance)
            {
                // Arrived means no pending path, within stopping distance, and either no path left
                // or no movement.
                if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Clear out and reset the animator's Boolean flags to off
    /// </summary>
    public void ResetAnimator()
    {
        animator.SetBool("Walk", false);
        animator.SetBool("Run", false);
        animator.SetBool("Idel", false);
        animator.SetBool("Transition", false);
    }

    /// <summary>
    /// Stop listening for events
    /// </summary>
    private void OnDestroy()
    {
        health.onActionDamage -= myDamageListener;
        health.onActionDie -= myDieListener;
        health.onActionHeal -= myHealListener;

        // GSM and LSM are null if Start never ran, so unsubscribing is skipped in that case.
        if (GSM != null)
            GSM.onWinGame -= myWinGameListener;
        if (LSM != null)
        {
            LSM.roomManager.onActivateOccupant -= myOccupantActivateListener;
            LSM.attacker.onHumanFleeSource -= myHumanFleeSourceListener;
        }
    }
}
