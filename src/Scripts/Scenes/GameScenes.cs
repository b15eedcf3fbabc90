using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;

// The start: Unity would load the scenes and prefabs from assets; here they are built in code, once each,
// with the game's own classes, and registered under the names the game loads them by.
public static class GameScenes
{
    static GameSettings settings;
    static InputActionAsset inputActions;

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
            if (settings) return settings;
            settings = ScriptableObject.CreateInstance<GameSettings>();
            settings.a_Mixer = ScriptableObject.CreateInstance<AudioMixer>();
            settings.PostFXProfile = ScriptableObject.CreateInstance<VolumeProfile>();
            settings.PostFXProfile.Add<Bloom>();
            settings.PostFXProfile.Add<LiftGammaGain>();
            settings.PostFXProfile.Add<ColorAdjustments>();
            settings.PostFXVol = settings.PostFXProfile;
            settings.urpa = ScriptableObject.CreateInstance<UniversalRenderPipelineAsset>();
            settings.InputActions = InputActions;
            return settings;
        }
    }

    // A child object with components (a root object when parent is null).
    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component => Obj(name, parent, typeof(T)).GetComponent<T>();

    // Placeholder art: a blank material, a silent clip of a set length.
    public static Material Mat() => new Material(Shader.Find("Standard"));
    public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, Mathf.Max(1, (int)(seconds * 44100)), 1, 44100, false);
}
