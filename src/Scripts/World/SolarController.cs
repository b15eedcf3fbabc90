/*
 * Builds and runs each round: it generates a randomly placed set of worlds, spawns comet enemies
 * at them on timers and in surges, and tracks temperature, difficulty, score and combo. Awake
 * picks the mode and season, sets the starting temperature and calls GenerateSolar; Update then
 * drives the combo decay and InvasionLoop each frame. Temperature falls with every registered
 * enemy spawn, and difficulty is derived from it. In mode 1, reaching the kill goal opens the
 * portals, and ProgressDimension then runs a real-time sequence that tears down the worlds, awards
 * bonus temperature and generates the next system.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Cinemachine;

public class SolarController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one other scripts reach.
    /// </summary>
    public static SolarController SharedInstance;

    //SETTERS
    public GameSettings GSData;

    //REFERENCES
    [SerializeField] public GameObject playerRef;
    [SerializeField] public Player playerScriptRef;
    [SerializeField] public UHud hudRef;
    [SerializeField] public MusicPlayer musPlrRef;

    //Gamemode
    //-1 == main menu
    //0 = test, 1 = arcade, 2 = dimension
    public int gameMode;

    public bool doInvasion = true;
    public int score;
    public float scoreCombo = 1;
    public float scoreComboMin = 1;
    public float scoreComboMax = 3;
    public float scoreComboInc = 0.1f;
    /// <summary>
    /// A combo resets to the minimum when this many seconds pass without a player kill.
    /// </summary>
    public float scoreComboTime = 7; //Time a combo breaks
    /// <summary>
    /// Counts down in Update; zero means no combo window is open.
    /// </summary>
    public float scoreComboTimer;

    //SOLAR
    [Header("SOLAR")]
    public Material[] skyboxes;
    public GameObject skyStruct;
    //Test - basic solar gen
    public GameObject[] worldsSingularity;
    public GameObject[] worldsLarge;
    public GameObject[] worldsMedium;
    public GameObject[] worldsSmall;
    public float solarSizeMin;

    /// <summary>
    /// Tuning for one system. GetCurSolar picks the active set by gameMode, and Diff0/Diff1 pairs
    /// are blended by difficulty.
    /// </summary>
    [System.Serializable]
    public struct solarData
    {
        public float solarSpawnDeg;
        public float worldSpawnRangeMin;
        public float worldSpawnRangeMax;

        public int numWorldsLMin;
        public int numWorldsLMax;

        public int numWorldsMMin;
        public int numWorldsMMax;

        public int numWorldsSMin;
        public int numWorldsSMax;

        /// <summary>
        /// Compared against Random.value, so 0.25 gives about a one in four chance of a second
        /// singularity.
        /// </summary>
        public float extraSingularityChance;

        public float enemySpawnTimeMin;
        public float enemySpawnTimeMax;

        public float eventTimeMin;
        public float eventTimeMax;

        public int numMaxEnemiesDiff0;
        public int numMaxEnemiesDiff1;

        public int numStartEnemiesDiff0;
        public int numStartEnemiesDiff1;

        public int numSurgeEnemiesMin;
        public int numSurgeEnemiesMax;

        //for dimension
        public int killGoal;
    };
    /// <summary>
    /// Snapshot of a spawned world, taken once at spawn, that enemy targeting reads later.
    /// </summary>
    private struct worldData
    {
        public GameObject world;
        public bool isSingularity;
        public Vector3 worldPos;
        public List<Vector3> gravHookPos;
        public float enemySpawnWeight;

        public worldData(GameObject w)
        {
            world = w;
            isSingularity = w.GetComponent<WorldController>().isSingularity; //If the world is truly a singularity.
            worldPos = w.transform.position;
            gravHookPos = new List<Vector3>();

            // Only direct children are scanned, so a hook nested deeper is not collected.
            for (int i = 0; i < w.transform.childCount; i++)
            {
                if (w.transform.GetChild(i).tag == "GravityHook")
                {
                    gravHookPos.Add(w.transform.GetChild(i).transform.position);
                }
            }

            enemySpawnWeight = w.GetComponent<WorldController>().enemySpawnWeight;
        }

        /// <summary>
        /// Integer Random.Range excludes the upper bound, so any hook can be picked, but the world
        /// needs at least one hook child or the index is out of range.
        /// </summary>
        public Vector3 GetRandomHook()
        {
            return gravHookPos[Random.Range(0, gravHookPos.Count)];
        }
    };

    public solarData SolarTest;
    public solarData SolarArcade;
    public solarData[] SolarDimension;
    /// <summary>
    /// Starts at solarSizeMin and only grows as worlds are placed. ProgressDimensionSeq uses it as
    /// the player's respawn distance.
    /// </summary>
    public float solarSize { get; private set; } = 0; //The radius of the solar system

    /// <summary>
    /// With a roll of 0.3, entries with spawnWeight 0.3 or higher are eligible and a 0.2 entry is
    /// not, so weight 1 is always eligible.
    /// </summary>
    [System.Serializable]
    public class enemySpawn
    {
        public bool isAirEnemy;
        public string enemyType = "";
        public float cometScale = 1;
        public float spawnWeight;
    }
    public List<enemySpawn> enemies;

    private List<worldData> solarWorlds = new List<worldData>(); //Cached solar world data.
    private List<GameObject> cachedGravHooks = new List<GameObject>();
    /// <summary>
    /// One random orientation per generation. Every world direction is a small offset from it, so
    /// the worlds gather inside one wedge of space.
    /// </summary>
    private Quaternion solarBaseRotation = Quaternion.Euler(0, 0, 0);

    //Timers
    float spawnTimer;
    float eventTimer;

    //ENEMIES
    public int numEnemies;
    public int numEnemiesKilled; //dim only, for increasing temp

    //DIMENSION REFERENCES
    public GameObject DimHyperspaceAudio;
    public GameObject DimHyperspaceVisual;
    public CinemachineVirtualCamera DimHyperspaceCam;

    //DIFFICULTY
    [Header("DIFFICULTY")]
    public int season;
    public int dimSolar;
    public float difficulty;
    /// <summary>
    /// With td1 left at 0, InverseLerp(td0, td1, temp) gives difficulty 0 at temp 320000 rising to
    /// 1 at temp 0. For example, temp 240000 gives 0.25.
    /// </summary>
    private int td0 = 320000;
    private int temp;
    private int td1;
    /// <summary>
    /// Temperature lost to spawns in the current system, paid back partly as a bonus when leaving
    /// it.
    /// </summary>
    private float dimTempLoss;
    /// <summary>
    /// Sum of the combo value at each counted kill, later divided by the kill count to get an
    /// average.
    /// </summary>
    private float dimComboBonus;
    /// <summary>
    /// These three arrays are indexed by season 0..3.
    /// </summary>
    private string[] seasonText = { "SPRING", "SUMMER", "AUTUMN", "WINTER" };
    private int[] tempStart = { 256000, 320000, 296000, 240000 };
    /// <summary>
    /// Temperature removed for each enemy spawn, per season.
    /// </summary>
    private int[] tempRamp = { 250, 160, 400, 600 };

    void Awake()
    {
        SharedInstance = this;

        if (playerRef == null)
        {
            Debug.LogError("SolarController: playerRef not set");
        }
        if (playerScriptRef == null)
        {
            Debug.LogError("SolarController: playerScriptRef not set");
        }
        if (hudRef == null)
        {
            Debug.LogError("SolarController: hudRef not set");
        }

        // Runs before gameMode is read, because gameMode is copied from GSData just after.
        GSData.ApplyAllSettings();

        //Set gamemode if the active scene isn't the main menu
        if (gameMode != -1)
        {
            gameMode = GSData._GameMode;
        }

        //Reinit
        score = 0; scoreCombo = scoreComboMin; scoreComboTimer = 0; dimSolar = 0;

        //Init dim/hyper
        DimHyperspaceCam.Priority = 0;
        DimHyperspaceVisual.SetActive(false);

        //Reset notif
        hudRef.HUDAnim_NotifPulse("", "");

        //Init gen
        if (gameMode == 0) //Test
        {
            season = GSData._Season;
        }
        else if (gameMode == 1)//Arcade
        {
            season = 1; //Summer, no change.

            Invoke("DimSolarNotif", 0.1f);
        }

        // Temperature must be set before GenerateSolar, which derives difficulty and the first
        // timers from it.
        temp = tempStart[season];
        GenerateSolar();

        doInvasion = true;

        musPlrRef.Play(0);
    }

    void OnDestroy()
    {
        GSData.ApplyAllSettings();
    }

    void Update()
    {
        // Nothing advances while the player is disabled or the invasion is off, so combo timers
        // pause during transitions.
        if (!playerRef.activeSelf) { return; }
        if (!doInvasion) { return; }

        if (scoreComboTimer > 0)
        {
            scoreComboTimer -= Time.deltaTime;
            if (scoreComboTimer <= 0)
            {
                scoreCombo = scoreComboMin;
                scoreComboTimer = 0;
            }
        }

        InvasionLoop(); //Main enemy/event loop

        //Damage the player
        if (temp < 0)
        {
            playerScriptRef.ApplyDmg(Mathf.Abs(temp) * 0.003f * Time.deltaTime, false, false, 0, Vector3.zero, 0);
        }
    }

    /// <summary>
    /// Mode -1 returns SolarTest, mode 0 SolarArcade and mode 1 the dimSolar entry, clamped so
    /// later systems reuse the last one. Any other mode falls back to SolarTest.
    /// </summary>
    public solarData GetCurSolar()
    {
        switch (gameMode)
        {
            case -1: //Test
                {
                    return SolarTest;
                }
            case 0: //Test
                {
                    return SolarArcade;
                }
            case 1: //Dimension
                {
                    return SolarDimension[Mathf.Clamp(dimSolar, 0, SolarDimension.Length - 1)];
                }
        }

        return SolarTest;
    }

    void GenerateSolar()
    {
        // Season picks the skybox, clamped to the array length.
        Camera.main.GetComponent<Skybox>().material = skyboxes[Mathf.Clamp(season, 0, skyboxes.Length - 1)];
        // Turning it off and then on fires its OnDisable/OnEnable again for the new season.
        skyStruct.SetActive(false);
        skyStruct.SetActive(true);

        solarBaseRotation = Quaternion.Euler(Random.Range(-180f, 180f), Random.Range(-180f, 180f), 0);
        solarWorlds.Clear();
        solarWorlds = new List<worldData>();
        cachedGravHooks.Clear();
        cachedGravHooks = new List<GameObject>();
        solarSize = solarSizeMin;

        //Spawn Singularity
        GameObject sg = Instantiate(worldsSingularity[Random.Range(0, worldsSingularity.Length)],
            Vector3.zero, Quaternion.Euler(0, 0, 0));
        if (sg != null)
        {
            sg.GetComponent<WorldController>().playerRef = playerRef;
            sg.GetComponent<WorldController>().playerScriptRef = playerScriptRef;
            solarWorlds.Add(new worldData(sg));
        }

        //Large
        SpawnWorldClass(worldsLarge, Random.Range(GetCurSolar().numWorldsLMin, GetCurSolar().numWorldsLMax + 1), "LARGE");

        //Medium
        SpawnWorldClass(worldsMedium, Random.Range(GetCurSolar().numWorldsMMin, GetCurSolar().numWorldsMMax + 1), "MEDIUM");

        //Small
        SpawnWorldClass(worldsSmall, Random.Range(GetCurSolar().numWorldsSMin, GetCurSolar().numWorldsSMax + 1), "SMALL");

        //Extra singularity spawn
        if (Random.value <= GetCurSolar().extraSingularityChance)
        {
            SpawnWorldClass(worldsSingularity, 1, "SINGULARITY");
        }


        // Hooks are gathered by tag from the whole scene, after every world exists.
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("GravityHook"))
        {
            cachedGravHooks.Add(g);
        }

        //Update difficulty
        difficulty = Mathf.InverseLerp(td0, td1, temp);

        numEnemies = 0;
        numEnemiesKilled = 0;
        dimTempLoss = 0;
        dimComboBonus = 0;


        StartCoroutine(EventStartSpawn());
        // The upper bound moves from the max toward the min as difficulty rises. With min 2, max 6
        // and difficulty 0.5, the first spawn comes between 2 and 4 seconds.
        spawnTimer = Random.Range(GetCurSolar().enemySpawnTimeMin,
            Mathf.Lerp(GetCurSolar().enemySpawnTimeMax, GetCurSolar().enemySpawnTimeMin, difficulty));
        eventTimer = Random.Range(GetCurSolar().eventTimeMin,
            Mathf.Lerp(GetCurSolar().eventTimeMax, GetCurSolar().eventTimeMin, difficulty));

        hudRef.UpdateTemperature(temp / 1000.0f, seasonText[season]);
        hudRef.UpdateDimensionInfection((gameMode == 1), dimSolar, numEnemiesKilled, GetCurSolar().killGoal);
    }

    /// <summary>
    /// Picks random spots until the count is placed, rejecting overlaps. It gives up after 150
    /// rejections in a row, so fewer worlds than asked may appear.
    /// </summary>
    void SpawnWorldClass(GameObject[] worlds, int numWorlds, string type)
    {
        if (numWorlds <= 0) { return; }

        int numWorldsSpawned = 0;
        int numFails = 0;

        while (numWorldsSpawned < numWorlds)
        {

            // Each world is offset from the shared base direction by up to solarSpawnDeg on two
            // axes, then pushed out by a random distance.
            Vector3 sphereSpawnRot = Quaternion.Euler(
                Random.Range(0, GetCurSolar().solarSpawnDeg),
                Random.Range(0, GetCurSolar().solarSpawnDeg), 0) * solarBaseRotation * transform.forward;

            float solarDist = Random.Range(GetCurSolar().worldSpawnRangeMin, GetCurSolar().worldSpawnRangeMax);
            Vector3 sphereSpawnPos = sphereSpawnRot * solarDist;

            //Test prefab
            GameObject testPrefab = worlds[Random.Range(0, worlds.Length)];
            // Tests only the World layer and includes triggers, using the prefab's radius at the
            // candidate position.
            bool testSphere = Physics.CheckSphere(sphereSpawnPos, testPrefab.GetComponent<WorldController>().radius, 1 << LayerMask.NameToLayer("World"), QueryTriggerInteraction.Collide);

            if (testSphere) //True if it overlaps
            {
                numFails += 1;
            }
            else //Success
            {
                //Rotation for everything
                Quaternion randRot = Quaternion.Euler(new Vector3(45 * Random.Range(0, 8), 45 * Random.Range(0, 8), 45 * Random.Range(0, 8)));
                //Singularity
                if (type == "SINGULARITY")
                {
                    randRot = Quaternion.Euler(0, 0, 0);
                }

                GameObject newWorld = Instantiate(testPrefab, sphereSpawnPos, randRot);
                //Set up ref
                if (newWorld != null)
                {
                    newWorld.GetComponent<WorldController>().playerRef = playerRef;
                    newWorld.GetComponent<WorldController>().playerScriptRef = playerScriptRef;
                    solarWorlds.Add(new worldData(newWorld));

                    // Clearing the fail count on success makes the 150 limit count consecutive
                    // failures only.
                    numFails = 0;
                    numWorldsSpawned += 1;

                    // Grows the system radius to enclose this world. A world at distance 500 with
                    // radius 100 needs 500 + 50 + 70 = 620.
                    if (solarSize < (solarDist + newWorld.GetComponent<WorldController>().radius / 2) + 70)
                    {
                        solarSize = (solarDist + newWorld.GetComponent<WorldController>().radius / 2) + 70;
                    } //So all worlds fit in the solar system
                }
                else
                {
                    numFails += 1;
                }

            }

            //Escape clause
            if (numFails >= 150)
            {
                return;
            }
        }
    }

    public void ResetScoreCombo()
    {
        scoreCombo = scoreComboMin;
        scoreComboTimer = 0;
    }

    //DIMENSION/ARCADE
    public void ProgressDimension()
    {
        // Only acts in mode 1 while the player is active, so a second call during the sequence
        // does nothing.
        if (!playerRef.activeSelf || gameMode != 1) { return; }
        StartCoroutine(ProgressDimensionSeq());
    }
    /// <summary>
    /// Runs on real-time waits, so the sequence is not affected by time scale. The invasion is
    /// stopped first so no enemies spawn while the system is replaced.
    /// </summary>
    IEnumerator ProgressDimensionSeq()
    {
        playerScriptRef.camScriptRef.PlaySpeedFX(false);
        playerRef.SetActive(false);
        doInvasion = false;

        //CALCULATE TEMP CHANGE (CONVERT!)
        if (temp < 0) { temp = 0; }
        difficulty = Mathf.InverseLerp(td0, td1, temp);
        // The average combo per kill is mapped between the combo min and max. With min 1, max 3,
        // an average of 2 and dimTempLoss 8000, the bonus is 4000.
        float diffTempConv = Mathf.InverseLerp(scoreComboMin, scoreComboMax, dimComboBonus / numEnemiesKilled);
        int dimTempBonus = Mathf.RoundToInt(Mathf.Lerp(0, dimTempLoss, diffTempConv));
        int dimNewTemp = temp + dimTempBonus;

        hudRef.HUDAnim_DimScore(temp, dimTempBonus, true);
        DimHyperspaceAudio.GetComponent<FXHyper>().Toggle(true);
        musPlrRef.Stop(7f);

        yield return new WaitForSecondsRealtime(1f);

        hudRef.showHUD(false);
        DimHyperspaceVisual.SetActive(true);
        DimHyperspaceCam.Priority = 99;

        yield return new WaitForSecondsRealtime(1f);

        //Reset all player variables
        playerScriptRef.PlayerSetDefaults(true);

        // Pooled objects are disabled again after each wait, which clears any that were enabled in
        // between.
        ObjectPooler.SharedInstance.DisableAll();

        foreach (worldData dw in solarWorlds) { Destroy(dw.world); }
        solarWorlds.Clear();
        cachedGravHooks.Clear();

        yield return new WaitForSecondsRealtime(2.5f);

        ObjectPooler.SharedInstance.DisableAll();

        //Speed up the temp change
        float dbTime = 3f;
        float dbTemp = temp;
        float dbBonus = dimTempBonus;
        float dbStep = 20f;
        // Each step is at least 20, or larger for big bonuses so the count takes at most about 100
        // ticks (3 s). For example, a bonus of 4000 steps by 40.
        if (dbBonus / 100.0f > dbStep) { dbStep = dbBonus / 100.0f; }
        while (dbBonus > 0)
        {
            yield return new WaitForSecondsRealtime(0.03f);
            dbTime -= 0.03f;
            dbTemp += dbStep;
            dbBonus -= dbStep;
            hudRef.HUDAnim_DimScore(dbTemp, dbBonus, false);
        }
        hudRef.HUDAnim_DimScore(dimNewTemp, 0, false);

        // Pads the count so the count plus this wait lasts about 3 seconds. A 1000 bonus counts
        // for 1.5 s, then waits the other 1.5 s.
        yield return new WaitForSecondsRealtime(Mathf.Clamp(dbTime, 0, 3f));

        temp = dimNewTemp;
        dimComboBonus = 0;
        dimTempLoss = 0;
        difficulty = Mathf.InverseLerp(td0, td1, temp);
        // The season advances with each system and wraps after winter, so later systems ramp
        // temperature at that season's rate.
        dimSolar += 1;
        season += 1;
        if (season > 3) { season = 0; } //Loop back around
        ResetScoreCombo();

        hudRef.UpdateTemperature(temp / 1000.0f, seasonText[season]);

        ObjectPooler.SharedInstance.DisableAll();

        // Regenerates using the new temperature, season and dimSolar, and restarts the start
        // spawns and timers.
        GenerateSolar();

        yield return new WaitForSecondsRealtime(0.5f);

        //Move player to the edge of the solar system, facing the center
        playerRef.transform.LookAt(Vector3.zero, Vector3.up);
        playerRef.transform.position = (playerRef.transform.position - Vector3.zero).normalized * solarSize;

        yield return new WaitForSecondsRealtime(1f);

        //Start
        hudRef.HUDAnim_DimScoreEnd();
        DimHyperspaceAudio.GetComponent<FXHyper>().Toggle(false);
        musPlrRef.Play(0);

        yield return new WaitForSecondsRealtime(1f);

        hudRef.showHUD(true);

        DimHyperspaceCam.Priority = 0;
        DimHyperspaceVisual.SetActive(false);

        playerRef.SetActive(true);
        playerScriptRef.camScriptRef.PlaySpeedFX(true);

        DimSolarNotif();
        doInvasion = true;

        // A second start wave is queued here because the one started inside GenerateSolar exited
        // while the player was still disabled.
        StartCoroutine(EventStartSpawn());
    }

    void DimSolarNotif()
    {
        hudRef.HUDAnim_NotifPulse("ENTERING SOLAR " + dimSolar.ToString("00"), "CLEAR INFESTATION");
    }

    void InvasionLoop()
    {
        // These guards repeat Update's checks so the loop stays inert if called elsewhere.
        if (!playerRef.activeSelf) { return; }
        if (!doInvasion) { return; }

        //SPAWNING
        if (GetCurSolar().enemySpawnTimeMin > 0)
        {
            spawnTimer -= Time.deltaTime;
            if (spawnTimer <= 0)
            {
                spawnTimer = Random.Range(GetCurSolar().enemySpawnTimeMin,
                    Mathf.Lerp(GetCurSolar().enemySpawnTimeMax, GetCurSolar().enemySpawnTimeMin, difficulty));

                // The enemy cap blends between the two limits by difficulty and is truncated. A
                // cap from 10 to 20 at difficulty 0.5 allows spawns below 15.
                if (numEnemies < (int)Mathf.Lerp(GetCurSolar().numMaxEnemiesDiff0, GetCurSolar().numMaxEnemiesDiff1, difficulty))
                {
                    SpawnEnemy();
                }
            }
        }

        //EVENTS
        if (GetCurSolar().eventTimeMin > 0)
        {
            eventTimer -= Time.deltaTime;
            if (eventTimer <= 0)
            {
                eventTimer = Random.Range(GetCurSolar().eventTimeMin,
                    Mathf.Lerp(GetCurSolar().eventTimeMax, GetCurSolar().eventTimeMin, difficulty));

                // When the event timer fires, a surge has a coin-flip chance. It is allowed up to
                // 1.5 times the cap, so a cap of 15 permits surges below 22.
                if (Random.value <= 0.5f)
                {
                    if (numEnemies < (int)(Mathf.Lerp(GetCurSolar().numMaxEnemiesDiff0, GetCurSolar().numMaxEnemiesDiff1, difficulty) * 1.5f))
                    {
                        StartCoroutine(EventSurge());
                    }
                }
            }
        }
    }


    void SpawnEnemy()
    {
        if (!playerRef.activeSelf) { return; }
        if (!doInvasion) { return; }

        //Randomize the enemy type. Based on enemy weight
        float valEnemies = Random.value;
        List<enemySpawn> enemiesPool = new List<enemySpawn>();

        // Any entry with a spawnWeight of at least the shared roll is eligible. If none qualify,
        // any entry is picked with equal chance.
        for (int x = 0; x < enemies.Count; x++)
        {
            if (valEnemies <= enemies[x].spawnWeight)
            {
                enemiesPool.Add(enemies[x]);
            }
        }

        enemySpawn randEnemy;
        if (enemiesPool.Count <= 0)
        {
            randEnemy = (enemies[Random.Range(0, enemies.Count)]);
        }
        else
        {
            randEnemy = enemiesPool[Random.Range(0, enemiesPool.Count)];
        }

        //Randomize the spawn point
        Vector3 randPos = Random.onUnitSphere * 1000;
        //Target var
        Vector3 rayTarget = Vector3.zero;

        GameObject comet = ObjectPooler.SharedInstance.GetPooledObject("Comet");
        if (comet != null)
        {
            Comet cc = comet.GetComponent<Comet>();
            comet.transform.position = randPos;
            comet.transform.rotation = transform.rotation;
            cc.enemyType = randEnemy.enemyType;
            cc.isAirEnemy = randEnemy.isAirEnemy;
            cc.scale = randEnemy.cometScale;

            //Cast into a random world
            if (!randEnemy.isAirEnemy && solarWorlds.Count > 0)
            {
                //Randomize which world.
                float valWorlds = 0;
                foreach (worldData w in solarWorlds)
                {
                    // World choice works like enemy choice, but the roll is scaled to the highest
                    // world weight, so at least the heaviest world always qualifies.
                    if (w.enemySpawnWeight > valWorlds) { valWorlds = w.enemySpawnWeight; } //Highest val
                }
                valWorlds = Random.Range(0.0f, valWorlds);

                //Get weighted worlds
                List<int> worldPool = new List<int>();

                for (int y = 0; y < solarWorlds.Count; y++)
                {
                    if (valWorlds <= solarWorlds[y].enemySpawnWeight)
                    {
                        worldPool.Add(y);
                    }
                }

                rayTarget = solarWorlds[worldPool[Random.Range(0, worldPool.Count)]].GetRandomHook();
            }

            // Points the comet at its target before enabling it, so it starts on the right
            // heading.
            comet.transform.rotation = Quaternion.LookRotation(rayTarget - comet.transform.position);
            comet.SetActive(true);
        }
    }

    IEnumerator EventStartSpawn()
    {
        if (!playerRef.activeSelf) { yield break; }
        if (!doInvasion) { yield break; }

        // The start wave size blends by difficulty. Each delay is up to 2/n seconds, so all spawns
        // land within about 2 seconds.
        int num2Spawn = (int)Mathf.Lerp(GetCurSolar().numStartEnemiesDiff0, GetCurSolar().numStartEnemiesDiff1, difficulty);
        float spawnTimeMax = 2.0f / num2Spawn;

        for (int i = 0; i < num2Spawn; i++)
        {
            yield return new WaitForSeconds(Random.Range(0.0f, spawnTimeMax));
            SpawnEnemy();
        }
    }
    /// <summary>
    /// Warns the player, waits 3 scaled seconds, then releases an inclusive random count spread
    /// over about 2 seconds.
    /// </summary>
    IEnumerator EventSurge()
    {
        hudRef.HUDAnim_NotifPulse("< WARNING >", "SURGE DETECTED");
        yield return new WaitForSeconds(3f);
        
        int num2Spawn = Random.Range(GetCurSolar().numSurgeEnemiesMin, GetCurSolar().numSurgeEnemiesMax + 1);
        float spawnTimeMax = 2.0f / num2Spawn;

        for (int i = 0; i < num2Spawn; i++)
        {
            yield return new WaitForSeconds(Random.Range(0.0f, spawnTimeMax));
            SpawnEnemy();
        }
    }

    /// <summary>
    /// Each registered spawn lowers temperature by the season's ramp and records it for the
    /// dimension bonus. In winter, 10 spawns cost 6000.
    /// </summary>
    public void RegisterEnemySpawn()
    {
        numEnemies += 1;

        temp -= tempRamp[season];
        dimTempLoss += tempRamp[season];
        difficulty = Mathf.InverseLerp(td0, td1, temp);

        hudRef.UpdateTemperature(temp / 1000.0f, seasonText[season]);
    }

    /// <summary>
    /// Popcorn enemies never change numEnemies and never count toward the kill goal. Score and
    /// combo only change for kills by the player while the player is active.
    /// </summary>
    public void RegisterEnemyDestroyed(bool byPlayer, bool isPopcorn, int scoreReward)
    {
        if (!isPopcorn)
        {
            numEnemies -= 1;
            if (numEnemies < 0) { Debug.Log("SolarController: WARNING! ENEMIES < 0! THIS SHOULD NOT HAPPEN!!!");}
        }
        
        if (playerRef.activeSelf && byPlayer)
        {
            if (gameMode == 1 && !isPopcorn)
            {
                numEnemiesKilled += 1;
                
                dimComboBonus += scoreCombo;
                
                hudRef.UpdateDimensionInfection(true, dimSolar, numEnemiesKilled, GetCurSolar().killGoal);

                // The equality check means the portal start and the notification happen only on
                // the kill that reaches the goal.
                if (numEnemiesKilled == GetCurSolar().killGoal)
                {
                    doInvasion = false;
                    hudRef.HUDAnim_NotifPulse("INFESTATION CLEARED", "SEEK PORTAL");

                    foreach (worldData w in solarWorlds)
                    {
                        if (w.isSingularity)
                        {
                            // Only worlds whose WorldController marks them as a singularity start
                            // the portal transition.
                            w.world.GetComponent<WorldController>().PortalTransitionStart();
                        }
                    }
                }
            }
            // The reward uses the combo before it increases. With 100 points at combo 1.5 the
            // player gets 150, then the combo becomes 1.6 and the 7-second timer restarts.
            score += (int)(scoreReward * scoreCombo);
            scoreCombo = Mathf.Clamp(scoreCombo + scoreComboInc, scoreComboMin, scoreComboMax);
            scoreComboTimer = scoreComboTime;
        }
    }

    /// <summary>
    /// Returns the live list. GenerateSolar clears it and then swaps in a new list, so a reference
    /// held from before goes empty instead of updating.
    /// </summary>
    public List<GameObject> GetCachedGravHooks()
    {
        return cachedGravHooks;
    }
}
