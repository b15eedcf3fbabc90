/*
 * Spawns a rare pickup that grants a bomb, invulnerability or a full shield. It then fades the
 * pickup in, pulls it toward the player and applies it on contact. OnEnable deactivates the object
 * when there is no SolarController or no active player. Otherwise it restarts the timer and lets
 * CreatePowerup roll a type, which may also deactivate it. Update runs lifetime, scaling and
 * proximity collection, and FixedUpdate steers the body. Both share lifeTimer and the player
 * references, and both wait out the first second of life.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowL : MonoBehaviour
{
    /// <summary>
    /// Powerup types:
    /// 0 - bomb
    /// 1 - invul
    /// 2 - shield
    /// </summary>
    public int type = -1;

    private Rigidbody rb;
    private GravityBody gravBody;
    private GameObject playerRef;
    private Player playerScriptRef;

    public GameObject[] powT = new GameObject[3];
    public GameObject[] rotator = new GameObject[2];
    public ParticleSystem ps;

    /// <summary>
    /// Per-type roll thresholds rather than shares: a type is eligible when the single Random.value
    /// roll is at or below its entry, so at most 8% of spawns yield anything.
    /// </summary>
    private float[] powWeight = { 0.08f, 0.03f, 0.06f };
    /// <summary>
    /// lifeTimer counts down from 16 each frame; its last second, at or below 1, is the shrink-out
    /// phase.
    /// </summary>
    private float lifeTimer = 16f, lifeTime = 16f;
    private float powScale = 0f;
    private float collectDist = 2f;
    private float homingDist = 16f;
    private float homingSpeed = 4f;

    private bool isCollected = false;

    private List<int> validPow = new List<int>();
    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        gravBody = GetComponent<GravityBody>();
    }

    private void OnEnable()
    {
        isCollected = false;
        powScale = 0f;
        if (!SolarController.SharedInstance)
        {
            gameObject.SetActive(false);
            return;
        }

        playerRef = SolarController.SharedInstance.playerRef;
        playerScriptRef = SolarController.SharedInstance.playerScriptRef;

        if (!playerRef.activeSelf)
        {
            gameObject.SetActive(false);
            return;
        }

        // Deactivation leaves the old timer in place, so each activation restarts the full life
        // here.
        lifeTimer = lifeTime;
        ps.Play();
        rotator[0].transform.rotation = transform.rotation;
        rotator[1].transform.rotation = transform.rotation;

        CreatePowerup();
    }

    private void Update()
    {
        lifeTimer -= Time.deltaTime;

        if (lifeTimer <= 1)
        {
            if (powScale > 0)
            {
                // Shrinks at 1 per second, so a full-size pickup vanishes over its final second,
                // or at 5 per second once collected, reaching zero in 0.2 seconds.
                powScale -= Time.deltaTime * (isCollected ? 5 : 1);

                if (powScale < 0f)
                {
                    powScale = 0f;
                }

                transform.localScale = new Vector3(powScale, powScale, powScale);
            }

            if (ps.isPlaying)
            {
                ps.Stop();
            }
        }
        else
        {
            if (powScale < 1)
            {
                // Grows at 2 per second, so a new pickup reaches full size after half a second.
                powScale += Time.deltaTime * 2;

                if (powScale > 1f)
                {
                    powScale = 1f;
                }

                transform.localScale = new Vector3(powScale, powScale, powScale);
            }
        }

        if (lifeTimer <= 0)
        {
            gameObject.SetActive(false);
            return;
        }

        rotator[0].transform.RotateAround(transform.position, transform.up, 180 * Time.deltaTime);
        rotator[1].transform.RotateAround(transform.position, transform.up, -180 * Time.deltaTime);

        // Collection needs one second of life spent (lifeTimer at or below 15) and the player
        // within 2 units; isCollected keeps the effect from being applied twice.
        if (!isCollected && playerRef.activeSelf && lifeTimer <= lifeTime - 1f)
        {
            if (Vector3.Distance(transform.position, playerRef.transform.position) <= collectDist)
            {
                CollectPowerup();
            }
        }
    }

    private void FixedUpdate()
    {
        HomeInPowerup();
    }

    private void HomeInPowerup()
    {
        if (playerRef.activeSelf && lifeTimer <= lifeTime - 1f)
        {
            // Applies a velocity change of 4 toward the player every physics step while the player
            // is within 16 units and could use the powerup, or unconditionally once collected so
            // it keeps following during the shrink-out.
            if ((Vector3.Distance(transform.position, playerRef.transform.position) <= homingDist && CanCollectPowerup()) || isCollected)
            {
                gravBody.SuspendGravity(1f);
                rb.AddForce((playerRef.transform.position - transform.position).normalized * homingSpeed, ForceMode.VelocityChange);
            }
        }
    }

    private void CreatePowerup()
    {
        // Example: a roll of 0.05 passes the bomb (0.08) and shield (0.06) thresholds but not
        // invulnerability (0.03), so only those two can become candidates, each still filtered by
        // the player's current state.
        float roll = Random.value;
        validPow.Clear();

        for (int i = 0; i < powWeight.Length; i++)
        {
            if (roll <= powWeight[i])
            {
                switch (i)
                {
                    case 0:
                        if (playerScriptRef.bombs < playerScriptRef.bombsMax)
                        {
                            validPow.Add(i);
                        }

                        break;

                    case 1:
                        if (!playerScriptRef.invulPowOn)
                        {
                            validPow.Add(i);
                        }

                        break;

                    case 2:
                        if (playerScriptRef.shield < playerScriptRef.shieldMax)
                        {
                            validPow.Add(i);
                        }

                        break;
                }
            }
        }

        // No eligible type means this spawn produces nothing and the object turns itself off.
        if (validPow.Count == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        // Candidates are equally likely whatever their weights; only the visual child matching the
        // chosen type stays active.
        type = validPow[Random.Range(0, validPow.Count)];
        
        for (int i = 0; i < powT.Length; i++)
        {
            powT[i].SetActive(i == type);
        }
    }

    private void CollectPowerup()
    {
        if (!playerRef.activeSelf)
        {
            return;
        }

        if (playerScriptRef.shield <= 0f)
        {
            return;
        }

        if (!CanCollectPowerup())
        {
            return;
        }

        switch (type)
        {
            case 0:
                playerScriptRef.bombs++;
                // The HUD notification index differs from the type index: bomb uses 0, shield 1
                // and invulnerability 2.
                playerScriptRef.hudRef.HUDAnim_PowNotif(0);
                break;

            case 1:
                playerScriptRef.invulPowOn = true;
                playerScriptRef.invulPowTimer = playerScriptRef.invulPowTime;
                playerScriptRef.hudRef.HUDAnim_PowNotif(2);
                break;

            case 2:
                // Spawning required shield below shieldMax, while collection through
                // CanCollectPowerup only requires it below shieldSuperMax.
                playerScriptRef.shield = playerScriptRef.shieldSuperMax;
                playerScriptRef.hudRef.HUDAnim_PowNotif(1);
                break;
        }

        playerScriptRef.DoPowFX(0);
        isCollected = true;

        // Cutting lifeTimer to 1 drops the pickup into the shrink phase, which isCollected speeds
        // up fivefold; a timer already under 1 is left as is.
        if (lifeTimer > 1f)
        {
            lifeTimer = 1f;
        }
    }

    /// <summary>
    /// Any type outside 0 to 2, including the initial -1, counts as not collectible; this gates
    /// both homing and collection.
    /// </summary>
    private bool CanCollectPowerup()
    {
        if (isCollected)
        {
            return false;
        }

        bool canCollect = false;

        switch (type)
        {
            case 0:
                canCollect = playerScriptRef.bombs < playerScriptRef.bombsMax;
                break;

            case 1:
                canCollect = !playerScriptRef.invulPowOn;
                break;

            case 2:
                canCollect = playerScriptRef.shield < playerScriptRef.shieldSuperMax;
                break;

            default:
                canCollect = false;
                break;
        }

        return canCollect;
    }

    private void OnCollisionEnter(Collision col)
    {
        // Touching a Singularity-tagged object starts the one-second shrink-out at normal speed,
        // after which Update deactivates the pickup.
        if (col.gameObject.CompareTag("Singularity") && lifeTimer > 1f)
        {
            lifeTimer = 1f;
        }
    }
}
