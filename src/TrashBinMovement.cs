/*
 * Knocks over a trash bin the first time any collider enters its trigger. It turns the parent away
 * from the intruder, fires the pushedOver animation, plays the trash-can sound and deals 10 damage
 * to its Health. Later entries do nothing.
 */
using CalviVex;
using UnityEngine;

public class TrashBinMovement : MonoBehaviour
{
    public float RotationMargin = 1f;
    public float TurnSpeed = 10f;
    public Transform parent;

    private Transform player;
    private Animator animator;

    public GameObject trashCan;
    public Vector3 originalPosition;
    public Quaternion originalRotation;

    private bool animationTriggered = false;
    private Health health;

    protected SoundEffect soundEffect = SoundEffect.TrashCan;

    private void Awake()
    {
        // Pose captured at load, before any knock-over rotation.
        originalPosition = transform.position;
        originalRotation = transform.rotation;
    }

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        health = GetComponent<Health>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (animationTriggered) return;

        animationTriggered = true;

        animator = GetComponent<Animator>();

        RotateAwayFrom(other.transform);

        if (animator == null)
        {
            Debug.Log("ANIMATOR NOT FOUND");
        }
        animator.SetTrigger("pushedOver");

        FindObjectOfType<GameSystemManager>().soundManager.PlaySoundEffect(soundEffect);

        
        health.Damage(10);
    }

    private void RotateAwayFrom(Transform other)
    {
        Vector3 colliderCenter = GetComponent<BoxCollider>().bounds.center;

        Vector3 otherPos = new Vector3(other.position.x, 0.0f, other.position.z);
        Vector3 trashPos = new Vector3(transform.position.x, 0.0f, transform.position.z);

        float angle = 0;

        // The angle comes from where the other collider sits on the ground plane. Example: with
        // the bin at (0,0,0) and the other at (5,0,-2), x is greater and z smaller, giving 180+45
        // = 225. The other at (-1,0,3) gives 45, and at (-1,0,-3) gives -45.
        if (otherPos.x > trashPos.x)
        {
            angle = 180;

            if (otherPos.z < trashPos.z)
            {
                angle += 45;
            }
            else
            {
                angle -= 45;
            }

        }
        else if (otherPos.z > trashPos.z)
        {
            angle += 45;
        }
        else
        {
            angle -= 45;
        }

        // The parent is rotated about world up through the box collider's center.
        parent.transform.RotateAround(colliderCenter, Vector3.up, angle);
    }
}
