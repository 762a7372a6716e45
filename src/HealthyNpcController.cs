/*
 * Drives a civilian NPC. Each unpaused frame it picks a state from nearby zombies, acts on that
 * state, and mirrors it into Animator parameters. With no zombie within 10 units it wanders
 * forward through the NavMeshAgent and steers around obstacles with raycasts in FixedUpdate. With
 * zombies near, it runs toward a flee point that has a complete NavMesh path. Health events drive
 * the rest: damage passes it through Hit into Scared, and death sets Dead and hands off to the
 * TransitionController. Dead and Hit both stop the Update and FixedUpdate work.
 */
using CalviVex.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class HealthyNpcController : MonoBehaviour
{
    /// <summary>
    /// Speed in units per second, passed to agent.Move after scaling by frame time. Normal
    /// wandering uses walkVelocity and Scared fleeing uses runVelocity.
    /// </summary>
    public float walkVelocity = 1.0f;
    /// <summary>
    /// Used as a Slerp factor multiplied by frame time, and Slerp clamps that factor to 1. At 2000
    /// and 60 frames per second the factor is about 33, so TurnRandom reaches its target in a
    /// single call.
    /// </summary>
    public float rotateVelocity = 2000f;
    public float runVelocity = 1.5f;

    public CharacterState currentCharacterState;
    public UIController uiController;
    
    /// <summary>
    /// Set by InitiateAction, Wander, Flee and the Health listeners, then turned into Animator
    /// parameters by UpdateAnimator.
    /// </summary>
    [SerializeField] private AnimatorState currentAnimatorState;

    private Animator animator;
    private TransitionController transitionController;

    private LevelSystemManager LSM;
    private GameSystemManager GSM;
    /// <summary>
    /// When true, UpdateState pins the state to Idel every frame, so the NPC plays the idle
    /// animation and does not move.
    /// </summary>
    public bool forceIdel;

    /// <summary>
    /// Dead maps to the Animator's Transition bool and Hit to its Hit trigger. The other values map
    /// to bools of the same name.
    /// </summary>
    enum AnimatorState
    {
        Idel,
        Walk,
        Run,
        Hit,
        Dead
    }

    public enum CharacterState
    {
        Idel,
        Normal,
        Hit,
        Scared,
        Dead //Character Die
    }

    /// <summary>
    /// These are wall-clock timestamps, so the 3-second wander and 1-second evade intervals keep
    /// counting while the game is paused.
    /// </summary>
    private System.DateTime lastTurn;
    private System.DateTime lastEvade;

    private NavMeshAgent agent;
    private Rigidbody rigidBody;

    private Health health;

    private Vector3 fleePoint;
    private bool fleePointSet;
    /// <summary>
    /// Base distance for flee candidates. FindFleePoint tries offsets between this value and twice
    /// this value.
    /// </summary>
    private float fleeToDistance;

    /// <summary>
    /// Refreshed in Update and read again by FixedUpdate.
    /// </summary>
    private bool isPaused;

    void Awake()
    {
        lastTurn = System.DateTime.Now;
        lastEvade = System.DateTime.Now;

        fleePointSet = false;
        fleeToDistance = 20f;

        currentCharacterState = CharacterState.Idel;
        currentAnimatorState = AnimatorState.Idel;

        agent = GetComponent<NavMeshAgent>();
        animator = GetComponent<Animator>();
        rigidBody = GetComponent<Rigidbody>();

        health = GetComponent<Health>();

        // Both subscriptions are removed in OnDestroy.
        health.onActionDamage += myDamageListener;
        health.onActionDie += myDieListener;

        LSM = FindObjectOfType<LevelSystemManager>();
        GSM = FindObjectOfType<GameSystemManager>();
        transitionController = GetComponent<TransitionController>();
    }
    private void Start()
    {
        isPaused = GSM.gameState.isPaused;
    }


    private void Update()
    {

        isPaused = GSM.gameState.isPaused;
        if (isPaused)
        {
            return;
        }

        //End calling if character is dead or being hit
        if (currentCharacterState == CharacterState.Dead || currentCharacterState == CharacterState.Hit)
            return;

        // Order matters here. InitiateAction acts on the state UpdateState just chose, and
        // UpdateAnimator shows the animator state that InitiateAction, Wander or Flee just set.
        UpdateState();                          //Based on conditions, set character state
        InitiateAction();                       //Based on character state, execute action
        UpdateAnimator();                       //Based on current actions, trigger relavent animations
    }

    private void FixedUpdate()
    {
        if (isPaused)
        {
            return;
        }

        //End calling if character is dead or being hit
        if (currentCharacterState == CharacterState.Dead || currentCharacterState == CharacterState.Hit)
            return;

        // In Normal, linear velocity is cleared so physics does not drift the NPC, and all motion
        // comes from agent.Move in HandleCollision. Idel and Scared also clear angular velocity,
        // and Scared moves through Flee in Update.
        if (currentCharacterState == CharacterState.Normal)
        {
            rigidBody.velocity = Vector3.zero;
            HandleCollision();
        }
        else
        {
            rigidBody.velocity = Vector3.zero;
            rigidBody.angularVelocity = Vector3.zero;
        }
    }


    //Event Listener method define the action need to be done when event is invoked
    private void myDamageListener()
    {
        // Damage after death is ignored.
        if (currentCharacterState == CharacterState.Dead)
        {
            return;
        }
        // The coroutine only waits, and nothing here waits on it, so the following lines run
        // immediately.
        StartCoroutine("TakePause");

        //Whenever takes damages, make object stay
        agent.enabled = false;
        rigidBody.isKinematic = true;
        currentCharacterState = CharacterState.Hit;
        currentAnimatorState = AnimatorState.Hit;
        UpdateAnimator();

        StartCoroutine("TakePause");

        // This runs in the same call, so the state moves from Hit to Scared right after the Hit
        // trigger fires. The next Update's UpdateState then re-enables the agent, because both of
        // its branches toggle the agent when the state is Scared.
        CompleteHitSequence();
    }

    /// <summary>
    /// Waits 1.05 seconds and one more frame, then ends without changing any state.
    /// </summary>
    IEnumerator TakePause()
    {
        yield return new WaitForSeconds(1.05f);
        yield return null;
    }

    ///When the character is killed make sure all related logic are turned of propoerly to avoid invalid reference
    public void myDieListener()
    {
        // Guard so that the death handling and the zombie transition start only once.
        if (currentCharacterState == CharacterState.Dead)
        {
            return;
        }


        currentCharacterState = CharacterState.Dead;
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector3.zero;
        rigidBody.angularVelocity = Vector3.zero;
        // The collider is turned off so the body no longer takes part in collisions while it
        // transforms.
        transform.GetComponent<CapsuleCollider>().enabled = false;

        currentAnimatorState = AnimatorState.Dead;
        UpdateAnimator();

        GetComponent<CapsuleCollider>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;

        // Hands off to TransitionController, which spawns the zombie and destroys this object
        // about 5 seconds later.
        transitionController.InitiateTransition();
    }


    public void CompleteHitSequence()
    {
        currentCharacterState = CharacterState.Scared;
    }

    /// <summary>
    /// Casts three rays from half a unit above the feet on the Zombies and Environment layers:
    /// straight ahead up to 10 units, and 25 degrees to each side up to 7 units. Positive Y
    /// rotation turns right, so each branch turns away from the blocked side.
    /// </summary>
    private void HandleCollision()
    {
        //Handle collison in front of the NPC
        int layerMask = LayerMask.GetMask("Zombies", "Environment");

        Vector3 rightForward = Quaternion.AngleAxis(25, new Vector3(0, 1, 0)) * transform.forward;
        Vector3 leftForward = Quaternion.AngleAxis(-25, new Vector3(0, 1, 0)) * transform.forward;
        RaycastHit forwardHit;
        bool isForwardBlocked = Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0), transform.forward, out forwardHit, 10f, layerMask);
        RaycastHit rightHit;
        bool isRightForwardBlocked = Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0), rightForward, out rightHit, 7f, layerMask);
        RaycastHit leftHit;
        bool isLeftForwardBlocked = Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0), leftForward, out leftHit, 7f, layerMask);

        // When all three rays are blocked the NPC turns around. Unlike the partial cases, this
        // branch does not reset lastTurn.
        if (isForwardBlocked && isLeftForwardBlocked && isRightForwardBlocked)
        {
            TurnCharacter(180);
        }
        else if (isForwardBlocked && isLeftForwardBlocked)
        {
            // An obstacle farther than 7 units gets a gentler 5-degree turn, and a nearer one gets
            // 10 degrees.
            if (forwardHit.distance > 7f)
            {
                TurnCharacter(5);
            }
            else
            {
                TurnCharacter(10);
            }
            lastTurn = System.DateTime.Now;
        }
        else if (isForwardBlocked && isRightForwardBlocked)
        {
            if (forwardHit.distance > 7f)
            {
                TurnCharacter(-5);
            }
            else
            {
                TurnCharacter(-10);
            }
            lastTurn = System.DateTime.Now;
        }
        else if (isRightForwardBlocked)
        {
            //Hanlde if collison on either side
            bool isRightBlocked = Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0), transform.right, out rightHit, 5f, layerMask);
            // If the 5-unit side ray to the right finds nothing, the NPC neither turns nor moves
            // this step.
            if (isRightBlocked)
            {
                if (rightHit.distance < 3f)
                {
                    // Turn, step, turn back: sidesteps away from the obstacle while keeping the
                    // heading.
                    TurnCharacter(-10);
                    agent.Move(transform.forward * walkVelocity * Time.deltaTime);
                    TurnCharacter(10);
                }
                else
                {
                    agent.Move(transform.forward * walkVelocity * Time.deltaTime);
                }
            }
        }
        else if (isLeftForwardBlocked)
        {
            // Mirror of the right-side case, probing 5 units to the left; if that ray finds
            // nothing, the NPC neither turns nor moves this step.
            bool isLeftBlocked = Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0), -transform.right, out leftHit, 5f, layerMask);
            if (isLeftBlocked)
            {
                if (leftHit.distance < 3f)
                {
                    TurnCharacter(10);
                    agent.Move(transform.forward * walkVelocity * Time.deltaTime);
                    TurnCharacter(-10);
                }
                else
                {
                    agent.Move(transform.forward * walkVelocity * Time.deltaTime);
                }
            }
        }
        else
        {
            // Clear path, so the NPC walks straight ahead.
            agent.Move(transform.forward * walkVelocity * Time.deltaTime);
        }
    }

    private void UpdateState()
    {

        //No updates if character is dead !!! VERY VERY IMPORTANT
        if (currentCharacterState == CharacterState.Dead) return;

        if (forceIdel)
        {
            currentCharacterState = CharacterState.Idel;
            return;
        }

        LayerMask mask = LayerMask.GetMask("Zombie");
        // Any collider on the Zombie layer within 10 units makes the NPC Scared; otherwise it goes
        // to Normal.
        Collider[] enemies = Physics.OverlapSphere(transform.position, 10, mask);

        if (enemies.Length != 0)
        {
            currentCharacterState = CharacterState.Scared;

            // Toggling the agent off and on resets it, and clearing fleePointSet makes the next
            // Flee evaluation pick a new point. This repeats every frame a zombie stays in range.
            agent.enabled = false;
            agent.enabled = true;
            fleePointSet = false;

        }

        else // Non-scared State -- Combine Idel and Normal
        {
            // Leaving Scared gets the same agent reset before wandering resumes.
            if (currentCharacterState == CharacterState.Scared)
            {
                agent.enabled = false;
                agent.enabled = true;
                fleePointSet = false;
            }

            currentCharacterState = CharacterState.Normal;
        }

    }

    private void InitiateAction()
    {
        switch (currentCharacterState)
        {
            case CharacterState.Idel:
                {
                    currentAnimatorState = AnimatorState.Idel;
                    break;
                }
            case CharacterState.Normal: //Only walking
                {
                    currentAnimatorState = AnimatorState.Walk;
                    Wander();
                    break;
                }
            case CharacterState.Scared:
                {
                    currentAnimatorState = AnimatorState.Run;
                    Flee();
                    break;
                }
            case CharacterState.Dead:
                {
                    currentAnimatorState = AnimatorState.Dead;
                    break;
                }
            case CharacterState.Hit:    //Do nothing when the character is being hit
                {
                    break;
                }
        }
    }

    private void UpdateAnimator()
    {
        // All bools are cleared first so at most one is true; Hit is a trigger and is not cleared
        // here. Example: Run leaves Idel, Walk and Transition false and sets Run true.
        animator.SetBool("Idel", false);
        animator.SetBool("Walk", false);
        animator.SetBool("Run", false);
        animator.SetBool("Transition", false);

        switch (currentAnimatorState)
        {
            case AnimatorState.Idel:
                {
                    animator.SetBool("Idel", true);
                    break;
                }
            case AnimatorState.Walk:
                {
                    animator.SetBool("Walk", true);
                    break;
                }
            case AnimatorState.Run:
                {
                    animator.SetBool("Run", true);
                    break;
                }
            case AnimatorState.Hit:
                {
                    animator.SetTrigger("Hit");
                    break;
                }
            case AnimatorState.Dead:
                {
                    animator.SetBool("Transition", true);
                    break;
                }
        }

    }


    //When collison detected rotate on its Y axis by the given degrees
    private void TurnCharacter(int rotation)
    {
        // Instant local yaw change, where positive degrees turn right.
        Vector3 turn = new Vector3(0, rotation, 0);
        transform.Rotate(turn);
    }

    /// <summary>
    /// Slerps toward the current yaw turned by the given degrees.
    /// </summary>
    private void TurnRandom(int rotation)
    {
        // Left-multiplying applies the yaw about world Y.
        Quaternion newRotation = Quaternion.Euler(0, rotation, 0) * transform.rotation;
        transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, rotateVelocity * Time.deltaTime);
    }


    private void Wander()
    {
        // At most once every 3 seconds a roll is made. A roll of 76 to 99 (24%) shows the idle
        // animation for this frame only, 51 to 75 turns by a random -180 to 179 degrees, and 0 to
        // 50 just continues. The NPC walks forward in every case, and because lastTurn resets,
        // Walk shows again on the next frame.
        if ((System.DateTime.Now - lastTurn).TotalSeconds > 3)
        {
            int action = Random.Range(0, 100);

            if(action > 75)
            {
                //Wait
                currentAnimatorState = AnimatorState.Idel;
                lastTurn = System.DateTime.Now;
            } else if(action > 50)
            {
                //Turn
                int changeTo = Random.Range(-180, 180);
                TurnRandom(changeTo);
            }
            
            lastTurn = System.DateTime.Now;

            //Then walk
            agent.Move(transform.forward * walkVelocity * Time.deltaTime);
        } else
        {
            currentAnimatorState = AnimatorState.Walk;
            agent.Move(transform.forward * walkVelocity * Time.deltaTime);
        }
    }

    private void Flee()
    {
        if (agent.isStopped)
        {
            agent.isStopped = false;
        }

        //only evade once a second when near an enemy
        if ((System.DateTime.Now - lastEvade).TotalSeconds >= 1)
        {
            int layerMask = LayerMask.GetMask("Zombie");
            Collider[] enemies = Physics.OverlapSphere(transform.position, 5, layerMask);
            // Recomputes the flee point when none is set or a zombie is within 5 units. If no
            // point is found the state drops to Idel, and the next UpdateState reassesses it.
            if (!fleePointSet || enemies.Length != 0)
            {
                fleePointSet = FindFleePoint();

                if (!fleePointSet)
                {
                    currentCharacterState = CharacterState.Idel;
                }
                else
                {
                    // Looks from here toward the flee point.
                    transform.rotation = Quaternion.LookRotation(fleePoint - transform.position);
                    currentAnimatorState = AnimatorState.Run;
                    agent.Move(transform.forward * runVelocity * Time.deltaTime);
                }
            }
            lastEvade = System.DateTime.Now;
        }
        // Runs every frame, so on frames that just picked a point the NPC moves twice. Example:
        // runVelocity 1.5 at 60 frames per second gives 0.025 units per move.
        agent.Move(transform.forward * runVelocity * Time.deltaTime);
    }

    //This structure of things<I think> can make the NPC go through objects since it's not checking for coliders just the
    //closest path from A to B
    private bool FindFleePoint()
    {
        // Tries the point fleeToDistance straight below on Y first. It then runs up to 10 rounds,
        // each with a random distance between fleeToDistance and twice that, along eight
        // directions (+x, -x, +z, -z and the four diagonals), and keeps the first point with a
        // complete NavMesh path. That is at most 81 path queries. Example: a distance of 27 from
        // (0,0,0) tries (27,0,0) first, then (-27,0,0).
        NavMeshPath path = new NavMeshPath();

        Vector3 furthestPoint = new Vector3(transform.position.x, transform.position.y - fleeToDistance, transform.position.z);
        agent.CalculatePath(furthestPoint, path);

        if (path.status == NavMeshPathStatus.PathComplete)
        {
            fleePoint = furthestPoint;
            return true;
        }
        else
        {
            for (int i = 0; i < 10; i++)
            {
                float distance = Random.Range(fleeToDistance, fleeToDistance * 2);
                furthestPoint = new Vector3(transform.position.x + distance, transform.position.y, transform.position.z);
                agent.CalculatePath(furthestPoint, path);

                if (path.status == NavMeshPathStatus.PathComplete)
                {
                    fleePoint = furthestPoint;
                    return true;
                }

                furthestPoint = new Vector3(transform.position.x - distance, transform.position.y, transform.position.z);
                agent.CalculatePath(furthestPoint, path);

                if (path.status == NavMeshPathStatus.PathComplete)
                {
                    fleePoint = furthestPoint;
                    return true;
                }

                furthestPoint = new Vector3(transform.position.x, transform.position.y, transform.position.z + distance);
                agent.CalculatePath(furthestPoint, path);

                if (path.status == NavMeshPathStatus.PathComplete)
                {
                    fleePoint = furthestPoint;
                    return true;
                }

                furthestPoint = new Vector3(transform.position.x, transform.position.y, transform.position.z - distance);
                agent.CalculatePath(furthestPoint, path);

                if (path.status == NavMeshPathStatus.PathComplete)
                {
                    fleePoint = furthestPoint;
                    return true;
                }

                furthestPoint = new Vector3(transform.position.x + distance, transform.position.y, transform.position.z + distance);
                agent.CalculatePath(furthestPoint, path);

                if (path.status == NavMeshPathStatus.PathComplete)
                {
                    fleePoint = furthestPoint;
                    return true;
                }

                furthestPoint = new Vector3(transform.position.x - distance, transform.position.y, transform.position.z - distance);
                agent.CalculatePath(furthestPoint, path);

                if (path.status == NavMeshPathStatus.PathComplete)
                {
                    fleePoint = furthestPoint;
                    return true;
                }

                furthestPoint = new Vector3(transform.position.x + distance, transform.position.y, transform.position.z - distance);
                agent.CalculatePath(furthestPoint, path);

                if (path.status == NavMeshPathStatus.PathComplete)
                {
                    fleePoint = furthestPoint;
                    return true;
                }

                furthestPoint = new Vector3(transform.position.x - distance, transform.position.y, transform.position.z + distance);
                agent.CalculatePath(furthestPoint, path);

                if (path.status == NavMeshPathStatus.PathComplete)
                {
                    fleePoint = furthestPoint;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Mirrors the subscriptions made in Awake.
    /// </summary>
    private void OnDestroy()
    {
        health.onActionDamage -= myDamageListener;
        health.onActionDie -= myDieListener;
    }
}
