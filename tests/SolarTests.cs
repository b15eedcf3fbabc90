/*
 * Starts the solar scene the way the menu does, by setting mode and season in GameScenes.Settings
 * before loading, then plays it with Play's device controls and stepped 60 Hz frames. The tests
 * check HUD text, physics state, cameras, music and the saved score table. Solar releases every
 * listed control and resets settings first, so no test inherits a held key or a changed setting.
 * Tests that change settings mid-run call Init again at their end. The Job tests cover whole
 * features; the later tests pin the single rules those features rest on.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using Xunit;

// The game scene, played as a player does: the menu's choice of mode and season, controls pressed, frames stepped.
public class SolarTests
{
    /// <summary>
    /// Every control any test presses. Play.Load does not touch input, so a control left down by an
    /// earlier test would still read as pressed in the next scene unless it is released here.
    /// </summary>
    static readonly string[] controls = {
        "<Keyboard>/w", "<Keyboard>/space", "<Keyboard>/leftShift", "<Keyboard>/escape", "<Mouse>/delta",
        "<Mouse>/leftButton", "<Mouse>/rightButton", "<Mouse>/middleButton" };
    /// <summary>
    /// A mask with only bit 8 set (256), so Physics.CheckSphere only looks for colliders on layer
    /// 8, the world layer.
    /// </summary>
    const int WorldMask = 1 << 8;

    // Starts a game as the menu's buttons do; a calm solar sends no comets.
    static SolarController Solar(int mode = 0, int season = 1, bool calm = true)
    {
        // A test that fails after Press and before Release, such as Job09 between pressing and
        // releasing space, would otherwise leave the control down for the next test.
        foreach (string c in controls) Play.Release(c);
        GameScenes.Settings.Init();
        // Mode and season are set before Load so the scene is built from them; Job08 and Job18
        // check the season's name and temperature right after loading.
        GameScenes.Settings._GameMode = mode;
        GameScenes.Settings._Season = season;
        Play.Load("solar");
        SolarController sc = SolarController.SharedInstance;
        // Only the comet test passes calm: false; every other test turns doInvasion off right
        // after the two frames Play.Load steps.
        if (calm) sc.doInvasion = false;
        return sc;
    }

    // Lets the spawn push run out, then holds the ship still where it is.
    static Player Settle(SolarController sc)
    {
        // Zeroing both velocities after the wait means later distances and headings are measured
        // from a ship at rest.
        Play.Wait(1.6f);
        Player p = sc.playerScriptRef;
        p.rb.velocity = Vector3.zero;
        p.rb.angularVelocity = Vector3.zero;
        return p;
    }

    /// <summary>
    /// Instantiate names a copy after its prefab plus "(Clone)", which is how a world of a given
    /// size is told apart. First throws if none is active.
    /// </summary>
    static WorldController World(string prefab) => Object.FindObjectsOfType<WorldController>().First(w => w.name == prefab + "(Clone)");
    /// <summary>
    /// The first SphereCollider's radius is treated as the world's solid surface. The ship rests
    /// about 1 unit beyond it, which is why heights subtract Solid plus 1.
    /// </summary>
    static float Solid(WorldController w) => w.GetComponents<SphereCollider>()[0].radius;

    // Puts the ship at rest above the world's surface on the side facing away from the solar's centre.
    static Vector3 PlaceAbove(Player p, WorldController w, float height)
    {
        // The direction from the solar's centre at the origin to the world. For a world at (30, 0,
        // 40) it is (0.6, 0, 0.8), and with a solid radius of 5 and height 0.5 the ship sits 6.5
        // units out along it.
        Vector3 up = w.transform.position.normalized;
        p.transform.position = w.transform.position + up * (Solid(w) + 1f + height);
        // The cross product with up is perpendicular to up, so forward is tangent to the surface
        // and the ship lies level with the world's outward direction as its up.
        p.transform.rotation = Quaternion.LookRotation(Vector3.Cross(up, Vector3.right).normalized, up);
        p.rb.velocity = Vector3.zero;
        p.rb.angularVelocity = Vector3.zero;
        return up;
    }

    /// <summary>
    /// Returns at once, without stepping, if done already holds. Checking done once more after the
    /// loop means a condition first met on the last stepped frame still counts.
    /// </summary>
    static bool WaitFor(System.Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += 1f / 60f) Time.Step(1f / 60f);
        return done();
    }

    // An enemy arrives and the ship destroys it.
    static void Kill(SolarController sc, int reward)
    {
        // Each reward is multiplied by the combo. Two kills of 100 give 100 at x1.0, then 110 at
        // x1.1, which makes the 210 that TheComboGrows asserts.
        sc.RegisterEnemySpawn();
        sc.RegisterEnemyDestroyed(true, false, reward);
    }

    /// <summary>
    /// The delta stays set until changed, so a caller must set it back to 0, as Job09 does, or the
    /// ship keeps turning.
    /// </summary>
    static void Mouse(float dx) => UnityEngine.InputSystem.InputSystem.SetControl("<Mouse>/delta", dx, 0f);
    /// <summary>
    /// Strips the trailing k and parses with the invariant culture, so "256.0k" reads as 256
    /// whatever the machine's locale is.
    /// </summary>
    static float Kelvin(string txt) => float.Parse(txt.TrimEnd('k'), System.Globalization.CultureInfo.InvariantCulture);
    /// <summary>
    /// FindObjectsOfType returns only active objects, so pooled objects that have been switched off
    /// drop out of the count.
    /// </summary>
    static T[] Active<T>() where T : Component => Object.FindObjectsOfType<T>();

    // ---- the jobs ----

    [Fact]
    public void Job08_TheSolarIsBuiltForTheModeWithHooksHudAndMusic()
    {
        SolarController sc = Solar(0, 0);
        WorldController[] worlds = Active<WorldController>();
        // The singularity is the world placed at the origin; the other worlds are counted per
        // prefab size in the lines below.
        Assert.Contains(worlds, w => w.isSingularity && w.transform.position == Vector3.zero);
        Assert.InRange(worlds.Count(w => w.name == "worldLarge(Clone)"), 1, 2);
        Assert.InRange(worlds.Count(w => w.name == "worldMedium(Clone)"), 2, 3);
        Assert.InRange(worlds.Count(w => w.name == "worldSmall(Clone)"), 2, 4);
        // each world was put where its radius reached no world placed before it (its solid and grounding trigger)
        foreach (WorldController a in worlds)
            foreach (WorldController b in worlds.Where(b => b != a))
                Assert.True(Vector3.Distance(a.transform.position, b.transform.position) > Mathf.Min(a.radius + Solid(b), b.radius + Solid(a)) + 1.5f);
        // One cached gravity hook per world, the singularity included.
        Assert.Equal(worlds.Length, sc.GetCachedGravHooks().Count);
        // Season 0 opens at 256.0k; the other tests expect season 1 at 320.0k and season 3 at
        // 240.0k.
        Assert.Equal("256.0k", Play.Text("txtTemp"));
        Assert.Equal("SPRING", Play.Text("txtSeason"));
        Assert.Equal("musIntro_SPRING", sc.musPlrRef.asSingle.clip.name);
        Assert.True(sc.musPlrRef.asSingle.isPlaying);
        Assert.Equal("musLoop_SPRING", sc.musPlrRef.asLoop.clip.name);
    }

    [Fact]
    public void Job09_TheShipThrustsTurnsWithTheMouseAndJumpsOffAWorld()
    {
        SolarController sc = Solar();
        Player p = Settle(sc);
        WorldController w = World("worldLarge");
        // Half a unit above the surface, so gravity grounds the ship within a second.
        PlaceAbove(p, w, 0.5f);
        Assert.True(WaitFor(() => p.gravBody.isGrounded, 1f));

        // The heading is captured before thrust, so progress is measured along the starting
        // direction and must exceed 5 units in one second.
        Vector3 start = p.transform.position, fwd = p.transform.forward;
        Play.Hold("<Keyboard>/w", 1f);
        Assert.True(Vector3.Dot(p.transform.position - start, fwd) > 5f);

        // A delta of 3 held for about 18 frames must turn the ship more than 10 degrees.
        Mouse(3f);
        Play.Wait(0.3f);
        Mouse(0f);
        Assert.True(Vector3.Angle(fwd, p.transform.forward) > 10f);

        // Space is held rather than tapped, so the height is measured while the jump is still
        // pressed. Landing is checked only after it is released.
        Play.Press("<Keyboard>/space");
        Play.Wait(0.5f);
        float height = Vector3.Distance(p.transform.position, w.transform.position) - Solid(w) - 1f;
        Assert.False(p.gravBody.isGrounded);
        Assert.True(height > 2f, "height " + height);
        Play.Release("<Keyboard>/space");
        Assert.True(WaitFor(() => p.gravBody.isGrounded, 4f));
    }

    [Fact]
    public void Job10_FireBombSprayAndLaserShowOnTheHud()
    {
        SolarController sc = Solar();
        Player p = Settle(sc);
        Play.Hold("<Mouse>/leftButton");
        Assert.NotEmpty(Active<WpnPBullet>());
        // released, it stops firing
        Play.Wait(0.5f);
        WpnPBullet[] shot = Active<WpnPBullet>();
        Play.Wait(0.5f);
        Assert.Empty(Active<WpnPBullet>().Except(shot));

        // the aim line stops at the world ahead, 10 units off
        Vector3 up = PlaceAbove(p, World("worldLarge"), 9f);
        // The ship looks straight down at the world from 9 units above plus the 1-unit rest
        // offset, so the laser's end point should lie 10 units ahead. Precision 0 compares both
        // values rounded to whole numbers.
        p.transform.rotation = Quaternion.LookRotation(-up, Vector3.Cross(up, Vector3.right));
        Play.Wait(1f / 60f);
        Assert.True(p.laserLine.enabled);
        Assert.Equal(10f, p.laserLine.GetPosition(1).z, 0);

        Play.Hold("<Mouse>/rightButton");
        // The bomb count falls to 2 after one bomb is used. Job15 counts more than 3 bombs as loot
        // gained.
        Assert.Equal("2", Play.Text("txtBombs"));

        Play.Hold("<Mouse>/middleButton", 0.5f);
        Assert.InRange(int.Parse(Play.Text("txtSpray")), 1, 90);
    }

    [Fact]
    public void Job11_CometsBringEnemiesThatCoolTheSolarAndRaiseTheDifficulty()
    {
        // Invasion stays on so comets come; 60 seconds of invulnerability keeps the arriving
        // enemies from ending the run.
        SolarController sc = Solar(0, 3, calm: false);
        sc.playerScriptRef.invulPowTimer = 60f;
        Assert.Equal(240f, Kelvin(Play.Text("txtTemp")));
        Assert.True(WaitFor(() => Active<Comet>().Length > 0, 2.5f), "no comet");
        // An arriving enemy shows as a drop below the opening 240k. The second drop below the
        // reading taken after it must come with a higher difficulty.
        Assert.True(WaitFor(() => Kelvin(Play.Text("txtTemp")) < 240f, 8f), "no enemy arrived");
        Assert.True(sc.numEnemies > 0);
        float temp = Kelvin(Play.Text("txtTemp")), difficulty = sc.difficulty;
        Assert.True(WaitFor(() => Kelvin(Play.Text("txtTemp")) < temp, 20f), "no later enemy");
        Assert.True(sc.difficulty > difficulty);
    }

    [Fact]
    public void Job14_HitsLowerTheShieldThenTheShipExplodesAndTheGameOverMenuComes()
    {
        SolarController sc = Solar();
        Player p = sc.playerScriptRef;
        // With mDmgSlomo at 1 a hit slows time, so the 30-point hit both leaves the shield at 70
        // and pushes timeScale below 1.
        GameScenes.Settings.mDmgSlomo = 1f;
        Assert.True(p.ApplyDmg(30f, false, true, 1, p.transform.position + p.transform.forward, 2f));
        Play.Wait(0.2f);
        Assert.Equal("70", Play.Text("txtShield"));
        Assert.True(Time.timeScale < 1f);

        // 100 more exceeds the remaining 70, which destroys the ship. Time returns to 1, the third
        // virtual camera takes priority 10, and the brain is switched off, which is why the main
        // camera is then checked to move more than a unit by itself.
        p.ApplyDmg(100f, false, true, 1, p.transform.position, 2f);
        Play.Wait(0.5f);
        Assert.False(p.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(10, p.camScriptRef.cams[2].Priority);
        Assert.False(p.camScriptRef.GetComponent<CinemachineBrain>().enabled);
        Vector3 camPos = Camera.main.transform.position;
        Play.Wait(1f);
        Assert.True(Vector3.Distance(camPos, Camera.main.transform.position) > 1f);
        // About 1.7 seconds after the hit the game-over menu is still hidden; it shows within 4
        // more seconds.
        Assert.False(sc.hudRef.cGameOver.gameObject.activeSelf);
        Play.Wait(4f);
        Assert.True(sc.hudRef.cGameOver.gameObject.activeSelf);
        p.PlayerSetDefaults(true);
        Assert.True(p.camScriptRef.GetComponent<CinemachineBrain>().enabled);
    }

    [Fact]
    public void Job15_AKillScoresTimesTheComboAndItsLootIsCollected()
    {
        SolarController sc = Solar();
        Player p = Settle(sc);
        // Dropping the shield to 60 means a shield pickup can be detected as shield rising above
        // 60.
        p.ApplyDmg(40f, false, false, 1, p.transform.position, 2f);
        GameObject enemy = ObjectPooler.SharedInstance.GetPooledObject("EBlip");
        Assert.NotNull(enemy);
        EMain e = enemy.GetComponent<EMain>();
        // The pooled enemy is placed 6 units ahead and registered before it is activated, so the
        // solar counts it and numEnemies can return to 0 after the kill.
        enemy.transform.position = p.transform.position + p.transform.forward * 6f;
        e.RegisterEnemySpawn();
        enemy.SetActive(true);
        Play.Wait(1f / 60f);
        // A shield of 1, set after a frame active, lets the short burst destroy the enemy.
        e.shield = 1f;
        Play.Hold("<Mouse>/leftButton", 0.3f);
        Assert.True(WaitFor(() => !enemy.activeSelf, 2f), "the enemy lives");
        // The first kill scores its reward times x1.0, and the combo then shows x1.1.
        Assert.Equal((e.scoreReward, 0), (sc.score, sc.numEnemies));
        Assert.Equal((sc.score.ToString(), "x1.1"), (Play.Text("txtScore"), Play.Text("txtCombo")));
        Assert.True(WaitFor(() => Active<PowL>().Length == 0 && Active<PowS>().Length == 0, 5f), "loot not collected");
        // Any one of the possible pickups is accepted: an extra bomb, invulnerability, more shield
        // or fire power.
        Assert.True(p.bombs > 3 || p.invulPowOn || p.shield > 60f || p.firePow > 0f);
    }

    [Fact]
    public void Job18_TheHudShowsStatsNoticesAndFollowsItsSettings()
    {
        SolarController sc = Solar(1);
        Play.Wait(0.2f);
        Assert.Equal("ENTERING SOLAR 00", Play.Text("txtNotif01"));
        Assert.Equal("CLEAR INFESTATION", Play.Text("txtNotif02"));
        Assert.Equal(("SUMMER", "320.0k", "100%"), (Play.Text("txtSeason"), Play.Text("txtTemp"), Play.Text("txtInfest")));

        // In mode 1 a single kill takes the infestation from 100% to 88%, and an invulnerability
        // timer replaces the shield number with INVUL.
        Kill(sc, 100);
        sc.playerScriptRef.invulPowTimer = 5f;
        Play.Wait(0.1f);
        Assert.Equal(("100", "x1.1", "88%", "INVUL"), (Play.Text("txtScore"), Play.Text("txtCombo"), Play.Text("txtInfest"), Play.Text("txtShield")));

        GameSettings gs = GameScenes.Settings;
        gs.mHudSize = 1.5f;
        gs.vFPSCounter = true;
        Play.Wait(0.3f);
        Assert.Equal(new Vector2(1280f, 720f), sc.hudRef.cHud.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution);
        Assert.EndsWith(" FPS", Play.Text("txtFPS"));
        gs.mShowHud = false;
        Play.Wait(0.1f);
        // With the HUD hidden, Play.Text finds no active txtScore and Play.Find throws
        // ArgumentException.
        Assert.False(sc.hudRef.GameStats.activeInHierarchy);
        Assert.Throws<System.ArgumentException>(() => Play.Text("txtScore"));
        // Init puts back the HUD size, counter and visibility changed above, so later tests start
        // from defaults.
        gs.Init();
    }

    [Fact]
    public void Job19_BreakPausesResumeRestoresTimeAndQuitReturnsToTheMenu()
    {
        SolarController sc = Solar();
        Play.Hold("<Keyboard>/escape");
        // Escape stops time entirely and shows the pause text; resuming through the button
        // restores a timeScale of 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("PAUSED", Play.Text("txtPause"));
        Play.Wait(1.1f);
        Play.Click("BtnUnpauseGameAnim");
        Play.Wait(0.2f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(sc.hudRef.cPause.gameObject.activeSelf);

        Play.Hold("<Keyboard>/escape");
        // Escape pauses again, and quitting from the pause menu loads the menu scene.
        Play.Click("BtnQuitToMenu");
        Play.Wait(0.1f);
        Assert.Equal("menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Job20_ATopScoreIsNamedAtGameOverAndStoredInTheSeasonTable()
    {
        SolarController sc = Solar(0, 1);
        Player p = Settle(sc);
        Kill(sc, 100);
        // Twelve units above the singularity at the origin; the ship must be taken within two
        // seconds, which ends the run with the 100 points scored.
        p.transform.position = new Vector3(0f, 12f, 0f);
        Assert.True(WaitFor(() => !p.gameObject.activeSelf, 2f), "the singularity did not take the ship");
        Play.Wait(5.1f);
        Assert.Equal("SCORE: 100", Play.Text("txtScore_0"));
        Assert.Equal("YOU RANKED 1st!", Play.Text("txtRank"));
        Play.Wait(0.5f);
        // Typed letters show in upper case, and a trailing underscore marks room for more. Del
        // removes the clicked X, so confirming saves ACE.
        UnityEngine.InputSystem.InputSystem.TypeText("ace");
        Play.Click("kbBtns_X");
        Assert.Equal("ACEX_", Play.Text("txtName"));
        Play.Click("kbBtnDel");
        Play.Click("kbBtnConfirm");
        Play.Wait(0.1f);
        Assert.Equal("menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Play.Load pointed PERSISTENT_DATA_PATH at a fresh folder, so the table read here holds
        // only this run's score.
        string table = File.ReadAllText(Path.Combine(Play.DataPath, "HiScore.dat"));
        Assert.Contains("\"id\":\"ACE\",\"score\":100", table);
    }

    [Fact]
    public void Job21_FieldOfViewAndVirtualCamerasFollowBoostGroundSingularityAndSettings()
    {
        SolarController sc = Solar();
        Player p = Settle(sc);
        PlayerCam pc = p.camScriptRef;
        Assert.Equal(10, pc.cams[0].Priority);
        Play.Hold("<Keyboard>/leftShift", 0.5f);
        // Half a second of boost widens the field of view past 80 degrees.
        Assert.True(Camera.main.fieldOfView > 80f, "fov " + Camera.main.fieldOfView);

        // These settings are read while grounded: camera smoothing at 1 gives the ground camera a
        // pitch damping of 1.3, and a screenshake gain of 0 zeroes every camera's impulse
        // listener.
        GameScenes.Settings.mGCamSmooth = 1f;
        GameScenes.Settings.mScreenshakeGain = 0f;
        PlaceAbove(p, World("worldLarge"), 0.5f);
        Assert.True(WaitFor(() => p.gravBody.isGrounded, 1f));
        Play.Wait(0.1f);
        // Landing hands priority from the first virtual camera to the second.
        Assert.Equal((0, 10), (pc.cams[0].Priority, pc.cams[1].Priority));
        Assert.Equal(1.3f, pc.cams[1].GetCinemachineComponent<CinemachineTransposer>().m_PitchDamping, 3);
        Assert.All(pc.cams, c => Assert.Equal(0f, c.GetComponent<CinemachineImpulseListener>().m_Gain));

        // Twenty-two units from the singularity, facing away from it; the field of view must pass
        // 100 degrees.
        p.transform.position = new Vector3(0f, 0f, 22f);
        p.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
        Play.Wait(0.2f);
        Assert.True(Camera.main.fieldOfView > 100f, "fov " + Camera.main.fieldOfView);
        GameScenes.Settings.Init();
    }

    [Fact]
    public void Job22_SeasonMusicPlaysItsIntroThenLoopAndTheMusicTypeRestartsIt()
    {
        SolarController sc = Solar(0, 2);
        MusicPlayer m = sc.musPlrRef;
        Assert.Equal("musIntro_AUTUMN", m.asSingle.clip.name);
        // The autumn intro has finished by 8.2 seconds, and the loop is then playing.
        Play.Wait(8.2f);
        Assert.False(m.asSingle.isPlaying);
        Assert.Equal(("musLoop_AUTUMN", true), (m.asLoop.clip.name, m.asLoop.isPlaying));

        // Music type 1 swaps in a random track on the single source, stops the loop and fades the
        // volume in. It is between 0.05 and 0.5 after 0.2 seconds and full after another second.
        GameScenes.Settings.aMusType = 1;
        Play.Wait(0.2f);
        Assert.StartsWith("musRandom_", m.asSingle.clip.name);
        Assert.False(m.asLoop.isPlaying);
        Assert.InRange(m.asSingle.volume, 0.05f, 0.5f);
        Play.Wait(1f);
        Assert.Equal(1f, m.asSingle.volume);
        // Stop with 1 second has silenced the single source by 1.1 seconds.
        m.Stop(1f);
        Play.Wait(1.1f);
        Assert.False(m.asSingle.isPlaying);
        GameScenes.Settings.aMusType = 0;
    }

    // ---- the rules they rest on ----

    [Fact]
    public void GravityPullsTowardTheStrongestHookAndGroundsTheShipLevelOnItsWorld()
    {
        SolarController sc = Solar();
        Player p = Settle(sc);
        WorldController large = World("worldLarge");
        // Halfway between the centre and the large world. If the singularity wins there, or a
        // world body lies within 3 units, the point moves to 10 units off the large world's
        // surface on its side facing the centre.
        Vector3 mid = large.transform.position * 0.5f;
        WorldController w = Strongest(sc, mid);
        if (w.isSingularity || Physics.CheckSphere(mid, 3f, WorldMask))
        {
            mid = large.transform.position - large.transform.position.normalized * (Solid(large) + 10f);
            w = Strongest(sc, mid);
        }
        Assert.False(w.isSingularity); // the singularity's hook is no farther than the large world's, but lighter

        p.transform.position = mid;
        p.rb.velocity = Vector3.zero;
        Play.Wait(2f);
        // The gravity vector must lie within about 25 degrees (cos 0.9) of the line from the
        // world's centre out to the ship.
        Assert.True(Vector3.Dot(p.gravBody.gravityVec.normalized, (p.transform.position - w.transform.position).normalized) > 0.9f);
        Assert.True(WaitFor(() => p.gravBody.isGrounded, 10f), "not grounded");
        Play.Wait(1f);
        Vector3 normal = (p.transform.position - w.transform.position).normalized;
        // Once grounded, the ship rests 0.9 to 1.6 units beyond the solid radius, with its up
        // within about 18 degrees (cos 0.95) of the surface normal.
        Assert.InRange(Vector3.Distance(p.transform.position, w.transform.position), Solid(w) + 0.9f, Solid(w) + 1.6f);
        Assert.True(Vector3.Dot(p.transform.up, normal) > 0.95f, "not level");
    }

    /// <summary>
    /// Ranks hooks by mass over distance to the power 1.25, strongest first because of the minus
    /// sign. A mass of 100 at distance 20 scores 100 / 42.3, about 2.36. A hook exactly at the
    /// point scores infinite and wins.
    /// </summary>
    static WorldController Strongest(SolarController sc, Vector3 at) =>
        sc.GetCachedGravHooks().OrderBy(h => -h.GetComponent<GravityHook>().mass / Mathf.Pow(Vector3.Distance(h.transform.position, at), 1.25f))
            .First().GetComponentInParent<WorldController>();

    [Fact]
    public void TheFireModeAddsGunsAndDamageWithTheWeaponLevel()
    {
        SolarController sc = Solar();
        Player p = Settle(sc);
        foreach ((float pow, string lvl, float[] dmg) in new[] { (0f, "LVL 1", new[] { 10f }), (250f, "LVL 3", new[] { 10f, 10f }), (450f, "LVL 5", new[] { 10f, 10f, 15f }) })
        {
            // Clearing the pool leaves only this volley's bullets to count. The quarter second
            // lets the new fire power reach the HUD before a single-frame press fires once.
            ObjectPooler.SharedInstance.DisableAll();
            p.firePow = pow;
            Play.Wait(0.25f);
            Play.Press("<Mouse>/leftButton");
            Play.Wait(1f / 60f);
            Play.Release("<Mouse>/leftButton");
            Play.Wait(1f / 60f);
            Assert.Equal(lvl, Play.Text("txtWpn"));
            Assert.Equal(dmg, Active<WpnPBullet>().Select(b => b.dmg).OrderBy(d => d).ToArray());
        }
    }

    [Fact]
    public void InvincibilityFramesBlockASecondHitInTheSameMoment()
    {
        Player p = Solar().playerScriptRef;
        // The second hit in the same frame is refused and the shield stays at 90; a tenth of a
        // second later hits land again.
        Assert.True(p.ApplyDmg(10f, false, true, 1, p.transform.position, 2f));
        Assert.False(p.ApplyDmg(10f, false, true, 1, p.transform.position, 2f));
        Assert.Equal(90f, p.shield);
        Play.Wait(0.1f);
        Assert.True(p.ApplyDmg(10f, false, true, 1, p.transform.position, 2f));
        Assert.Equal(80f, p.shield);
    }

    [Fact]
    public void AHitCanDropTheWeaponLevel()
    {
        SolarController sc = Solar();
        Player p = sc.playerScriptRef;
        p.firePow = 150f;
        Play.Wait(0.1f);
        Assert.Equal("LVL 2", Play.Text("txtWpn"));
        // A 20-point hit takes fire power from 150 to 90, dropping the shown level from 2 to 1 and
        // playing HUD_WpnShake on animator layer 4.
        p.ApplyDmg(20f, false, false, 1, p.transform.position, 2f);
        Play.Wait(0.1f);
        Assert.Equal(90f, p.firePow);
        Assert.Equal("LVL 1", Play.Text("txtWpn"));
        Assert.True(sc.hudRef.HudAnim.GetCurrentAnimatorStateInfo(4).IsName("HUD_WpnShake"));
    }

    [Fact]
    public void TheComboGrowsPerKillToItsCapAndRunsOut()
    {
        SolarController sc = Solar(calm: false);
        sc.playerScriptRef.invulPowTimer = 60f;
        Kill(sc, 100);
        Kill(sc, 100);
        Assert.Equal(210, sc.score);
        // Thirty more zero-reward kills push the combo to its x3.0 cap, still shown after 6
        // seconds. It is back at x1.0 1.2 seconds later.
        for (int i = 0; i < 30; i++) sc.RegisterEnemyDestroyed(true, true, 0);
        Play.Wait(6f);
        Assert.Equal("x3.0", Play.Text("txtCombo"));
        Play.Wait(1.2f);
        Assert.Equal("x1.0", Play.Text("txtCombo"));
    }

    [Fact]
    public void BelowZeroTheColdHurtsTheShip()
    {
        SolarController sc = Solar(0, 1, calm: false);
        Player p = sc.playerScriptRef;
        while (Play.Text("txtTemp") != "[ERROR]") sc.RegisterEnemySpawn();
        // Spawning until the temperature reads [ERROR] leaves the shield untouched for half a
        // second. Twenty more spawns cost it between 1 and 20 points within a second.
        Play.Wait(0.5f);
        Assert.Equal(100f, p.shield);
        for (int i = 0; i < 20; i++) sc.RegisterEnemySpawn();
        Play.Wait(1f);
        Assert.InRange(p.shield, 80f, 99f);
    }

    [Fact]
    public void TheNameTakesOnlyValidCharactersUpToTwelve()
    {
        SolarController sc = Solar();
        Kill(sc, 100);
        // A kill gives a score to name, and the game-over canvas is switched on directly rather
        // than by ending the run.
        sc.hudRef.cGameOver.gameObject.SetActive(true);
        Play.Wait(0.6f);
        UnityEngine.InputSystem.InputSystem.TypeText("a.b c~d");
        // Only letters survive the filter, so "a.b c~d" becomes ABCD. At twelve characters the
        // underscore disappears and further letters are dropped.
        Assert.Equal("ABCD_", Play.Text("txtName"));
        UnityEngine.InputSystem.InputSystem.TypeText("efghijklmnop");
        Assert.Equal("ABCDEFGHIJKL", Play.Text("txtName"));
    }

    [Fact]
    public void AScoreThatDoesNotRankShowsAHint()
    {
        SolarController sc = Solar(0, 3);
        sc.hudRef.cGameOver.gameObject.SetActive(true);
        Play.Wait(0.1f);
        // A score of 0 in season 3 shows on txtScore_1 with a hint, and no name entry is active.
        Assert.Equal("SCORE: 0", Play.Text("txtScore_1"));
        Assert.NotEmpty(Play.Text("txtHint"));
        Assert.Throws<System.ArgumentException>(() => Play.Text("txtName"));
    }
}
