using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Navigates like EOdyssey. It attacks in a coroutine sequence: charge, fire (laser or khet spin),
/// decay, then cooldown.
/// </summary>
public class ERamiel : MonoBehaviour
{
    private List<Vector3> navPnts = new List<Vector3>(); //navigation positions from gravity hooks
    private EMain eMain;
    private Vector3 targetPos = Vector3.zero;
    private float movementSpeed = 15;
    private float rotationSpeed = 10;
    private float minMoveDist = 35; //distance from target at which movement stops
    private bool isBlocked;
    private float blockRad = 7;
    private float randomTargetTimer;
    private float randomTargetTimeLosingPlayer = 2; //random target timer delta if losing target player
    private float randomTargetTimeMin = 5; //min time for random target timer delta
    private float randomTargetTimeMax = 15; //max time for random target timer delta
    private float randomTargetFastTimeMin = 3; //min time for fast random target timer (when unable to locate player)
    private float randomTargetFastTimeMax = 5; //max time for fast random target timer (when unable to locate player)

    private float fireSpinSpeed = 100;
    private float randomFireTimer = 12;
    private float randomFireTimeMin = 10;
    private float randomFireTimeMax = 20;
    private float fireChargeTime = 2;
    private float fireTimer;
    private float fireDelay = .175f;
    private float fireDurationMin = 3;
    private float fireDurationMax = 6;
    private float fireCooldownMin = 5;
    private float fireCooldownMax = 7;
    private float postFireDelay = 1;
    private float fireRange = 70; //range to fire laser mode at target
    private int fireState; //0 - no fire; 1 - fire charge; 2 - firing; 3 - charge decay; 4 - delay
    private int fireMode; //0 - laser; 1 - khet
    private bool fireSpinDir; //true - clockwise; false - anticlockwise
    public GameObject laser;
    public Transform[] wpnSpawn;
    public GameObject crystalRotator;
    private float crystalRotatorSpeed0 = 90;
    private float crystalRotatorSpeed1 = 270;
    private int crystalRotDir = 1;

    public ParticleSystem chargeFX;
    public AudioSource asChargeSFX;
    public ParticleSystem puffFX;
    public AudioSource asPuffSFX;
    public AudioSource asWpn;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
        // Caps spin speed at 12 rad/s, which also limits the khet-mode spin torque.
        GetComponent<Rigidbody>().maxAngularVelocity = 12;
    }
    private void OnEnable()
    {
        navPnts.Clear();
        navPnts = new List<Vector3>();

        if (SolarController.SharedInstance)
        {
            foreach (GameObject go in SolarController.SharedInstance.GetCachedGravHooks())
            {
                if (!go.transform.parent.CompareTag("Singularity"))
                { navPnts.Add(go.transform.position); }
            }
        }

        // OnDisable can cut FireSeq mid-way, so effects, laser and fire state are all reset here.
        chargeFX.Stop();
        puffFX.Stop();

        laser.SetActive(false);
        laser.GetComponent<WpnELaser>().owner = gameObject;

        isBlocked = false;
        targetPos = Vector3.zero;

        randomTargetTimer = 0;
        // The first unprovoked attack comes 10–20 s after enabling.
        randomFireTimer = Random.Range(randomFireTimeMin, randomFireTimeMax);

        fireTimer = 0;
        fireState = 0;
        fireMode = 0;
        fireSpinDir = false;

        crystalRotDir = (Random.value >= .5 ? -1 : 1);
    }
    private void OnDisable()
    {
        // Ends FireSeq wherever it is. fireState is only reset in OnEnable.
        StopAllCoroutines();

        // Must run before the laser is deactivated below, because KillEnemySub only dissipates an
        // active laser.
        if (eMain.shield <= 0)
        { KillEnemySub(); }

        chargeFX.Stop();
        puffFX.Stop();
        laser.SetActive(false);
    }
    private void Update()
    {
        FireLoop();

        //crystal rotate shield
        crystalRotator.transform.RotateAround(crystalRotator.transform.position, crystalRotator.transform.up, crystalRotDir * (fireState == 1 || fireState == 2 ? crystalRotatorSpeed1 : crystalRotatorSpeed0) * Time.deltaTime);
    }
    private void FixedUpdate()
    {
        isBlocked = eMain.CheckIfBlocked(transform.forward, blockRad, minMoveDist, 1 << LayerMask.NameToLayer("World") | 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy"));
        GetTarget();
        Movement();
    }

    private void Movement()
    {
        //get direction toward target
        Vector3 targetDir = targetPos - transform.position;
        //get angle of diff between facing and targetDir
        float angleToRotate = 0;
        Vector3 angleAxis = Vector3.zero;

        //fire and spin laser
        if (fireState == 1 || fireState == 2)
        {
            if (fireMode == 0)
            {
                // Laser mode turns the ship's underside (-up) toward the target.
                angleToRotate = Vector3.Angle(-transform.up, targetDir);
                angleAxis = Vector3.Cross(-transform.up, targetDir);
                eMain.rb.AddTorque(angleAxis.normalized * angleToRotate * rotationSpeed);
            }
            else if (fireMode == 1)
            { eMain.rb.AddRelativeTorque(0, (fireSpinDir ? fireSpinSpeed : -fireSpinSpeed), 0, ForceMode.Acceleration); }

            return;
        }

        //in all cases: rotation only, if not directly facing target
        angleToRotate = Vector3.Angle(transform.forward, targetDir);
        angleAxis = Vector3.Cross(transform.forward, targetDir);
        eMain.rb.AddTorque(angleAxis.normalized * angleToRotate * rotationSpeed);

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
                if (randomTargetTimer > randomTargetFastTimeMax)
                { randomTargetTimer = Random.Range(randomTargetFastTimeMin, randomTargetFastTimeMax); }
            }
        }

        //manage random target timer
        randomTargetTimer -= Time.fixedDeltaTime;
        if (randomTargetTimer > 0)
        { return; }

        //random target position
        targetPos = navPnts[Random.Range(0, navPnts.Count)];

        //new random target timer
        randomTargetTimer = Random.Range(randomTargetTimeMin, randomTargetTimeMax);
    }

    private void FireLoop()
    {
        if(eMain.shield <= 0)
        { return; }

        //no fire state
        if (fireState == 0)
        {
            // The random fire timer only runs while the player is unseen and is not reset when
            // they are seen.
            if (!eMain.seePlayer)
            { randomFireTimer -= Time.deltaTime; }

            //fire seq - player in range or not in range w/ random fire timer
            if ((eMain.seePlayer && Vector3.Distance(targetPos, transform.position) <= fireRange) || (!eMain.seePlayer && randomFireTimer <= 0))
            {
                // FireSeq runs up to its first yield here and sets fireState to 1. That stops a
                // second sequence starting on the next frame.
                StartCoroutine(FireSeq());
                return;
            }
        }
        else if (fireState == 2 && fireMode == 1)
        {
            //khet fire mode - die down delay between repeating bolts
            fireTimer -= Time.deltaTime;

            if (fireTimer <= 0)
            {
                GameObject[] go = new GameObject[wpnSpawn.Length];

                for (int i = 0; i < wpnSpawn.Length; i++)
                {
                    go[i] = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");
                    if (go[i] != null)
                    {
                        go[i].transform.position = wpnSpawn[i].position;
                        // Bolts take the spawn points' rotation, so the spinning body sprays them
                        // around itself.
                        go[i].transform.rotation = wpnSpawn[i].rotation;
                        go[i].GetComponent<WpnEBullet>().owner = gameObject;
                        go[i].SetActive(true);
                    }
                }
                asWpn.PlayOneShot(asWpn.clip, asWpn.volume);

                // Keeps the overshoot so the volley rate holds at one per fireDelay on average.
                fireTimer += fireDelay;
            }
        }
    }
    private IEnumerator FireSeq()
    {
        //stop laser incase further away than intended as dies down
        laser.SetActive(false);

        fireState = 1; //fire charge

        if (eMain.seePlayer)
        { fireMode = Random.Range(0, 2); } //laser or khet fire for in range target
        else
        { fireMode = 1; } //khet fire for incidental or non-target

        fireSpinDir = Random.value > .5f; //fire spin direction

        if (fireMode == 0)
        {
            chargeFX.Play();
            asChargeSFX.PlayOneShot(asChargeSFX.clip, asChargeSFX.volume);
        }

        // Full sequence: 2 s charge, 3–6 s fire, 1 s decay, 5–7 s cooldown, so 11–16 s in total.
        yield return new WaitForSeconds(fireChargeTime);
        fireState = 2; //fire
        // Zero makes the first khet volley fire on the first frame of the firing state.
        fireTimer = 0;

        if (fireMode == 0)
        { laser.SetActive(true); }

        yield return new WaitForSeconds(Random.Range(fireDurationMin, fireDurationMax));
        fireState = 3; //charge decay

        if (fireMode == 0)
        {
            // Dissipate is called while the laser is still active, before it is switched off.
            laser.GetComponent<WpnELaser>().Dissipate();
            laser.SetActive(false);
            puffFX.Play();
            asPuffSFX.PlayOneShot(asPuffSFX.clip, asPuffSFX.volume);
        }

        yield return new WaitForSeconds(postFireDelay);
        fireState = 4; //delay state

        yield return new WaitForSeconds(Random.Range(fireCooldownMin, fireCooldownMax));
        fireState = 0; //no fire state
        // Re-rolled only when a sequence ends, so the next unprovoked attack is 10–20 s after
        // that.
        randomFireTimer = Random.Range(randomFireTimeMin, randomFireTimeMax);
    }

    private void KillEnemySub()
    {
        if (laser.activeSelf && fireState == 2 && fireMode == 0)
        {
            laser.GetComponent<WpnELaser>().Dissipate();
            laser.SetActive(false);
        }
    }
}
