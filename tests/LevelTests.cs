using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : Play
{
    [Fact]
    public void SetupCopiesWorldTwoAndReleasesWorldOnesBodies()
    {
        Load("11");
        GameObject two = GameObject.FindGameObjectWithTag("WorldTwo");
        Assert.Equal(100, two.transform.position.x);
        Assert.All(two.GetComponentsInChildren<Renderer>(), r => Assert.Equal(r.transform.parent.tag == "Cube" ? "cubeTwo" : "objectTwo", r.material.name));
        Rigidbody[] one = GameObject.FindGameObjectWithTag("WorldOne").GetComponentsInChildren<Rigidbody>();
        Assert.All(one, b => Assert.Equal(RigidbodyConstraints.FreezeAll, b.constraints));
        Program.Frames(0.8f);
        Assert.All(one, b => Assert.NotEqual(RigidbodyConstraints.FreezeAll, b.constraints));
        Assert.All(two.GetComponentsInChildren<Rigidbody>(), b => Assert.Equal(RigidbodyConstraints.FreezeAll, b.constraints));
        Rigidbody extra = new GameObject("Extra").AddComponent<Rigidbody>();
        Object.FindObjectOfType<WorldManager>().SetBodies(one, two.GetComponentsInChildren<Rigidbody>().Append(extra).ToArray());
        Assert.Equal(RigidbodyConstraints.FreezeAll, extra.constraints);
    }

    [Fact]
    public void KeysAndSwipesMoveOneCellAndCountTheMoves()
    {
        Load("11");
        Program.Do("right");
        Program.Do("swipe 0 -100");
        Assert.Equal(new Vector3(1, 0, -1), Player.transform.position);
        Assert.Equal(2, Player.GetMoves());
        Assert.Equal(2, Manager.GetTotalMoves());
    }

    [Fact]
    public void ABoxThatCannotMoveStopsThePlayer()
    {
        Level(9, "PBB.G");
        Program.Do("right");
        Assert.Equal(0, Player.transform.position.x);
        Assert.Equal(1, Box().position.x);
        Assert.Equal(0, Player.GetMoves());
    }

    [Fact]
    public void APushedBoxMovesAheadAndFallsIntoAGap()
    {
        Level(9, "PB_.G");
        Program.Do("right");
        Assert.Equal(1, Player.transform.position.x);
        Assert.Equal(2, Box().position.x);
        Assert.True(Box().position.y < 0);
    }

    [Fact]
    public void ALongBoxMovesOnlyWhenAllItsCellsAreFree()
    {
        Level(9, "PL.B.G");
        Program.Do("right");
        Assert.Equal(1, Box().position.x);
        Level(9, "PL...G");
        Program.Do("right");
        Assert.Equal(2, Box().position.x);
    }

    [Fact]
    public void APushedBoxPushesAnItemOnOrCrushesIt()
    {
        Level(9, "PBI..G");
        Program.Do("right");
        Assert.Equal(3, Object.FindObjectOfType<Item>().transform.position.x);
        Level(9, "PBIB.G");
        Program.Do("right");
        Assert.Equal(2, Box().position.x);
        Assert.True(Object.FindObjectOfType<Item>().transform.position.x > 50);
    }

    [Fact]
    public void BodiesBetweenCellsSnapToTheGridWhileThePlayerMoves()
    {
        Level(9, "P...G", "..B..");
        Program.Frames(1);
        Box().position = new Vector3(2.3f, 0, -1);
        Program.Do("right");
        Assert.Equal(new Vector3(2, 0, -1), Box().position);
    }

    [Fact]
    public void SwappingSendsThePlayerToWorldTwoAndSwapsTheFrozenBodies()
    {
        Load("11");
        Program.Do("space");
        Assert.Equal(100, Player.transform.position.x);
        Assert.All(GameObject.FindGameObjectWithTag("WorldOne").GetComponentsInChildren<Rigidbody>(), b => Assert.Equal(RigidbodyConstraints.FreezeAll, b.constraints));
        Assert.All(GameObject.FindGameObjectWithTag("WorldTwo").GetComponentsInChildren<Rigidbody>(), b => Assert.NotEqual(RigidbodyConstraints.FreezeAll, b.constraints));
    }

    [Fact]
    public void SwappingIntoABoxKillsAndIntoAnItemCollectsIt()
    {
        Level(9, "PB_.G");
        Program.Do("right");
        Player player = Player;
        Program.Do("space");
        Assert.True(player.Dead());
        Level(9, "PI..G");
        Program.Do("right");
        Program.Do("space");
        Assert.Empty(Object.FindObjectsOfType<Item>());
    }

    [Fact]
    public void OneOfTwoItemsLeavesTheGoalClosed()
    {
        Level(9, "PIG", "..I");
        Program.Do("right");
        Program.Do("right");
        Assert.NotNull(Player);
        Assert.Equal(3, GameObject.FindGameObjectWithTag("Goal").transform.position.x);
    }

    [Fact]
    public void AFallingBodySquishesAnItem()
    {
        Level(9, "PBI.G");
        Box().position = new Vector3(2, 2, 0);
        Program.Frames(2);
        Assert.Equal(0, Box().position.y, 3);
        Assert.DoesNotContain(Object.FindObjectsOfType<Item>(), i => i.transform.position.x < 50);
    }

    [Fact]
    public void EnteringTheOpenGoalCompletesTheLevelWithItsStars()
    {
        foreach (int fewest in new[] { 1, 9 })
        {
            Level(fewest, "PIIG");
            Program.Do("right");
            Program.Do("right");
            Program.Do("right");
            Program.Frames(3);
            Assert.Null(Player);
            Assert.Equal("goal", Face);
            Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Image>(), i => i.name == "hiddenEmoji" && i.color.a >= 1);
            Assert.Equal(fewest == 1 ? 1 : 2, Manager.LoadProgress().stars[0, 0]);
        }
    }

    [Fact]
    public void AGapOrADeadlyTileKillsAndTheLevelRestarts()
    {
        foreach (string map in new[] { "P_..G", "PD..G" })
        {
            Level(9, map);
            Player player = Player;
            Program.Do("right");
            Program.Frames(0.5f);
            Assert.True(player.Dead());
            Program.Frames(2);
            Assert.NotSame(player, Player);
            Assert.Equal(Vector3.zero, Player.transform.position);
        }
    }

    [Fact]
    public void StandingStillAndPushingSetTheirFaces()
    {
        Load("11");
        Program.Frames(2.2f);
        Assert.Equal("moreIdle", Face);
        Program.Frames(8);
        Assert.Equal("sleeping", Face);
        Program.Do("right");
        Input.Press("Right");
        Program.Frames(0.3f);
        Assert.Equal("pushingRight", Face);
        Program.Frames(1);
        Assert.Equal("idle", Face);
    }

    [Fact]
    public void FallingLandingAndDeathSetTheirFaces()
    {
        Level(9, "P_..G");
        new GameObject("Ledge").AddComponent<BoxCollider>().transform.position = new Vector3(1, -1.6f, 0);
        Input.Press("Right");
        Program.Frames(1.85f);
        Assert.Equal("falling", Face);
        Program.Frames(0.3f);
        Assert.Equal("landing", Face);
        Program.Frames(0.5f);
        Assert.Equal("idle", Face);
        Level(9, "PD..G");
        Program.Do("right");
        Player.GetComponent<CharacterFaces>().SetFace("idle", 0);
        Assert.Equal("dead", Face);
    }
}
