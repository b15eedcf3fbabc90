using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The screenshot tool scene (job 24); screenshots are written to the current folder, here the test's data folder.
public class ImgCreatorTests : IDisposable
{
    readonly string cwd = Directory.GetCurrentDirectory();

    public void Dispose() => Directory.SetCurrentDirectory(cwd);

    static imgCreatorController Load()
    {
        Play.Load("imgcreator");
        Directory.SetCurrentDirectory(Play.DataPath);
        return Play.Find<imgCreatorController>("imgCreator");
    }

    static void Key(string path)
    {
        Play.Press(path);
        Play.Wait(0.05f);
        Play.Release(path);
        Play.Wait(0.05f);
    }

    static string Size => Screen.width + "x" + Screen.height;

    [Fact]
    public void Job24_MoveXStepsScenesAndBoostSavesArtAndWallpaperSeries()
    {
        imgCreatorController ic = Load();
        Key("<Keyboard>/d");
        Key("<Keyboard>/d");
        Key("<Keyboard>/a");
        Assert.Equal("Spring", Assert.Single(ic.scenes, s => s.activeSelf).name);
        Key("<Keyboard>/a");
        Key("<Keyboard>/a");
        Assert.Equal(0, ic.scene);

        Key("<Keyboard>/leftShift");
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
        Key("<Gamepad>/buttonSouth");
        string file = "DDGD_" + ic.scenes[ic.scene].name + "_" + Size + ".png";
        Assert.Equal(new[] { file }, Directory.GetFiles(".", "*.png").Select(Path.GetFileName));
        byte[] png = File.ReadAllBytes(file);
        int Be(int at) => (png[at] << 24) | (png[at + 1] << 16) | (png[at + 2] << 8) | png[at + 3];
        Assert.Equal((Screen.width, Screen.height), (Be(16), Be(20)));
    }
}
