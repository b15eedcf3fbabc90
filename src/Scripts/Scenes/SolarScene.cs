using System;
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

// The game scene: camera rig, player, solar controller and its world prefabs, HUD, pause and game-over menus.
public static class SolarScene
{
    static readonly string[] seasons = { "SPRING", "SUMMER", "AUTUMN", "WINTER" };
    static readonly string[] validChars = {
        "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z",
        "0", "1", "2", "3", "4", "5", "6", "7", "8", "9",
        "!", "?", "+", "-", "=", "_", "$", "%", "&", "@", "*", "#", ">", "<" };

    public static void Build()
    {
        GameSettings gs = GameScenes.Settings;

        // Camera rig: the camera follows the live virtual camera (air, ground) and orbits on its own when the ship dies.
        GameObject camGo = GameScenes.Obj("cam", null, typeof(Camera), typeof(Skybox), typeof(Rigidbody), typeof(UniversalAdditionalCameraData), typeof(PlayerCam), typeof(CinemachineBrain));
        camGo.tag = "MainCamera";
        Camera cam = camGo.GetComponent<Camera>();
        cam.fieldOfView = 75f;
        Rigidbody camRb = camGo.GetComponent<Rigidbody>();
        camRb.drag = 1f;
        camRb.angularDrag = 3f;
        PlayerCam pCam = camGo.GetComponent<PlayerCam>();
        pCam.GSData = gs;
        pCam.psSpeedFX = GameScenes.Add<ParticleSystem>("psSpeedFX", camGo.transform);
        pCam.cams = new[] {
            VCam("vcamAir", 10, new Vector3(0f, 3f, -12f)),
            VCam("vcamGround", 0, new Vector3(0f, 4f, -14f)),
            VCam("vcamDeath", 0, new Vector3(0f, 8f, -30f)) };

        GameObject evs = GameScenes.Obj("EventSystem", null, typeof(EventSystem), typeof(InputSystemUIInputModule));
        evs.GetComponent<InputSystemUIInputModule>().actionsAsset = GameScenes.InputActions;

        GameObject skyStruct = GameScenes.Obj("skyStruct", null, typeof(ParticleSystem));

        // Prefabs (Unity's prefab assets): an inactive holder; world prefabs stay active under it so their clones are.
        GameObject holder = GameScenes.Obj("Prefabs", null);
        holder.SetActive(false);
        GameObject singularity = World("worldSingularity", holder.transform, 8f, 40, 0f, 6f, true);
        GameObject large = World("worldLarge", holder.transform, 40f, 65, 1f, 10f, false);
        GameObject medium = World("worldMedium", holder.transform, 25f, 45, 0.7f, 5f, false);
        GameObject small = World("worldSmall", holder.transform, 14f, 30, 0.4f, 2.5f, false);
        ObjectPooler pooler = GameScenes.Add<ObjectPooler>("ObjectPooler", null);
        pooler.pools = SolarPrefabs.Pools(holder.transform);

        // HUD.
        GameObject hudGo = GameScenes.Obj("UHud", null, typeof(RectTransform), typeof(UHud));
        UHud hud = hudGo.GetComponent<UHud>();
        hud.GSData = gs;
        hud.cHud = Canvas("cHud", hudGo.transform, typeof(CanvasScaler), typeof(Animator));
        hud.HudAnim = hud.cHud.GetComponent<Animator>();
        Transform cHud = hud.cHud.transform;

        hud.GameStats = Ui("GameStats", cHud);
        Transform stats = hud.GameStats.transform;
        hud.txtScore = Txt("txtScore", stats, "0");
        hud.txtCombo = Txt("txtCombo", stats, "x1.0");
        hud.slCombo = Sl("slCombo", stats, 7f);
        hud.txtTemp = Txt("txtTemp", stats, "");
        hud.txtSeason = Txt("txtSeason", stats, "");
        hud.cDimensionHUD = Canvas("cDimensionHUD", stats);
        hud.txtSolar = Txt("txtSolar", hud.cDimensionHUD.transform, "00");
        hud.txtInfest = Txt("txtInfest", hud.cDimensionHUD.transform, "100%");

        hud.PlayerStats = Ui("PlayerStats", cHud);
        Transform pst = hud.PlayerStats.transform;
        hud.txtBombs = Txt("txtBombs", pst, "3");
        hud.imgBoombSeg = GameScenes.Obj("imgBoombSeg", pst, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        hud.imgBoombSeg.material = GameScenes.Mat();
        hud.txtShield = Txt("txtShield", pst, "100");
        hud.slShield = Sl("slShield", pst, 100f);
        hud.slInvul = Sl("slInvul", pst, 10f);
        hud.txtWpn = Txt("txtWpn", pst, "LVL 1");
        hud.slWpn = Sl("slWpn", pst, 99f);
        hud.txtSpray = Txt("txtSpray", pst, "100");
        hud.slSpray = Sl("slSpray", pst, 2f);
        hud.txtBoost = Txt("txtBoost", pst, "100");
        hud.slBoost = Sl("slBoost", pst, 2f);

        hud.Notif = Ui("Notif", cHud);
        hud.txtNotif01 = Txt("txtNotif01", hud.Notif.transform, "");
        hud.txtNotif02 = Txt("txtNotif02", hud.Notif.transform, "");
        hud.asNotifSFX = Src("asNotifSFX", hud.Notif.transform, 1.5f);

        hud.cDimScore = Canvas("cDimScore", hudGo.transform, typeof(Animator));
        hud.DimAnim = hud.cDimScore.GetComponent<Animator>();
        hud.txtDimTemp01 = Txt("txtDimTemp01", hud.cDimScore.transform, "");
        hud.txtDimTemp02 = Txt("txtDimTemp02", hud.cDimScore.transform, "");

        hud.cPowPopMain = Canvas("cPowPopMain", hudGo.transform);
        hud.cPowPop = new[] {
            Canvas("cPowPop_Bomb", hud.cPowPopMain.transform), Canvas("cPowPop_Shield", hud.cPowPopMain.transform),
            Canvas("cPowPop_Invul", hud.cPowPopMain.transform), Canvas("cPowPop_WpnUp", hud.cPowPopMain.transform),
            Canvas("cPowPop_WpnDown", hud.cPowPopMain.transform) };

        UHudFPS fps = Canvas("cFPS", null, typeof(CanvasScaler), typeof(UHudFPS)).GetComponent<UHudFPS>();
        fps.GSData = gs;
        fps.txtFPS = Txt("txtFPS", fps.transform, "");
        fps.txtFrameTime = Txt("txtFrameTime", fps.transform, "");

        // Music: an intro and a loop per season, and a playlist for the shuffled music type.
        MusicPlayer music = GameScenes.Add<MusicPlayer>("MusicPlayer", null);
        music.GSData = gs;
        music.asSingle = Src("asSingle", music.transform, 0f);
        music.asLoop = Src("asLoop", music.transform, 0f);
        music.acSeasonIntro = new AudioClip[4];
        music.acSeasonLoop = new AudioClip[4];
        for (int i = 0; i < 4; i++)
        {
            music.acSeasonIntro[i] = GameScenes.Clip("musIntro_" + seasons[i], 8f);
            music.acSeasonLoop[i] = GameScenes.Clip("musLoop_" + seasons[i], 40f);
        }
        music.acRandom = new[] { GameScenes.Clip("musRandom_0", 30f), GameScenes.Clip("musRandom_1", 35f), GameScenes.Clip("musRandom_2", 40f) };

        // Hyperspace (dimensions mode, between solars).
        FXHyper hyper = GameScenes.Add<FXHyper>("DimHyperspaceAudio", null);
        hyper.asEngine = Src("asEngine", hyper.transform, 6f, true, true);
        hyper.asWave = Src("asWave", hyper.transform, 2.5f);
        GameObject hyperVisual = GameScenes.Obj("DimHyperspaceVisual", null, typeof(ParticleSystem));
        CinemachineVirtualCamera hyperCam = VCam("DimHyperspaceCam", 0, Vector3.zero);

        // The solar system.
        SolarController sc = GameScenes.Add<SolarController>("SolarController", null);
        sc.GSData = gs;
        sc.hudRef = hud;
        sc.musPlrRef = music;
        sc.skyboxes = new Material[4];
        for (int i = 0; i < 4; i++)
        {
            sc.skyboxes[i] = GameScenes.Mat();
            sc.skyboxes[i].name = "sky" + seasons[i];
        }
        sc.skyStruct = skyStruct;
        sc.worldsSingularity = new[] { singularity };
        sc.worldsLarge = new[] { large };
        sc.worldsMedium = new[] { medium };
        sc.worldsSmall = new[] { small };
        sc.solarSizeMin = 200f;
        sc.SolarTest = Solar(80, 160, 1, 1, 1, 1, 1, 2, 0f, 0f, 0f, 0f, 0f, 0, 0, 0, 0, 0, 0, 0);
        sc.SolarArcade = Solar(90, 210, 1, 2, 2, 3, 2, 4, 0.1f, 5f, 14f, 45f, 90f, 10, 30, 3, 8, 4, 8, 0);
        sc.SolarDimension = new[] {
            Solar(90, 190, 1, 1, 1, 2, 2, 3, 0f, 4f, 10f, 40f, 80f, 8, 20, 3, 6, 3, 6, 8),
            Solar(90, 200, 1, 2, 2, 3, 2, 3, 0.1f, 4f, 9f, 35f, 70f, 10, 24, 4, 7, 4, 7, 12),
            Solar(90, 210, 1, 2, 2, 3, 2, 4, 0.15f, 3f, 8f, 30f, 60f, 12, 28, 4, 8, 5, 8, 16),
            Solar(100, 230, 2, 3, 2, 4, 3, 5, 0.2f, 3f, 7f, 25f, 50f, 14, 32, 5, 9, 6, 10, 20) };
        sc.enemies = new List<SolarController.enemySpawn> {
            Enemy("EBlip", false, 1f, 1f), Enemy("ECreep", false, 1f, 0.9f), Enemy("EArc", false, 1.5f, 0.8f),
            Enemy("ETur", false, 1.5f, 0.8f), Enemy("ETravlr", false, 1f, 0.7f), Enemy("EKami", true, 1f, 0.7f),
            Enemy("EVortex", true, 1f, 0.6f), Enemy("EDuo", false, 1.5f, 0.6f), Enemy("ECross", false, 1.5f, 0.5f),
            Enemy("EVir", false, 1.5f, 0.5f), Enemy("EDeck", false, 2f, 0.4f), Enemy("ETank", false, 2.5f, 0.35f),
            Enemy("EHub", false, 2.5f, 0.3f), Enemy("ESparow", true, 2f, 0.3f), Enemy("EExGrav", false, 2.5f, 0.25f),
            Enemy("EOdyssey", true, 3f, 0.15f), Enemy("ERamiel", true, 3f, 0.1f) };
        sc.DimHyperspaceAudio = hyper.gameObject;
        sc.DimHyperspaceVisual = hyperVisual;
        sc.DimHyperspaceCam = hyperCam;

        // The player's ship.
        GameObject pGo = GameScenes.Obj("Player", null, typeof(Rigidbody), typeof(SphereCollider), typeof(GravityBody), typeof(Player), typeof(PlayerInput));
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
        player.cam = cam;
        player.camScriptRef = pCam;
        player.hudRef = hud;
        player.blastImpuse = GameScenes.Add<CinemachineImpulseSource>("blastImpuse", pt);
        player.boostImpulse = GameScenes.Add<CinemachineImpulseSource>("boostImpulse", pt);
        player.wpnSpawn = new[] { Point("wpnSpawn_0", pt, new Vector3(-1.2f, 0f, 1.5f)), Point("wpnSpawn_1", pt, new Vector3(0f, 0f, 2f)), Point("wpnSpawn_2", pt, new Vector3(1.2f, 0f, 1.5f)) };
        player.sprayRotator = GameScenes.Obj("sprayRotator", pt);
        player.spraySpawn = Point("spraySpawn", pt, Vector3.zero);
        player.jumpFX = GameScenes.Add<ParticleSystem>("jumpFX", pt);
        player.boostFX = new[] { GameScenes.Add<ParticleSystem>("boostFX_0", pt), GameScenes.Add<ParticleSystem>("boostFX_1", pt) };
        player.powFX = new[] { GameScenes.Add<ParticleSystem>("powFX_0", pt), GameScenes.Add<ParticleSystem>("powFX_1", pt), GameScenes.Add<ParticleSystem>("powFX_2", pt) };
        player.invulFX = GameScenes.Obj("invulFX", pt, typeof(MeshRenderer));
        player.invulFX.SetActive(false);
        GameObject hitFX = GameScenes.Obj("hitFX", pt, typeof(MeshRenderer), typeof(Player_FXHitImpact));
        hitFX.GetComponent<MeshRenderer>().sharedMaterial = GameScenes.Mat();
        player.hitFX = hitFX.GetComponent<Player_FXHitImpact>();
        player.laserLine = GameScenes.Add<LineRenderer>("laserLine", pt);
        player.laserLine.sharedMaterial = GameScenes.Mat();
        player.asEngineSFX = Src("asEngineSFX", pt, 4f, true);
        player.asJumpSFX = Src("asJumpSFX", pt, 0.5f);
        player.acJump = new[] { GameScenes.Clip("acJump_0", 0.5f), GameScenes.Clip("acJump_1", 0.5f) };
        player.asJumpSFXloop = Src("asJumpSFXloop", pt, 2f, true);
        player.asBoostSFXloop = Src("asBoostSFXloop", pt, 2f, true);
        player.asBoostSFXend = Src("asBoostSFXend", pt, 1f);
        player.asCrash = Src("asCrash", pt, 0.6f);
        player.acCrashBoost = GameScenes.Clip("acCrashBoost", 0.6f);
        player.acCrashInvul = GameScenes.Clip("acCrashInvul", 0.6f);
        player.asWpn = Src("asWpn", pt, 0.3f);
        player.acWpn = new AudioClip[5];
        for (int i = 0; i < 5; i++) player.acWpn[i] = GameScenes.Clip("acWpn_" + i, 0.3f);
        player.acWpnPow = new[] { GameScenes.Clip("acWpnPow_down", 1f), GameScenes.Clip("acWpnPow_up", 1f) };
        player.asPowSFX = Src("asPowSFX", pt, 1f);
        player.acPowSFX = new[] { GameScenes.Clip("acPowSFX_0", 1f), GameScenes.Clip("acPowSFX_1", 0.4f), GameScenes.Clip("acPowSFX_2", 0.4f) };
        PlayerInput input = pGo.GetComponent<PlayerInput>();
        input.defaultActionMap = "Player";
        input.actions = GameScenes.InputActions;

        pCam.playerScriptRef = player;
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
        GameObject pause = Canvas("cPause", null, typeof(Animator), typeof(MenuMain)).gameObject;
        MenuMain pauseMenu = pause.GetComponent<MenuMain>();
        pauseMenu.isPauseMenu = true;
        pauseMenu.GSData = gs;
        pauseMenu.MMainAnimator = pause.GetComponent<Animator>();
        Txt("txtPause", pause.transform, "PAUSED");
        Btn("BtnUnpauseGameAnim", pause.transform, pauseMenu.UnpauseGameAnim);
        Btn("BtnQuitToMenu", pause.transform, pauseMenu.QuitToMenu);
        pause.SetActive(false);
        hud.cPause = pause.GetComponent<Canvas>();

        // Game-over menu: score, then the name entry for a top-three score or a hint.
        GameObject over = Canvas("cGameOver", null, typeof(Animator), typeof(MenuMain), typeof(Highscore), typeof(MenuGameOver)).gameObject;
        MenuMain overMenu = over.GetComponent<MenuMain>();
        overMenu.GSData = gs;
        overMenu.MMainAnimator = over.GetComponent<Animator>();
        over.GetComponent<Highscore>().GSData = gs;
        MenuGameOver go = over.GetComponent<MenuGameOver>();
        go.sc = sc;
        go.HSScriptRef = over.GetComponent<Highscore>();
        Txt("txtGameOver", over.transform, "GAME OVER");
        go.GORecord = Ui("GORecord", over.transform);
        Transform rec = go.GORecord.transform;
        go.GONoRecord = Ui("GONoRecord", over.transform);
        Transform noRec = go.GONoRecord.transform;
        go.txtScore = new[] { Txt("txtScore_0", rec, ""), Txt("txtScore_1", noRec, "") };
        go.txtRank = Txt("txtRank", rec, "");
        go.txtName = Txt("txtName", rec, "_");
        go.kbBtns = new Button[validChars.Length];
        for (int i = 0; i < validChars.Length; i++)
        {
            string c = validChars[i];
            go.kbBtns[i] = Btn("kbBtns_" + c, rec, () => go.AddCharToName(c));
        }
        go.kbBtnDel = Btn("kbBtnDel", rec, go.RemCharFromName);
        go.kbBtnConfirm = Btn("kbBtnConfirm", rec, go.SubmitNewScore);
        go.kbBtnConfirm.onClick.AddListener(overMenu.QuitToMenu);
        go.txtHint = Txt("txtHint", noRec, "");
        Btn("BtnQuitToMenu", noRec, overMenu.QuitToMenu);
        over.SetActive(false);
        hud.cGameOver = over.GetComponent<Canvas>();

        GameScenes.Add<BloomScaleFix>("BloomScaleFix", null).PostFXProfile = gs.PostFXProfile;
    }

    static CinemachineVirtualCamera VCam(string name, int priority, Vector3 followOffset)
    {
        GameObject v = GameScenes.Obj(name, null, typeof(CinemachineVirtualCamera), typeof(CinemachineTransposer), typeof(CinemachineComposer), typeof(CinemachineImpulseListener));
        v.GetComponent<CinemachineTransposer>().m_FollowOffset = followOffset;
        CinemachineVirtualCamera vcam = v.GetComponent<CinemachineVirtualCamera>();
        vcam.Priority = priority;
        vcam.m_Lens.FieldOfView = 75f;
        return vcam;
    }

    // A world prefab: solid sphere first, a slightly larger trigger that grounds what touches it, a gravity hook at its centre.
    static GameObject World(string name, Transform holder, float solidRadius, int radius, float spawnWeight, float hookMass, bool isSingularity)
    {
        GameObject w = GameScenes.Obj(name, holder, typeof(MeshRenderer), typeof(SphereCollider), typeof(SphereCollider), typeof(WorldController));
        w.tag = isSingularity ? "Singularity" : "World";
        w.layer = LayerMask.NameToLayer("World");
        SphereCollider[] cols = w.GetComponents<SphereCollider>();
        cols[0].radius = solidRadius;
        cols[1].radius = solidRadius + 1.5f;
        cols[1].isTrigger = true;
        MeshRenderer rend = w.GetComponent<MeshRenderer>();
        rend.sharedMaterials = new[] { GameScenes.Mat(), GameScenes.Mat() };
        WorldController wc = w.GetComponent<WorldController>();
        wc.rend = rend;
        wc.radius = radius;
        wc.enemySpawnWeight = spawnWeight;
        wc.isSingularity = isSingularity;
        GameObject hook = GameScenes.Obj("GravityHook", w.transform, typeof(GravityHook));
        hook.tag = "GravityHook";
        hook.GetComponent<GravityHook>().mass = hookMass;
        if (isSingularity)
        {
            wc.singCore = GameScenes.Obj("singCore", w.transform, typeof(MeshRenderer));
            wc.singCore.transform.localScale = Vector3.one * 15f;
            wc.portalAnim = GameScenes.Add<Animator>("portalAnim", w.transform);
        }
        else
        {
            wc.asInfectPulse = Src("asInfectPulse", w.transform, 1.5f);
            wc.acInfectDmg = GameScenes.Clip("acInfectDmg", 0.8f);
        }
        return w;
    }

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

    static SolarController.enemySpawn Enemy(string type, bool air, float cometScale, float weight) =>
        new SolarController.enemySpawn { enemyType = type, isAirEnemy = air, cometScale = cometScale, spawnWeight = weight };

    static Transform Point(string name, Transform parent, Vector3 localPos)
    {
        Transform t = GameScenes.Obj(name, parent).transform;
        t.localPosition = localPos;
        return t;
    }

    static GameObject Ui(string name, Transform parent) => GameScenes.Obj(name, parent, typeof(RectTransform));

    static Canvas Canvas(string name, Transform parent, params Type[] more)
    {
        List<Type> types = new List<Type> { typeof(RectTransform), typeof(Canvas) };
        types.AddRange(more);
        return GameScenes.Obj(name, parent, types.ToArray()).GetComponent<Canvas>();
    }

    static TMP_Text Txt(string name, Transform parent, string text)
    {
        TMP_Text t = GameScenes.Obj(name, parent, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        t.text = text;
        return t;
    }

    static Slider Sl(string name, Transform parent, float max)
    {
        Slider s = GameScenes.Obj(name, parent, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
        s.maxValue = max;
        return s;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        Button b = GameScenes.Obj(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        b.onClick.AddListener(onClick);
        return b;
    }

    static AudioSource Src(string name, Transform parent, float clipSeconds, bool loop = false, bool playOnAwake = false)
    {
        AudioSource a = GameScenes.Add<AudioSource>(name, parent);
        a.playOnAwake = playOnAwake;
        a.loop = loop;
        if (clipSeconds > 0f) a.clip = GameScenes.Clip(name, clipSeconds);
        return a;
    }
}
