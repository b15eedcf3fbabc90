/*
 * Runs the solar scene in xUnit tests that place enemies and shots by hand and step simulated time
 * until something happens. Solar resets input, time and settings, loads the scene with invasions
 * off, empties the pool, and stores the ship, the large world, its radius and an up/forward frame
 * in static fields. Spawn, Shot and Ship place objects in that frame, and WaitFor steps time until
 * a condition holds. Fired turns the ways an enemy can act into one check that the attack theory
 * polls. The fields are static and only Solar fills them, so each test calls Solar before anything
 * else.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

// The solar scene's enemies, their weapons, dimensions mode, world infection and effects, played from the start:
// a calm solar (no comets), a ship put at rest on the large world, enemies let out of the pool as a comet does.
public class EnemyTests
{
    /// <summary>
    /// All tests and helpers share these. They keep whatever the last Solar call loaded until Solar
    /// runs again.
    /// </summary>
    static SolarController sc;
    static Player ship;
    static WorldController world;
    /// <summary>
    /// up is the direction from the scene origin to the world's centre, so placements along it land
    /// on the world's far side from the origin. fwd is made perpendicular to up by a cross with the
    /// world x axis, so up, fwd and cross(up, fwd) form a frame on that surface.
    /// </summary>
    static Vector3 up, fwd;
    /// <summary>
    /// The radius of the world's first SphereCollider, used as the height of its surface above its
    /// centre.
    /// </summary>
    static float surface;

    /// <summary>
    /// Solar(1) is used for dimensions mode. The default 0 is used everywhere else.
    /// </summary>
    static SolarController Solar(int mode = 0)
    {
        // Releases both mouse buttons first, so a press left held by an earlier test (fire or
        // bomb) does not carry into this one.
        Play.Release("<Mouse>/leftButton");
        Play.Release("<Mouse>/rightButton");
        Time.timeScale = 1f;
        // Init runs before the mode and season are written; calling it afterwards would undo them.
        // Season 1 shows as SUMMER, and the next solar moves it to AUTUMN, as the dimensions test
        // checks.
        GameScenes.Settings.Init();
        GameScenes.Settings._GameMode = mode;
        GameScenes.Settings._Season = 1;
        Play.Load("solar");
        sc = SolarController.SharedInstance;
        // With invasion off no comets arrive, so the only enemies are the ones a test spawns.
        sc.doInvasion = false;
        // Waits 1.6 s for the scene to settle, then turns off every pooled object the scene
        // activated at start.
        Play.Wait(1.6f);
        ObjectPooler.SharedInstance.DisableAll();
        ship = sc.playerScriptRef;
        // First throws if no world with that clone name exists, so a renamed prefab fails here
        // rather than later.
        world = UnityEngine.Object.FindObjectsOfType<WorldController>().First(w => w.name == "worldLarge(Clone)");
        surface = world.GetComponents<SphereCollider>()[0].radius;
        up = world.transform.position.normalized;
        fwd = Vector3.Cross(up, Vector3.right).normalized;
        // By default the ship starts directly above the spot where enemies are spawned.
        Ship(0f);
        return sc;
    }

    // The ship at rest on the world's surface, dist ahead of the spot where enemies are put, facing that way.
    static void Ship(float dist)
    {
        // The ship sits 1 unit above the surface, dist units along fwd.
        ship.transform.position = world.transform.position + up * (surface + 1f) + fwd * dist;
        // With a positive dist the ship faces -fwd, back at the spawn spot. With zero or a
        // negative dist it faces +fwd: Ship(-40) stands 40 behind the spot and looks toward it,
        // and Ship(0) looks along fwd.
        ship.transform.rotation = Quaternion.LookRotation(dist > 0f ? -fwd : fwd, up);
        // Clears any motion left from the scene or from an earlier placement.
        ship.rb.velocity = Vector3.zero;
        ship.rb.angularVelocity = Vector3.zero;
    }

    // Out of the pool as a comet lets an enemy out: placed, registered, activated; height above its resting place.
    static EMain Spawn(string key, float height = 0f, float side = 0f, float ahead = 0f)
    {
        // The enemy's own collider radius r is added so that height 0 rests it on the surface.
        // side moves it along cross(up, fwd) and ahead along fwd. For example, Spawn("EVortex",
        // 3f, 15f) is 3 units above its resting height and 15 to the side.
        GameObject go = ObjectPooler.SharedInstance.GetPooledObject(key);
        float r = go.GetComponent<SphereCollider>().radius;
        go.transform.position = world.transform.position + up * (surface + r + height) + Vector3.Cross(up, fwd) * side + fwd * ahead;
        go.transform.rotation = Quaternion.LookRotation(fwd, up);
        EMain e = go.GetComponent<EMain>();
        e.RegisterEnemySpawn();
        go.SetActive(true);
        return e;
    }

    /// <summary>
    /// Places a pooled projectile at pos, aimed at target, and turns it on. It has no owner unless
    /// the test assigns one afterwards, as EnemyIsNotHurtByItsOwnShot does.
    /// </summary>
    static GameObject Shot(string key, Vector3 pos, Vector3 target)
    {
        GameObject go = ObjectPooler.SharedInstance.GetPooledObject(key);
        go.transform.position = pos;
        go.transform.rotation = Quaternion.LookRotation(target - pos, up);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Checks done before each 1/60 s step and stops once it holds or seconds have elapsed, so 12 s
    /// means at most 720 steps. The final call to done reports a condition that became true on the
    /// last step. If done already holds, no time passes.
    /// </summary>
    static bool WaitFor(Func<bool> done, float seconds)
    {
        for (float t = 0f; t < seconds && !done(); t += 1f / 60f) Time.Step(1f / 60f);
        return done();
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects, so shots and enemies that went back to the
    /// pool are not counted.
    /// </summary>
    static T[] Active<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>();

    // What the enemy did: a shot of its own in the air (its owner field), one of its lasers on, the ship hurt, or an enemy it let out.
    static bool Fired(EMain e, string what) => what switch
    {
        "WpnEB" => Active<WpnEBullet>().Any(b => b.owner == e.gameObject),
        "WpnEF" => Active<WpnEFireball>().Any(b => b.owner == e.gameObject),
        "WpnEM" => Active<WpnEMissile>().Any(b => b.owner == e.gameObject),
        "laser" => e.GetComponentsInChildren<WpnELaser>().Length > 0,
        "shot" => Fired(e, "WpnEB") || Fired(e, "WpnEF") || Fired(e, "laser"),
        "hurt" => ship.shield < 100f,
        _ => Active<EMain>().Any(c => c.name == what + "(Clone)"),
    };

    // ---- job 12: every enemy type at its own act, the ship in range ----

    [Theory]
    [InlineData("EArc", 0f, 15f, "WpnEB")]      // charges, then arcs or fans bullets
    [InlineData("EBlip", 0f, 15f, "WpnEB")]     // spins, dashes, bullets aimed at the ship
    [InlineData("EDeck", 0f, 25f, "WpnEB")]     // charges, then bullets from both sides while turning
    [InlineData("EDuo", 0f, 15f, "WpnEB")]      // paired bullets at a ship straight ahead
    [InlineData("EExGrav", 15f, 25f, "hurt")]   // its gravity field pulls the ship into its shield, which bounces and hurts it
    [InlineData("EHub", 0f, 15f, "ECreep")]     // waves of creeps
    [InlineData("EOdyssey", 20f, 15f, "WpnEB")] // rapid bullets from its lugs
    [InlineData("ERamiel", 20f, 15f, "shot")]   // a laser from its underside or spun-out bullets
    [InlineData("ESparow", 0f, 15f, "EVortex")] // drops vortices
    [InlineData("ETank", 0f, 15f, "shot")]      // aimed laser, bullet burst or fork
    [InlineData("ETravlr", 0f, 15f, "WpnEB")]   // slides, dropping bullets behind
    [InlineData("ETur", 0f, 15f, "WpnEF")]      // fireballs at the ship
    [InlineData("EVir", 0f, 15f, "laser")]      // turns three lasers round
    public void EnemySeesTheShipAndAttacks(string key, float height, float dist, string what)
    {
        // Each case sets the enemy height above its resting spot and puts the ship dist ahead,
        // facing it. The enemy then has 12 simulated seconds to do what. "hurt" relies on the
        // ship's shield starting at 100.
        Solar();
        EMain e = Spawn(key, height);
        Ship(dist);
        Assert.True(WaitFor(() => Fired(e, what), 12f), key + " did not " + what);
    }

    [Fact]
    public void ECrossSweepsItsLasersAndLaunchesHomingMissiles()
    {
        Solar();
        EMain e = Spawn("ECross", 20f);
        Ship(30f);
        ECross cross = e.GetComponent<ECross>();
        // The horizontal and vertical lasers are checked straight after the spawn, before any time
        // has passed.
        Assert.All(cross.laserH.Concat(cross.laserV), l => Assert.True(l.activeInHierarchy));
        Quaternion before = cross.rotatorH.transform.rotation;
        // The missile may take up to 21 s. The rotator's rotation is then compared with the one
        // saved before the wait, to show the lasers were swept.
        Assert.True(WaitFor(() => Fired(e, "WpnEM"), 21f), "no missile");
        Assert.NotEqual(before, cross.rotatorH.transform.rotation);
    }

    [Fact]
    public void EKamiChasesAndRamsTheShip()
    {
        Solar();
        EMain e = Spawn("EKami");
        Ship(15f);
        // The ship starts 15 ahead with a full shield, and any shield loss within 8 s counts as
        // the ram. Then seePlayer must be set.
        Assert.True(WaitFor(() => ship.shield < 100f, 8f), "not rammed");
        Assert.True(e.seePlayer);
    }

    [Fact]
    public void PopcornCreepsFlyOutAndVorticesCrawl()
    {
        Solar();
        // The ship is placed 40 behind the spawn spot, away from the creep's path along fwd.
        Ship(-40f);
        EMain creep = Spawn("ECreep", 10f);
        Vector3 start = creep.transform.position;
        EMain vortex = Spawn("EVortex", 3f, 15f);
        Play.Wait(1f);
        // The creep must cover more than 15 units along fwd in one second.
        Assert.True(Vector3.Dot(creep.transform.position - start, fwd) > 15f);
        // The vortex starts 3 units up and 15 to the side. It must touch down within 2 s, then
        // travel more than 10 units in the next second and still be grounded.
        Assert.True(WaitFor(() => vortex.gravBody.isGrounded, 2f), "vortex did not land");
        start = vortex.transform.position;
        Play.Wait(1f);
        Assert.True(Vector3.Distance(vortex.transform.position, start) > 10f);
        Assert.True(vortex.gravBody.isGrounded);

        // a creep or vortex put inside a world is gone at once
        Assert.False(Spawn("EVortex", -1.5f).gameObject.activeSelf);
    }

    // ---- job 13: each enemy weapon reaches the ship ----

    [Theory]
    [InlineData("WpnEB")]
    [InlineData("WpnEF")]
    [InlineData("WpnEM")]
    [InlineData("laser")]
    public void EnemyWeaponHurtsTheShip(string key)
    {
        Solar();
        // The start point is 15 units ahead of the ship, on the enemy side.
        Vector3 from = ship.transform.position + fwd * 15f;
        if (key == "laser")
        {
            // For the laser case a tank is spawned 15 ahead. Its first weapon point is turned
            // toward the ship and its laser switched on directly, so the test does not wait for
            // the tank's own firing.
            ETank tank = Spawn("ETank", 0f, 0f, 15f).GetComponent<ETank>();
            tank.wpnSpawn00.LookAt(ship.transform.position, up);
            tank.laser.SetActive(true);
        }
        else Shot(key, from, ship.transform.position);
        // Every weapon gets 3 s to lower the shield below 100.
        Assert.True(WaitFor(() => ship.shield < 100f, 3f), key + " did not reach the ship");
    }

    [Fact]
    public void BombDestroysEnemyBulletsFireballsAndMissiles()
    {
        Solar();
        Vector3 p = ship.transform.position;
        // Each shot starts 30, 40 or 50 units above the ship and heads further up and slightly
        // forward, away from it. Only the bomb can then explain them going inactive, and the
        // shield must still be exactly 100.
        GameObject[] shots = { Shot("WpnEB", p + up * 30f, p + up * 60f + fwd), Shot("WpnEF", p + up * 40f, p + up * 60f + fwd),
            Shot("WpnEM", p + up * 50f, p + up * 80f + fwd) };
        Play.Press("<Mouse>/rightButton");
        Play.Wait(0.5f);
        Play.Release("<Mouse>/rightButton");
        Assert.All(shots, s => Assert.False(s.activeSelf));
        Assert.Equal(100f, ship.shield);
    }

    // ---- the rules ----

    [Fact]
    public void EnemyIsNotHurtByItsOwnShot()
    {
        Solar();
        // The ship stays 30 behind the turret, so only the test's own shots reach the turret.
        Ship(-30f);
        EMain tur = Spawn("ETur");
        Play.Wait(0.5f);
        // at is half a unit above the turret's centre, so both shots start at the turret. The
        // bullet heads along fwd and the fireball along -fwd.
        Vector3 at = tur.transform.position + up * 0.5f;
        GameObject own = Shot("WpnEB", at, at + fwd);
        // owner is set after Shot has activated the bullet but before any time step, so the first
        // simulated step already knows its owner.
        own.GetComponent<WpnEBullet>().owner = tur.gameObject;
        GameObject ownFire = Shot("WpnEF", at, at - fwd);
        ownFire.GetComponent<WpnEFireball>().owner = tur.gameObject;
        Play.Wait(0.3f);
        // After 0.3 s the turret's shield must be untouched and both shots must still be flying,
        // which shows the owner's own shots neither hit it nor were used up on it.
        Assert.Equal(tur.shieldStart, tur.shield);
        Assert.True(own.activeSelf && ownFire.activeSelf);

        // A control shot with no owner, fired from 5 ahead back at the same point, must hurt the
        // turret.
        Shot("WpnEB", at + fwd * 5f, at);
        Play.Wait(0.5f);
        Assert.True(tur.shield < tur.shieldStart);
    }

    [Fact]
    public void BombPushesEnemiesButNotSteadfastOnes()
    {
        Solar();
        // The EBlip and the ETur stand 10 ahead, 8 units to either side of the line from the ship.
        EMain blip = Spawn("EBlip", 0f, 8f, 10f);
        EMain tur = Spawn("ETur", 0f, -8f, 10f);
        Play.Wait(0.5f);
        Play.Press("<Mouse>/rightButton");
        // The turret's shield dropping is taken as the sign that the bomb went off.
        Assert.True(WaitFor(() => tur.shield < tur.shieldStart, 1f), "no bomb");
        Play.Release("<Mouse>/rightButton");
        Play.Wait(0.05f);
        // After 0.05 s the EBlip must move faster than 10 while the turret stays under 1 and
        // survives the blast.
        Assert.True(blip.rb.velocity.magnitude > 10f);
        Assert.True(tur.rb.velocity.magnitude < 1f);
        Assert.True(tur.shield > 0f);
    }

    [Fact]
    public void PopcornIsNotCountedAsAnEnemy()
    {
        Solar();
        // The ship stands 20 behind the spot under the comets.
        Ship(-20f);
        int before = sc.numEnemies;
        foreach (string type in new[] { "EBlip", "EVortex" })
        {
            Comet comet = ObjectPooler.SharedInstance.GetPooledObject("Comet").GetComponent<Comet>();
            comet.enemyType = type;
            comet.isAirEnemy = false;
            comet.scale = 1f;
            // Each comet starts 50 above the surface and 10 to either side, pointed at the world
            // with LookRotation(-up, fwd), and is not an air enemy. It brings its enemyType down
            // as a real comet would.
            comet.transform.position = world.transform.position + up * (surface + 50f) + Vector3.Cross(up, fwd) * (type == "EBlip" ? 10f : -10f);
            comet.transform.rotation = Quaternion.LookRotation(-up, fwd);
            comet.gameObject.SetActive(true);
        }
        Assert.True(WaitFor(() => Active<EVortex>().Length > 0 && Active<EBlip>().Length > 0, 5f), "comets brought nothing");
        // Both enemies arrived but the count rose by one, so the EVortex was not counted.
        Assert.Equal(before + 1, sc.numEnemies);

        Ship(0f);
        Play.Press("<Mouse>/rightButton");
        // The bomb must clear every active enemy within 3 s. The count must return to its earlier
        // value and the score must rise.
        Assert.True(WaitFor(() => Active<EMain>().Length == 0, 3f), "bomb missed");
        Play.Release("<Mouse>/rightButton");
        Assert.Equal(before, sc.numEnemies);
        Assert.True(sc.score > 0);
    }

    [Fact]
    public void LootFromTheScoreRewardAndCombo()
    {
        const float combo = 2f;
        Solar();
        // The shield is lowered to 50 before the kill.
        ship.shield = 50f;
        EMain duo = Spawn("EDuo", 0f, 0f, 10f);
        // The combo multiplier is set after the spawn and before the bomb kill.
        sc.scoreCombo = combo;
        Play.Press("<Mouse>/rightButton");
        Assert.True(WaitFor(() => !duo.gameObject.activeSelf, 2f), "not killed");
        Play.Release("<Mouse>/rightButton");
        // The expected loot is ceil(scoreReward × combo / 300). A reward of 400 would give 800 /
        // 300 ≈ 2.67, so 3 PowS pick-ups.
        Assert.Equal((int)Mathf.Ceil(duo.scoreReward * combo / 300f), Active<PowS>().Length);
        // The score is expected to be reward × combo, cut to an int, which requires Solar to have
        // left the score at 0.
        Assert.Equal((int)(duo.scoreReward * combo), sc.score);
    }

    // ---- job 16: dimensions mode ----

    [Fact]
    public void DimensionsKillGoalOpensThePortalToTheNextSolar()
    {
        Solar(1);
        // The number of kills needed comes from the current solar's killGoal.
        int goal = sc.GetCurSolar().killGoal;
        Assert.Equal(1, sc.gameMode);
        Assert.Equal("SUMMER", Play.Text("txtSeason"));
        string[] types = { "EBlip", "EKami", "ETravlr", "EDuo" };
        // Places goal enemies on a ring of radius 12 whose centre is 10 ahead, cycling through the
        // four types. A goal of 8 would put one every 45 degrees.
        for (int i = 0; i < goal; i++)
            Spawn(types[i % types.Length], 0f, 12f * Mathf.Sin(i * 2f * Mathf.PI / goal), 10f + 12f * Mathf.Cos(i * 2f * Mathf.PI / goal));
        // A vortex is added 6 behind. The exact kill count checked below shows that it does not
        // count toward the goal.
        Spawn("EVortex", 3f, 0f, -6f);
        // The temperature text is saved so it can be compared after the jump to the next solar.
        string temp = Play.Text("txtTemp");
        Play.Wait(0.3f);

        Play.Press("<Mouse>/rightButton");
        Assert.True(WaitFor(() => sc.numEnemiesKilled >= goal, 3f), "kills " + sc.numEnemiesKilled + " of " + goal);
        Play.Release("<Mouse>/rightButton");
        Assert.Equal(goal, sc.numEnemiesKilled);
        Assert.Equal("INFESTATION CLEARED", Play.Text("txtNotif01"));
        // After the goal is met the singularity world must have become a portal.
        WorldController sing = Active<WorldController>().First(w => w.isSingularity);
        Assert.True(sing.isPortal);

        // The ship is put 0.9 above the singularity's surface. It must vanish within 0.5 s and
        // come back in the next solar within 15 s.
        ship.transform.position = sing.transform.position + up * (sing.GetComponents<SphereCollider>()[0].radius + 0.9f);
        Assert.True(WaitFor(() => !ship.gameObject.activeSelf, 0.5f), "portal not entered");
        Assert.True(WaitFor(() => ship.gameObject.activeSelf, 15f), "no next solar");
        // The next solar shows "01", its kill count is back to 0 and the season has moved on. Its
        // temperature, read by dropping the trailing 'k' and parsing with the invariant culture,
        // must be higher.
        Assert.Equal("01", Play.Text("txtSolar"));
        Assert.Equal(0, sc.numEnemiesKilled);
        Assert.Equal("AUTUMN", Play.Text("txtSeason"));
        Assert.True(float.Parse(Play.Text("txtTemp").TrimEnd('k'), System.Globalization.CultureInfo.InvariantCulture) >
                    float.Parse(temp.TrimEnd('k'), System.Globalization.CultureInfo.InvariantCulture));
        // The new solar's singularity must not start as a portal.
        Assert.False(Active<WorldController>().First(w => w.isSingularity).isPortal);
    }

    // ---- job 17: world infection ----

    [Fact]
    public void EVirInfectsItsWorldWhichHurtsTheShipUntilTheInfectionFades()
    {
        Solar();
        // The ship is put on the opposite side of the world from where the EVir spawns, so the
        // EVir cannot see it, as the next check confirms.
        ship.transform.position = world.transform.position - up * (surface + 1f);
        EMain vir = Spawn("EVir");
        Material mat = world.rend.materials[0];
        // The _Infect float of the world's first material must reach 1 within 5 s, and then the
        // ship must lose shield within 2.5 s.
        Assert.True(WaitFor(() => mat.GetFloat("_Infect") >= 1f, 5f), "not infected");
        Assert.True(WaitFor(() => ship.shield < 100f, 2.5f), "infected world did not hurt the ship");
        Assert.False(vir.seePlayer);

        // Turning the EVir off must let _Infect fall to 0 within 4 s. After that, 2.5 s with no
        // shield loss shows the damage has stopped.
        vir.gameObject.SetActive(false);
        Assert.True(WaitFor(() => mat.GetFloat("_Infect") <= 0f, 4f), "infection did not fade");
        float shield = ship.shield;
        Play.Wait(2.5f);
        Assert.Equal(shield, ship.shield);
    }

    // ---- job 23: effects ----

    [Fact]
    public void EffectsHyperspaceSequenceHitFlashShieldImpactBloomAndRolloff()
    {
        Solar();

        // hyperspace sound spins up and down
        FXHyper hyper = sc.DimHyperspaceAudio.GetComponent<FXHyper>();
        // Once on for 1.2 s, the engine must be at 0.35 volume (to 3 places) with the wave
        // playing. Once off for 0.6 s, it must be silent.
        hyper.Toggle(true);
        Play.Wait(1.2f);
        Assert.Equal(0.35f, hyper.asEngine.volume, 3);
        Assert.True(hyper.asWave.isPlaying);
        hyper.Toggle(false);
        Play.Wait(0.6f);
        Assert.Equal(0f, hyper.asEngine.volume);

        // a sound sequence plays, then puts its object back in the pool
        GameObject fx = ObjectPooler.SharedInstance.GetPooledObject("FXWpnEHitL");
        fx.SetActive(true);
        Play.Wait(0.2f);
        Assert.True(fx.GetComponent<FXSeq01>().seqAS.isPlaying);
        Assert.True(WaitFor(() => !fx.activeSelf, 2f), "FXSeq01 left its object on");

        // an enemy hit flashes and fades; the ship's shield shows where it was hit, then fades
        EMain tur = Spawn("ETur", 0f, 0f, 15f);
        Ship(0f);
        Material flash = tur.hitFX.Renderers[0].materials[0];
        Play.Press("<Mouse>/leftButton");
        Assert.True(WaitFor(() => flash.GetFloat("_pulse") > 0.5f, 1f), "no hit flash");
        Play.Release("<Mouse>/leftButton");
        // _hp strictly between 0.01 and 0.99 means the turret is damaged but still alive. Then
        // _pulse must be back to 0 after 0.4 s.
        Assert.InRange(flash.GetFloat("_hp"), 0.01f, 0.99f);
        Play.Wait(0.4f);
        Assert.Equal(0f, flash.GetFloat("_pulse"));
        // Clears the turret and any shots still flying, so no other hit reaches the ship's shield
        // during the next check.
        ObjectPooler.SharedInstance.DisableAll();

        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        Renderer shield = ship.hitFX.GetComponent<Renderer>();
        Shot("WpnEB", ship.transform.position + fwd * 6f, ship.transform.position);
        // The property block is read again on each step. ?. lets a missing _HitsIntensity array
        // count as no hit rather than throwing.
        Assert.True(WaitFor(() => { shield.GetPropertyBlock(mpb); return mpb.GetFloatArray("_HitsIntensity")?.Max() > 0.8f; }, 1f), "no shield impact");
        // After 1.1 s every hit intensity must have faded to 0.
        Play.Wait(1.1f);
        shield.GetPropertyBlock(mpb);
        Assert.Equal(0f, mpb.GetFloatArray("_HitsIntensity").Max());

        // bloom follows the screen height
        GameScenes.Settings.PostFXProfile.TryGet(out Bloom bloom);
        // Bloom must follow screen height: 720 gives intensity 1.4 and scatter 0.52, and 1080
        // gives 1.5 and 0.55.
        Screen.SetResolution(1280, 720, false);
        Play.Wait(0.05f);
        Assert.Equal(1.4f, bloom.intensity.value, 3);
        Assert.Equal(0.52f, bloom.scatter.value, 3);
        Screen.SetResolution(1920, 1080, true);
        Play.Wait(0.05f);
        Assert.Equal(1.5f, bloom.intensity.value, 3);
        Assert.Equal(0.55f, bloom.scatter.value, 3);

        // realistic rolloff: full to a quarter of the way, then down to nothing at the max distance (keys in 0..1 of it)
        AudioSource a = GameScenes.Add<AudioSource>("rolloff", null);
        a.minDistance = 1f;
        // The curve is read in fractions of maxDistance. So 1/101 is the 1-unit min distance and
        // must give 1. 26/101 is a quarter of the 100 units beyond it and must give 0.35. 1 is the
        // max distance and must give 0. 60/101 must fall between 0 and 0.35.
        a.maxDistance = 101f;
        a.RealisticRolloff();
        AnimationCurve curve = a.GetCustomCurve(AudioSourceCurveType.CustomRolloff);
        Assert.Equal(AudioRolloffMode.Custom, a.rolloffMode);
        Assert.Equal(1f, curve.Evaluate(1f / 101f), 3);
        Assert.Equal(0.35f, curve.Evaluate(26f / 101f), 3);
        Assert.Equal(0f, curve.Evaluate(1f), 3);
        Assert.True(curve.Evaluate(60f / 101f) < 0.35f && curve.Evaluate(60f / 101f) > 0f);
        // RealisticRolloff must also turn off doppler and set a spread of 60.
        Assert.Equal(0f, a.dopplerLevel);
        Assert.Equal(60f, a.spread);
    }
}
