/*
 * Runs a pooled homing missile. OnEnable resets its physics and sets speed and turn strength from
 * the shared difficulty. Update ages the missile, lets it hit its owner after one second and spins
 * the visual. FixedUpdate keeps accelerating it and steers it toward the player while the player
 * is in sight. Collisions and triggers call Explode, which applies distance-scaled area damage
 * unless harmless is set, spawns the hit effect and deactivates the missile.
 */
using System.Collections.Generic;
using UnityEngine;

public class WpnEMissile : MonoBehaviour
{
    //Settings
    public GameObject missileComp;
    private float lifetime = 15f;
    /// <summary>
    /// Owner immunity comes from clearing owner in Update after this time; OnCollisionEnter only
    /// skips the owner while the field is set.
    /// </summary>
    private float ownerTime = 1f;       //Time where colliding with the owner doesn't trigger explosion
    private float flyStraightTime = 0.20f;

    private float lockIntervalMax = 2f;
    private float detectRange = 100f;

    private float speed0 = 4f;
    private float speed1 = 7f;
    private float turnStrength0 = 0.18f;
    private float turnStrength1 = 0.54f;

    private float dmg = 4f;
    private float explosionRadius = 10f;
    private float explosionForce = 150f;

    //Working
    private GameObject playerRef;
    private float t1;
    private float lockIntervalTime;
    private float speed;
    private float turnStrength;
    private Rigidbody rb;

    //Object detection
    private Collider[] aoeHitC = new Collider[100];   //Enemy colliders
    private List<GameObject> aoeHitO = new List<GameObject>();

    //Other
    public GameObject owner;

    private RaycastHit detectHit;       //raycast - player detection
    private int detectLayerMask;        //raycast - layer mask

    //Components
    public AudioSource asLock;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    void OnEnable()
    {
        // Without the shared controller there is no player or difficulty to read, so the missile
        // switches itself off at once.
        if (!SolarController.SharedInstance)
        {
            gameObject.SetActive(false);
            return;
        }

        playerRef = SolarController.SharedInstance.playerRef;

        //Physics
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        //Visual
        missileComp.transform.localRotation = Quaternion.Euler(0, 0, 0);

        //Variables
        detectLayerMask = (1 << LayerMask.NameToLayer("World")) | (1 << LayerMask.NameToLayer("Player"));
        t1 = 0f;
        lockIntervalTime = 0f;

        //Difficulty
        speed = Mathf.Lerp(speed0, speed1, SolarController.SharedInstance.difficulty);
        turnStrength = Mathf.Lerp(turnStrength0, turnStrength1, SolarController.SharedInstance.difficulty);
    }

    void Update()
    {
        //Lifetime - explode after max time
        t1 += Time.deltaTime;
        if (t1 >= lifetime)
        {
            Explode(true);
        }

        //After ownerTime, can collide with owner - to combine multiple attacks, less convoluted
        if (t1 >= ownerTime)
        {
            if (owner != null)
            {
                owner = null;
            }
        }

        //VISUAL - spin around forward axis
        missileComp.transform.RotateAround(transform.position, transform.forward, 250f * Time.deltaTime);
    }

    void FixedUpdate()
    {
        //Main acceleration
        rb.AddRelativeForce(0, 0, speed, ForceMode.VelocityChange);

        if (!playerRef) { return; }
        if (!playerRef.activeSelf) { return; }

        //After t1 > 0.20f, raycast for player and home to player - stops homing if player isn't detected, resumes if they are
        float dist = Vector3.Distance(playerRef.transform.position, transform.position);
        if (t1 > flyStraightTime)
        {
            if(dist < detectRange)
            {
                // The linecast stops at the first World or Player collider, so homing only happens
                // when nothing in the World layer stands between missile and player.
                if (Physics.Linecast(transform.position, playerRef.transform.position, out detectHit, detectLayerMask, QueryTriggerInteraction.Ignore))
                {
                    if (detectHit.collider.gameObject.CompareTag("Player"))
                    {
                        Vector3 dirToTarget = playerRef.transform.position - transform.position;
                        float angleToTarget = Vector3.Angle(transform.forward, dirToTarget);
                        Vector3 rotDirection = Vector3.Cross(transform.forward, dirToTarget);
                        // Torque acts about the axis perpendicular to the heading and the target
                        // direction, scaled by the angle in degrees. For example, a target 90° off
                        // with turn strength 0.36 gives a torque of 32.4.
                        rb.AddTorque(rotDirection.normalized * angleToTarget * turnStrength);

                        //Targeting audio
                        if (asLock != null)
                        {
                            if (t1 >= lockIntervalTime)
                            {
                                asLock.PlayOneShot(asLock.clip, asLock.volume);
                                // The beep interval shrinks as the player gets closer. At 50 of
                                // 100 units with a 0.5 s clip, the next beep comes 0.51 + (2 −
                                // 0.51) × 0.5 ≈ 1.26 s later.
                                lockIntervalTime = t1 + Mathf.Lerp(asLock.clip.length + 0.01f, lockIntervalMax, dist / detectRange);
                            }
                        }
                    }
                }
            }
        }
    }

    private void OnCollisionEnter(Collision col)
    {
        switch (col.gameObject.tag)
        {
            case ("Enemy"): //harmless - owner collides too quickly, gets dmgFactor 2, even though it shouldn't
                // After ownerTime, owner is null, so any Enemy contact explodes. Before then,
                // touching the owner does nothing and the missile flies on.
                if (owner != null)
                {
                    if (col.gameObject == owner)
                    {
                        break;
                    }
                }
                Explode(false);
                break;

            case ("Singularity"):
                // Contact with a Singularity removes the missile without dealing damage.
                Explode(true);
                break;

            default:
                Explode(false);
                break;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        switch (col.gameObject.tag)
        {
            // Player weapon triggers shoot the missile down with a full, damaging explosion.
            case ("WpnP"):
                Explode(false);
                break;
        }
    }

    public void Explode(bool harmless)
    {
        //Actual explosion
        if (!harmless)
        {
            int numHit = Physics.OverlapSphereNonAlloc(transform.position, explosionRadius, aoeHitC, ((1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Enemy"))), QueryTriggerInteraction.Ignore);
            aoeHitO.Clear();
            for (int a = 0; a < numHit; a++)
            {
                // An object is marked only after ApplyDmg accepts the hit, so its other colliders
                // are then ignored and it takes damage once per explosion.
                if (!aoeHitO.Contains(aoeHitC[a].gameObject))
                {
                    // Falloff is linear from each object's transform position. For example, an
                    // object 2.5 units away gets 1 − 2.5/10 = 0.75, which is 3 damage; a centre
                    // beyond 10 units gets 0.
                    float dmgFactor = Mathf.Clamp01(1f - (Vector3.Distance(aoeHitC[a].gameObject.transform.position, transform.position) / explosionRadius));

                    switch (aoeHitC[a].gameObject.tag)
                    {
                        case ("Player"):
                            Player pc = aoeHitC[a].gameObject.GetComponent<Player>();
                            if (pc.ApplyDmg(dmg * dmgFactor, true, false, 2, transform.position, 4f))
                            {
                                // AddExplosionForce applies its own distance falloff, while the
                                // blast impulse is scaled by dmgFactor directly.
                                pc.rb.AddExplosionForce(explosionForce, transform.position, explosionRadius, 0f, ForceMode.Impulse);
                                pc.DoBlastImpulse(transform.position, explosionForce * dmgFactor);
                                aoeHitO.Add(aoeHitC[a].gameObject);
                            };
                            break;

                        case ("Enemy"):
                            EMain htc = aoeHitC[a].gameObject.GetComponent<EMain>();
                            if (htc.ApplyDmg(dmg * dmgFactor, false, false, 2, true))
                            {
                                if (!htc.isSteadfast)
                                {
                                    htc.rb.AddExplosionForce(explosionForce, transform.position, explosionRadius, 0f, ForceMode.Impulse);
                                }
                                aoeHitO.Add(aoeHitC[a].gameObject);
                            };
                            break;
                    }
                }
            }
        }

        //Effect
        GameObject newGO = ObjectPooler.SharedInstance.GetPooledObject("FXWpnEHitL");
        if (newGO != null)
        {
            newGO.transform.position = transform.position;
            newGO.transform.rotation = transform.rotation;

            newGO.SetActive(true);
        }

        // Deactivation ends the missile on every path through Explode, harmless or not.
        gameObject.SetActive(false);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }
}
