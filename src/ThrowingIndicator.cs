/*
 * Draws the predicted noise-maker throw as a curve in a child LineRenderer, updated every physics
 * step while the noise maker is selected and WeaponController reports isPreLob. The curve is a
 * quadratic Bézier that runs from the throwing hand, bends toward a control point raised above the
 * midpoint, and ends at the crosshair. Points after the first environment obstacle all collapse
 * onto the last clear point. Start finds the player by its "Player" tag and takes the crosshair
 * and the grenade hand from its components.
 */
using UnityEngine;

public class ThrowingIndicator : MonoBehaviour
{

    /// <summary>
    /// Height added to the crosshair's y to get the control point. The curve itself peaks lower:
    /// with the hand at y 1, the crosshair at y 0 and a toss height of 100, the point at t = 0.5
    /// sits at 0.25 + 50 + 0 = 50.25.
    /// </summary>
    public float tossHeight = 100;
    public float indicatorSpeed = 0.5f;

    private GameSystemManager GSM;
    private WeaponController weaponController;
    private LineRenderer indicator;
    private GameObject crosshair;
    private GameObject player;
    private GameObject throwingHand;

    private Vector3 apexPoint;
    private float apexHeight;
    private LayerMask environment;

    void Start()
    {
        GSM = FindObjectOfType<GameSystemManager>();

        player = GameObject.FindGameObjectWithTag("Player");

        crosshair = player.GetComponent<BirdsEyePlayerController>().crosshair;
        weaponController = player.GetComponentInChildren<WeaponController>();
        throwingHand = weaponController.grenadeObject;

        if (crosshair != null)
        {
            apexHeight = tossHeight + crosshair.transform.position.y;
        }
        else
        {
            Debug.Log("ThrowingIndicator: We have a null crosshair!");
            apexHeight = tossHeight;
        }

        indicator = GetComponentInChildren<LineRenderer>(true); //must use true to find the inactive object
        apexPoint = calculateApexPoint();
        environment = LayerMask.GetMask("Environment");
    }

    Vector3 calculateApexPoint()
    {
        if (player != null && crosshair != null)
        {
            return new Vector3((throwingHand.transform.position.x + crosshair.transform.position.x) / 2,
                                apexHeight,
                                (throwingHand.transform.position.z + crosshair.transform.position.z) / 2);
        }
        else
        {
            Debug.Log("ThrowingIndicator: either player or the crosshair are null!");
            // A zero control point is returned when the player or the crosshair is missing.
            return Vector3.zero;
        }
    }

    private void FixedUpdate()
    {
        if(crosshair != null) {
            // Recomputed every step so the arc follows crosshair height changes.
            apexHeight = crosshair.transform.position.y + tossHeight;
        } else
        {
            apexHeight = tossHeight;
        }

        // The line is shown only when all of these hold. Otherwise it is disabled, and the stored
        // positions are left as they were.
        bool isActive = crosshair != null && GSM.playerState.weapon != null &&
                                 GSM.playerState.weapon.IsWeaponSelected(WeaponType.NoiseMaker) &&
                                 weaponController.isPreLob;
        if (isActive)
        {
            indicator.enabled = true;
            
            apexPoint = calculateApexPoint();
            // Time advances by 1/positionCount per point, so 10 points use t = 0, 0.1, up to 0.9.
            float time = 0.0f;
            Vector3 stopPosition = Vector3.zero;

            for (int i = 0; i < indicator.positionCount; i++)
            {
                // Vector3.zero serves as "not yet blocked". Once stopPosition is set, every later
                // point is placed on it.
                if (stopPosition == Vector3.zero)
                {
                    Vector3 desiredPosition = (1 - time) * (1 - time) * throwingHand.transform.position +
                                                     2 * (1 - time) * time * apexPoint +
                                                     time * time * crosshair.transform.position;

                    // From the third point on, casts up to 5 units from the new point back toward
                    // the previous one. A hit on the Environment layer fixes the stop at the
                    // previous point, although the new point is still written.
                    if(i - 1 > 0)
                    {
                        Vector3 direction = indicator.GetPosition(i - 1) - desiredPosition;
                        if (Physics.Raycast(desiredPosition, direction, 5, environment))
                        {
                            stopPosition = indicator.GetPosition(i - 1);
                        }
                    }

                    indicator.SetPosition(i, desiredPosition);
                    time += 1.0f / indicator.positionCount;
                }
                else
                {
                    indicator.SetPosition(i, stopPosition);
                }
            }
        }
        else
        {
            indicator.enabled = false;
        }
    }
}
