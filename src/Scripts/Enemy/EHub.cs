/*
 * Runs an enemy hub that releases pooled creeps in waves and fires missiles at random intervals.
 * Update cancels any wave while the hub has been grounded for under 3 s or the player is inactive.
 * Otherwise it counts down a cooldown and opens a wave once the player is within detectRange,
 * choosing a random spawn pattern and a random creep movement pattern. It then releases one step
 * of creeps per spawnDelay, placing them on marker objects from the creepSpawnCfg arrays, until
 * the wave cap is reached. A coroutine started in OnEnable and stopped in OnDisable fires the
 * missiles, and the rotator spins faster while a wave is open.
 */
using UnityEngine;
using System.Collections;

public class EHub : MonoBehaviour
{
    private EMain eMain;

    // Spawn configs
    public GameObject[] creepSpawnCfg01;
    /// <summary>
    /// Patterns 1 and 3 index this array up to 7, so it needs at least 8 markers.
    /// </summary>
    public GameObject[] creepSpawnCfg02;
    /// <summary>
    /// Only pattern 4 uses this array: 2 steps of 6 creeps index it up to 11, so it needs 12
    /// markers.
    /// </summary>
    public GameObject[] creepSpawnCfg03;

    // Spawn tuning
    private float[] spawnDelay = { 1, 0.25f, 0.75f, 0.5f, 1 };
    /// <summary>
    /// These three arrays are indexed by spawnPattern 0–4 and must stay the same length. Most
    /// patterns total 8 creeps per cycle (1×8, 8×1, 2×4, 4×2), while pattern 4 totals 12.
    /// </summary>
    private int[] stepsPerPattern = { 1, 8, 2, 4, 2 };
    private int[] spawnsPerStep = { 8, 1, 4, 2, 6 };
    private float spawnCooldownTime = 3f;       // cooldown between waves
    /// <summary>
    /// The cap is checked only between steps. Pattern 4 releases 6 per step, so its fifth step
    /// leaves 30 counted and a sixth step runs, ending the wave at 36.
    /// </summary>
    private int numSpawnPerWave = 32;        // hard cap per wave

    // Fire tuning
    private float fireDelayMin = 10f;
    private float fireDelayMax = 20f;

    // Rotator
    private float rotatorSpeed0 = 90f;
    private float rotatorSpeed1 = 270f;
    private int rotDir = 1;                  // CW/CCW on start

    // Audio / VFX
    public AudioSource asSpawn;

    // Internal state
    private bool spawning = false;
    private int spawnPattern = 0;
    private int creepPattern = 0;
    private int curSpawnStep = 0;
    private float spawnTimer = 0f;
    private int numSpawned = 0;

    // Misc
    public Transform wpnSpawn;
    public GameObject rotator;

    void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    void OnEnable()
    {
        spawning = false;
        // The first wave can open after half the cooldown, 1.5 s.
        spawnTimer = spawnCooldownTime / 2f;
        numSpawned = 0;
        spawnPattern = creepPattern = curSpawnStep = 0;

        rotator.transform.rotation = transform.rotation;
        // A coin flip picks the spin direction for this activation.
        rotDir = (Random.value >= 0.5f) ? -1 : 1;

        StartCoroutine(FireMissile());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void Update()
    {
        // One condition for “player active and awake”
        if (eMain.GetWorldTime() < 3f || !eMain.playerRef.activeSelf)
        {
            spawning = false;
            spawnTimer = spawnCooldownTime / 2f;
            return;
        }

        spawnTimer -= Time.deltaTime;

        // --- Start new spawn window ---
        if (!spawning)
        {
            // Range is checked only when a wave opens, and an open wave carries on even if the
            // player leaves range.
            bool canSpawn = (spawnTimer <= 0f) &&
                            (Vector3.Distance(eMain.playerRef.transform.position, transform.position) < eMain.detectRange);

            if (canSpawn)
            {
                spawning = true;
                // Zeroing the timer makes the first step fire on the next Update.
                spawnTimer = 0f;
                numSpawned = 0;
                // The integer overload of Random.Range excludes its maximum, which gives patterns
                // 0–4.
                spawnPattern = Random.Range(0, 5);
                curSpawnStep = 0;
                creepPattern = Random.Range(0, 5);
            }
        }
        // --- Continue active spawning ---
        else
        {
            if (numSpawned >= numSpawnPerWave)
            {
                spawning = false;
                spawnTimer = spawnCooldownTime;
            }
            else if (spawnTimer <= 0f)
            {
                // Adding the delay rather than assigning it carries any overshoot over, so the
                // step rhythm does not drift with frame time.
                spawnTimer += spawnDelay[spawnPattern];
                int cnt = spawnsPerStep[spawnPattern];

                for (int i = 0; i < cnt; i++)
                {
                    GameObject c = ObjectPooler.SharedInstance.GetPooledObject("ECreep");
                    if (c != null)
                    {
                        switch (spawnPattern)
                        {
                            case 0:
                                // Step-major indexing: step s uses markers s*count to
                                // s*count+count-1. Pattern 0 therefore uses markers 0–7 at once.
                                c.transform.position = creepSpawnCfg01[i + curSpawnStep * spawnsPerStep[spawnPattern]].transform.position;
                                c.transform.rotation = creepSpawnCfg01[i + curSpawnStep * spawnsPerStep[spawnPattern]].transform.rotation;
                                break;

                            case 1:
                                c.transform.position = creepSpawnCfg02[i + curSpawnStep * spawnsPerStep[spawnPattern]].transform.position;
                                c.transform.rotation = creepSpawnCfg02[i + curSpawnStep * spawnsPerStep[spawnPattern]].transform.rotation;
                                break;

                            case 2:
                                c.transform.position = creepSpawnCfg01[i + curSpawnStep * spawnsPerStep[spawnPattern]].transform.position;
                                c.transform.rotation = creepSpawnCfg01[i + curSpawnStep * spawnsPerStep[spawnPattern]].transform.rotation;
                                break;

                            case 3:
                                // Interleaved indexing: with 4 steps, step 0 uses markers 0 and 4,
                                // step 1 uses 1 and 5, and so on.
                                c.transform.position = creepSpawnCfg02[curSpawnStep + i * stepsPerPattern[spawnPattern]].transform.position;
                                c.transform.rotation = creepSpawnCfg02[curSpawnStep + i * stepsPerPattern[spawnPattern]].transform.rotation;
                                break;

                            case 4:
                                c.transform.position = creepSpawnCfg03[i + curSpawnStep * spawnsPerStep[spawnPattern]].transform.position;
                                c.transform.rotation = creepSpawnCfg03[i + curSpawnStep * spawnsPerStep[spawnPattern]].transform.rotation;
                                break;
                        }

                        // Every creep in a wave shares the movement pattern chosen when the wave
                        // opened, and it is assigned before the creep is activated.
                        c.GetComponent<ECreep>().movementPattern = creepPattern;
                        c.SetActive(true);
                    }
                    // The counter rises even when the pool returns null, so an empty pool still
                    // uses up the wave's cap.
                    numSpawned++;
                }

                curSpawnStep++;
                // The step wraps, so a pattern repeats its markers until the cap ends the wave.
                if (curSpawnStep >= stepsPerPattern[spawnPattern]) curSpawnStep = 0;

                asSpawn.pitch = Random.Range(0.9f, 1.2f);
                asSpawn.PlayOneShot(asSpawn.clip, asSpawn.volume);
            }
        }

        // Rotator (faster during any spawning window)
        rotator.transform.RotateAround(
            rotator.transform.position,
            rotator.transform.up,
            rotDir * (spawning ? rotatorSpeed1 : rotatorSpeed0) * Time.deltaTime
        );
    }

    // ---------------------------------------------------------
    // Firing
    // ---------------------------------------------------------
    private IEnumerator FireMissile()
    {
        while (true)
        {
            // Seeing the player in the air divides the wait by 2.5, so the 10–20 s interval
            // becomes 4–8 s.
            yield return new WaitForSeconds(Random.Range(fireDelayMin, fireDelayMax) / (eMain.seePlayerAir ? 2.5f : 1f));

            // Same check as spawn: player alive/awake
            if (!eMain.playerRef.activeSelf) continue;

            float playerDist = Vector3.Distance(eMain.playerRef.transform.position, transform.position);
            // The air range applies while seePlayerAir is set, and the ground range applies
            // otherwise.
            if (playerDist > (eMain.seePlayerAir ? eMain.detectRangeAir : eMain.detectRange)) continue;
            // Missiles need only 2 s of grounded time, while spawning needs 3 s.
            if (eMain.GetWorldTime() <= 2f) continue;

            var missile = ObjectPooler.SharedInstance.GetPooledObject("WpnEM");
            if (missile != null)
            {
                missile.transform.position = wpnSpawn.transform.position;
                missile.transform.rotation = wpnSpawn.transform.rotation;
                // The hub is recorded as the missile's owner before the missile is activated.
                missile.GetComponent<WpnEMissile>().owner = gameObject;
                missile.SetActive(true);
            }
        }
    }
}
