/*
 * Enemy that wanders by pushing its rigidbody forward and applying a yaw torque that changes every
 * 3 to 5 seconds, while a visual rotator spins at 120 degrees per second. On enable it switches
 * itself off if a sphere of its world collider's radius overlaps the World layer at its position.
 */
using UnityEngine;

public class EVortex : MonoBehaviour
{
    private EMain eMain;

    private float movementSpeed = 70f;
    private float rotationSpeed = 7f;
    private float vortexRotatorSpeed = 120f;

    private float wanderTimer = 2f;
    private float wanderTimeMin = 3f;
    private float wanderTimeMax = 5f;
    private int wanderMoveMod = 1;
    private int wanderRotMod = 0;

    public GameObject rotator;
    public SphereCollider worldCol;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    private void OnEnable()
    {
        wanderTimer = 2f;
        wanderMoveMod = 1;
        wanderRotMod = 0;
        if (Physics.CheckSphere(this.transform.position, worldCol.radius, (1 << LayerMask.NameToLayer("World"))))
        {
            this.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        rotator.transform.RotateAround(rotator.transform.position, rotator.transform.up, vortexRotatorSpeed * Time.deltaTime);
    }

    private void FixedUpdate()
    {
        MovementWander();
    }

    private void MovementWander()
    {
        // After more than three seconds airborne, the enemy stops both turning and pushing.
        if (eMain.GetAirTime() > 3f)
        {
            return;
        }
        wanderTimer -= Time.fixedDeltaTime;
        if (wanderTimer <= 0)
        {
            wanderMoveMod = 1;
            // Random.Range with ints excludes the upper bound, so the turn factor is -1, 0 or 1.
            wanderRotMod = Random.Range(-1, 2);
            wanderTimer = Random.Range(wanderTimeMin, wanderTimeMax);
        }
        eMain.rb.AddRelativeTorque(0, (wanderRotMod * rotationSpeed), 0, ForceMode.VelocityChange);
        eMain.rb.AddRelativeForce(0, 0, (wanderMoveMod * movementSpeed), ForceMode.VelocityChange);
    }
}
