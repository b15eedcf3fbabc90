using System;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: Unity would load the scenes and prefabs from assets; here they are built in code, once each,
// with the game's own classes, and registered under the names the game loads them by.
public static class GameScenes
{
    /// <summary>
    /// Made on first use and shared by every scene.
    /// </summary>
    static GameSettings settings;
    static InputActionAsset inputActions;

    /// <summary>
    /// Scene names the game loads, each with the method that builds it.
    /// </summary>
    public static void Register()
    {
        SceneManager.Register("menu", MenuScene.Build);
        SceneManager.Register("solar", SolarScene.Build);
        SceneManager.Register("imgcreator", ImgCreatorScene.Build);
    }

    // The project-wide input actions asset (the game's InputSettings actions, with their fixed binding ids).
    public static InputActionAsset InputActions => inputActions ?? (inputActions = InputActionAsset.FromJson(InputSettings.Json));

    // The GameSettings asset, made once and kept across scenes.
    public static GameSettings Settings
    {
        get
        {
            // Unity's null test also counts a destroyed asset as missing, so it is made again.
            if (settings) return settings;
            settings = ScriptableObject.CreateInstance<GameSettings>();
            settings.a_Mixer = new AudioMixer();
            settings.PostFXProfile = ScriptableObject.CreateInstance<VolumeProfile>();
            // Bloom, lift-gamma-gain and color adjustments are the post effects the profile holds.
            settings.PostFXProfile.Add<Bloom>();
            settings.PostFXProfile.Add<LiftGammaGain>();
            settings.PostFXProfile.Add<ColorAdjustments>();
            settings.urpa = ScriptableObject.CreateInstance<UniversalRenderPipelineAsset>();
            // The same asset as InputActions, so both share one set of actions.
            settings.InputActions = InputActions;
            return settings;
        }
    }

    // A child object with components (a root object when parent is null).
    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        // Components are added on construction. SetParent with false keeps the zero local
        // position, so the child sits at its parent's origin.
        GameObject go = new GameObject(name, components);
        if (parent) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component => Obj(name, parent, typeof(T)).GetComponent<T>();

    // A child object at a local position, turned by pitch and yaw.
    public static Transform Part(string name, Transform parent, float x, float y, float z, float pitch = 0f, float yaw = 0f)
    {
        Transform t = Obj(name, parent).transform;
        t.localPosition = new Vector3(x, y, z);
        t.localRotation = Quaternion.Euler(pitch, yaw, 0f);
        return t;
    }

    public static TMP_Text Txt(string name, Transform parent, string text)
    {
        TMP_Text t = Add<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }

    public static Button Btn(string name, Transform parent, string label, params UnityAction[] onClick)
    {
        Button b = Add<Button>(name, parent);
        // The label is a child named after the button plus "_txt".
        Txt(name + "_txt", b.transform, label);
        foreach (UnityAction a in onClick)
            b.onClick.AddListener(a);
        return b;
    }

    public static Slider Sl(string name, Transform parent, float min = 0f, float max = 1f)
    {
        Slider s = Add<Slider>(name, parent);
        s.maxValue = max;
        s.minValue = min;
        return s;
    }

    // A sound source with a silent clip; it plays on awake only when asked to.
    public static AudioSource Sound(string name, Transform parent, float seconds, bool loop = false, bool playOnAwake = false)
    {
        AudioSource a = Add<AudioSource>(name, parent);
        // The clip takes the source's name.
        a.clip = Clip(name, seconds);
        a.loop = loop;
        a.playOnAwake = playOnAwake;
        return a;
    }

    // Placeholder art: a blank material, a silent clip of a set length.
    public static Material Mat() => new Material(Shader.Find("Standard"));
    /// <summary>
    /// Mono at 44100 Hz, so 0.2 s gives 8820 samples. At least one sample, so a zero length still
    /// makes a clip.
    /// </summary>
    public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, Mathf.Max(1, (int)(seconds * 44100)), 1, 44100, false);
}
