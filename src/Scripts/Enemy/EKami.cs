/*
 * Steers a grounded enemy toward the player or on a random wander, using accelerations on EMain's
 * rigidbody. FixedUpdate calls Movement, which does nothing once the enemy has been airborne for
 * more than 3 s. While EMain reports the player seen, it turns toward the player's direction
 * flattened onto its own ground plane and pushes forward unless another enemy blocks the way.
 * Otherwise it re-rolls random turn and move choices on a timer. Update spins the crystal rotator
 * fast only on steps where the chase push was applied.
 */
using UnityEngine;

public class EKami : MonoBehaviour
{
    private EMain eMain;

    // Movement tuning
    private float movementSpeedWander = 40f;
    private float rotationSpeedWander = 3f;
    private float movementSpeedFollow = 50f;
    private float rotationSpeedFollow = 8f;

    // Wander
    private float wanderTimer = 2f;
    private float wanderTimeMin = 1f;
    private float wanderTimeMax = 3f;
    private int wanderMoveMod = 0;
    private int wanderDirMod = 0;

    // Blocking probe
    private float blockRad = 3.5f, blockLen = 9f;

    // FX rotator
    public GameObject crystalRotator;
    private float crystalRotatorSpeed0 = 90f;
    private float crystalRotatorSpeed1 = 540f;
    private bool crystalRotateFast = false;

    void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    void OnEnable()
    {
        wanderTimer = Random.Range(wanderTimeMin, wanderTimeMax);
        wanderMoveMod = 0;
        wanderDirMod = 0;
    }

    void Update()
    {
        crystalRotator.transform.RotateAround(
            crystalRotator.transform.position,
            crystalRotator.transform.right,
            (crystalRotateFast ? crystalRotatorSpeed1 : crystalRotatorSpeed0) * Time.deltaTime
        );
    }

    void FixedUpdate()
    {
        Movement();

        if (eMain.seePlayer)
        {
            // While the player is seen, the wander state is primed every step, so after sight is
            // lost the enemy drives straight ahead for 2 s before re-rolling.
            wanderTimer = 2f;
            wanderMoveMod = 1;
            wanderDirMod = 0;
        }
    }

    // ---------------- Movement ----------------
    private void Movement()
    {
        // Cleared every step and set again only when a chase push is applied.
        crystalRotateFast = false;
        // After more than 3 s airborne, Movement applies no torque or force at all.
        if (eMain.GetAirTime() > 3f) return;

        // Chase
        if (eMain.seePlayer)
        {
            // Ignore if player is above the ground plane (roughly)
            if (Vector3.Dot((eMain.playerRef.transform.position - transform.position).normalized, transform.up) > 0.5f) return;

            // Plane-projected vector to player
            Vector3 playerLocalDir = transform.InverseTransformDirection(eMain.playerRef.transform.position - transform.position);
            // Dropping the local y component flattens the direction onto the plane perpendicular
            // to transform.up.
            playerLocalDir.y = 0f;
            Vector3 projectedDir = transform.TransformDirection(playerLocalDir);
            // The cross product gives the turn axis. Its length is the flattened distance times
            // the sine of the angle, so clamping it to 1 keeps far targets from producing larger
            // torque.
            Vector3 playerLookCross = Vector3.Cross(transform.forward, projectedDir);

            eMain.rb.AddTorque(Vector3.ClampMagnitude(playerLookCross, 1f) * rotationSpeedFollow, ForceMode.Acceleration);

            // Another enemy ahead stops the push but not the turning.
            if (!eMain.CheckIfBlocked(transform.forward, blockRad, blockLen, 1 << LayerMask.NameToLayer("Enemy")))
            {
                eMain.rb.AddRelativeForce(0f, 0f, movementSpeedFollow, ForceMode.Acceleration);
                crystalRotateFast = true;
            }
        }
        // Wander
        else if (!eMain.seePlayer)
        {
            wanderTimer -= Time.fixedDeltaTime;
            if (wanderTimer <= 0f)
            {
                // The integer Random.Range excludes its maximum, so move is 0 or 1 and turn is -1,
                // 0 or 1.
                wanderMoveMod = Random.Range(0, 2);   // 0 or 1
                wanderDirMod = Random.Range(-1, 2);   // -1,0,1
                wanderTimer = Random.Range(wanderTimeMin, wanderTimeMax);
            }

            if (wanderDirMod != 0)
                eMain.rb.AddRelativeTorque(0f, wanderDirMod * rotationSpeedWander, 0f, ForceMode.Acceleration);

            // The blocking check runs only when the wander roll chose to move.
            if (wanderMoveMod != 0 &&
                !eMain.CheckIfBlocked(transform.forward, blockRad, blockLen, 1 << LayerMask.NameToLayer("Enemy")))
            {
                eMain.rb.AddRelativeForce(0f, 0f, wanderMoveMod * movementSpeedWander, ForceMode.Acceleration);
            }
        }
    }
}
