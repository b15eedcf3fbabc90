/*
 * Turret enemy that spins a crystal and fires fireballs at the player. Update turns the crystal in
 * a direction picked at random on enable, and turns it faster once EMain reports the player seen
 * and world time is past one second. A coroutine checks every two seconds and launches a pooled
 * fireball aimed at the player when those same conditions hold, the turret still has shield and
 * the player is not almost straight below it.
 */
using UnityEngine;
using System.Collections;

public class ETur : MonoBehaviour
{
    private EMain eMain;

    private float fireDelay = 2f;

    private float crystalRotatorSpeed0 = 90f;
    private float crystalRotatorSpeed1 = 270f;
    private int crystalRotDir = 1;

    public Transform wpnSpawn;
    public GameObject crystalRotator;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    private void OnEnable()
    {
        StartCoroutine(FireFireball());
        crystalRotDir = (Random.value >= 0.5f) ? -1 : 1;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void Update()
    {
        crystalRotator.transform.RotateAround(crystalRotator.transform.position, crystalRotator.transform.up,
            crystalRotDir * ((eMain.seePlayer || eMain.seePlayerAir) && eMain.GetWorldTime() > 1f ? crystalRotatorSpeed1 : crystalRotatorSpeed0) * Time.deltaTime);
    }

    private IEnumerator FireFireball()
    {
        while (true)
        {
            // A dot product of 0.95 with the turret's down vector is about 18 degrees, so a player
            // inside that cone beneath the turret is not fired at.
            if ((eMain.seePlayer || eMain.seePlayerAir) &&
                eMain.GetWorldTime() > 1f &&
                Vector3.Dot((eMain.playerRef.transform.position - wpnSpawn.position).normalized, -this.transform.up) < 0.95f &&
                eMain.shield > 0f)
            {
                GameObject wpnGo = ObjectPooler.SharedInstance.GetPooledObject("WpnEF");
                if (wpnGo != null)
                {
                    // The aim is built in local space and then multiplied by the turret's rotation
                    // to turn it back to world space, leaving wpnSpawn facing the player.
                    Quaternion rot = Quaternion.LookRotation(this.transform.InverseTransformDirection(eMain.playerRef.transform.position - wpnSpawn.position));
                    wpnSpawn.rotation = transform.rotation * rot;
                    wpnGo.transform.position = wpnSpawn.position;
                    wpnGo.transform.rotation = wpnSpawn.rotation;
                    wpnGo.GetComponent<WpnEFireball>().owner = this.gameObject;
                    wpnGo.SetActive(true);
                }
            }
            yield return new WaitForSeconds(fireDelay);
        }
    }
}
