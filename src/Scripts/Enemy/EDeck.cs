/*
 * Controls an enemy that wanders by random yaw torque and forward thrust. When the player is
 * within 50 units, it runs a charge, fire and cooldown sequence that sprays pooled bullets from
 * its side spawns, while a separate coroutine launches missiles from the top spawn. fireState
 * links the parts: FireSeq moves it from 0 to 1, 2, 3 and back to 0 through waits. FireLoop starts
 * a sequence only in state 0 and shoots only in state 2, MovementWander uses the faster turn rate
 * in state 2, and the crystal spins faster in states 1 and 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EDeck : MonoBehaviour
{
    public Transform[] wpnSpawnSide = new Transform[2]; // to sides
    public Transform wpnSpawnTop; // top
    public ParticleSystem chargeFX;

    public AudioSource asChargeSFX;
    public AudioSource asWpn;

    private EMain eMain;

    private float movementSpeed = 25f;
    private float rotationSpeed = 12f;
    private float fireRotationSpeed = 40f;

    private float missileFireDelayMin = 10f;
    private float missileFireDelayMax = 20f;

    #region preview movement and firing
    /// <summary>
    /// wanderMoveMod is 0 or 1 and wanderRotMod is -1, 0 or 1; they scale the thrust and the yaw
    /// torque.
    /// </summary>
    private int wanderMoveMod = 0;
    private int wanderRotMod = 0;
    private float wanderTimer = 2f;
    private float wanderTimeMin = 1f;
    private float wanderTimeMax = 3f;

    private float fireChargeTime = 2f; // stay still delay before firing
    private float fireCooldownMin = 2f;
    private float fireCooldownMax = 5f;
    private float fireRange = 50f; // has to be close to enemy to start firing charge

    // bullet fire rate delay in s
    // if wanderRotMod == 0:
    // lower rate
    // else, quicker fire1Delay
    private float fire0Delay = 0.25f;
    private float fire1Delay = 0.15f;

    /// <summary>
    /// Only FireSeq moves this back to 0.
    /// </summary>
    private int fireState = 0; // 0 - idle, 1 - charging, 2 - firing, 3 - cooldown
    private float fireTimer = 0f;
    private float fireDurationMin = 2f;
    private float fireDurationMax = 4f;
    #endregion

    /// <summary>
    /// The blocked check casts a 2.5-radius sphere 6 units ahead.
    /// </summary>
    private float blockRad = 2.5f, blockLen = 6f;

    public GameObject crystalRotator;
    float crystalRotatorSpeed0 = 90f;
    float crystalRotatorSpeed1 = 270f;
    int crystalRotDir = 1;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    private void OnEnable()
    {
        // Clears any charge effect left from a sequence cut off by disabling.
        chargeFX.Stop();

        // wander setup
        wanderTimer = Random.Range(wanderTimeMin, wanderTimeMax);
        wanderMoveMod = 0;
        wanderRotMod = 0;

        // Needed because OnDisable can stop FireSeq mid-sequence; without this reset, a re-enabled
        // enemy would stay in states 1–3 and never fire again.
        fireState = 0;
        fireTimer = 0f;

        StartCoroutine(FireMissile());

        // rotator dir
        crystalRotDir = Random.value >= 0.5f ? -1 : 1;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        chargeFX.Stop();
    }

    private void Update()
    {
        // crystal rotator
        crystalRotator.transform.RotateAround(
            crystalRotator.transform.position,
            crystalRotator.transform.up,
            crystalRotDir * (fireState == 1 || fireState == 2 ? crystalRotatorSpeed1 : crystalRotatorSpeed0) * Time.deltaTime);
    }

    private void LateUpdate()
    {
        // Runs in LateUpdate, so the bullet timer counts in Time.deltaTime.
        FireLoop();
    }

    private void FixedUpdate()
    {
        MovementWander();
    }
    #region movement
    // fire loop, to be called in late update
    private void FireLoop()
    {
        // A depleted shield stops new sequences and bullet volleys, but not a running FireSeq.
        if (eMain.shield <= 0f)
            return;

        if (fireState == 0)
        {
            if (!eMain.playerRef.activeSelf)
                return;

            // в мирное время не стреляет / слишком далеко / cinematic cam
            if (eMain.GetWorldTime() < 2f || Vector3.Distance(eMain.playerRef.transform.position, transform.position) > fireRange)
                return;

            // close to player, start sequence
            StartCoroutine(FireSeq());
        }
        else if (fireState == 2)
        {
            // spawn natural bullets
            fireTimer -= Time.deltaTime;
            // The timer is 0 on entering state 2, so the first volley goes out at once. Later
            // delays are added rather than assigned, so overshoot carries over: a 0.02 s overshoot
            // with a 0.25 s delay leaves a 0.23 s wait.
            if (fireTimer <= 0f)
            {
                // One bullet per side spawn, each tilted 2 degrees about the spawn's local x axis.
                GameObject[] wpnB = new GameObject[wpnSpawnSide.Length];
                for (int i = 0; i < wpnSpawnSide.Length; i++)
                {
                    wpnB[i] = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");
                    if (wpnB[i] != null)
                    {
                        wpnB[i].transform.position = wpnSpawnSide[i].position;
                        wpnB[i].transform.rotation = wpnSpawnSide[i].rotation * Quaternion.Euler(-2f, 0f, 0f);
                        wpnB[i].GetComponent<WpnEBullet>().owner = this.gameObject;
                        wpnB[i].SetActive(true);
                    }
                }
                // Plays once per volley, even if the pool returned no bullets.
                asWpn.PlayOneShot(asWpn.clip, asWpn.volume);

                // 0.25 s between volleys while not turning, 0.15 s while turning.
                fireTimer += wanderRotMod == 0 ? fire0Delay : fire1Delay;
            }
        }
    }

    IEnumerator FireSeq()
    {
        // Setting state 1 at once keeps the next FireLoop from starting a second sequence.
        fireState = 1;
        chargeFX.Play();
        asChargeSFX.PlayOneShot(asChargeSFX.clip, asChargeSFX.volume);

        yield return new WaitForSeconds(fireChargeTime);

        fireState = 2;
        fireTimer = 0f;

        // A 99 s timer keeps MovementWander from re-rolling during firing; when turning, forward
        // thrust is cleared, so the enemy spins in place at fireRotationSpeed.
        wanderTimer = 99f; // stay still until finished firing
        if (wanderRotMod != 0)
        {
            // dont stay still if semi-orbiting
            wanderMoveMod = 0;
        }

        yield return new WaitForSeconds(Random.Range(fireDurationMin, fireDurationMax));

        // Firing lasted 2–4 s; cooldown then lasts 2–5 s before the sequence returns to idle.
        fireState = 3;

        // Zero makes the next MovementWander call re-roll during cooldown.
        wanderTimer = 0f; // start wander soon
        yield return new WaitForSeconds(Random.Range(fireCooldownMin, fireCooldownMax));

        // finished cooldown, return to normal
        fireState = 0;
    }

    private void MovementWander()
    {
        // no wander at long distance
        if (eMain.GetAirTime() > 3f)
            return;

        #region get random wander
        // The timer ticks only while air time is at most 3 s.
        wanderTimer -= Time.fixedDeltaTime;
        if (wanderTimer <= 0f)
        {
            // Every re-roll turns thrust on; Random.Range with ints excludes 2, so the turn
            // direction is -1, 0 or 1.
            wanderMoveMod = 1;
            wanderRotMod = Random.Range(-1, 2);

            wanderTimer = Random.Range(wanderTimeMin, wanderTimeMax);
        }
        #endregion

        // да, можно и через lookrotation, но торк короче
        // потому что в прошлых движухах использовалось, мне лень
        #region free wander
        eMain.rb.AddRelativeTorque(0f, wanderRotMod * (fireState == 2 ? fireRotationSpeed : rotationSpeed), 0f, ForceMode.Acceleration);
        #endregion

        // blocked check
        bool isBlocked = eMain.CheckIfBlocked(transform.forward, blockRad, blockLen,
            (1 << LayerMask.NameToLayer("Player")) |
            (1 << LayerMask.NameToLayer("Enemy")));

        // Only the Player and Enemy layers block thrust here; the yaw torque above is applied
        // either way.
        if (!isBlocked)
        {
            eMain.rb.AddRelativeForce(0f, 0f, wanderMoveMod * movementSpeed, ForceMode.Acceleration);
        }
    }
    #endregion

    IEnumerator FireMissile()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(missileFireDelayMin, missileFireDelayMax) / (eMain.seePlayerAir ? 2.5f : 1f));

            if (!eMain.playerRef.activeSelf)
                continue;

            if (Vector3.Distance(eMain.playerRef.transform.position, transform.position) >
                (eMain.seePlayerAir ? eMain.detectRangeAir : eMain.detectRange))
                continue;

            // no firing early game / cinematic cam
            if (eMain.GetWorldTime() <= 2f)
                continue;

            GameObject wpnM = ObjectPooler.SharedInstance.GetPooledObject("WpnEM");
            if (wpnM != null)
            {
                // Missiles always leave from the top spawn, facing the way it faces.
                wpnM.transform.position = wpnSpawnTop.transform.position;
                wpnM.transform.rotation = wpnSpawnTop.transform.rotation;
                wpnM.GetComponent<WpnEMissile>().owner = this.gameObject;
                wpnM.SetActive(true);
            }
        }
    }
}
