using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class ComponentTests : Play
{
    [Fact]
    public void ProgressIsReadBackAndABetterResultKept()
    {
        GameManager first = new GameObject("First").AddComponent<GameManager>();
        first.CompletedLevel("23", 2);
        first.CompletedLevel("23", 1);
        first.AddToTotalMoves();
        first.AddToTotalMoves();
        GameManager second = new GameObject("Second").AddComponent<GameManager>();
        Assert.Equal(2, second.LoadProgress().stars[1, 2]);
        Assert.Equal(2, second.GetTotalMoves());
        Assert.True(second.WorldIsUnlocked(0));
        Assert.False(second.WorldIsUnlocked(1));
    }

    [Fact]
    public void AProgressFileWithAForeignTypeIsRefused()
    {
        using (FileStream file = File.Create(Application.persistentDataPath + "/progress.dat"))
        {
            new BinaryFormatter().Serialize(file, new System.Version(1, 0));
        }
        Assert.Throws<SerializationException>(() => new GameObject("Reader").AddComponent<GameManager>().LoadProgress());
    }

    [Fact]
    public void AnOpenedOverworldBoxTakesThePlayerAndStartsItsLevel()
    {
        foreach (bool opened in new[] { false, true })
        {
            Load("Level Selection");
            Level(9, "P...G");
            GameObject box = new GameObject("Overworld Box");
            box.transform.position = Vector3.right;
            box.AddComponent<Rigidbody>().useGravity = false;
            box.AddComponent<BoxCollider>().isTrigger = true;
            OverworldBox overworldBox = Scenes.Set(box.AddComponent<OverworldBox>(), ("levelName", "11"));
            if (opened)
            {
                overworldBox.SetItems(0);
            }
            Program.Frames(1);
            int layer = box.layer;
            Program.Frames(Time.deltaTime);
            Assert.Equal(opened ? new[] { 9, 9 } : new[] { 0, 0 }, new[] { layer, box.layer });
            Program.Do("right");
            Assert.Equal(opened ? "11" : "9:P...G", Scene);
        }
    }

    [Fact]
    public void CameraWarpFlickersAndEndsInTheTargetWorld()
    {
        CameraManager camera = new GameObject("Camera").AddComponent<CameraManager>();
        camera.StartCoroutine(camera.Warp(2));
        Assert.Equal(100, camera.transform.position.x);
        Program.Frames(0.12f);
        Assert.Equal(0, camera.transform.position.x);
        Program.Frames(1.5f);
        Assert.Equal(100, camera.transform.position.x);
    }
}
