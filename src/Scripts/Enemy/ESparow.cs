/*
 * Makes a wandering enemy that drops pooled "EVortex" objects from each vortexSpawn point every
 * 0.66 s. It does this only while the player object is active, within detectRange, and EMain's air
 * time is at most 2.5 s. Otherwise it resets the spawn timer and spins its crystal slowly.
 * FixedUpdate applies the wander thrust and yaw whatever the spawn state is.
 */
using UnityEngine;

public class ESparow : MonoBehaviour
{
    private EMain eMain;
    private float movementSpeed = 25;
    private float rotationSpeed = 3;
    private float wanderTimer = 2;
    private float wanderTimeMin = 2;
    private float wanderTimeMax = 5;
    public Transform[] vortexSpawn = new Transform[2];
    private float spawnDelay = .66f;
    /// <summary>
    /// Stays 0 until the first wander change, so the enemy drifts without thrust for its first 2
    /// seconds.
    /// </summary>
    private int wanderMoveMod = 0;
    private int wanderRotMod = 0;
    private float spawnTimer;
    public AudioSource asSpawn;
    public GameObject crystalRotator;
    private float crystalRotatorSpeed0 = 90;
    private float crystalRotatorSpeed1 = 270;
    private int crystalRotDir = 1;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }
    private void OnEnable()
    {
        wanderTimer = 2;
        wanderMoveMod = 0;
        wanderRotMod = 0;
        spawnTimer = 0;

        crystalRotDir = (Random.value >= .5 ? -1 : 1);
    }
    private void Update()
    {
        if (eMain.GetAirTime() > 2.5f || !eMain.playerRef.activeSelf)
        {
            // Resetting to 0 means a vortex pair spawns on the very first frame the conditions
            // hold again.
            spawnTimer = 0;
            crystalRotator.transform.RotateAround(crystalRotator.transform.position, crystalRotator.transform.forward, crystalRotDir * crystalRotatorSpeed0 * Time.deltaTime);
            return;
        }

        //only act if player around
        if (Vector3.Distance(eMain.playerRef.transform.position, transform.position) > eMain.detectRange)
        {
            spawnTimer = 0;
            crystalRotator.transform.RotateAround(crystalRotator.transform.position, crystalRotator.transform.forward, crystalRotDir * crystalRotatorSpeed0 * Time.deltaTime);
            return;
        }

        //vortex spawning
        if (spawnTimer <= 0)
        {
            //init spawn delay
            spawnTimer += spawnDelay;

            //spawn drops
            for (int i = 0; i < vortexSpawn.Length; i++)
            {
                GameObject dropGO = ObjectPooler.SharedInstance.GetPooledObject("EVortex");
                if (dropGO != null)
                {
                    dropGO.transform.position = vortexSpawn[i].position;
                    dropGO.transform.rotation = vortexSpawn[i].rotation;
                    dropGO.SetActive(true);
                }
            }

            // A random pitch of 0.9–1.2 varies each spawn sound.
            asSpawn.pitch = Random.Range(.9f, 1.2f);
            asSpawn.PlayOneShot(asSpawn.clip, asSpawn.volume);
        }
        else
        { spawnTimer -= Time.deltaTime; }

        crystalRotator.transform.RotateAround(crystalRotator.transform.position, crystalRotator.transform.forward, crystalRotDir * crystalRotatorSpeed1 * Time.deltaTime);
    }
    private void FixedUpdate()
    {
        MovementWander();
    }

    private void MovementWander()
    {
        //spontaneous wander changes
        wanderTimer -= Time.fixedDeltaTime;
        if (wanderTimer <= 0)
        {
            // After the first change it is always 1, so the enemy keeps moving forward from then
            // on.
            wanderMoveMod = 1;
            // The integer overload excludes the maximum, which gives -1, 0 or 1: turn left, go
            // straight or turn right.
            wanderRotMod = Random.Range(-1, 2);
            wanderTimer = Random.Range(wanderTimeMin, wanderTimeMax);
        }

        //movement
        eMain.rb.AddRelativeTorque(0, wanderRotMod * rotationSpeed, 0, ForceMode.Acceleration);
        eMain.rb.AddRelativeForce(0, 0, wanderMoveMod * movementSpeed, ForceMode.Acceleration);
    }
}
