/*
 * Drives a ground enemy that turns on its own yaw toward a seen player and drives forward unless
 * blocked, and wanders at random when no player is seen. When the player is in range and the enemy
 * has not been airborne for 3 s or more, the FireSeq coroutine charges for 2 s. It then fires for
 * 4–6 s in one randomly picked mode: laser, a khet stream or a seven-bolt fan. It ends with a 2–5
 * s cooldown. fireState is shared between the coroutine, FireLoop (aiming and shots) and Movement,
 * which halts during states 1 and 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ETank : MonoBehaviour
{
    private EMain eMain;
    private float movementSpeed = 20;
    private float rotationSpeed = 12;
    private float minMoveDist = 15; //distance from target at which movement stops
    /// <summary>
    /// Updated only while the player is seen, so aiming keeps using the last known position after
    /// sight is lost.
    /// </summary>
    private Vector3 targetPos = Vector3.zero; //moving target

    private float fireChargeTime = 2;
    private float fireDurationMin = 4;
    private float fireDurationMax = 6;
    private float fireCooldownMin = 2;
    private float fireCooldownMax = 5;
    private float fireRange = 50;
    private float fireSeqTimer;
    public Transform wpnSpawn00;
    public Transform[] wpnSpawn01;
    public GameObject wpnSpawn01Rotator;
    /// <summary>
    /// State 3 here covers both the die-down and the cooldown.
    /// </summary>
    private int fireState; //0 - no fire; 1 - fire charge; 2 - firing; 3 - charge decay;
    private int fireMode; //0 - laser; 1 - khet; 2 - fork
    public AudioSource asWpn;
    public AudioClip[] acWpn;
    public GameObject crystalRotator;
    private float crystalRotatorSpeed0 = 90;
    private float crystalRotatorSpeed1 = 270;
    private int crystalRotDir = 1;

    private float wanderTimer = 2;
    private float wanderTimeMin = 1;
    private float wanderTimeMax = 3;
    private int wanderMoveMod;
    private int wanderDirMod;
    private float blockRad = 3;

    public ParticleSystem chargeFX;
    public AudioSource asChargeSFX;
    public ParticleSystem puffFX;
    public AudioSource asPuffSFX;
    public GameObject laser;
    private GameObject[] bullet;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }
    private void OnEnable()
    {
        laser.SetActive(false);
        laser.GetComponent<WpnELaser>().owner = gameObject;
        chargeFX.Stop();
        puffFX.Stop();

        targetPos = Vector3.zero;
        fireSeqTimer = 0;
        fireState = 0;
        fireMode = 0;

        wanderTimer = 2;
        wanderMoveMod = 0;
        wanderDirMod = 0;

        crystalRotDir = (Random.value >= .5 ? -1 : 1);
    }
    private void OnDisable()
    {
        StopAllCoroutines();

        // Must run before the laser is deactivated below, because KillEnemySub checks
        // laser.activeSelf.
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
        // Movement runs before the targetPos update, so it steers toward the previous step's
        // player position.
        Movement();
        if (eMain.seePlayer)
        {
            //reinit wander timers for immediate movement on player loss
            wanderTimer = 2;
            // Forward with no turn, so after the player is lost the tank drives straight for 2 s
            // before making a random choice.
            wanderMoveMod = 1;
            wanderDirMod = 0;

            targetPos = eMain.playerRef.transform.position;
        }
    }

    private void Movement()
    {
        //no movement when firing or airborne
        if (fireState == 1 || fireState == 2 || eMain.GetAirTime() > 3)
        { return; }

        if (eMain.seePlayer) //direct to player
        {
            //vertical aim min
            if (Vector3.Dot((targetPos - wpnSpawn00.position).normalized, transform.up) > .5f)
            { return; }

            //dont rotate if too close to target
            if (Vector3.Distance(targetPos, transform.position) <= minMoveDist)
            { return; }

            //direction on x & z only
            Vector3 targetDir = transform.InverseTransformDirection(targetPos - transform.position);
            // Flattening onto the local horizontal plane keeps the cross product along
            // transform.up, so the torque is pure yaw.
            targetDir.y = 0; //and y set 0
            targetDir = transform.TransformDirection(targetDir);

            //rotation only - cross product vector < 1 magnitude - rotational velocity mod
            Vector3 angleAxis = Vector3.Cross(transform.forward, targetDir);
            // The cross magnitude is distance times sin(angle). At 30 units and 10 degrees it is
            // about 5.2, clamped to 1. Full torque therefore applies until the tank is within
            // about 2 degrees of the target.
            eMain.rb.AddTorque(Vector3.ClampMagnitude(angleAxis, 1) * rotationSpeed, ForceMode.Acceleration);

            //move forward if clear
            if (!eMain.CheckIfBlocked(transform.forward, blockRad, minMoveDist, 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy")))
            { eMain.rb.AddRelativeForce(0, 0, movementSpeed, ForceMode.Acceleration); }
        }
        else //spontaneous wander if no player
        {
            //turn or move again
            wanderTimer -= Time.fixedDeltaTime;
            if (wanderTimer <= 0)
            {
                // The integer ranges give a move flag of 0 or 1 and a turn of -1, 0 or 1.
                wanderMoveMod = Random.Range(0, 2);
                wanderDirMod = Random.Range(-1, 2);

                wanderTimer = Random.Range(wanderTimeMin, wanderTimeMax);
            }

            //turn
            if (wanderDirMod != 0)
            { eMain.rb.AddRelativeTorque(0, wanderDirMod * rotationSpeed, 0, ForceMode.Acceleration); }

            //movement command
            if (wanderMoveMod != 0 && !eMain.CheckIfBlocked(transform.forward, blockRad, minMoveDist, 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy")))
            { eMain.rb.AddRelativeForce(0, 0, wanderMoveMod * movementSpeed, ForceMode.Acceleration); }
        }
    }

    private void FireLoop()
    {
        if (eMain.shield <= 0)
        { return; }

        //no fire state
        if (fireState == 0)
        {
            //fire seq - player in range and not airborne
            if (eMain.seePlayer && eMain.GetAirTime() < 3 && Vector3.Distance(targetPos, transform.position) <= fireRange)
            { StartCoroutine(FireSeq()); }
        }
        else if (fireState == 2) //during fire state
        {
            //vertical torque
            Vector3 targetDir = (transform.InverseTransformDirection(targetPos - wpnSpawn00.position).normalized);//get targetdir local to body
            // Clamping y of the normalized local direction limits how far the weapon pitches
            // downward.
            targetDir.y = Mathf.Clamp(targetDir.y, -.4f, 1); //clamp in vertica
            Quaternion angularAxis = Quaternion.LookRotation(targetDir); //to quaternion
            // The turn rate is half the angle off, held between 12 and 90 degrees per second. For
            // example, 40 degrees off gives 20 degrees per second, and 10 degrees off gives 12.
            float ang = Mathf.Clamp(Vector3.Angle(targetPos - wpnSpawn00.position, wpnSpawn00.transform.forward) / 2, 12, 90); //angle clamp so non-updated angle bodies dont lock up when player has z movement
            wpnSpawn00.transform.rotation = Quaternion.RotateTowards(wpnSpawn00.transform.rotation, transform.rotation * angularAxis, ang * Time.deltaTime); //rotate towards - quicker if angle between vertical plane and targetDir is higher

            //khets LUGs
            wpnSpawn01Rotator.transform.RotateAround(wpnSpawn01Rotator.transform.position, wpnSpawn01Rotator.transform.forward, 360 * Time.deltaTime);
        }

        //running khet burst fire
        if (fireState == 2)
        {
            fireSeqTimer -= Time.deltaTime;
            if (fireSeqTimer <= 0)
            {
                switch (fireMode)
                {
                    case 0: //laser fire
                        // The laser is switched on once. The timer is not refilled in this mode,
                        // so later frames only recheck activeSelf.
                        if (!laser.activeSelf)
                        { laser.SetActive(true); }
                        break;
                    case 1: //normal khet burst
                        bullet = new GameObject[wpnSpawn01.Length];

                        for (int i = 0; i < wpnSpawn01.Length; i++)
                        {
                            bullet[i] = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");
                            if (bullet[i] != null)
                            {
                                bullet[i].transform.position = wpnSpawn01[i].position;
                                bullet[i].transform.rotation = wpnSpawn00.transform.rotation;
                                bullet[i].GetComponent<WpnEBullet>().owner = gameObject;
                                bullet[i].SetActive(true);
                            }
                        }
                        asWpn.PlayOneShot(acWpn[0], asWpn.volume);

                        // This gives about 5.7 stream volleys per second.
                        fireSeqTimer += .175f;
                        break;
                    case 2: //fork khet burst
                        bullet = new GameObject[7];
                        // Seven bolts are fanned at 10-degree steps across plus or minus 30
                        // degrees around the weapon's local y axis. A new fan fires every 0.5 s.
                        float[] angle = { 0, 10, -10, 20, -20, 30, -30 };

                        for (int i = 0; i < bullet.Length; i++)
                        {
                            bullet[i] = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");
                            if (bullet[i] != null)
                            {
                                bullet[i].transform.position = wpnSpawn00.position;
                                bullet[i].transform.rotation = wpnSpawn00.transform.rotation * Quaternion.Euler(0, angle[i], 0);
                                bullet[i].GetComponent<WpnEBullet>().owner = gameObject;
                                bullet[i].SetActive(true);
                            }
                        }
                        asWpn.PlayOneShot(acWpn[1], asWpn.volume);

                        fireSeqTimer += .5f;
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Charge effects play whatever the mode turns out to be, because the mode is chosen only after
    /// the charge.
    /// </summary>
    private IEnumerator FireSeq()
    {
        fireState = 1; //1 charge

        //pitch cylinder align on targetpos
        Vector3 targetDir = (transform.InverseTransformDirection(targetPos - wpnSpawn00.position).normalized);//get targetdir local to body
        targetDir.y = Mathf.Clamp(targetDir.y, -.4f, 1); //clamp in vertical
        // Snaps the weapon straight onto the target at the start. During firing FireLoop then
        // turns it gradually.
        wpnSpawn00.transform.rotation = transform.rotation * Quaternion.LookRotation(targetDir);

        chargeFX.Play();
        asChargeSFX.PlayOneShot(asChargeSFX.clip, asChargeSFX.volume);

        yield return new WaitForSeconds(fireChargeTime);
        // The integer overload gives 0, 1 or 2.
        fireMode = Random.Range(0, 3); //random fire mode
        // Zero makes the first shot, or the laser switch-on, happen on the first frame of state 2.
        fireSeqTimer = 0;
        fireState = 2; //2 firing

        yield return new WaitForSeconds(Random.Range(fireDurationMin, fireDurationMax));
        fireState = 3; //3 die down

        if (laser.activeSelf)
        {
            laser.GetComponent<WpnELaser>().Dissipate();
            laser.SetActive(false);
            puffFX.Play();
            asPuffSFX.PlayOneShot(asPuffSFX.clip, asPuffSFX.volume);
        }

        // fireState stays 3 during this wait, so Movement resumes, but FireLoop starts no new
        // sequence.
        yield return new WaitForSeconds(Random.Range(fireCooldownMin, fireCooldownMax));
        wpnSpawn00.transform.rotation = transform.rotation; //reset pitch cylinder
        fireState = 0; //no fire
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
