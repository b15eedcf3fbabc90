/*
 * Runs a spinning enemy that alternates yaw impulses with short dashes and fires a small burst
 * after each move. MoveSeq starts on enable and stops on disable. It waits, re-arms the burst by
 * clearing fireCount and fireTimer, spins the body, waits again and dashes. Fire, called from
 * LateUpdate, then spends up to three shots 0.25 s apart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EBlip : MonoBehaviour
{
    private EMain eMain;

    private float dashStrength = 25;
    private float rotStrengthMin = 20, rotStrengthMax = 20;
    private float colliderRad = 1;
    
    private float fireTimer;
    private float fireDelay = .25f;
    private int fireMax = 3, fireCount;
    private float spawnOffset = 2;

    private float moveDelayMin = 1, moveDelayMax = 1;
    
    public Transform wpnSpawn;
    public AudioSource asWpn;

    public GameObject ringRotator;
    private float ringSpeed = 270;
    private int rotDir = 1;
    
    private void Awake()
    {
        eMain = GetComponent<EMain>();
        // Caps the spin from yaw impulses at 12 radians per second.
        GetComponent<Rigidbody>().maxAngularVelocity = 12;
        colliderRad = GetComponent<SphereCollider>().radius;
    }

    private void OnEnable()
    {
        fireTimer = 0;
        fireCount = 0;
        rotDir = Random.value >= 0.5f ? -1 : 1;

        StartCoroutine(MoveSeq());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void Update()
    {
        ringRotator.transform.RotateAround(ringRotator.transform.position, ringRotator.transform.up, rotDir * ringSpeed * Time.deltaTime);
    }
    
    private void LateUpdate()
    {
        Fire();
    }

    private void Fire()
    {
        if (eMain.shield <= 0 || fireCount >= fireMax)
        {
            return;
        }
        
        fireTimer += Time.deltaTime;
        if (fireTimer < fireDelay)
        {
            return;
        }

        // A shot slot is used up on every tick, even when the player is unseen or outside the
        // firing cone, so a burst never lasts beyond about 0.75 s.
        fireTimer -= fireDelay;
        fireCount++;

        if (!eMain.seePlayer)
        {
            return;
        }

        // Skips the shot when the player is more than 30 degrees above or below this enemy's local
        // horizontal plane.
        if (Mathf.Abs(Vector3.Dot((eMain.playerRef.transform.position - transform.position).normalized, transform.up)) > 0.5f)
        {
            return;
        }
        
        // Aims the spawn at the player, using the body's own up axis for the look rotation.
        Vector3 localPos = transform.InverseTransformDirection(eMain.playerRef.transform.position - wpnSpawn.position);
            
        //convert back to worldspace
        wpnSpawn.rotation = transform.rotation * Quaternion.LookRotation(localPos);
        
        GameObject wpnEBullet = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");

        if (wpnEBullet != null)
        {
            wpnEBullet.transform.position = wpnSpawn.position + wpnSpawn.forward * spawnOffset;
            wpnEBullet.transform.rotation = wpnSpawn.rotation;
            wpnEBullet.GetComponent<WpnEBullet>().owner = gameObject;
            wpnEBullet.SetActive(true);
        }
        
        asWpn.PlayOneShot(asWpn.clip, asWpn.volume);
    }
    
    private IEnumerator MoveSeq()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(moveDelayMin, moveDelayMax));

            // No moves happen during the first 1.5 s of world time; the loop just keeps waiting.
            if (eMain.GetWorldTime() < 1.5f)
            {
                continue;
            }

            fireCount = 0;
            fireTimer = 0;

            rotDir = Random.value >= 0.5f ? -1 : 1;
            
            eMain.rb.AddRelativeTorque(0, rotDir * Random.Range(rotStrengthMin, rotStrengthMax), 0, ForceMode.Impulse);
            
            yield return new WaitForSeconds(Random.Range(moveDelayMin, moveDelayMax));
            
            // The dash picks one of the four local horizontal directions. It is applied only when
            // CheckIfBlocked returns false for that direction with the collider radius, 15 units
            // and the Enemy layer.
            Vector3[] dashDirs =
            {
                transform.forward, -transform.forward, transform.right, -transform.right
            };

            Vector3 dashDir = dashDirs[Random.Range(0, dashDirs.Length)];

            if (!eMain.CheckIfBlocked(dashDir, colliderRad, 15, 1 << LayerMask.NameToLayer("Enemy")))
            {
                eMain.rb.AddForce(dashDir * dashStrength, ForceMode.Impulse);
            }
        }
    }
}
