/*
 * Drives a flying enemy that turns by torque toward a target position and thrusts forward until it
 * is within 35 units of it. The target is re-picked on a timer, either as the player's position or
 * as a random gravity-hook position. Each frame it also spins two laser rotators and a crystal,
 * and a coroutine fires pooled missiles. OnEnable rebuilds the nav points, gives the lasers this
 * object as owner, resets the target state and starts the missile loop. FixedUpdate refreshes
 * isBlocked before GetRandomTarget and Movement read it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ECross : MonoBehaviour
{
    private EMain eMain;

    /// <summary>
    /// Rebuilt in OnEnable; GetRandomTarget picks from it by index, so it needs at least one entry
    /// whenever the player is not chosen as the target.
    /// </summary>
    private List<Vector3> navPnts = new List<Vector3>();
    private Vector3 targetPos = Vector3.zero;
    private float movementSpeed = 10f;
    private float rotationSpeed = 3f;
    private float laserRotatorSpeed = 20f;

    /// <summary>
    /// Serves as both the arrival radius and the length of the blocked check cast.
    /// </summary>
    private float minMoveDist = 35f;
    private float blockRad = 7f;

    private bool isBlocked = false;
    /// <summary>
    /// Starts at 0, so the first FixedUpdate picks a target right away.
    /// </summary>
    private float randomTargetTimer = 0f;
    private float randomTargetTimeMin = 5f;
    private float randomTargetTimeMax = 15f;
    /// <summary>
    /// Shorter wait range used once the enemy has arrived or is blocked.
    /// </summary>
    private float randomTargetFastTimeMin = 3f;
    private float randomTargetFastTimeMax = 5f;

    /// <summary>
    /// Divided by 2.5 while seePlayerAir is set, so 10–20 s becomes 4–8 s.
    /// </summary>
    private float missileFireDelayMin = 10f;
    private float missileFireDelayMax = 20f;

    public Transform[] missileSpawn;
    public GameObject[] laserH;
    public GameObject[] laserV;
    public GameObject rotatorH;
    public GameObject rotatorV;

    public GameObject crystalRotator;
    float crystalRotatorSpeed = 270f;
    int crystalRotDir = 1;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    private void OnEnable()
    {
        #region nav points
        navPnts.Clear();
        navPnts = new List<Vector3>();
        if (SolarController.SharedInstance)
        {
            foreach (var grav in SolarController.SharedInstance.GetCachedGravHooks())
            {
                // Hooks whose parent is tagged Singularity never become nav points; each hook
                // needs a parent for this check.
                if (grav.transform.parent.CompareTag("Singularity"))
                    continue;

                navPnts.Add(grav.transform.position);
            }
        }
        #endregion

        for (int i = 0; i < laserH.Length; i++)
        {
            // Owner is set before the laser is activated.
            laserH[i].GetComponent<WpnELaser>().owner = gameObject;
            laserH[i].SetActive(true);
        }
        for (int i = 0; i < laserV.Length; i++)
        {
            laserV[i].GetComponent<WpnELaser>().owner = gameObject;
            laserV[i].SetActive(true);
        }

        targetPos = Vector3.zero;
        isBlocked = false;
        randomTargetTimer = 0f;

        // rotator dir
        crystalRotDir = Random.value >= 0.5f ? -1 : 1;

        // Stopped again by StopAllCoroutines in OnDisable.
        StartCoroutine(FireMissile());
    }

    private void OnDisable()
    {
        StopAllCoroutines();

        // Runs only when the shield is depleted, so active lasers dissipate first; the loops below
        // then switch every laser off in both cases.
        if (eMain.shield <= 0f)
        {
            KillEnemySub();
        }

        for (int i = 0; i < laserH.Length; i++)
        {
            laserH[i].SetActive(false);
        }
        for (int i = 0; i < laserV.Length; i++)
        {
            laserV[i].SetActive(false);
        }
    }

    private void Update()
    {
        RotateLaser();

        crystalRotator.transform.RotateAround(
            crystalRotator.transform.position,
            crystalRotator.transform.up,
            crystalRotDir * crystalRotatorSpeed * Time.deltaTime);
    }

    private void FixedUpdate()
    {
        // Casts 35 units ahead with radius 7 against the World, Player and Enemy layers.
        isBlocked = eMain.CheckIfBlocked(transform.forward, blockRad, minMoveDist,
            1 << LayerMask.NameToLayer("World") |
            1 << LayerMask.NameToLayer("Player") |
            (1 << LayerMask.NameToLayer("Enemy")));

        GetRandomTarget();
        Movement();
    }
    #region movement
    private void RotateLaser()
    {
        // The horizontal rotator spins about its own up axis and the vertical one about its right
        // axis, both at 20 degrees per second.
        rotatorH.transform.RotateAround(rotatorH.transform.position, rotatorH.transform.up, laserRotatorSpeed * Time.deltaTime);
        rotatorV.transform.RotateAround(rotatorV.transform.position, rotatorV.transform.right, laserRotatorSpeed * Time.deltaTime);
    }

    private void Movement()
    {
        Vector3 v1 = targetPos - transform.position;
        // Torque is the normalized cross axis times the angle in degrees times rotationSpeed, so
        // it grows with the misalignment: 90 degrees off gives a magnitude of 270. Steering
        // continues inside minMoveDist; only the thrust stops there.
        float angle1 = Vector3.Angle(transform.forward, v1);
        Vector3 r1 = Vector3.Cross(transform.forward, v1); // towards v1
        eMain.rb.AddTorque(r1.normalized * angle1 * rotationSpeed);

        // stop at min dist
        if (Vector3.Distance(targetPos, transform.position) <= minMoveDist)
            return;

        if (!isBlocked)
        {
            eMain.rb.AddRelativeForce(0f, 0f, movementSpeed, ForceMode.Acceleration);
        }
    }

    private void GetRandomTarget()
    {
        // need target
        if (Vector3.Distance(targetPos, transform.position) <= minMoveDist || isBlocked)
        {
            // When the enemy has arrived or is blocked, any wait longer than 5 s is re-rolled to
            // 3–5 s, and shorter waits keep counting down.
            if (randomTargetTimer > randomTargetFastTimeMax)
            {
                randomTargetTimer = Random.Range(randomTargetFastTimeMin, randomTargetFastTimeMax);
            }
        }
        // Uses fixedDeltaTime because this runs from FixedUpdate.
        randomTargetTimer -= Time.fixedDeltaTime;
        if (randomTargetTimer > 0f)
            return;

        // target player
        if ((eMain.seePlayer && Random.value <= 0.2f) || (eMain.seePlayerAir && Random.value <= 0.6f))
        {
            targetPos = eMain.playerRef.transform.position;
        }
        else
        {
            targetPos = navPnts[Random.Range(0, navPnts.Count)];
        }
        // The next pick comes after 5–15 s.
        randomTargetTimer = Random.Range(randomTargetTimeMin, randomTargetTimeMax);
    }
    #endregion

    #region firing
    IEnumerator FireMissile()
    {
        while(true)
        {
            // The wait comes first, so no missile launches at the moment of enable.
            yield return new WaitForSeconds(Random.Range(missileFireDelayMin, missileFireDelayMax) / (eMain.seePlayerAir ? 2.5f : 1f));

            if (!eMain.playerRef.activeSelf)
                continue;

            // Uses the air detect range while seePlayerAir is set, otherwise the ground range.
            if (Vector3.Distance(eMain.playerRef.transform.position, transform.position) >
                (eMain.seePlayerAir ? eMain.detectRangeAir : eMain.detectRange))
                continue;

            int ri = Random.Range(0, missileSpawn.Length);
            GameObject wpnM = ObjectPooler.SharedInstance.GetPooledObject("WpnEM");
            // When the pool has nothing, this cycle fires nothing.
            if (wpnM != null)
            {
                wpnM.transform.position = missileSpawn[ri].transform.position;
                wpnM.transform.rotation = missileSpawn[ri].transform.rotation;
                wpnM.GetComponent<WpnEMissile>().owner = this.gameObject;
                wpnM.SetActive(true);
            }
        }
    }
    #endregion

    /// <summary>
    /// Dissipates only the lasers that are still active.
    /// </summary>
    private void KillEnemySub()
    {
        // lasers
        for (int i = 0; i < laserH.Length; i++)
        {
            if (!laserH[i].activeSelf)
                continue;

            laserH[i].GetComponent<WpnELaser>().Dissipate();
            laserH[i].SetActive(false);
        }
        for (int i = 0; i < laserV.Length; i++)
        {
            if (!laserV[i].activeSelf)
                continue;

            laserV[i].GetComponent<WpnELaser>().Dissipate();
            laserV[i].SetActive(false);
        }
    }
}
