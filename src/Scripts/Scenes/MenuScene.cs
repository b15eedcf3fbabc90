/*
 * Builds the main menu scene entirely in code: a camera, a MenuMainSolarController with five
 * background solars and a six-entry gallery, and one canvas carrying MenuMain, MenuSettings and
 * Highscore. Each sub-menu is a panel created inactive by Panel and shown by Open, which hides the
 * panel the button sits on and shows the target. SubHandler tells each panel's MenuSubHandler and
 * EventSystem what to select. Row lays out list items 60 units apart; setting controls feed
 * MenuSettings setters directly, and the rebinding and axis rows take their binding indices from
 * the Player map's binding order. ImgCreatorScene reuses MainCamera, Skyboxes and Backdrop.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using static GameScenes;

// The main menu: camera, background solars and gallery, the main menu (first play and start), options,
// controls, high scores and gallery sub-menus, each with its own EventSystem and MenuSubHandler.
public static class MenuScene
{
    static readonly string[] seasons = { "spring", "summer", "autumn", "winter" };
    static readonly string[] galleryNames = { "Player", "EArc", "EBlip", "ETank", "EVir", "ERamiel" };

    public static void Build()
    {
        // One GameSettings object goes to MenuMain, MenuSettings, Highscore and MenuHighscore, so
        // all four work on the same settings.
        GameSettings gs = Settings;

        Camera cam = MainCamera(new Vector3(0f, 0f, -40f));

        // Background solars, skyboxes and the gallery.
        GameObject solar = Obj("MenuSolar", null);
        MenuMainSolarController sc = solar.AddComponent<MenuMainSolarController>();
        sc.skyStruct = Obj("skyStruct", solar.transform, typeof(MeshRenderer));
        sc.skyboxes = Skyboxes();
        // Five backdrops, the four seasons then "dimensions". 3 + i % 2 gives them 3, 4, 3, 4 and
        // 3 worlds.
        sc.scenes = new GameObject[5];
        for (int i = 0; i < 5; i++)
            sc.scenes[i] = Backdrop("MenuSolar_" + (i < 4 ? seasons[i] : "dimensions"), solar.transform, 3 + i % 2);
        sc.gallery = Obj("gallery", solar.transform);
        sc.galleryRotator = Obj("galleryRotator", sc.gallery.transform);
        // The rotator sits 30 units toward the camera from the gallery root.
        sc.galleryRotator.transform.localPosition = new Vector3(0f, 0f, -30f);
        sc.galleryEntry = new GameObject[galleryNames.Length];
        for (int i = 0; i < galleryNames.Length; i++)
        {
            // Each gallery entry is a mesh with its own material and a child label, and starts
            // inactive.
            GameObject e = sc.galleryEntry[i] = Obj("galleryEntry_" + galleryNames[i], sc.galleryRotator.transform, typeof(MeshRenderer));
            e.GetComponent<MeshRenderer>().sharedMaterial = Mat();
            Txt("galleryEntry_" + galleryNames[i] + "_txt", e.transform, galleryNames[i]);
            e.SetActive(false);
        }

        // The menu canvas: MenuMain, MenuSettings and Highscore live on it.
        GameObject menu = Obj("Menu", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(AudioSource));
        // The canvas renders through the camera built above.
        menu.GetComponent<Canvas>().worldCamera = cam;
        AudioSource mus = menu.GetComponent<AudioSource>();
        mus.clip = Clip("MusMenu", 120f);
        mus.loop = true;
        // The looping menu music is not started when the scene loads.
        mus.playOnAwake = false;
        MenuMain mm = menu.AddComponent<MenuMain>();
        mm.isMainMenu = true;
        mm.GSData = gs;
        mm.asMusMain = mus;
        MenuSettings ms = menu.AddComponent<MenuSettings>();
        ms.GSData = gs;
        ms.InputActions = InputActions;
        Highscore hs = menu.AddComponent<Highscore>();
        hs.GSData = gs;
        Transform mt = menu.transform;

        // The main menu, in two versions: the first play's (with a welcome) and the usual one. Sub-menus close to _MStart.
        Transform first = Panel("_MFirstPlay", mt), start = Panel("_MStart", mt);
        Transform options = Panel("OptionsMenu", mt), controls = Panel("ControlsMenu", mt);
        Transform scores = Panel("HighscoreMenu", mt), gallery = Panel("GalleryMenu", mt);
        mm._MFirstPlay = first.gameObject;
        mm._MStart = start.gameObject;
        Txt("txtFirstPlay", first, "Welcome, pilot! Pick a season to start your first flight, or check the controls first.");
        // The same buttons, with the same names, are built on both main-menu panels. Program.Find
        // sees only active objects, so "click" reaches whichever panel is open.
        foreach (Transform p in new[] { first, start })
        {
            List<GameObject> btns = new List<GameObject>();
            foreach (string mode in new[] { "spring", "summer", "autumn", "winter", "dimensions" })
                btns.Add(Btn("BtnStartGame_" + mode, p, char.ToUpper(mode[0]) + mode.Substring(1), () => mm.StartGame(mode)).gameObject);
            // Open(p, ...) hides the panel this button sits on, first-play or usual, before
            // showing the target. Options and controls both call StartOptionsMenu.
            btns.Add(Btn("BtnStartOptionsMenu", p, "Options", () => Open(p, options), ms.StartOptionsMenu).gameObject);
            btns.Add(Btn("BtnStartControlsMenu", p, "Controls", () => Open(p, controls), ms.StartOptionsMenu).gameObject);
            btns.Add(Btn("BtnStartHighscoreMenu", p, "High scores", () => Open(p, scores)).gameObject);
            btns.Add(Btn("BtnStartGallery", p, "Gallery", () => Open(p, gallery), sc.StartGallery).gameObject);
            btns.Add(Btn("BtnQuitGame", p, "Quit", mm.QuitGame).gameObject);
            // All ten buttons are remembered for reselection, and the spring start button is
            // selected first.
            SubHandler(p, null, btns, btns[0]);
        }

        // Options: every setting in one auto-scrolled list.
        Transform oc = Scroll("OptionsScroll", options, true);
        // row counts down the options list: 23 entries, each 60 units below the last, running from
        // y = 0 to y = -1320.
        int row = 0;
        ms.a_SliderMain = SlVal("a_SliderMain", oc, row++, 0, 100, ms.SetVolumeMain, 0, 100, "F0", "");
        ms.a_SliderSFX = SlVal("a_SliderSFX", oc, row++, 0, 100, ms.SetVolumeSFX, 0, 100, "F0", "");
        ms.a_SliderMus = SlVal("a_SliderMus", oc, row++, 0, 100, ms.SetVolumeMus, 0, 100, "F0", "");
        ms.a_ToggleMute = Tgl("a_ToggleMute", oc, row++, ms.SetAudioMute);
        ms.a_DropMusType = Drop("a_DropMusType", oc, row++, ms.SetMusicType, "Seasonal", "Shuffle");
        // The resolution dropdown is built with no options.
        ms.v_DropResolutions = Drop("v_DropResolutions", oc, row++, ms.SetResolution);
        ms.v_DropDisplayMode = Drop("v_DropDisplayMode", oc, row++, ms.SetFullscreen, "Windowed", "Borderless", "Fullscreen");
        ms.v_DropVSync = Drop("v_DropVSync", oc, row++, ms.SetVSync, "Off", "Every frame", "Every second frame");
        ms.v_SliderFPS = SlVal("v_SliderFPS", oc, row++, 30, 240, ms.SetTargetFPS, 30, 240, "F0", " fps");
        ms.v_ToggleFPSCounter = Tgl("v_ToggleFPSCounter", oc, row++, ms.SetFPSCounter);
        ms.v_DropFSAA = Drop("v_DropFSAA", oc, row++, ms.SetFSAA, "Off", "FXAA", "SMAA", "MSAA 2x", "MSAA 4x", "MSAA 8x");
        // The slider value and its shown text use different ranges. Motion blur runs 0..1 and
        // shows 0..100%; HUD size, further down, runs 10..30 and shows 50..150%.
        ms.v_SliderMotionBlur = SlVal("v_SliderMotionBlur", oc, row++, 0, 1, ms.SetMotionBlur, 0, 100, "F0", "%");
        ms.v_SliderGamma = SlVal("v_SliderGamma", oc, row++, -100, 100, ms.SetGamma, -100, 100, "F0", "");
        ms.v_SliderContrast = SlVal("v_SliderContrast", oc, row++, -100, 100, ms.SetContrast, -100, 100, "F0", "");
        ms.v_SliderSaturation = SlVal("v_SliderSaturation", oc, row++, -100, 100, ms.SetSaturation, -100, 100, "F0", "");
        ms.m_ToggleLaserAim = Tgl("m_ToggleLaserAim", oc, row++, ms.SetLaserAim);
        ms.m_ToggleShowHud = Tgl("m_ToggleShowHud", oc, row++, ms.SetShowHud);
        ms.m_SliderHudSize = SlVal("m_SliderHudSize", oc, row++, 10, 30, ms.SetHudSize, 50, 150, "F0", "%");
        ms.m_SliderHudSlant = SlVal("m_SliderHudSlant", oc, row++, 0, 10, ms.SetHudSlant, 0, 100, "F0", "%");
        ms.m_TogglePowPop = Tgl("m_TogglePowPop", oc, row++, ms.SetPowPop);
        ms.m_SliderDmgSlomo = SlVal("m_SliderDmgSlomo", oc, row++, 0, 10, ms.SetDmgSlomo, 0, 1, "F1", " s");
        ms.m_SliderScreenshake = SlVal("m_SliderScreenshake", oc, row++, 0, 20, ms.SetScreenshakeGain, 0, 200, "F0", "%");
        ms.m_SliderCamSmooth = SlVal("m_SliderCamSmooth", oc, row++, 0, 10, ms.SetCamSmooth, 0, 100, "F0", "%");
        Button endOptions = Btn("BtnEndOptionsMenu", options, "Back", ms.EndOptionsMenu, () => Open(options, start));
        // Options remembers no selection, and the main volume slider is selected when it opens.
        SubHandler(options, endOptions, null, ms.a_SliderMain.gameObject);

        // Controls: a rebinding row for each button action (keyboard/mouse and gamepad), a sensitivity/invert row for each axis.
        Transform cc = Scroll("ControlsScroll", controls, false);
        // One hint object is shared by all twelve rebinding rows and starts hidden.
        GameObject hint = Txt("hint", controls, "Press a key or button (escape clears the binding)").gameObject;
        hint.SetActive(false);
        // row restarts at 0 for the controls list.
        row = 0;
        GameObject firstCtrl = null;
        // Each button action gets two rows, keyboard/mouse then gamepad. bindingIdx follows the
        // InputSettings JSON, where each of these actions lists its keyboard or mouse binding
        // first and its gamepad binding second. So Fire1_kb is binding 0, <Mouse>/leftButton, and
        // Fire1_pad is binding 1, <Gamepad>/rightTrigger. inputType is 1 for the first row and 0
        // for the second.
        foreach (string action in new[] { "Jump", "Boost", "Fire1", "Fire2", "Fire3", "Break" })
            for (int idx = 0; idx < 2; idx++)
            {
                string n = action + (idx == 0 ? "_kb" : "_pad");
                MenuControlRebinding rb = Row(Add<MenuControlRebinding>(n, cc), row++);
                rb.inputType = 1 - idx;
                rb.bindingIdx = idx;
                rb.InputActions = InputActions;
                rb.actionRef = Ref(action);
                rb.hint = hint;
                // The remap button starts with an empty label. Its child text, found even while
                // inactive, is kept as the text the row writes to.
                rb.btn = Btn("BtnRemap_" + n, rb.transform, "");
                rb.txt = rb.btn.GetComponentInChildren<TMP_Text>(true);
                Btn("BtnResetBinding_" + n, rb.transform, "Reset", rb.ResetBinding);
                // Uses Unity's object truth test, so firstCtrl ends up as Jump_kb's remap button,
                // which is selected when the menu opens.
                if (!firstCtrl) firstCtrl = rb.btn.gameObject;
            }
        // Each axis row names one binding index. The mouse actions have a single binding, index 0.
        // Pitch, Yaw, MoveZ and MoveX list two keys before their stick, so index 2 is the gamepad
        // stick.
        var axes = new[] {
            ("PitchMouse", 0, "PitchMouse"), ("YawMouse", 0, "YawMouse"), ("Pitch", 2, "Pitch_pad"),
            ("Yaw", 2, "Yaw_pad"), ("MoveZ", 2, "MoveZ_pad"), ("MoveX", 2, "MoveX_pad") };
        // Axis rows continue the count after the twelve rebinding rows, so PitchMouse sits at row
        // 12, y = -720.
        foreach (var (action, idx, n) in axes)
        {
            MenuControlAxisProc ap = Row(Add<MenuControlAxisProc>(n, cc), row++);
            ap.bindingIdx = idx;
            ap.actionRef = Ref(action);
            // No setter is passed, so the slider's own listener only refreshes its text. Its shown
            // range ends at the row's sensMax, and both controls sit at row 0 inside the axis row.
            ap.slSens = SlVal("slSens_" + n, ap.transform, 0, 0, 20, null, 0, ap.sensMax, "F1", "x");
            ap.toInv = Tgl("toInv_" + n, ap.transform, 0, null);
        }
        MenuControlDefaults defaults = controls.gameObject.AddComponent<MenuControlDefaults>();
        Btn("BtnResetAllOverrides", controls, "Defaults", defaults.ResetAllOverrides);
        // Back hides the controls panel itself, then calls Open with no panel to hide, which only
        // shows _MStart.
        Button endControls = Btn("BtnEndControlsMenu", controls, "Back",
            () => controls.gameObject.SetActive(false), ms.EndOptionsMenu, () => Open(null, start));
        SubHandler(controls, endControls, null, firstCtrl);

        // High scores: mode dropdown, three rows (name, solar, score), reset.
        MenuHighscore mh = scores.gameObject.AddComponent<MenuHighscore>();
        mh.HSScriptRef = hs;
        mh.GSData = gs;
        mh.mode = Drop("mode", scores, 0, null, "Spring", "Summer", "Autumn", "Winter", "Dimensions");
        // Changing the mode re-renders the score table.
        mh.mode.onValueChanged.AddListener(_ => mh.UpdateScoreTable());
        mh.table = Obj("table", scores, typeof(RectTransform));
        mh.colSolar = Obj("colSolar", mh.table.transform, typeof(RectTransform));
        mh.ids = new TMP_Text[3];
        mh.solars = new TMP_Text[3];
        mh.scores = new TMP_Text[3];
        for (int i = 0; i < 3; i++)
        {
            mh.ids[i] = Txt("ids_" + i, mh.table.transform, "");
            mh.solars[i] = Txt("solars_" + i, mh.colSolar.transform, "");
            mh.scores[i] = Txt("scores_" + i, mh.table.transform, "");
        }
        Btn("BtnResetScores", scores, "Reset", mh.ResetScores, mh.UpdateScoreTable);
        Button endScores = Btn("BtnEndHighscoreMenu", scores, "Back", () => Open(scores, start));
        SubHandler(scores, endScores, null, mh.mode.gameObject);

        // Gallery: one button per entry.
        List<GameObject> galleryBtns = new List<GameObject>();
        for (int i = 0; i < galleryNames.Length; i++)
        {
            // Takes a copy of i on each pass. The for variable is shared by every lambda, so
            // capturing it directly would make every button select 6, the value i holds after the
            // loop.
            int n = i;
            galleryBtns.Add(Btn("BtnSelectGalleryEntry_" + i, gallery, galleryNames[i], () => sc.SelectGalleryEntry(n)).gameObject);
        }
        Button endGallery = Btn("BtnEndGallery", gallery, "Back", sc.EndGallery, () => Open(gallery, start));
        // The first gallery button is selected on open, and all six are remembered.
        SubHandler(gallery, endGallery, galleryBtns, galleryBtns[0]);
    }

    // A camera tagged MainCamera with a skybox (scenes built in code share it).
    public static Camera MainCamera(Vector3 position)
    {
        // UniversalAdditionalCameraData carries the camera's URP settings. The MainCamera tag is
        // what Camera.main searches for.
        GameObject cam = Obj("Main Camera", null, typeof(Camera), typeof(Skybox), typeof(UniversalAdditionalCameraData));
        cam.tag = "MainCamera";
        cam.transform.position = position;
        return cam.GetComponent<Camera>();
    }

    public static Material[] Skyboxes() => new[] { Mat(), Mat(), Mat(), Mat() };

    // A background solar: a singularity and a few worlds (placeholder art), inactive until selected.
    public static GameObject Backdrop(string name, Transform parent, int worlds)
    {
        GameObject scene = Obj(name, parent);
        // Makes worlds + 1 objects: the singularity at the centre, then each world i at angle 360
        // / worlds × i and distance 12 × i, scaled 8 / i. With worlds = 3, World_1 sits at 120°
        // and 12 units with scale 8, World_2 at 240° and 24 units with scale 4, and World_3 at
        // 360° and 36 units with scale about 2.67. worlds must be at least 1 because the angle
        // step divides by it.
        for (int i = 0; i <= worlds; i++)
        {
            GameObject w = Obj(i == 0 ? "Singularity" : "World_" + i, scene.transform, typeof(MeshRenderer));
            w.GetComponent<MeshRenderer>().sharedMaterial = Mat();
            w.transform.localPosition = Quaternion.Euler(0f, 360f / worlds * i, 0f) * new Vector3(0f, 0f, i * 12f);
            w.transform.localScale = Vector3.one * (i == 0 ? 3f : 8f / i);
        }
        scene.SetActive(false);
        return scene;
    }

    static void Open(Transform from, Transform to)
    {
        // from may be null; then only the target is shown.
        if (from) from.gameObject.SetActive(false);
        to.gameObject.SetActive(true);
    }

    /// <summary>
    /// Wraps the named Player action in a new InputActionReference for a row component.
    /// </summary>
    static InputActionReference Ref(string action) => InputActionReference.Create(InputActions.FindActionMap("Player").FindAction(action));

    // A sub-menu root: its own EventSystem (the current one while it is open) and MenuSubHandler; inactive until opened.
    static Transform Panel(string name, Transform parent)
    {
        GameObject go = Obj(name, parent, typeof(RectTransform), typeof(EventSystem), typeof(MenuSubHandler));
        go.SetActive(false);
        return go.transform;
    }

    // Its cancel button, the item selected when it opens, and the items whose selection it remembers when closed.
    static void SubHandler(Transform panel, Button cancel, List<GameObject> remember, GameObject selected)
    {
        MenuSubHandler sh = panel.GetComponent<MenuSubHandler>();
        sh.CancelBtn = cancel;
        // Without a remember list the handler gets an empty array, not null, and remembering is
        // turned off.
        sh.rememberLastSelect = remember != null;
        sh.rememberFrom = remember != null ? remember.ToArray() : new GameObject[0];
        sh.defaultSelected = selected;
        // The same item becomes the EventSystem's first selection.
        panel.GetComponent<EventSystem>().firstSelectedGameObject = selected;
    }

    // A scroll view whose content holds the menu's items; auto-scrolled to the selection, or scrolled by hand.
    static Transform Scroll(string name, Transform parent, bool auto)
    {
        GameObject go = Obj(name, parent, typeof(RectTransform), typeof(ScrollRect));
        ScrollRect sr = go.GetComponent<ScrollRect>();
        sr.horizontal = false;
        // The content object's name swaps Scroll for Content, so OptionsScroll gives
        // OptionsContent. Items are placed under the returned content, not under the scroll view.
        sr.content = (RectTransform)Obj(name.Replace("Scroll", "Content"), go.transform, typeof(RectTransform)).transform;
        if (auto) go.AddComponent<MenuScrollRectAutoScroll>();
        else go.AddComponent<MenuScrollRectManualScroll>().scrollRect = sr;
        return sr.content;
    }

    // A menu list item at its row.
    static T Row<T>(T c, int row) where T : Component
    {
        // Replaces the local position: row 3 lands at y = -180 with x and z at 0.
        c.transform.localPosition = new Vector3(0f, -60f * row, 0f);
        return c;
    }

    // A slider at its row with its MenuSlVal2Txt value text (min..max shown as tMin..tMax).
    static Slider SlVal(string name, Transform parent, int row, float min, float max, UnityAction<float> set, float tMin, float tMax, string acc, string suffix)
    {
        Slider s = Row(Sl(name, parent, min, max), row);
        MenuSlVal2Txt v = s.gameObject.AddComponent<MenuSlVal2Txt>();
        v.sl = s;
        v.txt = Txt(name + "_txt", s.transform, "");
        v.txtMin = tMin;
        v.txtMax = tMax;
        v.txtAccuracy = acc;
        v.txtSuffix = suffix;
        // The setter, when given, is added before the text refresh, so a value change reaches it
        // first.
        if (set != null) s.onValueChanged.AddListener(set);
        s.onValueChanged.AddListener(_ => v.UpdateText());
        return s;
    }

    static Toggle Tgl(string name, Transform parent, int row, UnityAction<bool> set)
    {
        Toggle t = Row(Add<Toggle>(name, parent), row);
        // With a null setter no listener is added.
        if (set != null) t.onValueChanged.AddListener(set);
        return t;
    }

    static TMP_Dropdown Drop(string name, Transform parent, int row, UnityAction<int> set, params string[] options)
    {
        TMP_Dropdown d = Row(Add<TMP_Dropdown>(name, parent), row);
        // AddOptions appends the labels in order, so option index i is options[i]. For
        // v_DropVSync, index 2 is "Every second frame".
        d.AddOptions(new List<string>(options));
        d.captionText = Txt(name + "_txt", d.transform, "");
        if (set != null) d.onValueChanged.AddListener(set);
        return d;
    }
}
