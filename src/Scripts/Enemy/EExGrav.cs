/*
 * Steers an enemy toward the player's position while it sees them on the ground or in the air, and
 * otherwise toward random gravity-hook positions. It thrusts forward unless one of three 9-radius
 * sphere casts hits the World layer within 35 units. Update raises the turn speed while the player
 * is seen behind it and lowers it otherwise. FixedUpdate computes isBlocked before GetTarget and
 * Movement use it. A coroutine checks every 2 s and launches a pooled fireball at the player when
 * they are behind the enemy and well above, well below, or nearly straight behind it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EExGrav : MonoBehaviour
{
    private EMain eMain;

    private List<Vector3> navPnts = new List<Vector3>();
    private Vector3 targetPos = Vector3.zero;
    private float movementSpeed = 20f;
    private float rotationSpeed = 4f;

    /// <summary>
    /// rotationSpeed stays within 4–12. Rising at 0.5 per second takes 16 s to go from 4 to 12,
    /// while falling at 4 per second takes 2 s.
    /// </summary>
    private float rotationSpeedMin = 4f;
    private float rotationSpeedMax = 12f;

    private float minMoveDist = 35f;

    private float fireDelay = 2f;

    private bool isBlocked = false;
    private int blockLayerMask;
    private float randomTargetTimer = 0f;
    /// <summary>
    /// While the player is seen, the timer is held at 2 s. After sight is lost, the enemy keeps
    /// heading to the last player position for 2 s before picking a nav point.
    /// </summary>
    private float randomTargetTimeLosingPlayer = 2f;
    private float randomTargetTimeMin = 10f;
    private float randomTargetTimeMax = 15f;
    private float randomTargetFastTimeMin = 5f;
    private float randomTargetFastTimeMax = 10f;

    public Transform wpnSpawn;
    public GameObject crystalRotator;
    float crystalRotatorSpeed0 = 90f;
    float crystalRotatorSpeed1 = 270f;
    int crystalRotDir = 1;

    private float blockRad = 9f;
    /// <summary>
    /// These offsets are added in world space, so the side casts sit 9 units along world x whatever
    /// way the enemy faces.
    /// </summary>
    private Vector3 blockOffs1 = new Vector3(9f, 0f, 0f);
    private Vector3 blockOffs2 = new Vector3(-9f, 0f, 0f);
    private RaycastHit blockHit;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    private void OnEnable()
    {
        // Only the World layer blocks this enemy.
        blockLayerMask = 1 << LayerMask.NameToLayer("World");

        #region nav points
        navPnts.Clear();
        navPnts = new List<Vector3>();
        // If there is no SolarController the list stays empty, and GetTarget then has nothing to
        // pick from once it needs a nav point.
        if(SolarController.SharedInstance)
        {
            foreach(var grav in SolarController.SharedInstance.GetCachedGravHooks())
            {
                if (grav.transform.parent.CompareTag("Singularity"))
                    continue;

                navPnts.Add(grav.transform.position);
            }
        }
        #endregion

        targetPos = Vector3.zero;
        isBlocked = false;
        randomTargetTimer = 0f;

        // rotator dir
        crystalRotDir = Random.value >= 0.5f ? -1 : 1;

        StartCoroutine(FireFireball());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void Update()
    {
        UpdateRotationSpeed();

        // crystal rotator
        crystalRotator.transform.RotateAround(
            crystalRotator.transform.position,
            crystalRotator.transform.up,
            crystalRotDir * (eMain.seePlayer || eMain.seePlayerAir ? crystalRotatorSpeed1 : crystalRotatorSpeed0) * Time.deltaTime);
    }

    private void FixedUpdate()
    {
        // Any of the three casts hitting sets blocked; the later casts are skipped once one hits.
        isBlocked = Physics.SphereCast(transform.position, blockRad, transform.forward, out blockHit, minMoveDist, blockLayerMask, QueryTriggerInteraction.Ignore)
            || Physics.SphereCast(transform.position + blockOffs1, blockRad, transform.forward, out blockHit, minMoveDist, blockLayerMask, QueryTriggerInteraction.Ignore)
            || Physics.SphereCast(transform.position + blockOffs2, blockRad, transform.forward, out blockHit, minMoveDist, blockLayerMask, QueryTriggerInteraction.Ignore);

        GetTarget();
        Movement();
    }

    #region movement
    private void UpdateRotationSpeed()
    {
        bool chasePlayer = false;

        if (eMain.seePlayer && eMain.playerRef.activeSelf)
        {
            // A negative dot means the player is behind the enemy's forward direction.
            if (Vector3.Dot((eMain.playerRef.transform.position - transform.position).normalized, transform.forward) < 0f)
            {
                chasePlayer = true;
            }
        }

        if (chasePlayer)
        {
            rotationSpeed += Time.deltaTime * 0.5f;
        }
        else
        {
            rotationSpeed -= Time.deltaTime * 4f;
        }

        rotationSpeed = Mathf.Clamp(rotationSpeed, rotationSpeedMin, rotationSpeedMax);
    }

    private void Movement()
    {
        Vector3 transDir = targetPos - transform.position;
        Vector3 ret = Vector3.Cross(transform.forward, transDir); // towards target

        // The clamp caps the torque at rotationSpeed, and smaller cross products give
        // proportionally less.
        eMain.rb.AddTorque(Vector3.ClampMagnitude(ret, 1f) * rotationSpeed, ForceMode.Acceleration); // 1 so it doesnt bounk when slowing down to stop

        // stop at min dist
        if (Vector3.Distance(targetPos, transform.position) <= minMoveDist)
            return;

        if (!isBlocked)
        {
            eMain.rb.AddRelativeForce(0f, 0f, movementSpeed, ForceMode.Acceleration);
        }
    }

    private void GetTarget()
    {
        // Seeing the player overrides any nav target on every physics step.
        if (eMain.seePlayer || eMain.seePlayerAir)
        {
            randomTargetTimer = randomTargetTimeLosingPlayer;
            targetPos = eMain.playerRef.transform.position;
            return;
        }

        if (!eMain.seePlayer && !eMain.seePlayerAir)
        {
            // need target
            if (Vector3.Distance(targetPos, transform.position) <= minMoveDist || isBlocked)
            {
                // On arrival or when blocked, a wait of more than 10 s is cut to 5–10 s.
                if (randomTargetTimer > randomTargetFastTimeMax)
                {
                    randomTargetTimer = Random.Range(randomTargetFastTimeMin, randomTargetFastTimeMax);
                }
            }
        }
        // Starts at 0 after enable, so the first unseen step picks a nav point at once.
        randomTargetTimer -= Time.fixedDeltaTime;
        if (randomTargetTimer > 0f)
            return;

        // target random pref
        targetPos = navPnts[Random.Range(0, navPnts.Count)];
        randomTargetTimer = Random.Range(randomTargetTimeMin, randomTargetTimeMax);
    }
    #endregion

    #region firing
    IEnumerator FireFireball()
    {
        while (true)
        {
            float fireDot = Vector3.Dot((eMain.playerRef.transform.position - wpnSpawn.position).normalized, this.transform.forward);
            float fireDot2 = Vector3.Dot((eMain.playerRef.transform.position - wpnSpawn.position).normalized, this.transform.up);

            if (eMain.seePlayer || eMain.seePlayerAir)
            {
                // Fires only at a player behind it who is also more than about 27 degrees above or
                // below (|up dot| over 0.45), or within about 26 degrees of directly behind (dot
                // under -0.9).
                if (fireDot < 0f)
                {
                    if (fireDot2 > .45f || fireDot2 < -.45f || fireDot < -.9f)
                    {
                        if (eMain.shield > 0f)
                        {
                            GameObject wpn = ObjectPooler.SharedInstance.GetPooledObject("WpnEF");
                            if (wpn != null)
                            {
                                // LookRotation of the local direction, multiplied by the enemy's
                                // rotation, gives a world rotation aimed at the player. It is
                                // written into wpnSpawn itself, so the spawn keeps that
                                // orientation afterwards.
                                Quaternion newRot = Quaternion.LookRotation(this.transform.InverseTransformDirection(eMain.playerRef.transform.position - wpnSpawn.position));
                                wpnSpawn.rotation = this.transform.rotation * newRot;

                                wpn.transform.position = wpnSpawn.position;
                                wpn.transform.rotation = wpnSpawn.rotation;
                                wpn.GetComponent<WpnEFireball>().owner = this.gameObject;
                                wpn.SetActive(true);
                            }
                        }
                    }
                }
            }

            // The wait comes last, so the first check runs as soon as the enemy is enabled.
            yield return new WaitForSeconds(fireDelay);
        }
    }
    #endregion
}
