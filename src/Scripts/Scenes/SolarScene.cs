/*
 * Builds the whole game scene in code. It creates the camera rig, the inactive prefab holder with
 * the world templates and the pooled prefabs from SolarPrefabs, the HUD, the music and hyperspace
 * objects, the SolarController, the player's ship, and the pause and game-over menus. Every
 * component that takes GSData gets the one cached GameSettings. The player is built after the
 * camera, HUD and controller, so their back-references to it are wired only once it exists. VCam,
 * World, Solar, Enemy, Ui and Cnv are small builders that keep Build's setup lines short.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using static GameScenes;

// The game scene: camera rig, player, solar controller and its world prefabs, HUD, pause and game-over menus.
public static class SolarScene
{
    /// <summary>
    /// Four season names; the intro and loop clip arrays are sized from this list, so index i in
    /// both holds the same season's music.
    /// </summary>
    static readonly string[] seasons = { "SPRING", "SUMMER", "AUTUMN", "WINTER" };
    /// <summary>
    /// Each string becomes one on-screen key for the game-over name entry: 26 letters, 10 digits
    /// and 14 symbols make 50 keys, and kbBtns is sized to match.
    /// </summary>
    static readonly string[] validChars = {
        "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z",
        "0", "1", "2", "3", "4", "5", "6", "7", "8", "9",
        "!", "?", "+", "-", "=", "_", "$", "%", "&", "@", "*", "#", ">", "<" };

    public static void Build()
    {
        // Settings creates the asset on first use and returns the cached one after, so this scene
        // and the menu share the same mixer, post-FX profile and input actions.
        GameSettings gs = Settings;

        // Camera rig: the camera follows the live virtual camera (air, ground) and orbits on its own when the ship dies.
        GameObject camGo = Obj("cam", null, typeof(Camera), typeof(Skybox), typeof(Rigidbody), typeof(UniversalAdditionalCameraData),
            typeof(PlayerCam), typeof(CinemachineBrain));
        // The MainCamera tag is what lets Camera.main find this camera.
        camGo.tag = "MainCamera";
        Rigidbody camRb = camGo.GetComponent<Rigidbody>();
        camRb.drag = 1f;
        camRb.angularDrag = 3f;
        PlayerCam pCam = camGo.GetComponent<PlayerCam>();
        pCam.GSData = gs;
        pCam.psSpeedFX = Add<ParticleSystem>("psSpeedFX", camGo.transform);
        // Air has priority 10 and the other two have 0. The CinemachineBrain follows the
        // highest-priority live camera, so the air view is live at the start.
        pCam.cams = new[] {
            VCam("vcamAir", 10, new Vector3(0f, 3f, -12f)),
            VCam("vcamGround", 0, new Vector3(0f, 4f, -14f)),
            VCam("vcamDeath", 0, new Vector3(0f, 8f, -30f)) };

        Obj("EventSystem", null, typeof(EventSystem));

        GameObject skyStruct = Obj("skyStruct", null, typeof(ParticleSystem));

        // Prefabs (Unity's prefab assets): an inactive holder; world prefabs stay active under it so their clones are.
        GameObject holder = Obj("Prefabs", null);
        // The holder is turned off before any template is added under it. Components on the world
        // and pooled templates therefore never wake, while the templates keep their own active
        // flag for their clones.
        holder.SetActive(false);
        // The arguments are solid radius, WorldController radius, spawn weight and hook mass. For
        // example, the large world gets a 40 solid sphere, a 41.5 trigger, radius 65, weight 1 and
        // hook mass 10. The singularity's weight is 0.
        GameObject singularity = World("worldSingularity", holder.transform, 8f, 40, 0f, 6f, true);
        GameObject large = World("worldLarge", holder.transform, 40f, 65, 1f, 10f, false);
        GameObject medium = World("worldMedium", holder.transform, 25f, 45, 0.7f, 5f, false);
        GameObject small = World("worldSmall", holder.transform, 14f, 30, 0.4f, 2.5f, false);
        ObjectPooler pooler = Add<ObjectPooler>("ObjectPooler", null);
        // The pooler gets one key, template and size entry per SolarPrefabs template, all built
        // under the same inactive holder.
        pooler.pools = SolarPrefabs.Pools(holder.transform);

        // HUD.
        GameObject hudGo = Obj("UHud", null, typeof(RectTransform), typeof(UHud));
        UHud hud = hudGo.GetComponent<UHud>();
        hud.GSData = gs;
        // The HUD canvas carries its own scaler and animator, and HudAnim is read back from that
        // same object.
        hud.cHud = Cnv("cHud", hudGo.transform, typeof(CanvasScaler), typeof(Animator));
        hud.HudAnim = hud.cHud.GetComponent<Animator>();
        Transform cHud = hud.cHud.transform;

        hud.GameStats = Ui("GameStats", cHud);
        Transform stats = hud.GameStats.transform;
        hud.txtScore = Txt("txtScore", stats, "0");
        hud.txtCombo = Txt("txtCombo", stats, "x1.0");
        hud.slCombo = Sl("slCombo", stats);
        hud.txtTemp = Txt("txtTemp", stats, "");
        hud.txtSeason = Txt("txtSeason", stats, "");
        // A nested canvas inside the stats block holds only the solar counter and the infestation
        // percentage.
        hud.cDimensionHUD = Cnv("cDimensionHUD", stats);
        hud.txtSolar = Txt("txtSolar", hud.cDimensionHUD.transform, "00");
        hud.txtInfest = Txt("txtInfest", hud.cDimensionHUD.transform, "100%");

        hud.PlayerStats = Ui("PlayerStats", cHud);
        Transform pst = hud.PlayerStats.transform;
        hud.txtBombs = Txt("txtBombs", pst, "3");
        hud.imgBoombSeg = Obj("imgBoombSeg", pst, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        hud.imgBoombSeg.material = Mat();
        hud.txtShield = Txt("txtShield", pst, "100");
        hud.slShield = Sl("slShield", pst);
        hud.slInvul = Sl("slInvul", pst);
        hud.txtWpn = Txt("txtWpn", pst, "LVL 1");
        hud.slWpn = Sl("slWpn", pst);
        hud.txtSpray = Txt("txtSpray", pst, "100");
        hud.slSpray = Sl("slSpray", pst);
        hud.txtBoost = Txt("txtBoost", pst, "100");
        hud.slBoost = Sl("slBoost", pst);

        hud.Notif = Ui("Notif", cHud);
        hud.txtNotif01 = Txt("txtNotif01", hud.Notif.transform, "");
        hud.txtNotif02 = Txt("txtNotif02", hud.Notif.transform, "");
        hud.asNotifSFX = Sound("asNotifSFX", hud.Notif.transform, 1.5f);

        // A separate canvas under the HUD root with its own Animator, so its animation runs apart
        // from HudAnim.
        Transform dimScore = Cnv("cDimScore", hudGo.transform, typeof(Animator)).transform;
        hud.DimAnim = dimScore.GetComponent<Animator>();
        hud.txtDimTemp01 = Txt("txtDimTemp01", dimScore, "");
        hud.txtDimTemp02 = Txt("txtDimTemp02", dimScore, "");

        hud.cPowPopMain = Cnv("cPowPopMain", hudGo.transform);
        // Five pop-up canvases under one parent, in the order bomb, shield, invulnerability,
        // weapon up, weapon down.
        hud.cPowPop = new[] {
            Cnv("cPowPop_Bomb", hud.cPowPopMain.transform), Cnv("cPowPop_Shield", hud.cPowPopMain.transform),
            Cnv("cPowPop_Invul", hud.cPowPopMain.transform), Cnv("cPowPop_WpnUp", hud.cPowPopMain.transform),
            Cnv("cPowPop_WpnDown", hud.cPowPopMain.transform) };

        // A root canvas outside the HUD, with its own scaler, showing frame rate and frame time.
        UHudFPS fps = Cnv("cFPS", null, typeof(CanvasScaler), typeof(UHudFPS)).GetComponent<UHudFPS>();
        fps.GSData = gs;
        fps.txtFPS = Txt("txtFPS", fps.transform, "");
        fps.txtFrameTime = Txt("txtFrameTime", fps.transform, "");

        // Music: an intro and a loop per season, and a playlist for the shuffled music type.
        MusicPlayer music = Add<MusicPlayer>("MusicPlayer", null);
        music.GSData = gs;
        music.asSingle = Add<AudioSource>("asSingle", music.transform);
        music.asLoop = Add<AudioSource>("asLoop", music.transform);
        music.acSeasonIntro = new AudioClip[seasons.Length];
        music.acSeasonLoop = new AudioClip[seasons.Length];
        // For i = 0 this makes musIntro_SPRING at 8 seconds and musLoop_SPRING at 40 seconds.
        for (int i = 0; i < seasons.Length; i++)
        {
            music.acSeasonIntro[i] = Clip("musIntro_" + seasons[i], 8f);
            music.acSeasonLoop[i] = Clip("musLoop_" + seasons[i], 40f);
        }
        music.acRandom = new[] { Clip("musRandom_0", 30f), Clip("musRandom_1", 35f), Clip("musRandom_2", 40f) };

        // Hyperspace (dimensions mode, between solars).
        FXHyper hyper = Add<FXHyper>("DimHyperspaceAudio", null);
        // The engine hum loops and starts on awake, while the wave sound waits to be played.
        hyper.asEngine = Sound("asEngine", hyper.transform, 6f, true, true);
        hyper.asWave = Sound("asWave", hyper.transform, 2.5f);
        GameObject hyperVisual = Obj("DimHyperspaceVisual", null, typeof(ParticleSystem));

        // The solar system.
        SolarController sc = Add<SolarController>("SolarController", null);
        sc.GSData = gs;
        sc.hudRef = hud;
        sc.musPlrRef = music;
        sc.skyboxes = MenuScene.Skyboxes();
        sc.skyStruct = skyStruct;
        // Each size class has a single template, so every world of that size is a clone of it.
        sc.worldsSingularity = new[] { singularity };
        sc.worldsLarge = new[] { large };
        sc.worldsMedium = new[] { medium };
        sc.worldsSmall = new[] { small };
        sc.solarSizeMin = 200f;
        // Arguments in order: world range 90 to 210, then 1–2 large, 2–3 medium and 2–4 small
        // worlds, and a 0.1 extra singularity chance. Enemy spawn times run 5 to 14 and event
        // times 45 to 90. Max enemies are 10 and 30 for the two difficulties, start enemies 3 and
        // 8, surges 4 to 8, and the kill goal is 0.
        sc.SolarArcade = Solar(90, 210, 1, 2, 2, 3, 2, 4, 0.1f, 5f, 14f, 45f, 90f, 10, 30, 3, 8, 4, 8, 0);
        // The four dimension stages grow step by step: kill goals of 8, 12, 16 and 20, and larger
        // enemy limits and surges.
        sc.SolarDimension = new[] {
            Solar(90, 190, 1, 1, 1, 2, 2, 3, 0f, 4f, 10f, 40f, 80f, 8, 20, 3, 6, 3, 6, 8),
            Solar(90, 200, 1, 2, 2, 3, 2, 3, 0.1f, 4f, 9f, 35f, 70f, 10, 24, 4, 7, 4, 7, 12),
            Solar(90, 210, 1, 2, 2, 3, 2, 4, 0.15f, 3f, 8f, 30f, 60f, 12, 28, 4, 8, 5, 8, 16),
            Solar(100, 230, 2, 3, 2, 4, 3, 5, 0.2f, 3f, 7f, 25f, 50f, 14, 32, 5, 9, 6, 10, 20) };
        // Each type string matches a pool key from SolarPrefabs. Only ECross, EExGrav, EOdyssey
        // and ERamiel are flagged as air, and those are the four built with Air there. Spawn
        // weights fall from 1 for EBlip to 0.1 for ERamiel.
        sc.enemies = new List<SolarController.enemySpawn> {
            Enemy("EBlip", false, 1f, 1f), Enemy("EArc", false, 1.5f, 0.8f), Enemy("ETur", false, 1.5f, 0.8f),
            Enemy("ETravlr", false, 1f, 0.7f), Enemy("EKami", false, 1f, 0.7f), Enemy("EDuo", false, 1.5f, 0.6f),
            Enemy("ECross", true, 1.5f, 0.5f), Enemy("EVir", false, 1.5f, 0.5f), Enemy("EDeck", false, 2f, 0.4f),
            Enemy("ETank", false, 2.5f, 0.35f), Enemy("EHub", false, 2.5f, 0.3f), Enemy("ESparow", false, 2f, 0.3f),
            Enemy("EExGrav", true, 2.5f, 0.25f), Enemy("EOdyssey", true, 3f, 0.15f), Enemy("ERamiel", true, 3f, 0.1f) };
        sc.DimHyperspaceAudio = hyper.gameObject;
        sc.DimHyperspaceVisual = hyperVisual;
        sc.DimHyperspaceCam = Add<CinemachineVirtualCamera>("DimHyperspaceCam", null);

        // The player's ship.
        GameObject pGo = Obj("Player", null, typeof(Rigidbody), typeof(SphereCollider), typeof(GravityBody), typeof(Player), typeof(PlayerInput));
        pGo.tag = "Player";
        pGo.layer = LayerMask.NameToLayer("Player");
        Transform pt = pGo.transform;
        Rigidbody rb = pGo.GetComponent<Rigidbody>();
        rb.mass = 1f;
        rb.drag = 2f;
        rb.angularDrag = 8f;
        pGo.GetComponent<SphereCollider>().radius = 1f;
        Player player = pGo.GetComponent<Player>();
        player.GSData = gs;
        player.sc = sc;
        player.camScriptRef = pCam;
        player.hudRef = hud;
        player.blastImpuse = Add<CinemachineImpulseSource>("blastImpuse", pt);
        player.boostImpulse = Add<CinemachineImpulseSource>("boostImpulse", pt);
        // Three muzzles: left and right at 1.5 ahead, and the centre one further out at 2.
        player.wpnSpawn = new[] { Part("wpnSpawn_0", pt, -1.2f, 0f, 1.5f), Part("wpnSpawn_1", pt, 0f, 0f, 2f), Part("wpnSpawn_2", pt, 1.2f, 0f, 1.5f) };
        player.sprayRotator = Obj("sprayRotator", pt);
        player.spraySpawn = Part("spraySpawn", pt, 0f, 0f, 0f);
        player.jumpFX = Add<ParticleSystem>("jumpFX", pt);
        player.boostFX = new[] { Add<ParticleSystem>("boostFX_0", pt), Add<ParticleSystem>("boostFX_1", pt) };
        player.powFX = new[] { Add<ParticleSystem>("powFX_0", pt), Add<ParticleSystem>("powFX_1", pt), Add<ParticleSystem>("powFX_2", pt) };
        player.invulFX = Obj("invulFX", pt, typeof(MeshRenderer));
        // The invulnerability mesh starts hidden.
        player.invulFX.SetActive(false);
        GameObject hitFX = Obj("hitFX", pt, typeof(MeshRenderer), typeof(Player_FXHitImpact));
        hitFX.GetComponent<MeshRenderer>().sharedMaterial = Mat();
        player.hitFX = hitFX.GetComponent<Player_FXHitImpact>();
        player.laserLine = Add<LineRenderer>("laserLine", pt);
        player.laserLine.sharedMaterial = Mat();
        player.asEngineSFX = Sound("asEngineSFX", pt, 4f, true);
        player.asJumpSFX = Sound("asJumpSFX", pt, 0.5f);
        player.acJump = new[] { Clip("acJump_0", 0.5f), Clip("acJump_1", 0.5f) };
        player.asJumpSFXloop = Sound("asJumpSFXloop", pt, 2f, true);
        player.asBoostSFXloop = Sound("asBoostSFXloop", pt, 2f, true);
        player.asBoostSFXend = Sound("asBoostSFXend", pt, 1f);
        player.asCrash = Sound("asCrash", pt, 0.6f);
        player.acCrashBoost = Clip("acCrashBoost", 0.6f);
        player.acCrashInvul = Clip("acCrashInvul", 0.6f);
        player.asWpn = Sound("asWpn", pt, 0.3f);
        // Five weapon clips, acWpn_0 to acWpn_4.
        player.acWpn = new AudioClip[5];
        for (int i = 0; i < 5; i++)
            player.acWpn[i] = Clip("acWpn_" + i, 0.3f);
        player.acWpnPow = new[] { Clip("acWpnPow_down", 1f), Clip("acWpnPow_up", 1f) };
        player.asPowSFX = Sound("asPowSFX", pt, 1f);
        player.acPowSFX = new[] { Clip("acPowSFX_0", 1f), Clip("acPowSFX_1", 0.4f), Clip("acPowSFX_2", 0.4f) };
        PlayerInput input = pGo.GetComponent<PlayerInput>();
        input.defaultActionMap = "Player";
        // This is the same action asset instance as gs.InputActions, and the ship starts on its
        // Player map.
        input.actions = InputActions;

        // These links can only be set here, after the player exists; the camera, controller and
        // HUD all point at the same ship and script.
        pCam.playerScriptRef = player;
        // Every virtual camera, including the death view, follows and aims at the ship's
        // transform.
        foreach (CinemachineVirtualCamera v in pCam.cams)
        {
            v.Follow = pt;
            v.LookAt = pt;
        }
        sc.playerRef = pGo;
        sc.playerScriptRef = player;
        hud.sc = sc;
        hud.playerScriptRef = player;

        // Pause menu: shown by Break, stops time while open.
        GameObject pause = Cnv("cPause", null, typeof(Animator), typeof(MenuMain)).gameObject;
        MenuMain pauseMenu = pause.GetComponent<MenuMain>();
        pauseMenu.isPauseMenu = true;
        pauseMenu.GSData = gs;
        pauseMenu.MMainAnimator = pause.GetComponent<Animator>();
        Txt("txtPause", pause.transform, "PAUSED");
        // The buttons call the pause MenuMain's own methods directly, bound at build time.
        Btn("BtnUnpauseGameAnim", pause.transform, "RESUME", pauseMenu.UnpauseGameAnim);
        Btn("BtnQuitToMenu", pause.transform, "QUIT", pauseMenu.QuitToMenu);
        // The pause menu stays off until the HUD shows it through the canvas stored on the next
        // line.
        pause.SetActive(false);
        hud.cPause = pause.GetComponent<Canvas>();

        // Game-over menu: score, then the name entry for a top-three score or a hint.
        GameObject over = Cnv("cGameOver", null, typeof(Animator), typeof(MenuMain), typeof(Highscore), typeof(MenuGameOver)).gameObject;
        MenuMain overMenu = over.GetComponent<MenuMain>();
        overMenu.GSData = gs;
        overMenu.MMainAnimator = over.GetComponent<Animator>();
        over.GetComponent<Highscore>().GSData = gs;
        MenuGameOver gameOver = over.GetComponent<MenuGameOver>();
        gameOver.sc = sc;
        gameOver.HSScriptRef = over.GetComponent<Highscore>();
        Txt("txtGameOver", over.transform, "GAME OVER");
        gameOver.GORecord = Ui("GORecord", over.transform);
        Transform rec = gameOver.GORecord.transform;
        gameOver.GONoRecord = Ui("GONoRecord", over.transform);
        Transform noRec = gameOver.GONoRecord.transform;
        // Index 0 is the score text in the record panel and index 1 the one in the no-record
        // panel.
        gameOver.txtScore = new[] { Txt("txtScore_0", rec, ""), Txt("txtScore_1", noRec, "") };
        gameOver.txtRank = Txt("txtRank", rec, "");
        gameOver.txtName = Txt("txtName", rec, "_");
        gameOver.kbBtns = new Button[validChars.Length];
        for (int i = 0; i < validChars.Length; i++)
        {
            // Copying into a per-iteration local gives each lambda its own character. Capturing
            // the loop index i instead would leave every key reading the last value of i.
            string c = validChars[i];
            gameOver.kbBtns[i] = Btn("kbBtns_" + c, rec, c, () => gameOver.AddCharToName(c));
        }
        gameOver.kbBtnDel = Btn("kbBtnDel", rec, "DEL", gameOver.RemCharFromName);
        // UnityEvent listeners run in the order they are added, so the new score is submitted
        // before QuitToMenu runs.
        gameOver.kbBtnConfirm = Btn("kbBtnConfirm", rec, "OK", gameOver.SubmitNewScore, overMenu.QuitToMenu);
        gameOver.txtHint = Txt("txtHint", noRec, "");
        Btn("BtnQuitToMenu", noRec, "QUIT", overMenu.QuitToMenu);
        // Inactive until the HUD brings it up through hud.cGameOver.
        over.SetActive(false);
        hud.cGameOver = over.GetComponent<Canvas>();

        // The post-FX profile from settings is the one that has Bloom added.
        Add<BloomScaleFix>("BloomScaleFix", null).PostFXProfile = gs.PostFXProfile;
    }

    static CinemachineVirtualCamera VCam(string name, int priority, Vector3 followOffset)
    {
        // The transposer keeps the camera at followOffset from its Follow target, the composer
        // aims it at LookAt, and the impulse listener lets impulse sources shake it.
        GameObject v = Obj(name, null, typeof(CinemachineVirtualCamera), typeof(CinemachineTransposer), typeof(CinemachineComposer),
            typeof(CinemachineImpulseListener));
        v.GetComponent<CinemachineTransposer>().m_FollowOffset = followOffset;
        CinemachineVirtualCamera vcam = v.GetComponent<CinemachineVirtualCamera>();
        vcam.Priority = priority;
        return vcam;
    }

    // A world prefab: solid sphere first, a slightly larger trigger that grounds what touches it, a gravity hook at its centre.
    static GameObject World(string name, Transform holder, float solidRadius, int radius, float spawnWeight, float hookMass, bool isSingularity)
    {
        // Two SphereColliders are added in a fixed order, and GetComponents returns them in that
        // order. cols[0] is therefore the solid sphere and cols[1] the trigger. For the medium
        // world that gives 25 and 26.5.
        GameObject w = Obj(name, holder, typeof(MeshRenderer), typeof(SphereCollider), typeof(SphereCollider), typeof(WorldController));
        w.tag = isSingularity ? "Singularity" : "World";
        w.layer = LayerMask.NameToLayer("World");
        SphereCollider[] cols = w.GetComponents<SphereCollider>();
        cols[0].radius = solidRadius;
        cols[1].radius = solidRadius + 1.5f;
        cols[1].isTrigger = true;
        MeshRenderer rend = w.GetComponent<MeshRenderer>();
        rend.sharedMaterials = new[] { Mat(), Mat() };
        WorldController wc = w.GetComponent<WorldController>();
        wc.rend = rend;
        wc.radius = radius;
        wc.enemySpawnWeight = spawnWeight;
        wc.isSingularity = isSingularity;
        GameObject hook = Obj("GravityHook", w.transform, typeof(GravityHook));
        hook.tag = "GravityHook";
        hook.GetComponent<GravityHook>().mass = hookMass;
        // Only the singularity gets a core scaled by 15 and a portal Animator; every other world
        // gets the infection pulse sound and damage clip instead.
        if (isSingularity)
        {
            wc.singCore = Obj("singCore", w.transform, typeof(MeshRenderer));
            wc.singCore.transform.localScale = Vector3.one * 15f;
            wc.portalAnim = Add<Animator>("portalAnim", w.transform);
        }
        else
        {
            wc.asInfectPulse = Sound("asInfectPulse", w.transform, 1.5f);
            wc.acInfectDmg = Clip("acInfectDmg", 0.8f);
        }
        return w;
    }

    /// <summary>
    /// Arguments map to the fields by position only, and the spawn arc is always 360. Two swapped
    /// values of the same type still compile.
    /// </summary>
    static SolarController.solarData Solar(float rangeMin, float rangeMax, int lMin, int lMax, int mMin, int mMax, int sMin, int sMax,
        float extraSingularity, float spawnMin, float spawnMax, float eventMin, float eventMax, int max0, int max1, int start0, int start1,
        int surgeMin, int surgeMax, int killGoal) => new SolarController.solarData
    {
        solarSpawnDeg = 360f, worldSpawnRangeMin = rangeMin, worldSpawnRangeMax = rangeMax,
        numWorldsLMin = lMin, numWorldsLMax = lMax, numWorldsMMin = mMin, numWorldsMMax = mMax, numWorldsSMin = sMin, numWorldsSMax = sMax,
        extraSingularityChance = extraSingularity, enemySpawnTimeMin = spawnMin, enemySpawnTimeMax = spawnMax, eventTimeMin = eventMin, eventTimeMax = eventMax,
        numMaxEnemiesDiff0 = max0, numMaxEnemiesDiff1 = max1, numStartEnemiesDiff0 = start0, numStartEnemiesDiff1 = start1,
        numSurgeEnemiesMin = surgeMin, numSurgeEnemiesMax = surgeMax, killGoal = killGoal
    };

    /// <summary>
    /// The type string is later matched against pool keys, so it must equal a SolarPrefabs prefab
    /// key exactly.
    /// </summary>
    static SolarController.enemySpawn Enemy(string type, bool air, float cometScale, float weight) =>
        new SolarController.enemySpawn { enemyType = type, isAirEnemy = air, cometScale = cometScale, spawnWeight = weight };

    static GameObject Ui(string name, Transform parent) => Obj(name, parent, typeof(RectTransform));

    /// <summary>
    /// RectTransform and Canvas always come first, and extra component types follow. The returned
    /// Canvas is the one on the new object.
    /// </summary>
    static Canvas Cnv(string name, Transform parent, params Type[] more)
    {
        List<Type> types = new List<Type> { typeof(RectTransform), typeof(Canvas) };
        types.AddRange(more);
        return Obj(name, parent, types.ToArray()).GetComponent<Canvas>();
    }
}
