using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    static Transform Locked(int world)
    {
        return Worlds.GetChild(world + 1).Find("Locked");
    }

    static string TotalMoves
    {
        get { return Worlds.GetChild(0).GetChild(0).GetComponent<Text>().text; }
    }

    [Fact]
    public void TheSplashHandsOverToTheLevelSelection()
    {
        Load("Start");
        Assert.Equal("Start", Scene);
        Program.Frames(5);
        Assert.Equal("Level Selection", Scene);
    }

    [Fact]
    public void TheLevelSelectionShowsProgress()
    {
        Load("Level Selection");
        Manager.CompletedLevel("11", 1);
        Manager.AddToTotalMoves();
        Load("Level Selection");
        Assert.EndsWith("MOVES: 1", TotalMoves);
        Assert.Equal(new[] { "1 one star", "2 open" }, Enabled(0));
        Assert.False(Locked(1).gameObject.activeSelf);
        foreach (string level in new[] { "12", "13", "14", "15" })
        {
            Manager.CompletedLevel(level, 2);
        }
        Load("Level Selection");
        Assert.True(Locked(1).gameObject.activeSelf);
    }

    [Fact]
    public void DraggingBrowsesOnePageAtATimeWithinTheWorlds()
    {
        Load("Level Selection");
        Program.Do("drag 200");
        Program.Do("drag 200");
        Assert.Equal(10, Worlds.position.x);
        for (int i = 0; i < 5; i++)
        {
            Program.Do("drag -200");
        }
        Assert.Equal(-30, Worlds.position.x);
    }

    [Fact]
    public void OnlyAnEnabledLevelButtonStartsItsLevel()
    {
        Load("Level Selection");
        Program.Do("level 1 2");
        Assert.Equal("Level Selection", Scene);
        Program.Do("level 1 1");
        Assert.Equal("11", Scene);
    }

    [Fact]
    public void BackReturnsToTheMenuPageItWasOn()
    {
        Load("Level Selection");
        MenuManager kept = Object.FindObjectOfType<MenuManager>();
        Program.Do("drag -200");
        Program.Do("level 1 1");
        Program.Do("back");
        Assert.Equal("Level Selection", Scene);
        Assert.Same(kept, Assert.Single(Object.FindObjectsOfType<MenuManager>()));
        Assert.Equal(-10, Worlds.position.x);
        Program.Do("drag -200");
        Assert.Equal(-20, Worlds.position.x);
    }

    [Fact]
    public void OnlyAFinishedAdUnlocksAWorld()
    {
        Load("Level Selection");
        Program.Do("unlock 1");
        Assert.StartsWith("Whoops", Locked(1).GetChild(0).GetComponent<Text>().text);
        Advertisement.SetReady(ShowResult.Skipped);
        Program.Do("unlock 1");
        Assert.False(Manager.WorldIsUnlocked(1));
        Advertisement.SetReady(ShowResult.Finished);
        Program.Do("unlock 1");
        Assert.True(Manager.WorldIsUnlocked(1));
        Assert.False(Locked(1).gameObject.activeSelf);
        Assert.Equal(new[] { "1 open" }, Enabled(1));
    }

    [Fact]
    public void ResetLeavesOnlyTheFirstLevel()
    {
        Load("Level Selection");
        Program.Do("reset");
        Assert.True(File.Exists(Application.persistentDataPath + "/progress.dat"));
        Manager.CompletedLevel("11", 2);
        Manager.CompletedLevel("12", 1);
        Manager.AddToTotalMoves();
        Load("Level Selection");
        Program.Do("reset");
        Assert.Equal(new[] { "1 open" }, Enabled(0));
        Assert.EndsWith("MOVES: 0", TotalMoves);
    }
}
