/*
 * Drives the main menu scene with clicks, presses and widget values, and checks the settings
 * asset, the Player input actions, the audio mixer and the files in the data folder. The input
 * asset outlives a test, so the constructor and Restart both clear binding overrides. Restart also
 * re-inits the settings and reloads the menu, so the loading code reads back only what the files
 * hold. The helpers find Player actions, data file paths, mixer values in decibels and whether a
 * named text is on screen.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The main menu scene (jobs 1-7), driven as a player drives it.
public class MenuTests
{
    static GameSettings GS => GameScenes.Settings;

    // The input asset lives across tests: every test starts from its bindings as shipped.
    public MenuTests() => ClearOverrides();

    /// <summary>
    /// Goes through every map and every binding index in it.
    /// </summary>
    static void ClearOverrides()
    {
        foreach (InputActionMap map in GameScenes.InputActions.actionMaps)
            for (int i = 0; i < map.bindings.Count; i++) map.ApplyBindingOverride(i, default(InputBinding));
    }

    static InputAction Action(string name) => GameScenes.InputActions.FindActionMap("Player").FindAction(name);
    static string DataFile(string name) => Path.Combine(Play.DataPath, name);
    static float Mixer(string name) { GS.a_Mixer.GetFloat(name, out float v); return v; }
    /// <summary>
    /// FindObjectsOfType skips inactive objects, so a hidden text counts as not shown.
    /// </summary>
    static bool Shown(string name) => UnityEngine.Object.FindObjectsOfType<TMP_Text>().Any(t => t.name == name);

    // The game's next start on the same data folder: a fresh settings asset, no binding overrides in memory.
    static void Restart()
    {
        GS.Init();
        ClearOverrides();
        SceneManager.LoadScene("menu");
        // SceneManager.LoadScene finishes on a later frame, so a short wait is needed before the
        // new scene can be queried.
        Play.Wait(0.05f);
    }

    static void OpenControls()
    {
        Play.Click("BtnStartControlsMenu");
        Play.Wait(0.05f);
    }

    static void Rebind(string name, string control)
    {
        Play.Click("BtnRemap_" + name);
        // The remap button has 0.3 s before the new control is held.
        Play.Wait(0.3f);
        Play.Hold(control);
    }

    [Fact]
    public void Job1_FirstPlayThenStartButtonSetsModeAndLoadsSolar()
    {
        Play.Load("menu");
        Assert.StartsWith("Welcome", Play.Text("txtFirstPlay"));
        bool quit = false;
        Action onQuit = () => quit = true;
        // The handler is removed in finally so that a failed click does not leave it on
        // Application.quitting for later tests.
        Application.quitting += onQuit;
        try { Play.Click("BtnQuitGame"); }
        finally { Application.quitting -= onQuit; }
        Assert.True(quit);
        // Quitting must have saved FirstPlay as false, so after Restart the welcome text is gone
        // and the start menu shows.
        Assert.Contains("\"FirstPlay\":false", File.ReadAllText(DataFile("SGen.dat")));

        Restart();
        Assert.False(Shown("txtFirstPlay"));
        Assert.True(Play.Find<MenuMain>("Menu")._MStart.activeSelf);
        Play.Click("BtnStartGame_dimensions");
        // Still in the menu after 0.5 s but in solar by 1.2 s, so the scene load is delayed. Mode
        // 1 goes with high-score table 4, the Dimension table.
        Play.Wait(0.5f);
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        Play.Wait(0.7f);
        Assert.Equal("solar", SceneManager.GetActiveScene().name);
        Assert.Equal((1, 4), (GS._GameMode, GS.mLastHSTable));
    }

    [Fact]
    public void Job2_OptionsShowCurrentValuesAndApplyEachChange()
    {
        Play.Load("menu");
        Play.Click("BtnStartOptionsMenu");
        Assert.Equal("1920x1080", Play.Text("v_DropResolutions_txt"));
        Assert.Equal("120 fps", Play.Text("v_SliderFPS_txt"));

        // Each widget applies at once: resolution index 0 gives 1280x720, display mode 0 gives
        // windowed, and VSync 0 with the slider gives a 60 fps target.
        Play.Find<TMP_Dropdown>("v_DropResolutions").value = 0;
        Play.Find<TMP_Dropdown>("v_DropDisplayMode").value = 0;
        Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        Play.Find<TMP_Dropdown>("v_DropVSync").value = 0;
        Play.Find<Slider>("v_SliderFPS").value = 60;
        Assert.Equal((0, 60), (QualitySettings.vSyncCount, Application.targetFrameRate));
        // FSAA index 4 must give 4 MSAA samples. Gamma 50 must give a w of 0.5, and saturation -40
        // must pass through unchanged.
        Play.Find<TMP_Dropdown>("v_DropFSAA").value = 4;
        Assert.Equal(4, GS.urpa.msaaSampleCount);
        Play.Find<Slider>("v_SliderGamma").value = 50;
        Play.Find<Slider>("v_SliderSaturation").value = -40;
        GS.PostFXProfile.TryGet(out LiftGammaGain lgg);
        GS.PostFXProfile.TryGet(out ColorAdjustments ca);
        Assert.Equal((0.5f, -40f), (lgg.gamma.value.w, ca.saturation.value));
        Play.Find<Toggle>("m_ToggleShowHud").isOn = false;
        // HUD size 30 must become 1.5, shown as "150%", and slomo 5 must become 0.5.
        Play.Find<Slider>("m_SliderHudSize").value = 30;
        Play.Find<Slider>("m_SliderDmgSlomo").value = 5;
        Assert.Equal((false, 1.5f, 0.5f), (GS.mShowHud, GS.mHudSize, GS.mDmgSlomo));
        Assert.Equal("150%", Play.Text("m_SliderHudSize_txt"));

        // Closing options must write the changed values to SGen.dat.
        Play.Click("BtnEndOptionsMenu");
        string gen = File.ReadAllText(DataFile("SGen.dat"));
        Assert.Contains("\"vResX\":1280", gen);
        Assert.Contains("\"mShowHud\":false", gen);
    }

    [Fact]
    public void Job3_SettingsAndControlsAreSavedAndReadAtTheNextStart()
    {
        Play.Load("menu");
        Play.Click("BtnStartOptionsMenu");
        Play.Find<Slider>("a_SliderMus").value = 30;
        Play.Find<Toggle>("m_ToggleLaserAim").isOn = false;
        Play.Click("BtnEndOptionsMenu");
        OpenControls();
        Play.Find<Slider>("slSens_MoveX_pad").value = 15;
        Rebind("Jump_kb", "<Keyboard>/j");
        Play.Click("BtnEndControlsMenu");

        Restart();
        Assert.Equal((30f, false), (GS.aVolMus, GS.mLaserAim));
        // Music 30 must set the mixer to 20·log10(0.3), about -10.46 dB.
        Assert.Equal(20f * Mathf.Log10(0.3f), Mixer("volMusic"), 3);
        // Sensitivity 15 becomes a Scale(factor=1.5) on MoveX binding 2, so a full stick reads
        // 1.5. The rebound j must still trigger Jump after the restart.
        Assert.Equal("Scale(factor=1.5)", Action("MoveX").bindings[2].effectiveProcessors);
        Play.Press("<Gamepad>/leftStick/x");
        Play.Wait(0.05f);
        Assert.Equal(1.5f, Action("MoveX").ReadValue<float>(), 3);
        Play.Release("<Gamepad>/leftStick/x");
        Play.Press("<Keyboard>/j");
        Play.Wait(0.05f);
        Assert.Equal(1f, Action("Jump").ReadValue<float>());
        Play.Release("<Keyboard>/j");
    }

    [Fact]
    public void Job4_RebindKeyAndPadButtonThenResetOneAndAll()
    {
        Play.Load("menu");
        OpenControls();
        Rebind("Jump_kb", "<Keyboard>/j");
        Rebind("Fire1_pad", "<Gamepad>/buttonNorth");
        Assert.Equal(("j", "buttonNorth"), (Play.Text("BtnRemap_Jump_kb_txt"), Play.Text("BtnRemap_Fire1_pad_txt")));
        Play.Click("BtnEndControlsMenu");

        Play.Press("<Keyboard>/j");
        Play.Wait(0.05f);
        // After the rebind, j triggers Jump and space no longer does.
        Assert.Equal(1f, Action("Jump").ReadValue<float>());
        Play.Release("<Keyboard>/j");
        Play.Press("<Keyboard>/space");
        Play.Wait(0.05f);
        Assert.Equal(0f, Action("Jump").ReadValue<float>());
        Play.Release("<Keyboard>/space");

        OpenControls();
        // Resetting one binding brings space back and leaves the pad rebind alone. Resetting all
        // brings back rightTrigger and leaves Fire1 pad binding 1 with no override path.
        Play.Click("BtnResetBinding_Jump_kb");
        Assert.Equal(("space", "buttonNorth"), (Play.Text("BtnRemap_Jump_kb_txt"), Play.Text("BtnRemap_Fire1_pad_txt")));
        Play.Click("BtnResetAllOverrides");
        Assert.Equal("rightTrigger", Play.Text("BtnRemap_Fire1_pad_txt"));
        Assert.Null(Action("Fire1").bindings[1].overridePath);
        Play.Click("BtnEndControlsMenu");
    }

    [Fact]
    public void Job5_HighScoreTablePerModeAndReset()
    {
        Play.Load("menu");
        Assert.True(File.Exists(DataFile("HiScore.dat")));
        // Writes ACE with 999 into row 0 of table 1, which is shown as Summer. The solars column
        // is hidden outside the Dimension table.
        Play.Find<Highscore>("Menu").UpdateHSByIdx(1, 0, "ACE", 999, 0);
        Play.Click("BtnStartHighscoreMenu");
        Assert.Equal(("Summer", "ACE"), (Play.Text("mode_txt"), Play.Text("ids_0")));
        Assert.Contains(">999<", Play.Text("scores_0"));
        Assert.False(Shown("solars_0"));

        // Table 4 is the Dimension table: default top score 96 and a solar column padded to three
        // digits.
        Play.Find<TMP_Dropdown>("mode").value = 4;
        Assert.Contains(">96<", Play.Text("scores_0"));
        Assert.Contains(">000<", Play.Text("solars_0"));

        Play.Find<TMP_Dropdown>("mode").value = 1;
        // Resetting table 1 brings back its default top score of 48 and removes ACE from
        // HiScore.dat.
        Play.Click("BtnResetScores");
        Assert.NotEqual("ACE", Play.Text("ids_0"));
        Assert.Contains(">48<", Play.Text("scores_0"));
        Assert.DoesNotContain("ACE", File.ReadAllText(DataFile("HiScore.dat")));
    }

    [Fact]
    public void Job6_BackgroundSolarAndGallery()
    {
        Play.Load("menu");
        MenuMainSolarController sc = Play.Find<MenuMainSolarController>("MenuSolar");
        // Exactly one background scene is active, and the camera's skybox is one from the list.
        GameObject scene = Assert.Single(sc.scenes, s => s.activeSelf);
        Assert.Contains(Camera.main.GetComponent<Skybox>().material, sc.skyboxes);

        Play.Click("BtnStartGallery");
        Assert.DoesNotContain(sc.scenes, s => s.activeSelf);
        Assert.Equal("galleryEntry_Player", Assert.Single(sc.galleryEntry, e => e.activeSelf).name);
        // Selecting entry 2 shows the EBlip, and its rotator must turn more than 1 degree in 0.5
        // s. Closing the gallery must bring back the same background scene.
        Play.Click("BtnSelectGalleryEntry_2");
        Assert.Equal("galleryEntry_EBlip", Assert.Single(sc.galleryEntry, e => e.activeSelf).name);
        Assert.Equal("EBlip", Play.Text("galleryEntry_EBlip_txt"));
        Quaternion before = sc.galleryRotator.transform.localRotation;
        Play.Wait(0.5f);
        Assert.True(Quaternion.Angle(before, sc.galleryRotator.transform.localRotation) > 1f);

        Play.Click("BtnEndGallery");
        Assert.False(sc.gallery.activeSelf);
        Assert.Same(scene, Assert.Single(sc.scenes, s => s.activeSelf));
    }

    [Fact]
    public void Job7_ScrollFollowsSelectionAndWheelCancelClosesAndSelectionIsRemembered()
    {
        Play.Load("menu");
        Play.Click("BtnStartOptionsMenu");
        Play.Wait(0.05f);
        ScrollRect options = Play.Find<ScrollRect>("OptionsScroll");
        // The options list opens scrolled to the top.
        Assert.Equal(1f, options.normalizedPosition.y);
        EventSystem.current.SetSelectedGameObject(Play.Find<Slider>("v_SliderSaturation").gameObject);
        // Holding the d-pad for 1 s from the saturation slider must scroll to 8/22 (about 0.364,
        // to 2 places). A wheel step of 120 must then move it 0.2 further.
        Play.Press("<Gamepad>/dpad/y");
        Play.Wait(1f);
        Play.Release("<Gamepad>/dpad/y");
        Assert.Equal(8f / 22f, options.normalizedPosition.y, 2);
        InputSystem.SetControl("<Mouse>/scroll", 0f, 120f);
        Play.Wait(0.05f);
        InputSystem.SetControl("<Mouse>/scroll", 0f, 0f);
        Assert.Equal(8f / 22f + 0.2f, options.normalizedPosition.y, 2);

        // Escape closes options and saves SGen.dat.
        Play.Hold("<Keyboard>/escape");
        Assert.True(File.Exists(DataFile("SGen.dat")));
        GameObject controlsBtn = Play.Find<Button>("BtnStartControlsMenu").gameObject;
        EventSystem.current.SetSelectedGameObject(controlsBtn);
        OpenControls();
        ScrollRect controls = Play.Find<ScrollRect>("ControlsScroll");
        // Holding the stick down for 1 s must scroll the controls list into 0.6 to 0.8.
        InputSystem.SetControl("<Gamepad>/leftStick", 0f, -1f);
        Play.Wait(1f);
        InputSystem.SetControl("<Gamepad>/leftStick", 0f, 0f);
        Assert.InRange(controls.normalizedPosition.y, 0.6f, 0.8f);

        // Escape closes controls, and the selection goes back to the button that opened them.
        Play.Hold("<Keyboard>/escape");
        Assert.False(controls.gameObject.activeInHierarchy);
        Assert.Same(controlsBtn, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void VolumeSlidersSetMixerDecibelsAndMuteSilencesAll()
    {
        Play.Load("menu");
        Play.Click("BtnStartOptionsMenu");
        Play.Find<Slider>("a_SliderSFX").value = 10;
        Play.Find<Slider>("a_SliderMus").value = 0;
        Play.Find<Slider>("a_SliderMain").value = 100;
        // The mixer gets 20·log10(value/100) dB: 10 gives -20 and 100 gives 0. A value of 0 has no
        // log and is floored at -80. Mute sets all three to -80, and unmuting restores -20.
        Assert.Equal((-20f, -80f, 0f), (Mixer("volSFX"), Mixer("volMusic"), Mixer("volMaster")));
        Play.Find<Toggle>("a_ToggleMute").isOn = true;
        Assert.Equal((-80f, -80f, -80f), (Mixer("volSFX"), Mixer("volMusic"), Mixer("volMaster")));
        Play.Find<Toggle>("a_ToggleMute").isOn = false;
        Assert.Equal(-20f, Mixer("volSFX"));
    }

    // The game's cancel handler writes an empty override: escape unbinds (shown "-") and is never bound itself.
    [Fact]
    public void RebindCancelledWithEscapeClearsTheBindingAndKeepsTheMenuOpen()
    {
        Play.Load("menu");
        OpenControls();
        Rebind("Boost_kb", "<Keyboard>/escape");
        // Escape leaves an empty effective path, shown as "-", while the pad binding for Boost is
        // untouched and the hint text is gone. Resetting restores leftShift.
        Assert.Equal("-", Play.Text("BtnRemap_Boost_kb_txt"));
        Assert.Equal("", Action("Boost").bindings[0].effectivePath);
        Assert.Equal("leftTrigger", Play.Text("BtnRemap_Boost_pad_txt"));
        Assert.False(Shown("hint"));
        Play.Click("BtnResetBinding_Boost_kb");
        Assert.Equal("leftShift", Play.Text("BtnRemap_Boost_kb_txt"));
    }

    [Fact]
    public void SensitivityAndInvertBecomeProcessorsAndAreReadBack()
    {
        Play.Load("menu");
        OpenControls();
        Play.Find<Slider>("slSens_PitchMouse").value = 5;
        Play.Find<Toggle>("toInv_PitchMouse").isOn = true;
        Play.Click("BtnEndControlsMenu");
        // Slider 5 becomes Scale(factor=0.5) with Invert after it, so a mouse delta of 1 on y
        // reads -0.5.
        Assert.Equal("Scale(factor=0.5),Invert", Action("PitchMouse").bindings[0].effectiveProcessors);
        Play.Press("<Mouse>/delta/y");
        Play.Wait(0.05f);
        Assert.Equal(-0.5f, Action("PitchMouse").ReadValue<float>(), 3);
        Play.Release("<Mouse>/delta/y");

        OpenControls();
        // Reopening the menu reads the processors back into the slider and toggle, and the label
        // shows "0.5x".
        Assert.Equal((5f, true), (Play.Find<Slider>("slSens_PitchMouse").value, Play.Find<Toggle>("toInv_PitchMouse").isOn));
        Assert.Equal("0.5x", Play.Text("slSens_PitchMouse_txt"));
        Play.Click("BtnEndControlsMenu");
    }

    [Fact]
    public void DimensionsTableRanksBySolarBeforeScore()
    {
        Play.Load("menu");
        string row = "[{\"id\":\"AAA\",\"score\":300,\"solar\":0},{\"id\":\"BBB\",\"score\":200,\"solar\":0},{\"id\":\"CCC\",\"score\":100,\"solar\":0}]";
        string dim = "[{\"id\":\"SOL\",\"score\":100,\"solar\":5},{\"id\":\"BIG\",\"score\":900,\"solar\":3},{\"id\":\"LOW\",\"score\":50,\"solar\":3}]";
        // The Dimension rows are SOL (solar 5, score 100), BIG (3, 900) and LOW (3, 50).
        File.WriteAllText(DataFile("HiScore.dat"), "{\"ArcSpring\":" + row + ",\"ArcSummer\":" + row + ",\"ArcAutumn\":" + row + ",\"ArcWinter\":" + row + ",\"Dimension\":" + dim + "}");
        Highscore hs = Play.Find<Highscore>("Menu");
        // Solar ranks first: 10 at solar 6 comes first, and 5000 at solar 4 comes second. At solar
        // 3, a score of 60 beats LOW but not BIG, giving 2, and 40 is below all three rows, giving
        // -1. In table 0, 5000 comes first.
        Assert.Equal(0, hs.CheckRanking(1, 0, 10, 6));
        Assert.Equal(1, hs.CheckRanking(1, 0, 5000, 4));
        Assert.Equal(2, hs.CheckRanking(1, 0, 60, 3));
        Assert.Equal(-1, hs.CheckRanking(1, 0, 40, 3));
        Assert.Equal(0, hs.CheckRanking(0, 0, 5000, 0));

        Play.Click("BtnStartHighscoreMenu");
        Play.Find<TMP_Dropdown>("mode").value = 4;
        // The Dimension view must list SOL above BIG and show SOL's solar as "005".
        Assert.Equal(("SOL", "BIG"), (Play.Text("ids_0"), Play.Text("ids_1")));
        Assert.Contains(">005<", Play.Text("solars_0"));
    }

    // Broken files at the next start: settings and controls as shipped, fresh high-score tables.
    [Fact]
    public void BrokenFilesLeaveTheDefaultsAndMakeFreshTables()
    {
        Play.Load("menu");
        File.WriteAllText(DataFile("SGen.dat"), "not json");
        File.WriteAllText(DataFile("SCtrl.dat"), "{\"bindingList\":[{\"id\":\"455c4538");
        File.WriteAllText(DataFile("HiScore.dat"), "{ broken");
        // After the restart with broken files, the welcome text is back, space still triggers
        // Jump, and the Dimension table has its default top score of 96.
        Restart();
        Assert.StartsWith("Welcome", Play.Text("txtFirstPlay"));
        Play.Press("<Keyboard>/space");
        Play.Wait(0.05f);
        Assert.Equal(1f, Action("Jump").ReadValue<float>());
        Play.Release("<Keyboard>/space");
        Play.Click("BtnStartHighscoreMenu");
        Play.Find<TMP_Dropdown>("mode").value = 4;
        Assert.Contains(">96<", Play.Text("scores_0"));
    }
}
