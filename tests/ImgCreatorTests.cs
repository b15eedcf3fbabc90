/*
 * Drives the image-creator scene. Load opens it, makes the test data folder the working directory
 * so the screenshots it writes land there, and finds its controller. Dispose puts the saved
 * directory back after each test. Size gives the width x height suffix that the expected file
 * names end with.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The screenshot tool scene (job 24); screenshots are written to the current folder, here the test's data folder.
public class ImgCreatorTests : IDisposable
{
    /// <summary>
    /// Captured when xUnit builds the class, which it does once per test.
    /// </summary>
    readonly string cwd = Directory.GetCurrentDirectory();

    public void Dispose() => Directory.SetCurrentDirectory(cwd);

    static imgCreatorController Load()
    {
        Play.Load("imgcreator");
        Directory.SetCurrentDirectory(Play.DataPath);
        return Play.Find<imgCreatorController>("imgCreator");
    }

    static string Size => Screen.width + "x" + Screen.height;

    [Fact]
    public void Job24_MoveXStepsScenesAndBoostSavesArtAndWallpaperSeries()
    {
        imgCreatorController ic = Load();
        // Two d presses then one a leave the Spring scene active, and two more a presses return to
        // scene 0.
        Play.Hold("<Keyboard>/d");
        Play.Hold("<Keyboard>/d");
        Play.Hold("<Keyboard>/a");
        Assert.Equal("Spring", Assert.Single(ic.scenes, s => s.activeSelf).name);
        Play.Hold("<Keyboard>/a");
        Play.Hold("<Keyboard>/a");
        Assert.Equal(0, ic.scene);

        // Holding shift starts the series, given 30 s. Art is expected for scenes 1 to Length-2, a
        // wallpaper only where sceneSpecTitle is 0 or more, plus a cover and a title. It must end
        // on TitleScreen with no title objects on.
        Play.Hold("<Keyboard>/leftShift");
        Play.Wait(30f);
        for (int i = 1; i < ic.scenes.Length - 1; i++)
        {
            Assert.True(File.Exists($"DDGD_Art{i:00}_{Size}.png"));
            Assert.Equal(ic.sceneSpecTitle[i] >= 0, File.Exists($"DDGD_Wp{i:00}_{Size}.png"));
        }
        Assert.True(File.Exists($"DDGD_Cover_{Size}.png"));
        Assert.True(File.Exists($"DDGD_Title_{Size}.png"));
        Assert.Equal("TitleScreen", Assert.Single(ic.scenes, s => s.activeSelf).name);
        Assert.DoesNotContain(ic.titles, t => t.activeSelf);
    }

    [Fact]
    public void JumpWritesAScreenshotNamedAfterTheSceneAndSize()
    {
        imgCreatorController ic = Load();
        Play.Hold("<Gamepad>/buttonSouth");
        // Jumping must write exactly one png, named after the current scene and the screen size.
        string file = "DDGD_" + ic.scenes[ic.scene].name + "_" + Size + ".png";
        Assert.Equal(new[] { file }, Directory.GetFiles(".", "*.png").Select(Path.GetFileName));
    }
}
