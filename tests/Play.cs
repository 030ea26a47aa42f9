using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from the start's scenes, with its own progress folder, no ad ready and no MenuManager kept.
public abstract class Play : System.IDisposable
{
    static Play()
    {
        Scenes.Register();
    }

    protected Play()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Advertisement.SetReady(null);
        foreach (MenuManager kept in Object.FindObjectsOfType<MenuManager>())
        {
            Object.Destroy(kept.gameObject);
        }
    }

    public void Dispose()
    {
        Directory.Delete(Application.persistentDataPath, true);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Program.Frames(0.04f);
    }

    protected static void Level(int minNumberOfMoves, params string[] map)
    {
        string name = minNumberOfMoves + ":" + string.Join("/", map);
        SceneManager.AddScene(name, () => Scenes.Level("11", minNumberOfMoves, map));
        Load(name);
    }

    protected static string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    protected static Player Player
    {
        get { return Object.FindObjectOfType<Player>(); }
    }

    protected static GameManager Manager
    {
        get { return GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>(); }
    }

    protected static string Face
    {
        get { return GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<Renderer>().material.name; }
    }

    protected static Transform Box(int index = 0)
    {
        return GameObject.FindGameObjectsWithTag("Object")[index].transform;
    }

    protected static Transform Worlds
    {
        get { return GameObject.FindGameObjectWithTag("Worlds").transform; }
    }

    // World w's (from 0) enabled level buttons with their sprites.
    protected static string[] Enabled(int w)
    {
        return GameObject.FindGameObjectsWithTag(Scenes.levelTags[w]).Where(b => b.GetComponent<Button>().enabled)
            .Select(b => b.name + " " + b.GetComponent<Image>().sprite.name).ToArray();
    }
}
