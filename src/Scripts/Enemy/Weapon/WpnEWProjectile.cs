/*
 * Runs a short-lived pooled enemy emitter. On each enable it plays a charge effect, fires one
 * pooled projectile from the matching spawn point and disables itself 0.2 s later. The fireball
 * path is taken about one time in ten, the bullet path otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WpnEWProjectile : MonoBehaviour
{
    //Settings
    private float bulletChargeTime = 0.75f;
    private float fireballChargeTime = 1.50f;

    //Components
    public ParticleSystem bulletChargeFX;
    public ParticleSystem fireballChargeFX;
    public Transform bulletSpawnPnt;
    public Transform fireballSpawnPnt;

    /// <summary>
    /// Both charge effects are stopped first, so a re-enabled pooled instance starts with neither
    /// playing.
    /// </summary>
    void OnEnable()
    {
        bulletChargeFX.Stop();
        fireballChargeFX.Stop();

        StartCoroutine(FireSeq());
    }

    IEnumerator FireSeq()
    {
        // Random.value lies in [0, 1], so roughly 10% of activations charge for 1.5 s and fire a
        // fireball; the rest charge for 0.75 s and fire a bullet.
        if (Random.value <= 0.1f)
        {
            fireballChargeFX.Play();
            yield return new WaitForSeconds(fireballChargeTime);
            fireballChargeFX.Stop();

            GameObject newGO = ObjectPooler.SharedInstance.GetPooledObject("WpnEF");
            if (newGO != null)
            {
                newGO.transform.position = fireballSpawnPnt.position;
                newGO.transform.rotation = fireballSpawnPnt.rotation;
                newGO.SetActive(true);
            }
        }
        else
        {
            bulletChargeFX.Play();
            yield return new WaitForSeconds(bulletChargeTime);
            bulletChargeFX.Stop();

            GameObject newGO = ObjectPooler.SharedInstance.GetPooledObject("WpnEB");
            if (newGO != null)
            {
                newGO.transform.position = bulletSpawnPnt.position;
                newGO.transform.rotation = bulletSpawnPnt.rotation;
                newGO.SetActive(true);
            }
        }

        yield return new WaitForSeconds(0.20f);
        gameObject.SetActive(false);
    }
}
