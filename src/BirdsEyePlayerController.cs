/*
 * Turns the player's movement and camera input into rigidbody motion, aiming, facing and walk
 * animation for a top-down view. The input callbacks only store the latest stick, yaw and pitch
 * values in fields. Each FixedUpdate reads those fields and then does four things in order: it
 * moves the body relative to the camera's yaw, places the crosshair where the mouse ray meets the
 * ground (limited to the weapon's range), turns the body toward the crosshair and feeds the
 * animator. LateUpdate applies the stored camera rotation. Start has to run first, because it
 * finds GameSystemManager, Health and Rigidbody, and OnDestroy removes the subscriptions it made.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class BirdsEyePlayerController : MonoBehaviour
{

    /// <summary>
    /// Units per second at full stick, because FixedUpdate multiplies it by Time.deltaTime.
    /// </summary>
    public float speed = 10f;
    public float mouseRayRange = 100f;

    public GameObject cameraYaw;
    public GameObject cameraPitch;
    public GameObject mouseMarker;
    public GameObject crosshair;
    public Animator anim;
    public LayerMask layerMask;

    private Rigidbody rb;
    
    /// <summary>
    /// Raw input axes as last reported by the Movement event. They keep that value until the next
    /// event arrives.
    /// </summary>
    private float moveX;
    private float moveY;

    /// <summary>
    /// World-space x and z of the movement direction after camera rotation. SetAnimatorMove
    /// compares them against the mouse direction.
    /// </summary>
    private float playerMoveX;
    private float playerMoveY;

    private WeaponController weaponController;
    private GameSystemManager GSM;
    private Health health;
    /// <summary>
    /// Applied on every LateUpdate, so a nonzero value keeps turning the camera each frame until a
    /// new event replaces it.
    /// </summary>
    private float lastYaw;
    private float lastPitch;

    void Start()
    {
        GSM = FindObjectOfType<GameSystemManager>();

        //Initialize input events
        GSM.playerInput.PlayerControls.Movement.performed += MovementPerformed;
        GSM.playerInput.DesignerControls.CameraYaw.performed += CameraYawPerformed;
        GSM.playerInput.DesignerControls.CameraPitch.performed += CameraPitchPerformed;

        weaponController = GetComponentInChildren<WeaponController>();
        health = GetComponent<Health>();
        health.onActionDie += OnActionDie;
        // Fixes the player's health at 200 regardless of what the Health component started with.
        health.maxHealth = 200;
        health.currentHealth = 200;

        rb = GetComponent<Rigidbody>();
        moveX = 0;
        moveY = 0;
    }

    void OnActionDie()
    {
        rb.angularVelocity = Vector3.zero;
        // Kinematic stops physics from pushing the body after death, and FixedUpdate also skips
        // all movement while dead.
        rb.isKinematic = true;
    }

    void MovementPerformed(InputAction.CallbackContext context)
    {
        Vector2 movement = context.ReadValue<Vector2>();
        moveX = movement.x;
        moveY = movement.y;
    }

    void CameraYawPerformed(InputAction.CallbackContext context)
    {
        lastYaw = context.ReadValue<float>();
    }

    void CameraPitchPerformed(InputAction.CallbackContext context)
    {
        lastPitch = context.ReadValue<float>();
    }

    void FixedUpdate()
    {
        //if we are dead, paused or game over, quit
        if (health.IsDead()
            || GSM.gameState.isPaused
            || GSM.gameState.isGameOver)
        {
            return;
        }

        Vector3 moveDirection = new Vector3(moveX, 0, moveY);
        // Rotates the input by the camera's yaw so that "up" means camera-forward. For example,
        // with the yaw at 90 degrees about y, input (0,0,1) becomes (1,0,0).
        Vector3 targetMoveDirection = cameraYaw.transform.rotation * moveDirection;

        // With speed 10 and a 0.02 second step, full input moves the body 0.2 units per physics
        // step.
        rb.MovePosition(transform.position + targetMoveDirection * speed * Time.deltaTime);

        playerMoveX = targetMoveDirection.x;
        playerMoveY = targetMoveDirection.z;

        // The crosshair follows the mouse only while a weapon is set and no grenade is mid-lob, so
        // a throw's target stays fixed for its duration.
        if (GSM.playerState.weapon && !weaponController.isMidLob)
        {
            MoveCrosshair();
        }

        // Runs even when the crosshair was not moved, so the body keeps facing the last crosshair
        // position.
        LookAtCrosshair();
        SetAnimatorMove();
    }

    void LateUpdate()
    {
        // The rotation per frame is not scaled by time, and pitch turns at half the input value.
        cameraYaw.transform.Rotate(0, lastYaw, 0);
        cameraPitch.transform.Rotate(lastPitch * 0.5f, 0, 0);
    }

    void MoveCrosshair()
    {
        // Move crosshair to point where the mouse is
        // Cast ray and find the place where the ray hits the ground
        Ray ray = Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue());
        RaycastHit hit;

        // If the ray misses everything in layerMask within mouseRayRange, the marker and crosshair
        // keep their previous positions.
        if (Physics.Raycast(ray, out hit, mouseRayRange, layerMask))
        {
            mouseMarker.transform.position = hit.point;
            Vector3 toMarker = (mouseMarker.transform.position - 
                transform.position);
            // Flattening y makes the range check measure horizontal distance only.
            toMarker.y = 0;

            float targetDistance = 
                GSM.playerState.GetCrosshairDistance(GSM.playerState.weapon.CurrentWeaponType);

            // Worked example with a weapon range of 5: a marker 3 units away puts the crosshair on
            // the marker, while one 8 units away puts it 5 units from the player in the same
            // direction, at the player's height.
            if (toMarker.magnitude < targetDistance)
            {
                crosshair.transform.position = 
                    mouseMarker.transform.position;
            }
            else
            {
                crosshair.transform.position = 
                    transform.position + 
                    toMarker.normalized * 
                    targetDistance; 
            }

            SetCrosshair2D();
        }
    }

    void SetCrosshair2D()
    {
        // Projects the crosshair at the player's height, not the ground hit height, before
        // converting it to screen space.
        Vector3 crosshairLevel = new Vector3(crosshair.transform.position.x,
                                                                gameObject.transform.position.y, 
                                                                crosshair.transform.position.z);
        GSM.playerState.SetCrosshair2D(Camera.main.WorldToScreenPoint(crosshairLevel));
        GSM.playerState.SetMouseCursor2D(Camera.main.WorldToScreenPoint(mouseMarker.transform.position));
    }

    void LookAtCrosshair()
    {
        var difference = new Vector3(crosshair.transform.position.x, 
                                    transform.position.y,
                                    crosshair.transform.position.z) - transform.position;

        // A zero vector has no direction to look along, so the rotation is left unchanged when the
        // crosshair is directly on the player.
        if (difference != Vector3.zero)
        {
            Quaternion rotation = new Quaternion();

            rotation.SetLookRotation(difference);
            rb.MoveRotation(rotation);
        }

    }

    void SetAnimatorMove()
    {
        // Exactly zero input on both axes counts as standing still. Any other value drives the
        // blend.
        if (moveX == 0 && moveY == 0)
        {
            StopWalking();
            return;
        }

        Vector3 playerToMouse = (mouseMarker.transform.position - transform.position).normalized;

        // Theta is the movement angle minus the angle toward the mouse marker. Moving toward the
        // mouse gives theta 0, which yields velx 0 and vely 1. Moving 90 degrees to the left of it
        // gives theta π/2, which yields velx -1 and vely 0.
        float theta = Mathf.Atan2(playerMoveY, playerMoveX) - 
                        Mathf.Atan2(playerToMouse.z, playerToMouse.x);

        float xVel = -Mathf.Sin(theta);
        float yVel = Mathf.Cos(theta);
        anim.SetFloat("velx", xVel);
        anim.SetFloat("vely", yVel);
    }

    void StopWalking()
    {
        anim.SetFloat("velx", 0);
        anim.SetFloat("vely", 0);
    }


    private void OnDestroy()
    {
        // GSM is still null if Start never ran, and then there are no subscriptions to remove.
        if (GSM == null)
        {
            return;
        }

        GSM.playerInput.PlayerControls.Movement.performed -= MovementPerformed;
        GSM.playerInput.DesignerControls.CameraYaw.performed -= CameraYawPerformed;
        GSM.playerInput.DesignerControls.CameraPitch.performed -= CameraPitchPerformed;

        health.onActionDie -= OnActionDie;
    }

}
