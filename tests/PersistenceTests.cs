using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// High-score tables and settings files, through the game's own Highscore and GameSettings.
public class PersistenceTests
{
    static Highscore NewHighscore()
    {
        Highscore hs = new GameObject("Highscore").AddComponent<Highscore>();
        Time.Step(1f / 60f);
        return hs;
    }

    static void FreshData() => Play.Load("none");

    [Fact]
    public void FirstUseCreatesTablesThatRankArcadeByScoreAndDimensionsBySolar()
    {
        FreshData();
        Highscore hs = NewHighscore();
        Assert.True(File.Exists(Play.DataPath + "/HiScore.dat"));
        hs.GetHSbyIdx(0, 0, out string id, out int score, out _);
        Assert.Equal(3, id.Length);
        Assert.Equal(192, score);
        Assert.Equal(0, hs.CheckRanking(0, 0, 200, 0));
        Assert.Equal(2, hs.CheckRanking(0, 0, 100, 0));
        Assert.Equal(-1, hs.CheckRanking(0, 0, 10, 0));
        Assert.Equal(0, hs.CheckRanking(1, 0, 1, 1));
        Assert.Equal(-1, hs.CheckRanking(1, 0, 10, 0));
    }

    [Fact]
    public void AnEntryIsInsertedAtItsRankDropsTheLastAndSurvivesAReload()
    {
        FreshData();
        NewHighscore().UpdateHSbyMode(0, 1, 1, "ACE", 40, 0);
        Highscore reloaded = NewHighscore();
        reloaded.GetHSbyIdx(1, 1, out string id, out int score, out _);
        reloaded.GetHSbyIdx(1, 2, out _, out int last, out _);
        Assert.Equal(("ACE", 40, 32), (id, score, last));
    }

    [Fact]
    public void AMalformedHighScoreFileMakesFreshTables()
    {
        FreshData();
        File.WriteAllText(Play.DataPath + "/HiScore.dat", "{ broken");
        NewHighscore().GetHSbyIdx(4, 0, out _, out int score, out _);
        Assert.Equal(96, score);
        Assert.StartsWith("{\"ArcSpring\":[{", File.ReadAllText(Play.DataPath + "/HiScore.dat"));
    }

    [Fact]
    public void SettingsAndControlOverridesRoundTripThroughTheirFiles()
    {
        FreshData();
        GameSettings gs = GameScenes.Settings;
        InputAction jump = gs.InputActions.FindActionMap("Player").FindAction("Jump");
        gs.aVolMain = 30f;
        jump.ApplyBindingOverride(0, new InputBinding { overridePath = "<Keyboard>/j" });
        gs.SaveAll();
        gs.aVolMain = 99f;
        jump.RemoveBindingOverride(0);
        gs.LoadAll();
        Assert.Equal(30f, gs.aVolMain);
        Assert.Equal("<Keyboard>/j", jump.bindings[0].effectivePath);
        jump.RemoveBindingOverride(0);
    }

    [Fact]
    public void AMalformedSettingsFileLeavesTheDefaults()
    {
        FreshData();
        GameSettings gs = GameScenes.Settings;
        File.WriteAllText(Play.DataPath + "/SGen.dat", "not json");
        gs.aVolMain = 5f;
        gs.LoadAll();
        Assert.Equal(75f, gs.aVolMain);
    }
}
