/*
 * Pulls players and enemies toward a shield point on every physics step, and knocks back or turns
 * away whatever enters its trigger. FixedUpdate first ticks the ding cooldown and then runs the
 * pull. The pull gathers candidates in a sphere around gravityShieldTrans and keeps each one only
 * if it lies in front of this object's forward axis and is the first thing a ray from the shield
 * hits. Each kept target has its gravity reduced and gets an acceleration toward the shield that
 * weakens with distance. OnTriggerEnter damages and shoves enemies and players, and reflects
 * tagged projectiles, with all deflections sharing one ding cooldown.
 */
using UnityEngine;

public class EExGravShield : MonoBehaviour
{
    private EMain eMain;
    public Transform gravityShieldTrans;

    private float gravityFieldRad = 50f;
    private float gravityFieldForce = 150f;
    private float shieldDmg = 5f;
    private float shieldForce = 300f;

    private RaycastHit hit;
    /// <summary>
    /// Fixed buffer of 100, so OverlapSphereNonAlloc reports at most 100 colliders per step and
    /// drops the rest.
    /// </summary>
    private Collider[] pullHitC = new Collider[100];
    /// <summary>
    /// Objects already pulled in the current step, so a target with several colliders inside the
    /// sphere is pulled only once.
    /// </summary>
    private System.Collections.Generic.List<GameObject> pullHitO = new System.Collections.Generic.List<GameObject>();
    /// <summary>
    /// pullLayerMask picks the targets, and pullTestLayerMask adds World so that terrain between
    /// shield and target blocks the pull ray.
    /// </summary>
    private int pullLayerMask, pullTestLayerMask;

    // bounce FX
    public AudioSource asBounce;
    public AudioClip[] acBounce;        // [0]=ding, [1]=impact
    /// <summary>
    /// While this is above zero, deflected projectiles still turn but play no ding.
    /// </summary>
    private float bounce0Timer = 0f;    // simple cooldown for the ding

    void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    void OnEnable()
    {
        // The masks are built in OnEnable, which runs before the first FixedUpdate that uses them.
        pullLayerMask = (1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Enemy"));
        pullTestLayerMask = (1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("World"));
        bounce0Timer = 0f;
    }

    void FixedUpdate()
    {
        if (bounce0Timer > 0f) bounce0Timer -= Time.fixedDeltaTime;
        GravityFieldPull();
    }

    // ------------------------- FIELD PULL -------------------------
    private void GravityFieldPull()
    {
        // Only the first hitCount entries are valid, and later slots may still hold colliders from
        // earlier steps.
        int hitCount = Physics.OverlapSphereNonAlloc(
            gravityShieldTrans.position,
            gravityFieldRad,
            pullHitC,
            pullLayerMask,
            QueryTriggerInteraction.Ignore
        );

        pullHitO.Clear();

        for (int i = 0; i < hitCount; ++i)
        {
            Vector3 toTarget = (pullHitC[i].gameObject.transform.position - gravityShieldTrans.position).normalized;
            // The test uses this object's forward, not the shield transform's. A dot of zero
            // (exactly side-on) still passes, so the kept half-space includes its edge.
            float face = Vector3.Dot(toTarget, transform.forward);
            if (face < 0f) continue;
            if (pullHitO.Contains(pullHitC[i].gameObject)) continue;

            // The ray has to reach this exact collider first. If a World collider or another
            // player or enemy collider comes first, or the ray misses, the target gets no pull
            // this step.
            if (Physics.Raycast(
                gravityShieldTrans.position,
                pullHitC[i].gameObject.transform.position - gravityShieldTrans.position,
                out hit,
                gravityFieldRad,
                pullTestLayerMask,
                QueryTriggerInteraction.Ignore))
            {
                if (hit.collider != pullHitC[i]) continue;

                // Force falls linearly from full at the centre to a third at the rim. For example,
                // at 25 of 50 units, Lerp(150, 49.5, 0.5) gives 99.75.
                float forceTemp = Mathf.Lerp(
                    gravityFieldForce,
                    gravityFieldForce * 0.33f,
                    Vector3.Distance(pullHitC[i].gameObject.transform.position, gravityShieldTrans.position) / gravityFieldRad
                );

                // Only the Player and Enemy tags are acted on, and colliders with any other tag
                // are neither pulled nor recorded.
                switch (pullHitC[i].gameObject.tag)
                {
                    case "Player":
                        {
                            Player player = pullHitC[i].gameObject.GetComponent<Player>();
                            // Called on every physics step while the player stays in the field.
                            // Unlike the enemy branch below, it has no null check on gravBody.
                            player.gravBody.ReduceGravity(-50f);
                            // ForceMode.Acceleration ignores mass, so every target at the same
                            // distance gets the same acceleration.
                            player.rb.AddForce(
                                (gravityShieldTrans.position - pullHitC[i].gameObject.transform.position).normalized * forceTemp,
                                ForceMode.Acceleration
                            );
                            pullHitO.Add(pullHitC[i].gameObject);
                            break;
                        }

                    case "Enemy":
                        {
                            EMain enemy = pullHitC[i].gameObject.GetComponent<EMain>();
                            if (enemy.gravBody != null)
                                enemy.gravBody.ReduceGravity(-50f);
                            enemy.rb.AddForce(
                                (gravityShieldTrans.position - pullHitC[i].gameObject.transform.position).normalized * forceTemp,
                                ForceMode.Acceleration
                            );
                            pullHitO.Add(pullHitC[i].gameObject);
                            break;
                        }
                }
            }
        }
    }

    // ------------------------- COLLISION + BOUNCE -------------------------
    void OnTriggerEnter(Collider col)
    {
        switch (col.gameObject.tag)
        {
            case "Enemy":
                {
                    EMain enemyMain = col.gameObject.GetComponent<EMain>();
                    // Damage uses the 0.05 s invincibility window and is not counted as a player
                    // hit. Kill mode 2 gives the delayed explosion.
                    enemyMain.ApplyDmg(shieldDmg, true, false, 2);
                    // With radius 0, the full force applies at any distance. An impulse of
                    // shieldForce times mass gives every enemy the same 300-unit velocity change
                    // away from the shield.
                    enemyMain.rb.AddExplosionForce(
                        shieldForce * enemyMain.rb.mass,
                        gravityShieldTrans.position, 0f, 0f, ForceMode.Impulse
                    );
                    asBounce.pitch = Random.Range(0.9f, 1.2f);
                    asBounce.PlayOneShot(acBounce[0], asBounce.volume);
                    // The enemy's own crash clip plays through the shield's source, at the
                    // shield's volume.
                    asBounce.PlayOneShot(enemyMain.asCrash.clip, asBounce.volume);
                    break;
                }
            case "Player":
                {
                    Player playerMain = col.gameObject.GetComponent<Player>();
                    playerMain.ApplyDmg(shieldDmg, true, true, 2, gravityShieldTrans.position, 5f);
                    playerMain.rb.AddExplosionForce(
                        shieldForce * playerMain.rb.mass,
                        gravityShieldTrans.position, 0f, 0f, ForceMode.Impulse
                    );
                    playerMain.asCrash.pitch = Random.Range(0.9f, 1.2f);
                    // The player's impact sounds play through the player's source at pitch
                    // 0.9–1.2, but at the shield source's volume.
                    playerMain.asCrash.PlayOneShot(acBounce[0], asBounce.volume);
                    playerMain.asCrash.PlayOneShot(acBounce[1], asBounce.volume);
                    break;
                }
            case "WpnP":
                {
                    // The component is looked up by its name string, and Unity's implicit bool
                    // makes a missing component count as false.
                    if (col.gameObject.GetComponent("WpnPBullet"))
                    {
                        // Reflects the bullet's heading across the plane whose normal is the
                        // shield's forward. For example, heading (0,0,1) against normal (0,0,-1)
                        // becomes (0,0,-1).
                        col.gameObject.transform.rotation = Quaternion.LookRotation(
                            Vector3.Reflect(col.gameObject.transform.forward, gravityShieldTrans.forward)
                        );
                        // The 0.15 s cooldown means a burst of deflections plays one ding, at half
                        // volume and higher pitch, while each bullet is still turned.
                        if (bounce0Timer <= 0f)
                        {
                            bounce0Timer = 0.15f;
                            asBounce.pitch = Random.Range(1f, 1.4f);
                            asBounce.PlayOneShot(acBounce[0], asBounce.volume / 2f);
                        }
                    }
                    break;
                }
            case "WpnE":
                {
                    // Three enemy projectile types are deflected, and any other WpnE object passes
                    // through untouched.
                    if (col.gameObject.GetComponent("WpnEBullet") ||
                        col.gameObject.GetComponent("WpnEFireball") ||
                        col.gameObject.GetComponent("WpnEMissile"))
                    {
                        col.gameObject.transform.rotation = Quaternion.LookRotation(
                            Vector3.Reflect(col.gameObject.transform.forward, gravityShieldTrans.forward)
                        );
                        if (bounce0Timer <= 0f)
                        {
                            bounce0Timer = 0.15f;
                            asBounce.pitch = Random.Range(1f, 1.4f);
                            asBounce.PlayOneShot(acBounce[0], asBounce.volume / 2f);
                        }
                    }
                    break;
                }
        }
    }
}
