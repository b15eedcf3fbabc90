/*
 * Moves an enemy that yaws toward the player and advances while it can see them, and wanders at
 * random when it cannot. It fires three-shot bursts of pooled bullets from each spawn when the
 * player is within 50 units and nearly straight ahead. FixedUpdate runs Movement first, then,
 * while the player is seen, overwrites the wander state. When sight is lost, the enemy therefore
 * starts with forward thrust and no spin for 2 s. Fire runs in LateUpdate and is driven by a timer
 * and a shot counter.
 */
using UnityEngine;

public class EDuo : MonoBehaviour
{
    private EMain eMain;

    private float movementSpeed = 15f;
    private float rotationSpeed = 5f;

    private float minMoveDist = 15f;
    private float fireDist = 50f;

    private int wanderMoveMod = 0;
    private int wanderDirMod = 0;
    private float wanderTimer = 2f;
    private float wanderTimeMin = 1f;
    private float wanderTimeMax = 3f;

    /// <summary>
    /// A burst is fireMax shots fireTime apart, followed by a firePause: shots at 0, 0.25 and 0.5
    /// s, then 2 s of silence.
    /// </summary>
    private int fireMax = 3;
    private int fireCount = 0;
    private float fireTime = 0.25f;
    private float firePause = 2f;
    private float fireTimer = 0f;

    public AudioSource asWpn;
    public Transform[] wpnSpawn = new Transform[2];

    /// <summary>
    /// Cast 15 units ahead (minMoveDist) against the Player and Enemy layers.
    /// </summary>
    private float blockRad = 2.5f;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    private void OnEnable()
    {
        wanderTimer = Random.Range(wanderTimeMin, wanderTimeMax);
        wanderMoveMod = 0;
        wanderDirMod = 0;

        // Clears any burst that was in progress when the object was disabled.
        fireCount = 0;
        fireTimer = 0f;
    }

    private void LateUpdate()
    {
        Fire();
    }

    private void FixedUpdate()
    {
        Movement();
        // Applied after Movement, so these values only matter once the player is out of sight.
        if (eMain.seePlayer)
        {
            // quicker free movement while looking to change direction quicker
            wanderTimer = 2f;
            wanderMoveMod = 1;
            wanderDirMod = 0;
        }
    }
    #region free movement and firing
    private void Movement()
    {
        // While air time exceeds 3 s, no torque or thrust is applied at all.
        if (eMain.GetAirTime() > 3f)
            return;

        if (eMain.seePlayer)
        {
            // player roughly above
            if (Vector3.Dot((eMain.playerRef.transform.position - transform.position).normalized, transform.up) > 0.5f)
                return;
            
            // Moving the player direction into local space, zeroing y and returning it to world
            // space keeps it in the forward-right plane, so the torque below only yaws.
            Vector3 rotTo = transform.InverseTransformDirection(eMain.playerRef.transform.position - transform.position);
            rotTo.y = 0;
            Vector3 rotToN = transform.TransformDirection(rotTo);

            // The cross product's length is distance times the sine of the angle. At 20 units it
            // passes 1 beyond about 3 degrees, so the clamped torque is usually at its full 5.
            Vector3 ret = Vector3.Cross(transform.forward, rotToN);
            eMain.rb.AddTorque(Vector3.ClampMagnitude(ret, 1f) * rotationSpeed, ForceMode.Acceleration); // 1 so it doesnt bounk when slowing down to stop

            // move forward unless blocked
            if (!eMain.CheckIfBlocked(transform.forward, blockRad, minMoveDist,
                (1 << LayerMask.NameToLayer("Player")) |
                (1 << LayerMask.NameToLayer("Enemy"))))
            {
                eMain.rb.AddRelativeForce(0f, 0f, movementSpeed, ForceMode.Acceleration);
            }
        }
        else if (!eMain.seePlayer)
        {
            #region get random wander
            wanderTimer -= Time.fixedDeltaTime;
            if (wanderTimer <= 0)
            {
                // Thrust is on or off and spin is -1, 0 or 1, re-rolled every 1–3 s.
                wanderMoveMod = Random.Range(0, 2);
                wanderDirMod = Random.Range(-1, 2); // -1 .. 1

                wanderTimer = Random.Range(wanderTimeMin, wanderTimeMax);
            }
            #endregion

            #region free wander
            // random spin
            if (wanderDirMod != 0)
            {
                eMain.rb.AddRelativeTorque(0f, wanderDirMod * rotationSpeed, 0f, ForceMode.Acceleration);
            }
            // move forward, random
            if (wanderMoveMod != 0)
            {
                if (!eMain.CheckIfBlocked(transform.forward, blockRad, minMoveDist,
                    (1 << LayerMask.NameToLayer("Player")) |
                    (1 << LayerMask.NameToLayer("Enemy"))))
                {
                    eMain.rb.AddRelativeForce(0f, 0f, wanderMoveMod * movementSpeed, ForceMode.Acceleration);
                }
            }
            #endregion
        }
    }

    // fire loop, to be called in late update
    private void Fire()
    {
        if (eMain.shield <= 0f)
            return;

        if(!eMain.playerRef.activeSelf)
            return;

        // The timer only counts down while positive, so it settles at or just below zero.
        if (fireTimer > 0f)
        {
            fireTimer -= Time.deltaTime;
        }
        // A burst arms only when idle, and only if the player is under 50 units away and within
        // about 26 degrees of forward (dot above 0.9).
        if (fireTimer <= 0f && fireCount <= 0)
        {
            if (Vector3.Distance(eMain.playerRef.transform.position, transform.position) < fireDist)
            {
                // enemy roughly in front
                if (Vector3.Dot((eMain.playerRef.transform.position - transform.position).normalized, transform.forward) > 0.9f)
                {
                    fireCount = fireMax;
                }
            }
        }

        // The first shot goes out in the same frame the burst is armed.
        if (fireCount > 0 && fireTimer <= 0f)
        {
            for (int i = 0; i < wpnSpawn.Length; i++)
            {
                GameObject wpnB = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");
                if (wpnB != null)
                {
                    wpnB.transform.position = wpnSpawn[i].transform.position;
                    wpnB.transform.rotation = wpnSpawn[i].transform.rotation;
                    wpnB.GetComponent<WpnEBullet>().owner = this.gameObject;
                    wpnB.SetActive(true);
                }
            }
            fireCount--;

            // After the third shot the count hits 0 and the 2 s pause applies; otherwise the next
            // shot waits 0.25 s.
            fireTimer = fireCount == 0 ? firePause : fireTime;
            // Plays even if the pool returned no bullets.
            asWpn.PlayOneShot(asWpn.clip, asWpn.volume);
        }
    }
    #endregion
}
