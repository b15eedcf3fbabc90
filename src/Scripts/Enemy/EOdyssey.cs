/*
 * Drives an enemy rigidbody toward the player while EMain reports a sighting, and otherwise toward
 * randomly chosen gravity-hook positions, firing pooled projectiles when the target is close and
 * ahead. FixedUpdate runs the block check, then GetTarget, then Movement, in that order. GetTarget
 * writes targetPos and Movement steers and thrusts toward it. Update runs FireLoop on
 * Time.deltaTime and reads the same targetPos to gate range and aim. OnEnable rebuilds the
 * navigation list and resets every timer and counter.
 */
using System.Collections.Generic;
using UnityEngine;

public class EOdyssey : MonoBehaviour
{
    private List<Vector3> navPnts = new List<Vector3>(); //navigation positions from gravity hooks
    private EMain eMain;
    private Vector3 targetPos = Vector3.zero;
    private float movementSpeed = 10;
    private float rotationSpeed = 22;
    /// <summary>
    /// Also passed to CheckIfBlocked along with blockRad, so the block check and the stop distance
    /// share one value.
    /// </summary>
    private float minMoveDist = 35; //distance from target at which movement stops
    private bool isBlocked;
    private float blockRad = 7;
    private float randomTargetTimer;
    /// <summary>
    /// Reapplied on every fixed step while the player is seen, so after sight is lost the enemy
    /// keeps heading for the player's last position for about 2 seconds before it picks a random
    /// point.
    /// </summary>
    private float randomTargetTimeLosingPlayer = 2; //random target timer delta if losing target player
    private float randomTargetTimeMin = 5; //min time for random target timer delta
    private float randomTargetTimeMax = 15; //max time for random target timer delta
    private float randomTargetFastTimeMin = 3; //min time for fast random target timer (when unable to locate player)
    private float randomTargetFastTimeMax = 5; //max time for fast random target timer (when unable to locate player)
    private float fireTimerBullet;
    private float fireDelayBullet = .175f;
    private float fireTimerFireball;
    private float fireDelayFireball = 3;
    private float fireRange = 80;
    /// <summary>
    /// Its parity picks the next fireball pattern, so the two patterns alternate.
    /// </summary>
    private int fireballCount;
    public Transform[] wpnSpawn = new Transform[2];
    public GameObject[] wpnSpawnRotator = new GameObject[2];
    public AudioSource asWpn;
    public GameObject crystalRotator;
    private float crystalRotatorSpeed0 = 90;
    private float crystalRotatorSpeed1 = 270;
    private int crystalRotDir = 1;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }
    private void OnEnable()
    {
        navPnts.Clear();
        navPnts = new List<Vector3>();

        if (SolarController.SharedInstance)
        {
            foreach (GameObject go in SolarController.SharedInstance.GetCachedGravHooks())
            {
                // Hooks whose parent is tagged "Singularity" are left out of the wander targets.
                if (!go.transform.parent.CompareTag("Singularity"))
                { navPnts.Add(go.transform.position); }
            }
        }

        // With the timer at 0, the first fixed step without a sighting counts it below zero and
        // picks a nav point at once.
        targetPos = Vector3.zero;

        isBlocked = false;
        randomTargetTimer = 0;

        // Timers start full, so the first bullets come only after 0.175 s of counting and the
        // first fireball after 3 s.
        fireTimerBullet = fireDelayBullet;
        fireTimerFireball = fireDelayFireball;
        fireballCount = 0;

        crystalRotDir = (Random.value >= .5 ? -1 : 1);
    }
    private void Update()
    {
        FireLoop();

        //crystal rotate shield
        crystalRotator.transform.RotateAround(crystalRotator.transform.position, crystalRotator.transform.up, crystalRotDir * (eMain.seePlayer || eMain.seePlayerAir ? crystalRotatorSpeed1 : crystalRotatorSpeed0) * Time.deltaTime);
    }
    private void FixedUpdate()
    {
        // Runs before GetTarget because GetTarget uses isBlocked to shorten the wander timer.
        isBlocked = eMain.CheckIfBlocked(transform.forward, blockRad, minMoveDist, 1 << LayerMask.NameToLayer("World") | 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy"));
        GetTarget();
        Movement();
    }

    private void FireLoop()
    {
        // Both fire timers freeze while the shield is depleted or the player is unseen. Only
        // seePlayer is checked here, not seePlayerAir.
        if (eMain.shield <= 0 || !eMain.seePlayer)
        { return; }

        //fire delay timers
        if (fireTimerFireball > 0)
        { fireTimerFireball -= Time.deltaTime; }
        // The timers keep counting while out of range or badly aimed, so a shot is ready the
        // moment the enemy lines up.
        if (fireTimerBullet > 0)
        { fireTimerBullet -= Time.deltaTime; }

        if (Vector3.Distance(targetPos, transform.position) > fireRange)
        { return; }
        // A dot below .7 means the target is more than about 45.6 degrees off the nose.
        if (Vector3.Dot((targetPos - transform.position).normalized, transform.forward) < .7f)
        { return; }

        //rotate LUGs
        wpnSpawnRotator[0].transform.RotateAround(wpnSpawnRotator[0].transform.position, wpnSpawnRotator[0].transform.forward, 360 * Time.deltaTime);
        wpnSpawnRotator[1].transform.RotateAround(wpnSpawnRotator[1].transform.position, wpnSpawnRotator[1].transform.forward, -360 * Time.deltaTime);

        if (fireTimerFireball <= 0)
        {
            // Even counts fire one fireball from each rotator position. Odd counts fire a single
            // one from the body centre.
            if (fireballCount % 2 == 0)
            {
                //burst from LUGs
                for (int i = 0; i < wpnSpawn.Length; i++)
                {
                    // A null result means the pool has nothing free, and that shot is skipped.
                    GameObject wpnGo = ObjectPooler.SharedInstance.GetPooledObject("WpnEF");
                    if (wpnGo != null)
                    {
                        wpnGo.transform.position = wpnSpawnRotator[i].transform.position;
                        wpnGo.transform.rotation = transform.rotation;
                        wpnGo.GetComponent<WpnEFireball>().owner = gameObject;
                        wpnGo.SetActive(true);
                    }
                }
            }
            else
            {
                //central fireball
                GameObject wpnGo = ObjectPooler.SharedInstance.GetPooledObject("WpnEF");
                if (wpnGo != null)
                {
                    wpnGo.transform.position = transform.position;
                    wpnGo.transform.rotation = transform.rotation;
                    wpnGo.GetComponent<WpnEFireball>().owner = gameObject;
                    wpnGo.SetActive(true);
                }
            }

            // Adding the delay keeps any overshoot: a timer at -0.01 becomes 2.99 rather than 3.
            fireTimerFireball += fireDelayFireball;
            fireballCount++;
        }

        if (fireTimerBullet <= 0)
        {
            //rapid khet blasts
            for (int i = 0; i < wpnSpawn.Length; i++)
            {
                GameObject wpnGo = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");
                if (wpnGo != null)
                {
                    wpnGo.transform.position = wpnSpawn[i].position;
                    wpnGo.transform.rotation = transform.rotation;
                    wpnGo.GetComponent<WpnEBullet>().owner = gameObject;
                    wpnGo.SetActive(true);
                }
            }
            asWpn.PlayOneShot(asWpn.clip, asWpn.volume);

            // At 0.175 s this gives about 5.7 paired volleys per second, each with one sound.
            fireTimerBullet += fireDelayBullet;
        }
    }

    private void Movement()
    {
        //get direction toward target
        Vector3 targetDir = targetPos - transform.position;
        //get angle of diff between facing and targetDir
        float angleToRotate = 0;
        Vector3 angleAxis = Vector3.zero;

        //in all cases: rotation only, if not directly facing target
        angleToRotate = Vector3.Angle(transform.forward, targetDir);
        angleAxis = Vector3.Cross(transform.forward, targetDir);
        // Torque scales with the angle: 90 degrees off gives 90 * 22 = 1980 along the cross axis.
        // When the target is exactly ahead the cross product is zero, and normalizing it gives
        // zero torque.
        eMain.rb.AddTorque(angleAxis.normalized * angleToRotate * rotationSpeed);

        // Turning goes on inside minMoveDist, but forward thrust stops.
        if (Vector3.Distance(targetPos, transform.position) <= minMoveDist)
        { return; }

        if (!isBlocked)
        { eMain.rb.AddRelativeForce(0, 0, movementSpeed, ForceMode.Acceleration); }
    }

    private void GetTarget()
    {
        //has player target
        if (eMain.seePlayer || eMain.seePlayerAir)
        {
            randomTargetTimer = randomTargetTimeLosingPlayer;
            targetPos = eMain.playerRef.transform.position;
            return;
        }
        else if (!eMain.seePlayer && !eMain.seePlayerAir)
        {
            //arrived at target or blocked
            if (Vector3.Distance(targetPos, transform.position) <= minMoveDist || isBlocked)
            {
                // Only a timer longer than 5 s is cut to 3–5 s. For example, 12 s left becomes
                // about 4, while 1.5 s left stays as it is.
                if (randomTargetTimer > randomTargetFastTimeMax)
                { randomTargetTimer = Random.Range(randomTargetFastTimeMin, randomTargetFastTimeMax); }
            }
        }

        //manage random target timer
        randomTargetTimer -= Time.fixedDeltaTime;
        // Runs only when no player is seen, because the sighting branch returned earlier.
        if (randomTargetTimer > 0)
        { return; }

        //random target position
        targetPos = navPnts[Random.Range(0, navPnts.Count)];

        //new random target timer
        randomTargetTimer = Random.Range(randomTargetTimeMin, randomTargetTimeMax);
    }
}
