/*
 * The player ship's controller. Input System message handlers such as OnPitch, OnMoveZ and OnFire1
 * only store axis values and button flags in private fields. Update uses those fields to run
 * firing, the spray weapon, cooldowns, invulnerability, collision tuning and hit slow-motion, and
 * FixedUpdate turns them into relative force and torque on the Rigidbody, together with jump,
 * boost and the spawn push. Damage comes in through ApplyDmg and can start the KillPlayer
 * coroutine, which disables the ship and opens the game-over menu. Nearly every handler and both
 * loops return early while Time.timeScale is zero, so pausing freezes input and timers.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections;

public class Player : MonoBehaviour
{
    /// <summary>
    /// When true, Start moves the ship to a random point on a sphere around the origin, facing the
    /// centre.
    /// </summary>
    public bool randomizeSpawnPos = true;

    /// <summary>
    /// Settings asset read for the audio mixer, the hit slow-motion length and the laser aim
    /// toggle.
    /// </summary>
    public GameSettings GSData;

    public Rigidbody rb;

    public GravityBody gravBody;

    /// <summary>
    /// Used for the soft boundary, combo reset, difficulty scaling and game mode checks; Start
    /// reads the shared instance instead.
    /// </summary>
    public SolarController sc;

    public CinemachineImpulseSource blastImpuse;

    public ParticleSystem[] powFX;

    public AudioSource asPowSFX;
    public AudioClip[] acPowSFX;

    [Header("MOVEMENT")]
    private Vector3 moveVec = Vector3.zero;
    private Vector3 rotVec = Vector3.zero;
    /// <summary>
    /// No handler writes z, so roll comes from rotVec alone.
    /// </summary>
    private Vector3 rotVecMouse = Vector3.zero;
    /// <summary>
    /// Torque applied each fixed step; OnFire3 also reads it to pick the spray spin direction.
    /// </summary>
    private Vector3 rotVecTotal = Vector3.zero;
    private Vector3 moveVecTotal = Vector3.zero;
    /// <summary>
    /// Gravity vector captured when the jump starts, so the thrust direction stays fixed for the
    /// whole jump.
    /// </summary>
    private Vector3 jumpVec = Vector3.zero;
    public float movementSpeed = 75f;
    public float yawSpeed = 24;
    public float pitchSpeed = 18;
    public float rollSpeed = 35;
    public float jumpTimeMax = 2;
    public float jumpForce = 750;
    private bool isJumping;
    private float jumpTimer = 0;
    /// <summary>
    /// airTime counts seconds off the ground and worldTime counts seconds on it; each is zeroed
    /// while the other grows.
    /// </summary>
    public float airTime = 0.1f;
    public float worldTime = 0;
    public ParticleSystem jumpFX;
    public AudioSource asEngineSFX;
    private float asEngineSFXPitchVel;
    public AudioSource asJumpSFX;
    public AudioClip[] acJump;
    public AudioSource asJumpSFXloop;
    /// <summary>
    /// Seconds of forward push after spawning; touching a World trigger zeroes it.
    /// </summary>
    private float spawnPushTime = 1.5f;

    [Header("SHIELD")]
    public float shield = 100f;
    public float shieldMax = 100f;
    public float shieldSuperMax = 128f;
    public bool invulPowOn;
    /// <summary>
    /// Update recomputes invulPowOn from this each frame, so setting the flag alone only lasts
    /// until the next frame.
    /// </summary>
    public float invulPowTimer;
    public float invulPowTime = 10f;
    /// <summary>
    /// colDmg and colForce are rebuilt every Update from the Def, Boost and BoostInvul values, so a
    /// direct edit lasts one frame.
    /// </summary>
    public float colDmg = 10f;
    public float colDmgDef = 10f;
    public float colDmgBoost = 30f;
    public float colDmgBoostInvul = 300f;
    public float colForce = 50;
    public float colForceDef = 50f;
    public float colForceBoost = 250;
    public float colForceBoostInvul = 750f;
    /// <summary>
    /// While above zero, ApplyDmg calls that request an invincibility frame are ignored.
    /// </summary>
    private float invincibilityFrameTimer;
    public Player_FXHitImpact hitFX;
    public GameObject invulFX;
    private float dmgSlowMoTimer;
    /// <summary>
    /// Value that Time.timeScale is driven to; it stays between 0.5 and 1.
    /// </summary>
    private float dmgSlowMoFactor = 1f;
    private GameObject explodeFX;
    public AudioSource asCrash;
    public AudioClip acCrashBoost;
    public AudioClip acCrashInvul;

    [Header("WEAPON")]
    public float firePow;
    public float firePowPerLevel = 100f;
    /// <summary>
    /// Each row is a fire level and each column a wpnSpawn index; the value is that bullet's
    /// damage, and 0 leaves the muzzle unused. For example, firePow 250 gives level 2, so the two
    /// outer muzzles fire 10 each and the centre is silent.
    /// </summary>
    public int[,] fireMode = new int[,] {{0,10,0},{0,15,0},{10,0,10},{10,10,10},{10,15,10}};
    public float bombs = 3f;
    public float bombsDef = 3f;
    public float bombsMax = 9f;
    private float fireDelay = 0.2f;
    /// <summary>
    /// Cooldown shared by normal fire and the spray. Adding the delay instead of setting it carries
    /// leftover time into the next shot.
    /// </summary>
    private float fireTimer;
    private float bombDelay = 1.2f;
    private float bombTimer;
    private float bombDmg = 128f;
    private float bombForce = 100;
    private float bombRadius = 75;
    private GameObject bombFX;
    public Transform[] wpnSpawn = new Transform[5];
    public AudioSource asWpn;
    public AudioClip[] acWpn;
    public AudioClip[] acWpnPow;
    /// <summary>
    /// Fixed buffer for the bomb overlap query; hits beyond 250 colliders are dropped.
    /// </summary>
    private Collider[] bombHitC = new Collider[250];
    /// <summary>
    /// Enemies already damaged by the current blast, so an enemy with several colliders is hit
    /// once.
    /// </summary>
    private List<GameObject> bombHitO = new List<GameObject>();

    [Header("SPRAY")]
    public float fireEXTime = 2f;
    /// <summary>
    /// Spray fuel in seconds; it drains while spraying and refills at a sixth of that rate.
    /// </summary>
    public float fireEXTimer = 2f;
    private float sprayDelay = 0.1f;
    private bool isFire;
    private bool isFireEX;
    /// <summary>
    /// Spin direction of sprayRotator, set when the spray starts.
    /// </summary>
    private float sprayRotDir;
    private int sprayBulletsMin = 6;
    private int sprayBulletsMax = 12;
    public Transform spraySpawn;
    public GameObject sprayRotator;
    /// <summary>
    /// Used only as the SmoothDamp velocity store for each quaternion component, not as a rotation.
    /// </summary>
    private Quaternion sprayDampVec = Quaternion.Euler(0, 0, 0);

    public bool isBoosting;
    [Header("BOOST")]
    public float boostSpeedMod = 3f;
    public float boostTime = 2;
    /// <summary>
    /// Boost fuel in seconds; FixedUpdate drains it and refills it at 1/1.5 of real time.
    /// </summary>
    public float boostTimer = 2;
    public ParticleSystem[] boostFX;
    public AudioSource asBoostSFXloop;
    public AudioSource asBoostSFXend;
    private Vector3 retVel = Vector3.zero;
    public CinemachineImpulseSource boostImpulse;

    [Header("CAM & HUD")]
    public Camera cam;
    public PlayerCam camScriptRef;
    public UHud hudRef;
    public LineRenderer laserLine;


    void OnPitch(InputValue val) {
        // Zeroing the axis while paused keeps the ship from spinning on old input after resume.
        if (Time.timeScale == 0) {
            rotVec.x = 0;
            return;
        }
        rotVec.x = -val.Get<float>();
    }

    void OnPitchMouse(InputValue val) {
        if (Time.timeScale == 0) {
            rotVecMouse.x = 0;
            return;
        }
        // The mouse delta arrives per frame, but torque is applied per fixed step, so it is scaled
        // by that ratio. For example, 0.02 / 0.005 gives four times the delta at 200 fps.
        rotVecMouse.x = -val.Get<float>() * (Time.fixedUnscaledDeltaTime / Time.unscaledDeltaTime);
    }

    void OnYaw(InputValue val) {
        if (Time.timeScale == 0) {
            rotVec.y = 0;
            return;
        }
        rotVec.y = val.Get<float>();
    }

    void OnYawMouse(InputValue val) {
        if (Time.timeScale == 0) {
            rotVecMouse.y = 0;
            return;
        }
        rotVecMouse.y = val.Get<float>() * (Time.fixedUnscaledDeltaTime / Time.unscaledDeltaTime);
    }

    void OnRoll(InputValue val) {
        if (Time.timeScale == 0) {
            rotVec.z = 0;
            return;
        }
        rotVec.z = -val.Get<float>();
    }

    void OnMoveZ(InputValue val) {
        if (Time.timeScale == 0) {
            moveVec.z = 0;
            return;
        }
        moveVec.z = val.Get<float>();
    }

    void OnMoveX(InputValue val) {
        if (Time.timeScale == 0) {
            moveVec.x = 0;
            return;
        }
        moveVec.x = val.Get<float>();
    }

    /// <summary>
    /// The jump starts only on a press while grounded and not already jumping. Releasing ends it,
    /// so height depends on hold time, capped by jumpTimeMax.
    /// </summary>
    void OnJump(InputValue val) {
        if (Time.timeScale == 0) {
            isJumping = false;
            return;
        }

        if (val.isPressed && gravBody.isGrounded && !isJumping) {
            isJumping = true;
            jumpTimer = 0;
            jumpVec = gravBody.gravityVec;
            jumpFX.Play();
            asJumpSFXloop.Play();
            asJumpSFX.pitch = Random.Range(0.85f, 1f);
            asJumpSFX.PlayOneShot(acJump[0], asJumpSFX.volume);
        }

        if (!val.isPressed) {
            isJumping = false;
        }
    }

    /// <summary>
    /// Boost needs fuel above zero to start; releasing the button or running out of fuel ends it.
    /// </summary>
    void OnBoost(InputValue val) {
        if (Time.timeScale == 0) {
            isBoosting = false;
            return;
        }

        if (val.isPressed && !isBoosting && boostTimer > 0) {
            isBoosting = true;
        }

        if (!val.isPressed) {
            isBoosting = false;
        }
    }

    void OnFire1(InputValue val) {
        if (Time.timeScale == 0) {
            isFire = false;
            return;
        }
        isFire = val.isPressed;
    }

    void OnFire2(InputValue val) {
        if (Time.timeScale == 0) {
            return;
        }
        // Needs a press, an expired cooldown and at least one bomb; bombs is a float, so one whole
        // bomb is spent per use.
        if (!val.isPressed || (bombTimer > 0 || bombs <= 0)) {
            return;
        }

        bombTimer = bombDelay;
        bombs--;
        StartCoroutine(BombSeq());
    }

    /// <summary>
    /// Plays the pooled blast effect attached to the ship for 0.4 s, then detaches it so it stays
    /// in place. The damage query then runs from the ship's position at that later moment.
    /// </summary>
    IEnumerator BombSeq() {
        bombHitO.Clear();

        bombFX = ObjectPooler.SharedInstance.GetPooledObject("FXPBomb");
        if (bombFX != null) {
            bombFX.transform.SetParent(transform, false);
            bombFX.transform.position = transform.position;
            bombFX.transform.rotation = transform.rotation;
            bombFX.SetActive(true);
            bombFX.GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.4f);
            bombFX.transform.SetParent(null);
            bombFX = null;
        }

        // Triggers are included so projectiles with trigger colliders are found.
        int hitCount = Physics.OverlapSphereNonAlloc(transform.position, bombRadius, bombHitC, (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("WpnEnemy")) | (1 << LayerMask.NameToLayer("WpnEnemy2WpnPlayerHit")), QueryTriggerInteraction.Collide);
        for (int i = 0; i < hitCount; i++) {
            if (!bombHitO.Contains(bombHitC[i].gameObject)) {
                if (bombHitC[i].gameObject.CompareTag("Enemy")) {
                    EMain e = bombHitC[i].gameObject.GetComponent<EMain>();
                    // An enemy is recorded only when its ApplyDmg returns true, so one that
                    // returned false can be tried again through another collider.
                    if (e.ApplyDmg(bombDmg, false, true, 2, true)) {
                        if (!e.isSteadfast) {
                            e.rb.AddExplosionForce(bombForce, transform.position, 0, 0, ForceMode.Impulse);
                        }

                        bombHitO.Add(bombHitC[i].gameObject);
                    }
                } else if (bombHitC[i].gameObject.CompareTag("WpnE") && bombHitC[i].gameObject.GetComponent<WpnELaser>() == null) {
                    if (bombHitC[i].gameObject.GetComponent<WpnEBullet>()) {
                        bombHitC[i].gameObject.GetComponent<WpnEBullet>().Explode();
                    } else if (bombHitC[i].gameObject.GetComponent<WpnEFireball>()) {
                        bombHitC[i].gameObject.GetComponent<WpnEFireball>().Explode(true);
                    } else if (bombHitC[i].gameObject.GetComponent<WpnEMissile>()) {
                        bombHitC[i].gameObject.GetComponent<WpnEMissile>().Explode(true);
                    }
                }
            }
        }
    }

    void OnFire3(InputValue val) {
        if (Time.timeScale == 0) {
            isFireEX = false;
            return;
        }
        if (!val.isPressed) {
            isFireEX = false;
            return;
        }
        // Ignores presses while already spraying or while fuel is at or below zero.
        if (isFireEX || fireEXTimer <= 0) {
            return;
        }

        float[] rotMod = new float[] {-1f, 1f};
        isFireEX = true;
        // Spin follows the current turn: yaw on the ground, pitch in the air. Scaling by 1000 and
        // clamping turns most inputs into ±1, while tiny ones such as -0.0005 give -0.5.
        sprayRotDir = Mathf.Clamp((gravBody.isGrounded ? rotVecTotal.y : rotVecTotal.x) * 1000f, -1f, 1f);
        if (sprayRotDir == 0) {
            // With no turn input, a random direction of -1 or 1 is picked.
            sprayRotDir = rotMod[Random.Range(0,rotMod.Length)];
        }
    }

    void OnBreak() {
        // The pause menu opens only while the ship is alive and the game is not already paused.
        if (shield <= 0 || Time.timeScale == 0) {
            return;
        }
        hudRef.ShowPauseMenu();
    }

    void Awake() {
        rb = GetComponent<Rigidbody>();
        gravBody = GetComponent<GravityBody>();
    }

    void OnEnable() {
        // Time and mixer pitch are restored in case the ship was disabled during slow-motion.
        Time.timeScale = 1f;
        GSData.a_Mixer.SetFloat("pitchSFX", 1f);
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        moveVec = Vector3.zero;
        rotVec = Vector3.zero;
        rotVecMouse = Vector3.zero;
        rotVecTotal = Vector3.zero;
        moveVecTotal = Vector3.zero;
        jumpVec = Vector3.zero;
        explodeFX = null;
        bombFX = null;

        asEngineSFX.pitch = 1f;
        asEngineSFXPitchVel = 0f;
        // The engine starts silent; FixedUpdate fades it up to 0.2.
        asEngineSFX.volume = 0f;
        asEngineSFX.PlayDelayed(0.1f);
    }

    void OnDisable() {
        asEngineSFX.Stop();
    }

    void Start() {
        if (randomizeSpawnPos) {
            // Fallback radius when no shared SolarController exists.
            float d = 270;
            if (SolarController.SharedInstance != null) {
                d = SolarController.SharedInstance.solarSize;
            }

            gameObject.transform.position = Random.onUnitSphere;
            // Normalising and scaling puts the ship exactly d units from the origin.
            gameObject.transform.position = (gameObject.transform.position - Vector3.zero).normalized * d;
            gameObject.transform.LookAt(Vector3.zero, gameObject.transform.up);
        }
        PlayerSetDefaults(false);
    }

    /// <summary>
    /// With capMin false this is a full reset: shield and bombs go to their defaults and firePow to
    /// zero. With capMin true, firePow is kept and shield and bombs are only raised to their
    /// defaults, so 7 bombs stay 7 but 1 becomes 3.
    /// </summary>
    public void PlayerSetDefaults(bool capMin) {
        moveVec = Vector3.zero;
        rotVec = Vector3.zero;
        rotVecMouse = Vector3.zero;
        rotVecTotal = Vector3.zero;
        moveVecTotal = Vector3.zero;
        jumpVec = Vector3.zero;

        foreach (ParticleSystem e in powFX) {
            e.Stop();
        }

        isJumping = false;
        jumpTimer = 0;
        airTime = 0.1f;
        worldTime = 0;
        jumpFX.Stop();
        asJumpSFXloop.Stop();
        spawnPushTime = 1.5f;

        if (!capMin || (capMin && shield < shieldMax)) {
            shield = shieldMax;
        }
        invulPowOn = false;
        invulPowTimer = 0;
        colDmg = colDmgDef;
        colForce = colForceDef;
        invincibilityFrameTimer = 0;
        invulFX.SetActive(false);
        dmgSlowMoTimer = 0;
        dmgSlowMoFactor = 1;

        if (!capMin) {
            firePow = 0;
        }
        if (!capMin || (capMin && bombs < bombsDef)) {
            bombs = bombsDef;
        }
        fireTimer = 0;
        bombTimer = 0;

        fireEXTimer = fireEXTime;
        isFire = false;
        isFireEX = false;

        boostTimer = boostTime;
        isBoosting = false;
        boostFX[0].Stop();
        boostFX[1].Stop();
        asBoostSFXloop.Stop();
        asEngineSFX.pitch = 1f;
        asEngineSFXPitchVel = 0f;

        if (camScriptRef) {
            camScriptRef.Reset();
        }
    }

    void Update() {
        if (Time.timeScale == 0) {
            return;
        }

        // A dead ship stops firing, spraying and boosting.
        if (shield <= 0) {
            isFire = false;
            isFireEX = false;
            isBoosting = false;
        }

        if (Cursor.lockState != CursorLockMode.Locked) {
            Cursor.lockState = CursorLockMode.Locked;
        }

        if (fireTimer > 0) {
            fireTimer -= Time.deltaTime;
        }
        // Normal fire is blocked while the spray is active.
        if (isFire && !isFireEX && fireTimer <= 0) {
            fireTimer += fireDelay;

            // For example, firePow 350 gives 350 / 100 = 3; the result is clamped to the table's
            // rows 0 to 4.
            int fireModeID = Mathf.Clamp(Mathf.FloorToInt(firePow / firePowPerLevel), 0, fireMode.GetLength(0) - 1);
            GameObject wpn;
            for (int i = 0; i < wpnSpawn.Length; i++) {
                if (fireMode[fireModeID,i] != 0) {
                    wpn = ObjectPooler.SharedInstance.GetPooledObject("WpnP");
                    if (wpn != null) {
                        wpn.transform.position = wpnSpawn[i].transform.position;
                        wpn.transform.rotation = transform.rotation;
                        wpn.GetComponent<WpnPBullet>().dmg = fireMode[fireModeID,i];
                        wpn.SetActive(true);
                    }
                }
            }

            // acWpn needs a clip for every fire level.
            asWpn.PlayOneShot(acWpn[fireModeID], asWpn.volume);
        }

        if (bombTimer > 0) {
            bombTimer -= Time.deltaTime;
        }
        if (isFireEX) {
            fireEXTimer -= Time.deltaTime;
            if (fireEXTimer <= 0) {
                // Leaving the fuel below zero means the refill must climb back past zero before
                // OnFire3 accepts a new press, which takes about 0.2 × 6 = 1.2 s.
                fireEXTimer = -0.2f;
                isFireEX = false;
            }
            if (fireTimer <= 0) {
                fireTimer += sprayDelay;

                // The integer Random.Range excludes its maximum, so each burst has 6 to 11
                // bullets.
                GameObject[] bArr = new GameObject[Random.Range(sprayBulletsMin,sprayBulletsMax)];
                for (int i = 0; i < bArr.Length; i++) {
                    // The first bullet goes straight ahead 60% of the time.
                    if (i == 0 && Random.value <= 0.6f) {
                        spraySpawn.rotation = transform.rotation;
                    }
                    else {
                        // Other bullets get a random angle around the spinning rotator: yaw on the
                        // ground, pitch in the air.
                        spraySpawn.rotation = sprayRotator.transform.rotation * Quaternion.Euler(gravBody.isGrounded ? 0 : Random.Range(-180,180),gravBody.isGrounded ? Random.Range(-180,180) : 0,0);
                    }

                    bArr[i] = ObjectPooler.SharedInstance.GetPooledObject("WpnP");
                    if (bArr[i] != null) {
                        // Bullets spawn 2 units ahead of the spray point.
                        bArr[i].transform.position = spraySpawn.position + (spraySpawn.forward * 2);
                        bArr[i].transform.rotation = spraySpawn.rotation;
                        bArr[i].GetComponent<WpnPBullet>().dmg = 10f;
                        bArr[i].SetActive(true);
                    }
                }

                asWpn.PlayOneShot(acWpn[3], asWpn.volume);
            }
            // Spins at 2880 degrees per second, eight turns, in the direction chosen by OnFire3.
            sprayRotator.transform.RotateAround(sprayRotator.transform.position, (gravBody.isGrounded ? sprayRotator.transform.up : sprayRotator.transform.right) * sprayRotDir, 2880 * Time.deltaTime);
        }
        else if (!isFireEX) {
            if (fireEXTimer <= fireEXTime) {
                // Refill at one sixth of real time, so 2 s of fuel takes 12 s to refill from
                // empty.
                fireEXTimer += Time.deltaTime / 6;
                if (fireEXTimer > fireEXTime) {
                    fireEXTimer = fireEXTime;
                }
            }
            if (sprayRotator.transform.rotation != transform.rotation) {
                // Eases the rotator back to the ship's rotation by smoothing each quaternion
                // component separately.
                sprayRotator.transform.rotation = new Quaternion(Mathf.SmoothDamp(sprayRotator.transform.rotation.x, transform.rotation.x, ref sprayDampVec.x, 0.15f), Mathf.SmoothDamp(sprayRotator.transform.rotation.y, transform.rotation.y, ref sprayDampVec.y, 0.15f), Mathf.SmoothDamp(sprayRotator.transform.rotation.z, transform.rotation.z, ref sprayDampVec.z, 0.15f), Mathf.SmoothDamp(sprayRotator.transform.rotation.w, transform.rotation.w, ref sprayDampVec.w, 0.15f));
            }
        }

        UpdateAimHelp();

        invulPowOn = invulPowTimer > 0;
        if (invulPowOn) {
            invulPowTimer -= Time.deltaTime;
            if (!invulFX.activeSelf) {
                invulFX.SetActive(true);
            }
        }
        else {
            if (invulFX.activeSelf) {
                invulFX.SetActive(false);
            }
        }
        if (invincibilityFrameTimer > 0) {
            invincibilityFrameTimer -= Time.deltaTime;
        }
        // Plain values by default, boosted values while boosting, and the largest values when
        // boosting with invulnerability.
        colDmg = colDmgDef;
        colForce = colForceDef;
        if (isBoosting) {
            colForce = colForceBoost;
            colDmg = colDmgBoost;
            if (invulPowOn) {
                colDmg = colDmgBoostInvul;
                colForce = colForceBoostInvul;
            }
        }

        // Unscaled time is used because this block sets timeScale itself. The factor falls by 1
        // per real second to 0.5, holds until the timer ends, then rises by 0.5 per second back to
        // 1.
        if (dmgSlowMoTimer > 0) {
            if (dmgSlowMoFactor > 0.5f) {
                dmgSlowMoFactor -= Time.unscaledDeltaTime;
            }
            dmgSlowMoTimer -= Time.unscaledDeltaTime;
        }
        else if (dmgSlowMoFactor < 1) {
            dmgSlowMoFactor += Time.unscaledDeltaTime / 2f;
        }
        dmgSlowMoFactor = Mathf.Clamp(dmgSlowMoFactor, 0.5f, 1f);
        if (Time.timeScale != dmgSlowMoFactor) {
            Time.timeScale = dmgSlowMoFactor;
            // Mixer pitch follows timeScale so sound effects slow down with the game.
            GSData.a_Mixer.SetFloat("pitchSFX", dmgSlowMoFactor);
        }
    }

    void FixedUpdate() {
        if (Time.timeScale == 0) {
            return;
        }

        if (spawnPushTime > 0) {
            // Lerp clamps spawnPushTime to 1, so the push is full strength for the first 0.5 s and
            // fades to zero over the last second. The target is boosted speed minus the raw
            // forward input.
            rb.AddRelativeForce(0, 0, Mathf.Lerp(0, movementSpeed * boostSpeedMod - moveVec.z, spawnPushTime), ForceMode.Acceleration);
            spawnPushTime -= Time.fixedDeltaTime;
        }

        if (isJumping) {
            jumpTimer += Time.fixedDeltaTime;
            // Thrust blends from jumpForce at the surface toward -0.98 × pullForce at 6 units of
            // distance, and is clamped to 0..jumpForce. At 3 units it is halfway between the two.
            rb.AddForce(jumpVec * Mathf.Clamp(Mathf.Lerp(jumpForce, -gravBody.pullForce * 0.98f, gravBody.distToSurface / 6), 0, jumpForce), ForceMode.Acceleration);
            if (jumpTimer > jumpTimeMax) {
                isJumping = false;
            }
        }
        else {
            if (jumpFX.isPlaying) {
                jumpFX.Stop();
            }
            if (asJumpSFXloop.isPlaying) {
                asJumpSFXloop.Stop();
                asJumpSFX.pitch = 1;
                // The landing sound plays only if the jump lasted more than 0.25 s.
                if (jumpTimer > 0.25f) {
                    asJumpSFX.PlayOneShot(acJump[1], asJumpSFXloop.volume);
                }
            }
            jumpTimer = 0;
        }

        if (isBoosting) {
            boostImpulse.GenerateImpulse(new Vector3(0,0,1));
            if (!boostFX[0].isPlaying) {
                boostFX[0].Play();
                boostFX[1].Play();
            }
            if (!asBoostSFXloop.isPlaying) {
                asBoostSFXloop.Play();
            }

            boostTimer -= Time.fixedDeltaTime;
            if (boostTimer <= 0) {
                // A negative value blocks OnBoost, which needs fuel above zero, until the refill
                // climbs back, about 0.3 s.
                boostTimer = -0.2f;
                isBoosting = false;
            }
        }
        else {
            if (boostFX[0].isPlaying) {
                boostFX[0].Stop();
            }
            if (asBoostSFXloop.isPlaying) {
                asBoostSFXloop.Stop();
                asBoostSFXend.PlayOneShot(asBoostSFXend.clip, asBoostSFXend.volume);
            }

            if (boostTimer <= boostTime) {
                boostTimer += Time.fixedDeltaTime / 1.5f;
                if (boostTimer > boostTime) {
                    boostTimer = boostTime;
                }
            }
        }

        moveVecTotal = moveVec * movementSpeed;
        // Key and mouse input are summed, clamped to ±3, then scaled; for example a summed pitch
        // of 5 gives 3 × 18 = 54.
        rotVecTotal.x = Mathf.Clamp(rotVec.x + rotVecMouse.x, -3, 3) * pitchSpeed;
        rotVecTotal.y = Mathf.Clamp(rotVec.y + rotVecMouse.y, -3, 3) * yawSpeed;
        rotVecTotal.z = Mathf.Clamp(rotVec.z + rotVecMouse.z, -3, 3) * rollSpeed;
        if (gravBody.isGrounded) {
            airTime = 0;
            worldTime += Time.fixedDeltaTime;
            // On the ground only yaw torque is applied.
            rotVecTotal.x = 0;
            rotVecTotal.z = 0;
        }
        else {
            airTime += Time.fixedDeltaTime;
            worldTime = 0;
        }

        if (isBoosting) {
            moveVecTotal.x /= boostSpeedMod;
            // Boosting forces full forward speed whatever the input, and cuts strafe and turning
            // by the modifier.
            moveVecTotal.z = movementSpeed * boostSpeedMod;
            rotVecTotal.x /= boostSpeedMod;
            rotVecTotal.y /= boostSpeedMod;
        }
        rb.AddRelativeForce(moveVecTotal, ForceMode.Acceleration);
        rb.AddRelativeTorque(rotVecTotal, ForceMode.Acceleration);

        if (asEngineSFX.isPlaying) {
            if (asEngineSFX.volume < 0.2f) {
                asEngineSFX.volume = Mathf.Clamp(asEngineSFX.volume + Time.fixedDeltaTime * 0.3f, 0, 0.2f);
            }
            // The target pitch goes from 0.5 at rest to 0.9 at full single-axis input; a diagonal
            // of magnitude about 1.41 gives about 1.07. Boost uses t = 2 unclamped, giving 1.3.
            asEngineSFX.pitch = Mathf.SmoothDamp(asEngineSFX.pitch, Mathf.LerpUnclamped(0.5f,0.9f,isBoosting ? 2 : Mathf.Abs(moveVecTotal.magnitude / movementSpeed)), ref asEngineSFXPitchVel, 0.4f);
        }

        if (sc && Vector3.Distance(Vector3.zero, transform.position) >= sc.solarSize + 20f) {
            // Soft boundary: past solarSize + 20 from the origin the ship is pulled back at 4 per
            // unit of overshoot, so 10 units past gives 40.
            rb.AddForce((Vector3.zero - transform.position).normalized * ((Vector3.Distance(Vector3.zero, transform.position) - (sc.solarSize + 20f)) * 4f), ForceMode.Acceleration);
        }
        // Losing window focus opens the pause menu while alive.
        if (!Application.isFocused && shield > 0) {
            hudRef.ShowPauseMenu();
        }
    }

    /// <summary>
    /// Returns false when dead or inside the invincibility window, true otherwise, even when
    /// invulnerability absorbs the hit. Infinite damage ignores invulnerability. killSeqMode is
    /// passed to KillPlayer, and hitRad above zero shows the hit effect.
    /// </summary>
    public bool ApplyDmg(float dmg, bool scaleDmg, bool doInvincibilityFrame, int killSeqMode, Vector3 hitPos, float hitRad) {
        if (shield <= 0) {
            return false;
        }
        if (doInvincibilityFrame) {
            if (invincibilityFrameTimer > 0) {
                return false;
            }
            // The window starts even if invulnerability then absorbs the hit.
            invincibilityFrameTimer = 0.05f;
        }

        if (invulPowOn && dmg < float.PositiveInfinity) {
            return true;
        }

        sc.ResetScoreCombo();
        if (scaleDmg) {
            // Lerp clamps difficulty to 0..1, so difficulty 0.5 multiplies damage by 6.5.
            dmg *= Mathf.Lerp(1f, 12f, sc.difficulty);
        }
        shield -= dmg;
        if (shield < 0) {
            shield = 0;
        }
        if (shield <= 0) {
            StartCoroutine(KillPlayer(killSeqMode));
        }
        else {
            if (GSData.mDmgSlomo > 0) {
                dmgSlowMoTimer = GSData.mDmgSlomo;
            }
            if (hitRad > 0) {
                hitFX.DoHit(hitPos, 1, hitRad);
            }

            // For example, firePow 220 and 10 damage give 190, so the level drops from 2 to 1 and
            // the downgrade notice plays.
            int prevPowLvl = (int)(firePow / firePowPerLevel);
            firePow -= dmg * 3f;
            if (firePow < 0) {
                firePow = 0;
            }
            if ((int)(firePow / firePowPerLevel) < prevPowLvl) {
                DoWpnPowFX(false);
            }
        }

        return true;
    }

    IEnumerator KillPlayer(int killSeqMode) {
        // Setting shield to zero first makes ApplyDmg return false during the delay.
        shield = 0;
        if (killSeqMode == 2) {
            yield return new WaitForSeconds(Random.Range(0.2f,0.3f));
        }
        dmgSlowMoTimer = 0;
        dmgSlowMoFactor = 1;
        Time.timeScale = 1f;
        GSData.a_Mixer.SetFloat("pitchSFX", 1f);
        // Time and audio pitch are restored before the death camera mode is set.
        camScriptRef.SetCamMode(2);
        if (killSeqMode > 0) {
            explodeFX = ObjectPooler.SharedInstance.GetPooledObject("FXPExplode");
            if (explodeFX != null) {
                explodeFX.transform.SetParent(transform, false);
                explodeFX.transform.position = transform.position;
                explodeFX.transform.rotation = transform.rotation;
                explodeFX.SetActive(true);
                explodeFX.GetComponent<ParticleSystem>().Play();
                yield return new WaitForSeconds(0.35f);
                explodeFX.transform.SetParent(null);
                explodeFX = null;
            }
        }

        DoBlastImpulse(transform.position + transform.forward, 100f);
        // Disabling the object stops further coroutine steps, but the lines below still run in
        // this step.
        gameObject.SetActive(false);
        hudRef.InvokeGameOverMenu();
        SolarController.SharedInstance.musPlrRef.Stop(12f);
    }

    private void UpdateAimHelp() {
        if (GSData.mLaserAim) {
            RaycastHit rayHit;
            // The laser length grows with air time: 0 on the ground, 64 after 3 s and 128 from 6 s
            // on.
            float maxDist = Mathf.Lerp(0, 128, Mathf.Clamp01(airTime / 6));
            int mask = (1 << LayerMask.NameToLayer("World")) | (1 << LayerMask.NameToLayer("Enemy"));
            Vector3 hitPos = new Vector3(0, 0, maxDist);
            if (Physics.Linecast(transform.TransformPoint(Vector3.zero), transform.TransformPoint(hitPos), out rayHit, mask, QueryTriggerInteraction.Ignore)) {
                // The hit point is converted to the ship's local space, like the default endpoint.
                hitPos = transform.InverseTransformPoint(rayHit.point);
            }
            laserLine.enabled = maxDist > 0;
            laserLine.SetPosition(0, Vector3.zero);
            laserLine.SetPosition(1, hitPos);
        }
        else if (laserLine.enabled) {
            laserLine.enabled = false;
        }
    }

    public void DoBlastImpulse(Vector3 pos, float strength) {
        // The blast direction is expressed in the ship's local space and scaled to the given
        // strength.
        blastImpuse.GenerateImpulse(transform.InverseTransformDirection(pos - transform.position).normalized * strength);
    }

    public void DoPowFX(int type) {
        // type must index powFX; the sound is played only if acPowSFX also has that index.
        if (type < 0 || type >= powFX.Length) {
            return;
        }
        if (!powFX[type].isPlaying) {
            powFX[type].Play();
        }

        if (type < 0 || type >= acPowSFX.Length) {
            return;
        }
        asPowSFX.PlayOneShot(acPowSFX[type], asPowSFX.volume);
    }

    public void DoWpnPowFX(bool up) {
        // Upgrades use notice 3 and clip 1; downgrades use notice 4 and clip 0.
        hudRef.HUDAnim_PowNotif(up ? 3 : 4);
        asPowSFX.PlayOneShot(acWpnPow[up ? 1 : 0], asPowSFX.volume);
    }

    public float GetAirTime() {
        return airTime;
    }

    public float GetWorldTime() {
        return worldTime;
    }

    void OnTriggerEnter(Collider col) {
        // Touching a World trigger ends the jump and the spawn push.
        if (col.gameObject.CompareTag("World")) {
            isJumping = false;
            spawnPushTime = 0;
        }
    }

    void OnCollisionEnter(Collision col) {
        switch(col.gameObject.tag) {
            case "Singularity":
                // In game mode 1 a portal singularity advances the dimension; otherwise it deals
                // infinite damage with no kill delay, explosion or hit effect.
                if (sc.gameMode == 1 && col.gameObject.GetComponent<WorldController>().isPortal) {
                    sc.ProgressDimension();
                }
                else {
                    ApplyDmg(Mathf.Infinity, false, false, 0, Vector3.zero, 0);
                }
            break;

            case "Enemy":
                EMain e = col.gameObject.GetComponent<EMain>();
                // Uses the enemy's own damage value. Hits absorbed by invulnerability still return
                // true, so sounds, effects and knockback play.
                if (ApplyDmg(e.colDmg, false, true, 1, col.contacts[0].point, 2)) {
                    // When invulnerable but not boosting, both the invulnerable and the normal
                    // crash sounds play.
                    if (invulPowOn) {
                        asCrash.pitch = Random.Range(1f,1.25f);
                        asCrash.PlayOneShot(acCrashInvul, asCrash.volume);
                    }
                    if (isBoosting) {
                        asCrash.pitch = Random.Range(1f,1.25f);
                        asCrash.PlayOneShot(acCrashBoost, asCrash.volume);
                    }
                    else {
                        asCrash.pitch = Random.Range(0.85f,1.15f);
                        asCrash.PlayOneShot(e.asCrash.clip, asCrash.volume);
                    }

                    GameObject colFx = ObjectPooler.SharedInstance.GetPooledObject("FXObj2ObjCol");
                    if (colFx != null) {
                        colFx.transform.position = col.transform.position;
                        colFx.transform.LookAt(transform, transform.up);
                        colFx.SetActive(true);
                    }
                    // Knockback pushes away from the enemy's position with the enemy's collision
                    // force.
                    rb.AddExplosionForce(e.colForce, col.gameObject.transform.position, 0, 0, ForceMode.Impulse);
                }
            break;
        }
    }
}
