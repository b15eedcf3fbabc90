/*
 * Shared enemy core that other enemy scripts read and call. On enable it binds to
 * SolarController.SharedInstance, disabling itself if there is none, then copies the player
 * references and resets health, timers and detection. FixedUpdate tracks air and grounded time
 * from GravityBody, re-checks line of sight to the player on a random timer, and pulls the enemy
 * back toward the origin once it is past solarSize + 20. ApplyDmg is the entry point for damage,
 * and a shield reaching zero starts KillEnemy. KillEnemy plays a pooled explosion, drops pickups
 * for player kills, reports to SolarController and deactivates the object for reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EMain : MonoBehaviour
{
    public Rigidbody rb;
    /// <summary>
    /// Applied as the rigidbody's centre of mass in Awake.
    /// </summary>
    public Vector3 com = Vector3.zero;
    public GravityBody gravBody;
    public SolarController sc;
    public GameObject playerRef;
    public Player playerScriptRef;

    public string enemyType;
    public int scoreReward;
    /// <summary>
    /// shield is the current health and is restored to shieldStart in InitEnemy.
    /// </summary>
    public float shield, shieldStart;
    public float colDmg, colForce;
    public AudioSource asCrash;

    /// <summary>
    /// Set to 0.05 s by a damage call that opts in, and counted down in FixedUpdate.
    /// </summary>
    private float invincibilityFrameTimer = 0f;
    public bool isSteadfast;
    public bool isPopcorn;
    public EFXHitFlash hitFX;
    public string FXExplStr;
    public float FXExplSeqDelay;
    
    /// <summary>
    /// Starts at 99 so that GetAirTime reads as long airborne until the first grounded physics
    /// step.
    /// </summary>
    private float airTime = 99f;
    /// <summary>
    /// Continuous grounded time, reset to zero on any airborne step.
    /// </summary>
    private float worldTime = 0f;

    // detection
    public bool doDetectPlayer;
    public bool doDetectPlayerAir;
    public bool doDetectPlayerByHit;
    public bool seePlayer, seePlayerAir;
    /// <summary>
    /// Local offset added to the ray origin for line-of-sight checks, while range is still measured
    /// from transform.position.
    /// </summary>
    public Vector3 detectPlayerOriginOffset;

    public float detectTimeMin = 1f;
    public float detectTimeMax = 2f;
    public float detectTimePlayerHit = 3f;
    /// <summary>
    /// Random wait before the next line-of-sight check, or detectTimePlayerHit after a forced
    /// sighting.
    /// </summary>
    private float detectTimer;
    public float detectRange = 150f;
    public float detectRangeAir = 250f;

    // layer masks / raycast temp
    private int detectLayerMask;
    private RaycastHit blockHit;
    private RaycastHit detectHit;

    // misc internal
    private GameObject explodeFX;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        rb.centerOfMass = com;
        gravBody = GetComponent<GravityBody>();
    }

    void Start()
    {
        // On first activation OnEnable has already run InitEnemy, so this second call re-rolls
        // detectTimer and zeroes velocity again.
        InitEnemy();
    }

    void OnEnable()
    {
        // Make sure we always have a valid SolarController reference
        if (sc == null) sc = SolarController.SharedInstance;

        // If there’s still no controller in the scene, stay off
        if (sc == null)
        {
            // With no controller the enemy deactivates itself, and InitEnemy is skipped.
            gameObject.SetActive(false);
            return;
        }

        // Cache shortcuts
        playerRef = sc.playerRef;
        playerScriptRef = sc.playerScriptRef;
        // Clears any explosion object still referenced from an earlier kill.
        explodeFX = null;

        InitEnemy();
    }

    private void InitEnemy()
    {
        detectLayerMask = (1 << LayerMask.NameToLayer("World")) |
                          (1 << LayerMask.NameToLayer("Player"));

        // Pooled enemies come back with leftover motion, so it is cleared here.
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        shield = shieldStart;
        invincibilityFrameTimer = 0f;

        airTime = 99f;
        worldTime = 0f;

        // Randomised so enemies activated together do not all check line of sight on the same
        // step.
        detectTimer = UnityEngine.Random.Range(detectTimeMin, detectTimeMax);
        seePlayer = false;
        seePlayerAir = false;
    }

    public void RegisterEnemySpawn()
    {
        if (sc == null) sc = SolarController.SharedInstance;
        // Popcorn enemies are never registered as spawns.
        if (sc == null || isPopcorn) return;
        sc.RegisterEnemySpawn();
    }


    void Update()
    {
        // If player reference exists but is not active, treat as “gone”
        if (!playerRef.activeSelf)
        {
            // Sight flags are dropped every frame the player is inactive, without waiting for the
            // detection timer.
            seePlayer = false;
            seePlayerAir = false;
        }

        // Drain remaining enemies once the kill goal is reached
        if (sc != null && sc.gameMode == 1 && sc.numEnemiesKilled >= sc.GetCurSolar().killGoal)
        {
            // Drains shieldStart / 0.75 per second, so a full shield empties in 0.75 s. This
            // damage uses no invincibility frame and no flash, is not a player hit, and ends in a
            // delayed explosion.
            ApplyDmg(shieldStart / 0.75f * Time.deltaTime, false, false, 2, false);
        }
    }

    void FixedUpdate()
    {
        if (invincibilityFrameTimer > 0f) invincibilityFrameTimer -= Time.fixedDeltaTime;

        // Update time since grounded / world-locked
        if (gravBody.isGrounded)
        {
            airTime = 0f;
            // Grounded time accumulates only over consecutive grounded steps.
            worldTime += Time.fixedDeltaTime;
        }
        else
        {
            airTime += Time.fixedDeltaTime;
            worldTime = 0f;
        }

        DetectPlayer();

        // Hard leash around solar sphere (if available)
        if (sc && Vector3.Distance(Vector3.zero, transform.position) >= sc.solarSize + 20f)
        {
            // A spring-like pull of 4 units/s² per unit beyond the leash. For example, 10 units
            // past it gives 40 toward the origin.
            rb.AddForce(
                (Vector3.zero - transform.position).normalized *
                ((Vector3.Distance(Vector3.zero, transform.position) - (sc.solarSize + 20f)) * 4f),
                ForceMode.Acceleration
            );
        }
    }

    // ---------------------------------------------------------
    // Damage & Death
    // ---------------------------------------------------------
    // isPlayerHit: whether the bullet is fired by player
    //
    // killSeqMode:
    // 0 or less = no explosion; 
    // 1 = explosion right away; 
    // 2 = explosion after a short delay;
    public bool ApplyDmg(float dmg, bool doInvincibilityFrame, bool isPlayerHit, int killSeqMode, bool doHitFX = true)
    {
        // Damage to a dead enemy is ignored and returns false, which keeps KillEnemy from starting
        // twice.
        if (shield <= 0f) return false;

        // This runs before the invincibility check, so a player hit still alerts the enemy even
        // when the damage is blocked.
        if (isPlayerHit && doDetectPlayerByHit)
            DetectPlayerByHit();

        if (doInvincibilityFrame)
        {
            // Returns false while invincible, and collision callers use that result to skip
            // knockback and sound.
            if (invincibilityFrameTimer > 0f) return false;
            invincibilityFrameTimer = 0.05f;
        }

        shield -= dmg;

        // The returned true is immediate, while the death sequence plays out over later frames.
        if (shield <= 0f)
            StartCoroutine(KillEnemy(killSeqMode, isPlayerHit));

        // Flashes only while the enemy is still alive. For example, a shield of 30 out of 120
        // passes 0.25.
        if (doHitFX && shield > 0 && hitFX != null) 
        {
            hitFX.DoHit(Mathf.InverseLerp(0, shieldStart, shield));
        }

        return true;
    }

    public float GetAirTime() => airTime;
    public float GetWorldTime() => worldTime;

    public bool CheckIfBlocked(Vector3 dir, float rad, float len, int blockLayerMask)
    {
        // True if a sphere of radius rad swept len units along dir from the centre touches the
        // mask. The hit details go into blockHit and are not read elsewhere.
        return Physics.SphereCast(
            transform.position,
            rad,
            dir,
            out blockHit,
            len,
            blockLayerMask,
            QueryTriggerInteraction.Ignore
        );
    }

    private void DetectPlayer()
    {
        // If player gone / inactive, immediately clear flags and bail
        if (!playerRef.activeSelf || (!doDetectPlayer && !doDetectPlayerAir))
        {
            seePlayer = false;
            seePlayerAir = false;
            return;
        }

        // Timer gating: only re-check line-of-sight periodically
        detectTimer -= Time.fixedDeltaTime;
            if (detectTimer > 0f) return;
        detectTimer = UnityEngine.Random.Range(detectTimeMin, detectTimeMax);

        if (doDetectPlayer)
        {
            // Each flag is cleared before its check, so losing sight turns it off at the next
            // check.
            seePlayer = false;

            // The ray uses World and Player layers and must hit a Player-tagged collider first, so
            // terrain in between hides the player.
            if (Vector3.Distance(playerRef.transform.position, transform.position) <= detectRange &&
                Physics.Raycast(transform.position + detectPlayerOriginOffset,
                    playerRef.transform.position - (transform.position + detectPlayerOriginOffset),
                    out detectHit, detectRange, detectLayerMask, QueryTriggerInteraction.Ignore))
            {
                if (detectHit.collider.gameObject.CompareTag("Player"))
                    seePlayer = true;
            }
        }

        if (doDetectPlayerAir)
        {
            seePlayerAir = false;

            // Air detection also requires the player to have been airborne for more than 4 s, and
            // it uses the longer air range.
            if (playerScriptRef.airTime > 4f &&
                Vector3.Distance(playerRef.transform.position, transform.position) <= detectRangeAir &&
                Physics.Raycast(transform.position + detectPlayerOriginOffset,
                    playerRef.transform.position - (transform.position + detectPlayerOriginOffset),
                    out detectHit, detectRangeAir, detectLayerMask, QueryTriggerInteraction.Ignore))
            {
                if (detectHit.collider.gameObject.CompareTag("Player"))
                    seePlayerAir = true;
            }
        }
    }

    public void DetectPlayerByHit()
    {
        // If not detecting player or player inactive, do nothing / clear
        if (!playerRef.activeSelf || !doDetectPlayer)
        {
            seePlayer = false;
            return;
        }

        // The forced sighting lasts at least 3 s before a line-of-sight check can clear it.
        seePlayer = true;
        detectTimer = detectTimePlayerHit;
    }


    void OnCollisionEnter(Collision col)
    {
        switch (col.gameObject.tag)
        {
            case "Singularity":
                // Infinite damage kills any living enemy at once, and mode 1 explodes without
                // delay.
                ApplyDmg(Mathf.Infinity, false, false, 1);
                break;

            case "Enemy":
                {
                    EMain bro = col.gameObject.GetComponent<EMain>();
                    asCrash.pitch = Random.Range(0.85f, 1.15f);

                    var fxCol = ObjectPooler.SharedInstance.GetPooledObject("FXObj2ObjCol");
                    if (fxCol != null)
                    {
                        fxCol.transform.position = col.transform.position;
                        fxCol.transform.LookAt(transform, transform.up);
                        fxCol.SetActive(true);
                    }

                    // Two steadfast enemies both die on contact, since each runs this handler.
                    if (isSteadfast && bro.isSteadfast)
                    {
                        ApplyDmg(Mathf.Infinity, false, false, 1);
                        asCrash.PlayOneShot(asCrash.clip, asCrash.volume);
                    }
                    else if (isPopcorn)
                    {
                        // Popcorn dies on contact with any enemy and is knocked away by the other
                        // enemy's colForce.
                        ApplyDmg(Mathf.Infinity, false, false, 2);
                        asCrash.PlayOneShot(asCrash.clip, asCrash.volume);
                        rb.AddExplosionForce(bro.colForce, col.gameObject.transform.position, 0f, 0f, ForceMode.Impulse);
                    }
                    else if (!isPopcorn && bro.isPopcorn)
                    {
                        // no-op
                    }
                    else if (ApplyDmg(bro.colDmg, true, false, 2) && !isSteadfast)
                    {
                        // Reached only when the damage landed and this enemy is not steadfast.
                        // Steadfast enemies still take colDmg but get no sound or knockback here.
                        asCrash.PlayOneShot(asCrash.clip, asCrash.volume);
                        rb.AddExplosionForce(bro.colForce, col.gameObject.transform.position, 0f, 0f, ForceMode.Impulse);
                    }
                    break;
                }

            case "Player":
                {
                    asCrash.pitch = Random.Range(0.85f, 1.15f);

                    var fxCol = ObjectPooler.SharedInstance.GetPooledObject("FXObj2ObjCol");
                    if (fxCol != null)
                    {
                        fxCol.transform.position = col.transform.position;
                        fxCol.transform.LookAt(transform, transform.up);
                        fxCol.SetActive(true);
                    }

                    // Player contact always forces a sighting when doDetectPlayer is on, whatever
                    // doDetectPlayerByHit says.
                    DetectPlayerByHit();

                    if (isPopcorn)
                    {
                        ApplyDmg(Mathf.Infinity, false, false, 2);
                        asCrash.PlayOneShot(asCrash.clip, asCrash.volume);
                        rb.AddExplosionForce(playerScriptRef.colForce, col.gameObject.transform.position, 0f, 0f, ForceMode.Impulse);
                    }
                    else if (ApplyDmg(playerScriptRef.colDmg, true, true, 2))
                    {
                        // Soft enemies can get launched by player dash
                        if (!isSteadfast || playerScriptRef.isBoosting)
                            rb.AddExplosionForce(playerScriptRef.colForce, col.gameObject.transform.position, 0f, 0f, ForceMode.Impulse);

                        asCrash.PlayOneShot(asCrash.clip, asCrash.volume);
                    }
                    break;
                }
        }
    }

    // ---------------------------------------------------------
    // Kill sequence / death logic
    // ---------------------------------------------------------
    private IEnumerator KillEnemy(int killSeqMode, bool isPlayerHit)
    {
        // Normalises a negative or infinite shield, and keeps ApplyDmg returning early for the
        // rest of the sequence.
        shield = 0f;

        // Mode 2 waits 0.2–0.3 s before the explosion, while mode 0 skips straight to reporting.
        if (killSeqMode == 2)
            yield return new WaitForSeconds(Random.Range(0.2f, 0.3f));

        if (killSeqMode > 0)
        {
            explodeFX = ObjectPooler.SharedInstance.GetPooledObject(FXExplStr);
            if (explodeFX != null)
            {
                // The effect is parented so it follows the enemy during FXExplSeqDelay, then
                // unparented so it survives this object being deactivated.
                explodeFX.transform.SetParent(transform, false);
                explodeFX.transform.position = transform.position;
                explodeFX.transform.rotation = transform.rotation;
                explodeFX.SetActive(true);
                explodeFX.GetComponent<ParticleSystem>().Play();

                // If the pool returns no effect, this wait is skipped.
                yield return new WaitForSeconds(FXExplSeqDelay);

                explodeFX.transform.SetParent(null);
                explodeFX = null;
            }

            // Pickups and score twinkles appear only for kills credited to the player.
            if (isPlayerHit)
            {
                // Power-up item drop if not popcorn
                if (!isPopcorn)
                {
                    GameObject powerup = ObjectPooler.SharedInstance.GetPooledObject("PowL");
                    if (powerup != null)
                    {
                        powerup.transform.position = transform.position;
                        powerup.transform.rotation = transform.rotation;
                        // The power-up inherits the enemy's velocity at death.
                        powerup.GetComponent<Rigidbody>().velocity = rb.velocity;
                        powerup.SetActive(true);
                    }
                }

                // Score feedback: spawn some small “twinkles” for reward
                float comboBonus = 1f;
                if (sc != null) comboBonus = sc.scoreCombo;

                // For example, scoreReward 500 with combo 2 gives 1000/300 = 3.33, rounded up to 4
                // twinkles. Any positive reward yields at least one.
                int score = (int)Mathf.Ceil(scoreReward * comboBonus / 300f);
                for (int i = 0; i < score; i++)
                {
                    GameObject scoreObj = ObjectPooler.SharedInstance.GetPooledObject("PowS");
                    if (scoreObj != null)
                    {
                        scoreObj.transform.position = transform.position;
                        scoreObj.SetActive(true);
                    }
                }
            }
        }

        // Ask SolarController to update score / stats
        if (sc != null)
        {
            // Reported for every kill mode, including mode 0, which has no explosion.
            sc.RegisterEnemyDestroyed(isPlayerHit, isPopcorn, scoreReward);
        }

        // Done, pool object off
        gameObject.SetActive(false);
    }
}
