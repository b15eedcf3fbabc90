/*
 * Drives an enemy that turns toward the player, closes to 25 units and fires fanned bullet
 * patterns. fireState is the attack cycle the methods share: 0 idle, 1 charging, 2 firing, 3
 * cooldown. FixedUpdate moves the body and starts FireSeq when the player is seen, in range and in
 * front. FireSeq moves fireState forward over time and picks the pattern, while FireBullets in
 * LateUpdate spawns pooled bullets only in state 2. Movement drops forward thrust in states 1 and
 * 2, and Update spins the crystal faster during them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EArc : MonoBehaviour
{
    private EMain eMain;
    
    public ParticleSystem chargeFX;
    public AudioSource asChargeSFX, asWpn;
    public AudioClip[] acWpn;
    
    private float movementSpeed= 15;
    private float rotationSpeedWander = 7, rotationSpeedFollow = 10;
    private float minMoveDist = 25;

    private float fireSeqTimer;
    private int fireState;
    private float fire0Interval = .15f, fire1Interval = .3f;
    private float fire1DurationMin = 2, fire1DurationMax = 3.5f;
    private float fireCooldownMin = 2, fireCooldownMax = 5;
    private float fireRange = 50f;
    private float fireChargeTime = 2;
    private float spawnArcOffset= 3.5f;
    /// <summary>
    /// Sweep angles for pattern 0 rise from 0 to 90 and fall back to 10. Each angle is used as a
    /// mirrored pair, so the two spawns fan out left and right.
    /// </summary>
    private float[] fire0YAng = { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 80, 70, 60, 50, 40, 30, 20, 10 };
    /// <summary>
    /// Burst sizes are 10 + 9k shots. Starting from index 0, a burst ends exactly at 90 (10 or 28
    /// shots) or back at 0 (19 or 37 shots).
    /// </summary>
    private int[] fire0MaxShotsRange = { 10, 19, 28, 37 };
    private float[] fire1YAng = { -90, -75, -60, -45, -30, -15, 0, 15, 30, 45, 60, 75, 90 };
    private int fireMode;
    private int fire0YIdx, fire0MaxShots, fire0Shots;
    
    private float wanderTimer = 2;
    private float wanderTimeMin = 1, wanderTimeMax = 3;
    private int wanderMoveMod;
    private int wanderDirMod;
    
    public Transform[] wpnSpawn = new Transform[2];
    private float blockRad = 3.5f;

    public GameObject crystalRotator;
    private float crystalRotatorSpeed0 = 90, crystalRotatorSpeed1 = 270;
    private int crystalRotDir = 1;
    
    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    private void OnEnable()
    {
        fireSeqTimer = 0;
        fireState = 0;
        fireMode = 0;
        fire0YIdx = 0;
        wanderTimer = 2;
        wanderMoveMod = 0;
        wanderDirMod = 0;
        chargeFX.Stop();
        crystalRotDir = Random.value >= 0.5f ? -1 : 1;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        chargeFX.Stop();
    }

    private void FixedUpdate()
    {
        Movement();

        if (eMain.seePlayer)
        {
            wanderTimer = 2;
            wanderMoveMod = 1;
            wanderDirMod = 0;
            
            // An attack starts only from idle, after 2 s of world time, within 50 units, and with
            // the player inside about 60 degrees of forward (dot above 0.5).
            if (fireState == 0 && eMain.GetWorldTime() > 2f && Vector3.Distance(eMain.playerRef.transform.position, transform.position) <= fireRange)
            {
                if (Vector3.Dot((eMain.playerRef.transform.position - transform.position).normalized, transform.forward) > 0.5f)
                {
                    StartCoroutine(FireSeq());
                }
            }
        }
    }

    private void Update()
    {
        crystalRotator.transform.
            RotateAround(crystalRotator.transform.position, crystalRotator.transform.up, crystalRotDir * ((fireState==1||fireState==2)? crystalRotatorSpeed1 : crystalRotatorSpeed0) * Time.deltaTime);
    }
    
    private void LateUpdate()
    {
        FireBullets();
    }

    private void Movement()
    {
        if (eMain.GetWorldTime() < 3f)
        {
            return;
        }

        if (eMain.seePlayer)
        {
            // When the player is within about 60 degrees of this enemy's up axis, it stops both
            // steering and chasing.
            if(Vector3.Dot((eMain.playerRef.transform.position - transform.position).normalized, transform.up) > 0.5f)
            {
                return;
            }
            
            // The player direction is flattened into the local horizontal plane. Its cross product
            // with forward then lies along the up axis, which gives pure yaw. ClampMagnitude keeps
            // the torque at or below rotationSpeedFollow.
            Vector3 localPos = transform.InverseTransformDirection(eMain.playerRef.transform.position - transform.position);
            localPos.y = 0; //ignore vertical
            
            //convert back to worldspace
            Vector3 target = transform.TransformDirection(localPos);
            
            //cross product to find turn direction
            Vector3 moveT = Vector3.Cross(transform.forward, target);
                
            eMain.rb.AddTorque(Vector3.ClampMagnitude(moveT, 1) * rotationSpeedFollow, ForceMode.Acceleration);
            
            // Forward thrust stops within minMoveDist (25) of the player and while charging or
            // firing, but turning goes on.
            if (Vector3.Distance(eMain.playerRef.transform.position, transform.position) <= minMoveDist || fireState == 1 || fireState  == 2)
            {
                return;
            }
            
            if(!eMain.CheckIfBlocked(transform.forward, blockRad, minMoveDist, 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy")))
            {
                eMain.rb.AddRelativeForce(0, 0, movementSpeed, ForceMode.Acceleration);
            }
        }
        else if(!eMain.seePlayer && fireState != 1 && fireState  != 2)
        {
            // While wandering, every 1 to 3 s it picks whether to move (0 or 1) and whether to
            // turn left, not turn, or turn right (-1, 0, 1). Seeing the player resets this to
            // moving without turning.
            wanderTimer -= Time.fixedDeltaTime;

            if (wanderTimer <= 0)
            {
                wanderMoveMod = Random.Range(0, 2);
                wanderDirMod = Random.Range(-1, 2);
                wanderTimer = Random.Range(wanderTimeMin, wanderTimeMax);
            }

            if (wanderDirMod != 0)
            {
                eMain.rb.AddRelativeTorque(0, wanderDirMod * rotationSpeedWander, 0, ForceMode.Acceleration);
            }
            
            if(wanderMoveMod != 0)
            {
                if (!eMain.CheckIfBlocked(transform.forward, blockRad, minMoveDist, 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy")))
                {
                    eMain.rb.AddRelativeForce(0, 0, wanderMoveMod * movementSpeed, ForceMode.Acceleration);
                }
            }
        }
    }
    
    private void FireBullets()
    {
        // Nothing fires once the shield is gone or outside state 2. Subtracting deltaTime and
        // adding the interval back keeps the average rate at one shot per interval, even with
        // uneven frames.
        if (eMain.shield <= 0 || fireState != 2)
        {
            return;
        }

        fireSeqTimer -= Time.deltaTime;
        if (fireSeqTimer > 0)
        {
            return;
        }
        
        if (fireMode == 0 && fire0Shots < fire0MaxShots)
        {
            fireSeqTimer += fire0Interval;
            
            wpnSpawn[0].rotation = transform.rotation * Quaternion.Euler(0, fire0YAng[fire0YIdx], 0);
            wpnSpawn[1].rotation = transform.rotation * Quaternion.Euler(0, fire0YAng[fire0YIdx]*-1, 0);
            
            GameObject wpnEBullet = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");

            if (wpnEBullet != null)
            {
                wpnEBullet.transform.position = wpnSpawn[0].position + wpnSpawn[0].forward * spawnArcOffset;
                wpnEBullet.transform.rotation = wpnSpawn[0].rotation;
                wpnEBullet.GetComponent<WpnEBullet>().owner = gameObject;
                wpnEBullet.SetActive(true);
            }

            // At angle 0 the mirrored angle is the same, so only one bullet is fired instead of
            // two overlapping ones.
            if (fire0YAng[fire0YIdx] != fire0YAng[fire0YIdx] * -1)
            {
                wpnEBullet = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");

                if (wpnEBullet != null)
                {
                    wpnEBullet.transform.position = wpnSpawn[1].position + wpnSpawn[1].forward * spawnArcOffset;
                    wpnEBullet.transform.rotation = wpnSpawn[1].rotation;
                    wpnEBullet.GetComponent<WpnEBullet>().owner = gameObject;
                    wpnEBullet.SetActive(true);
                }
            }
            
            fire0YIdx++;
            if (fire0YIdx >= fire0YAng.Length)
            {
                fire0YIdx = 0;
            }

            fire0Shots++;
            asWpn.PlayOneShot(acWpn[fireMode], asWpn.volume);
        }
        else if (fireMode == 1)
        {
            // Pattern 1 fires all 13 angles from -90 to 90, in 15-degree steps, at once every 0.3
            // s, through wpnSpawn[0] only.
            fireSeqTimer += fire1Interval;

            for (int i = 0; i < fire1YAng.Length; i++)
            {
                wpnSpawn[0].rotation = transform.rotation * Quaternion.Euler(0, fire1YAng[i], 0);
                GameObject wpnEBullet = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");

                if (wpnEBullet != null)
                {
                    wpnEBullet.transform.position = wpnSpawn[0].position + wpnSpawn[0].forward * spawnArcOffset;
                    wpnEBullet.transform.rotation = wpnSpawn[0].rotation;
                    wpnEBullet.GetComponent<WpnEBullet>().owner = gameObject;
                    wpnEBullet.SetActive(true);
                }
            }

            asWpn.PlayOneShot(acWpn[fireMode], asWpn.volume);
        }
    }
    
    private IEnumerator FireSeq()
    {
        fireState = 1;
        
        chargeFX.Play();
        asChargeSFX.PlayOneShot(asChargeSFX.clip, asChargeSFX.volume);
        yield return new WaitForSeconds(fireChargeTime);

        fireState = 2;
        // Setting the timer to deltaTime lets the next FireBullets call reach zero and fire at
        // once.
        fireSeqTimer = Time.deltaTime;

        fireMode = Random.Range(0, 2);
        
        // The sweep starts at 0 or at 90 degrees (index 9).
        fire0YIdx = Random.value < 0.5f ? 0 : 9;
        fire0MaxShots = fire0MaxShotsRange[Random.Range(0, fire0MaxShotsRange.Length)];
        fire0Shots = 0;

        if (fireMode == 0)
        {
            // Pattern 0 lasts long enough for all its shots plus half an interval. For example, 10
            // shots fire over 1.35 s and the state ends at 1.575 s.
            yield return new WaitForSeconds((fire0MaxShots+0.5f) * fire0Interval);
        }
        else
        {
            yield return new WaitForSeconds(Random.Range(fire1DurationMin, fire1DurationMax));
        }
        
        fireState = 3;
        // A cooldown of 2 to 5 s runs before fireState returns to 0 and a new attack may start.
        yield return new WaitForSeconds(Random.Range(fireCooldownMin, fireCooldownMax));
        fireState = 0;
    }
}
