/*
 * Moves an enemy along one of four axis directions and fires short bursts opposite to that
 * direction. A coroutine picks a new direction every 2.5 seconds and re-arms the burst.
 * FixedUpdate pushes the rigidbody along the chosen direction unless it has been airborne three
 * seconds or another enemy blocks the path, and LateUpdate spends the burst. The rigidbody,
 * shield, player reference and detection range all come from the EMain on the same object.
 */
using UnityEngine;
using System.Collections;

public class ETravlr : MonoBehaviour
{
    private EMain eMain;

    private Vector3 movementDir = Vector3.zero;
    private float movementSpeed = 40f;

    private float moveDelayMin = 2.5f;
    /// <summary>
    /// Both bounds are 2.5, so the wait between direction changes is fixed.
    /// </summary>
    private float moveDelayMax = 2.5f;

    private float blockRad = 1.5f;
    private float blockLen = 10f;

    private float fireTimer = 0.5f;
    private float fireDelay = 0.25f;
    private int fireMax = 3;
    private int fireCount;

    public AudioSource asWpn;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    private void OnEnable()
    {
        movementDir = transform.forward;
        fireTimer = 0.5f;
        // Starting the count at the maximum means no shots until the first direction change
        // re-arms the burst.
        fireCount = fireMax;

        StartCoroutine(MoveSeq());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void FixedUpdate()
    {
        Move();
    }

    private void LateUpdate()
    {
        Fire();
    }

    private void Move()
    {
        if (eMain.GetAirTime() >= 3f)
        {
            return;
        }
        // Only objects on the Enemy layer count as blocking here.
        if (eMain.CheckIfBlocked(movementDir, blockRad, blockLen, (1 << LayerMask.NameToLayer("Enemy"))))
        {
            return;
        }
        eMain.rb.AddForce(movementDir * movementSpeed, ForceMode.VelocityChange);
    }

    private void Fire()
    {
        if (eMain.shield <= 0f)
        {
            return;
        }
        if (!eMain.playerRef.activeSelf)
        {
            return;
        }
        if (fireCount >= fireMax)
        {
            return;
        }
        fireTimer -= Time.deltaTime;
        if (fireTimer > 0f)
        {
            return;
        }
        // Adding the delay instead of resetting keeps leftover time, so after the first 0.5 s the
        // three shots come about 0.25 s apart.
        fireTimer += fireDelay;
        fireCount += 1;
        // A shot skipped for range still uses up one of the three burst slots.
        if (Vector3.Distance(eMain.playerRef.transform.position, transform.position) > eMain.detectRange)
        {
            return;
        }
        GameObject wpn = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");
        if (wpn != null)
        {
            wpn.transform.position = transform.position;
            // Bullets face opposite the travel direction.
            wpn.transform.rotation = Quaternion.LookRotation(-movementDir);
            wpn.GetComponent<WpnEBullet>().owner = gameObject;
            wpn.SetActive(true);
        }
        asWpn.PlayOneShot(asWpn.clip, asWpn.volume);
    }

    private IEnumerator MoveSeq()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(moveDelayMin, moveDelayMax));
            if (eMain.GetAirTime() >= 3f)
            {
                continue;
            }
            Vector3[] dirOptions = { this.transform.forward, -this.transform.forward, this.transform.right, -this.transform.right };
            movementDir = dirOptions[Random.Range(0, dirOptions.Length)];
            // Resetting both values here starts a new three-shot burst 0.5 s after each direction
            // change; it is skipped while the enemy has been airborne three seconds.
            fireCount = 0;
            fireTimer = 0.5f;
        }
    }
}
