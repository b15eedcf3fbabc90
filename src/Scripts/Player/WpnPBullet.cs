/*
 * Moves a pooled player bullet at a fixed 70 units/s along its forward axis. Its dmg value decides
 * which of its two visual parts show. After 2.5 s it spawns a miss effect and deactivates; on an
 * Enemy trigger it applies damage, spawns a hit effect and deactivates, and a Singularity simply
 * removes it.
 */
using UnityEngine;

public class WpnPBullet : MonoBehaviour
{
    //Settings
    private float lifetime = 2.5f;
    private float speed = 70f;
    public float dmg = 10f;
    public GameObject[] bulletComp = new GameObject[2];

    //Working
    private float t1;
    private Rigidbody rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();

        rb.maxAngularVelocity = 30;

        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        bulletComp[1].transform.localRotation = Quaternion.Euler(0, 0, 0);

        // Damage 10 shows only the first part, 15 only the second and 20 both; any other value
        // hides both.
        bulletComp[0].SetActive((dmg == 10) || (dmg == 20));
        bulletComp[1].SetActive((dmg == 15) || (dmg == 20));

        t1 = 0;
    }

    void OnEnable()
    {
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        bulletComp[1].transform.localRotation = Quaternion.Euler(0, 0, 0);

        bulletComp[0].SetActive((dmg == 10) || (dmg == 20));
        bulletComp[1].SetActive((dmg == 15) || (dmg == 20));

        t1 = 0;
    }

    void Update()
    {
        //Time - despawns if active for too long
        t1 += Time.deltaTime;
        if (t1 >= lifetime)
        {
            GameObject newGO = ObjectPooler.SharedInstance.GetPooledObject("FXWpnPMissS");
            if (newGO != null)
            {
                newGO.transform.position = transform.position;
                newGO.transform.rotation = transform.rotation;
                newGO.SetActive(true);
            }
            gameObject.SetActive(false);
        }

        //VIsuals
        if ((dmg == 15) || (dmg == 20))
        {
            // 2160° per second is six full turns a second about the flight axis, for the 15 and 20
            // damage variants.
            bulletComp[1].transform.RotateAround(transform.position, transform.forward, 2160f * Time.deltaTime);
        }   
    }

    void FixedUpdate()
    {
        // Velocity is overwritten every physics step, so the speed stays at 70 and the bullet
        // travels about 175 units in its 2.5 s lifetime.
        rb.velocity = transform.forward * speed;
    }

    void OnTriggerEnter(Collider col)
    {
        GameObject newGO;

        switch (col.gameObject.tag)
        {
            case ("Enemy"):
                // The bullet is consumed whether or not ApplyDmg accepts the hit, because its
                // return value is ignored.
                col.gameObject.GetComponent<EMain>().ApplyDmg(dmg, false, true, 1, true);

                //Spawn Bullet Effect
                newGO = ObjectPooler.SharedInstance.GetPooledObject("FXWpnPHitS");
                if (newGO != null)
                {
                    newGO.transform.position = transform.position;
                    newGO.transform.rotation = transform.rotation;
                    newGO.SetActive(true);
                }
                gameObject.SetActive(false);
                break;

            case ("Singularity"):
                gameObject.SetActive(false);
                break;
        }
    }
}
