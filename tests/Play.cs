using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game as a player and the host do: a fresh data folder, a scene loaded through the start,
// device controls, UI clicks, frames stepped.
static class Play
{
    /// <summary>
    /// Static and replaced by each Load, so tests must not run in parallel, as the assembly
    /// attribute above ensures.
    /// </summary>
    public static string DataPath;

    public static void Load(string scene)
    {
        // A new GUID folder per Load, so no file from an earlier test is found.
        DataPath = Path.Combine(Path.GetTempPath(), "shooter-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        // Earlier tests can leave time paused or slowed.
        Time.timeScale = 1f;
        // A fixed seed keeps random placement the same on every run.
        UnityEngine.Random.InitState(7);
        GameScenes.Register();
        SceneManager.LoadScene(scene);
        Time.Step(1f / 60f);
        Time.Step(1f / 60f);
    }

    public static void Wait(float seconds)
    {
        // Steps while t < seconds: 1/60 gives one frame and 0 gives none.
        for (float t = 0; t < seconds; t += 1f / 60f) Time.Step(1f / 60f);
    }

    public static void Press(string path) => InputSystem.SetControl(path, 1f);
    public static void Release(string path) => InputSystem.SetControl(path, 0f);

    // Keeps a control pressed for that long, then lets it go.
    public static void Hold(string path, float seconds = 0.05f)
    {
        Press(path);
        Wait(seconds);
        Release(path);
        // The extra frames let the release be seen before the next action.
        Wait(0.05f);
    }

    /// <summary>
    /// Throws instead of returning null; tests expect this ArgumentException for hidden objects.
    /// </summary>
    public static T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name) ?? throw new ArgumentException("no active " + typeof(T).Name + " " + name);

    public static void Click(string name) =>
        ExecuteEvents.Execute<ISubmitHandler>(Find<Button>(name).gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);

    public static string Text(string name) => Find<TMP_Text>(name).text;
}
