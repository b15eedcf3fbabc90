/*
 * Spawns a common pickup that adds a shield point or raises weapon power. It flings the pickup out
 * in a random direction, then fades it in, homes it toward the player and applies it on contact.
 * OnEnable gives it a random life of 6 to 9 seconds before CreatePowerup picks a type, or
 * deactivates the object when no controller or active player exists. Update handles scaling,
 * expiry and proximity collection, and FixedUpdate does the homing. Both start one second after
 * spawn and share lifeTimer.
 */
using UnityEngine;

public class PowS : MonoBehaviour
{
    /// <summary>
    /// Powerup types:
    /// 0 - shield
    /// 1 - weapon
    /// </summary>
    public int type = -1;

    private Rigidbody rb;
    private GravityBody gravBody;
    private GameObject playerRef;
    private Player playerScriptRef;

    public Material[] powMat = new Material[2];
    public Renderer powRend;

    private float lifeTime;
    /// <summary>
    /// lifeTimer's 8 is replaced in OnEnable by a value between lifeTimeMin and lifeTimeMax;
    /// lifeTime keeps that starting value so the one-second grace period can be measured from it.
    /// </summary>
    private float lifeTimer = 8f, lifeTimeMin = 6f, lifeTimeMax = 9f;
    private float powScale = 0f;
    private float collectDist = 2f;
    private float homingDist = 16;
    private float homingSpeed = 5;
    private float creationSpeed = 30f;

    private bool isCollected = false;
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

        lifeTime = lifeTimer = Random.Range(lifeTimeMin, lifeTimeMax);

        CreatePowerup();
    }

    private void Update()
    {
        lifeTimer -= Time.deltaTime;

        if (lifeTimer <= 1)
        {
            if (powScale > 0)
            {
                powScale -= Time.deltaTime * (isCollected ? 5 : 1);

                if (powScale < 0f)
                {
                    powScale = 0f;
                }

                transform.localScale = new Vector3(powScale, powScale, powScale);
            }
        }
        else
        {
            if (powScale < 1)
            {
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

        // There is no isCollected check here, but CollectPowerup still returns early because
        // CanCollectPowerup reports false once collected.
        if (playerRef.activeSelf && lifeTimer <= lifeTime - 1f)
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
            if ((Vector3.Distance(transform.position, playerRef.transform.position) <= homingDist && CanCollectPowerup()) || isCollected)
            {
                gravBody.SuspendGravity(1f);
                rb.AddForce((playerRef.transform.position - transform.position).normalized * homingSpeed, ForceMode.VelocityChange);
            }
        }
    }

    private void CreatePowerup()
    {
        // Integer Random.Range excludes the upper bound, so with two materials the type is 0 or 1
        // with equal chance.
        type = Random.Range(0, powMat.Length);

        // A type the player can't use is still kept half the time; it shows but neither homes nor
        // is collected until the player's state changes.
        if (!CanCollectPowerup() && Random.value < 0.5f)
        {
            gameObject.SetActive(false);
            return;
        }

        powRend.material = powMat[type];
        gameObject.transform.rotation = Random.rotation;
        // Random.insideUnitSphere has length at most 1, so the launch impulse ranges from 0 to 30
        // in a random direction.
        rb.AddForce(Random.insideUnitSphere * creationSpeed, ForceMode.Impulse);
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
                playerScriptRef.shield = Mathf.Clamp(playerScriptRef.shield + 1f, 0f, playerScriptRef.shieldMax);
                break;

            case 1:
                // currPow is the current weapon level, firePow divided by firePowPerLevel and
                // truncated; it indexes powInc, so lower levels gain more per pickup and the level
                // must stay within 0 to 4.
                int currPow = (int)(playerScriptRef.firePow / playerScriptRef.firePowPerLevel);
                int[] powInc = { 12, 9, 5, 2, 1 };
                // Caps firePow one below the fireMode row count times firePowPerLevel. Example
                // with firePowPerLevel 10 and five rows: firePow 25 is level 2, gains 5 to reach
                // 30 (level 3), so the level-up effect plays; the cap is 49.
                playerScriptRef.firePow = Mathf.Clamp(playerScriptRef.firePow + powInc[currPow], 0f, playerScriptRef.fireMode.GetLength(0) * playerScriptRef.firePowPerLevel - 1);
                if ((int)(playerScriptRef.firePow / playerScriptRef.firePowPerLevel) > currPow)
                {
                    playerScriptRef.DoWpnPowFX(true);
                }

                break;
        }

        // Gives effect 1 for shield and 2 for weapon, while PowL uses 0.
        playerScriptRef.DoPowFX(type + 1);
        isCollected = true;
        if (lifeTimer > 1f)
        {
            lifeTimer = 1f;
        }
    }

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
                // Requires shield below shieldMax rather than shieldSuperMax, so a shield raised
                // above shieldMax by PowL blocks this type.
                canCollect = playerScriptRef.shield < playerScriptRef.shieldMax;
                break;

            case 1:
                // Weapon stays collectible until firePow reaches the same cap CollectPowerup
                // clamps to.
                canCollect = playerScriptRef.firePow < playerScriptRef.fireMode.GetLength(0) * playerScriptRef.firePowPerLevel - 1;
                break;

            default:
                canCollect = false;
                break;
        }

        return canCollect;
    }

    private void OnCollisionEnter(Collision col)
    {
        // A Singularity hit starts the final second of shrink-out early.
        if (col.gameObject.CompareTag("Singularity") && lifeTimer > 1f)
        {
            lifeTimer = 1f;
        }
    }
}
