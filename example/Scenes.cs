// The start's scenes, built in code from the project's own classes as Unity would load them from its scene
// files, with the serialized fields set as the Inspector would. Art is blank Materials and Sprites with names.
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Each builder runs when its scene is loaded by name. Builders create objects with Make and fill
/// script fields with Set, so each field name here must match a field of that script.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Index w holds the tag of world w + 1's level buttons. Program uses this array both for the
    /// level command and for the status line.
    /// </summary>
    public static readonly string[] levelTags = { "LevelsOne", "LevelsTwo", "LevelsThree", "LevelsFour" };
    /// <summary>
    /// Floor pieces sit one unit below their cell, so a piece at height 0 rests on them.
    /// </summary>
    static readonly Vector3 down = new Vector3(0, -1, 0);

    public static void Register()
    {
        SceneManager.AddScene("Start", StartScene);
        SceneManager.AddScene("Level Selection", LevelSelection);
        // Scene "11" is built from a five-row map with a minimum of 9 moves. Its name is what
        // Program's "level 1 1" passes to StartLevel.
        SceneManager.AddScene("11", () => Level("11", 9, "P.B_.", "....I", "IL...", "....G", "..D.."));
    }

    static void StartScene()
    {
        MainCamera();
        // The StartGame script gets an Image on an object named Fade as its startImage field.
        Set(Make("StartGame", Vector3.zero, null).AddComponent<StartGame>(), ("startImage", Make("Fade", Vector3.zero, null).AddComponent<Image>()));
    }

    static void LevelSelection()
    {
        MainCamera();
        GameObject worlds = Make("Worlds", Vector3.zero, null, "Worlds");
        // Statistics is made before the world pages, so it becomes child 0 of Worlds, with Total
        // Moves as its child 0. Program.Status reads the text through that order.
        Text totalMoves = Make("Total Moves", Vector3.zero, Make("Statistics", new Vector3(-10, 0, 0), worlds.transform).transform).AddComponent<Text>();
        // Every button starts with sprites[0], and the same array goes to SetupManager as
        // levelButtonSprites.
        Sprite[] sprites = { Art<Sprite>("none"), Art<Sprite>("open"), Art<Sprite>("one star"), Art<Sprite>("two stars") };
        // These three arrays hold worlds 2 to 4 at index w - 1; backgrounds holds all four worlds.
        GameObject[] levels = new GameObject[3], lockedWorlds = new GameObject[3];
        Text[] adverts = new Text[3];
        Image[] backgrounds = new Image[4];
        for (int w = 0; w < 4; w++)
        {
            // Pages are 10 apart in x, so World 1 is at 0 and World 4 at 30.
            GameObject page = Make("World " + (w + 1), new Vector3(w * 10, 0, 0), worlds.transform);
            backgrounds[w] = page.AddComponent<Image>();
            GameObject group = Make("Levels", page.transform.position, page.transform);
            for (int l = 1; l <= 8; l++)
            {
                GameObject button = Make(l.ToString(), page.transform.position, group.transform, levelTags[w]);
                // Buttons start disabled. The level command starts only an enabled button, and
                // Status lists only enabled ones.
                button.AddComponent<Button>().enabled = false;
                button.AddComponent<Image>().sprite = sprites[0];
            }
            // Worlds 2 to 4 start greyed. Their Levels group is inactive, so tag searches skip
            // their buttons, and each gets an inactive Locked page holding an Advert text.
            if (w > 0)
            {
                backgrounds[w].color = new Color(0.5f, 0.5f, 0.5f);
                levels[w - 1] = group;
                group.SetActive(false);
                lockedWorlds[w - 1] = Make("Locked", page.transform.position, page.transform);
                adverts[w - 1] = Make("Advert", page.transform.position, lockedWorlds[w - 1].transform).AddComponent<Text>();
                lockedWorlds[w - 1].SetActive(false);
            }
        }
        GameObject controller = Make("GameController", Vector3.zero, null, "GameController");
        // The menu scene passes menu = true; the level scene leaves that field unset.
        Set(controller.AddComponent<SetupManager>(), ("menu", true), ("levelButtonSprites", sprites), ("worldBackgrounds", backgrounds),
            ("levels", levels), ("lockedWorlds", lockedWorlds), ("totalMovesText", totalMoves));
        controller.AddComponent<WorldManager>();
        controller.AddComponent<GameManager>();
        // Each locked world's advert Text goes to LevelManager in the same order as lockedWorlds.
        Set(controller.AddComponent<LevelManager>(), ("NormalFoV", 60), ("AdvertisementText", adverts));
        Make("MenuManager", Vector3.zero, null).AddComponent<MenuManager>();
    }

    // A level from a text map, one character a cell, rows going down in z: '.' floor, '_' gap, 'D' a Deadly tile,
    // 'P' the player, 'B' a box, 'L' a box over this cell and the next to the right, 'I' an item, 'G' the goal.
    public static void Level(string lvlIndex, int minNumberOfMoves, params string[] map)
    {
        // The controller gets the same components as in the level selection, but SetupManager
        // receives the two materials here instead of the menu fields.
        GameObject controller = Make("GameController", Vector3.zero, null, "GameController");
        Set(controller.AddComponent<SetupManager>(), ("cubeTwo", Art<Material>("cubeTwo")), ("objectTwo", Art<Material>("objectTwo")));
        controller.AddComponent<WorldManager>();
        controller.AddComponent<GameManager>();
        GameObject ui = Make("UI", Vector3.zero, null);
        Make("Back Button", Vector3.zero, ui.transform).AddComponent<UIButtonScript>();
        GameObject completed = Make("Completed Level UI", Vector3.zero, ui.transform);
        // The hiddenEmoji image is inactive inside an inactive Completed Level UI.
        Make("hiddenEmoji", Vector3.zero, completed.transform).AddComponent<Image>().gameObject.SetActive(false);
        completed.SetActive(false);
        // Here hiddenEmoji is a LevelManager field set to true, not the object of the same name
        // above.
        Set(controller.AddComponent<LevelManager>(), ("lvlIndex", lvlIndex), ("minNumberOfMoves", minNumberOfMoves), ("UI", ui),
            ("hiddenEmoji", true), ("NormalFoV", 60));
        GameObject world = Make("WorldOne", Vector3.zero, null, "WorldOne");
        for (int row = 0; row < map.Length; row++)
        {
            for (int column = 0; column < map[row].Length; column++)
            {
                // Columns run along +x and rows along -z; for example, the 'I' in row 1, column 4
                // is at (4, 0, -1).
                Vector3 cell = new Vector3(column, 0, -row);
                char c = map[row][column];
                // Every cell but '_' gets a floor one unit down. A 'D' cell's floor is the Deadly
                // tile, with a collider 0.9 wide in x and z and no model. For example, row "P.B_."
                // has cubes at x 0, 1, 2 and 4 and a gap at 3.
                if (c == 'D')
                {
                    Make("Deadly", cell + down, world.transform, "Deadly").AddComponent<BoxCollider>().size = new Vector3(0.9f, 1, 0.9f);
                }
                else if (c != '_')
                {
                    Model(Make("Cube", cell + down, world.transform, "Cube"), "cube").AddComponent<BoxCollider>();
                }
                if (c == 'P')
                {
                    // The player is not parented to WorldOne, unlike every other piece of the map.
                    Player(cell);
                }
                else if (c == 'B' || c == 'L')
                {
                    GameObject box = Model(Body(c == 'L' ? "Long Box" : "Box", "Object", cell, world), "object");
                    if (c == 'L')
                    {
                        // A long box's collider is shifted half a cell right and made two wide, so
                        // it covers its own cell and the next; at column 1 it spans x 0.5 to 2.5.
                        box.GetComponent<BoxCollider>().center = new Vector3(0.5f, 0, 0);
                        box.GetComponent<BoxCollider>().size = new Vector3(2, 1, 1);
                        Set(box.GetComponent<Pushable>(), ("multiPositions", new[] { Vector3.zero, Vector3.right }));
                    }
                }
                else if (c == 'I')
                {
                    // Items have no gravity and are 0.8-wide triggers. Fall neither moves them nor
                    // lands bodies on them, and contact reaches them as trigger messages.
                    GameObject item = Body("Item", "Untagged", cell, world);
                    item.AddComponent<Item>();
                    item.GetComponent<Rigidbody>().useGravity = false;
                    item.GetComponent<BoxCollider>().isTrigger = true;
                    item.GetComponent<BoxCollider>().size = Vector3.one * 0.8f;
                }
                else if (c == 'G')
                {
                    GameObject goal = Body("Goal", "Goal", cell, world);
                    // Body already gave the goal a solid BoxCollider. This second one, of the same
                    // size, is the trigger, and GetComponent<BoxCollider> still returns the solid
                    // one.
                    goal.AddComponent<Goal>();
                    goal.AddComponent<BoxCollider>().isTrigger = true;
                }
            }
        }
    }

    static void Player(Vector3 cell)
    {
        GameObject player = Make("Player", cell, null, "Player");
        // X, z and rotation are frozen, so the physics step moves the player only along y.
        player.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        player.AddComponent<BoxCollider>();
        CharacterFaces faces = player.AddComponent<CharacterFaces>();
        foreach (string face in new[] { "idle", "moreIdle", "sleeping", "falling", "pushingLeft", "pushingRight", "landing", "goal", "dead" })
        {
            // One Set per face: each material goes to the CharacterFaces field of the same name.
            Set(faces, (face, Art<Material>(face)));
        }
        // This is the only Renderer under the player, so Status's face is this material's name.
        Make("Face", cell, player.transform).AddComponent<Renderer>().material = Art<Material>("idle");
        Set(player.AddComponent<Player>(), ("walkDust", Make("Walk Dust", cell, player.transform).AddComponent<ParticleSystem>()));
        // The camera is a child of the player, 8 up and 6 back, and keeps that offset as the
        // player moves.
        Make("Main Camera", cell + new Vector3(0, 8, -6), player.transform, "MainCamera").AddComponent<Camera>();
    }

    /// <summary>
    /// The shared base of boxes, items and the goal: a Rigidbody, a BoxCollider and a Pushable.
    /// </summary>
    static GameObject Body(string name, string tag, Vector3 cell, GameObject world)
    {
        GameObject body = Make(name, cell, world.transform, tag);
        body.AddComponent<Rigidbody>();
        body.AddComponent<BoxCollider>();
        body.AddComponent<Pushable>();
        return body;
    }

    /// <summary>
    /// Adds a rendered child at the parent's position and returns the parent, so calls can be
    /// chained.
    /// </summary>
    static GameObject Model(GameObject parent, string material)
    {
        Make("Model", parent.transform.position, parent.transform).AddComponent<Renderer>().material = Art<Material>(material);
        return parent;
    }

    static void MainCamera()
    {
        Make("Main Camera", new Vector3(0, 0, -10), null, "MainCamera").AddComponent<Camera>();
    }

    /// <summary>
    /// Returns a bare object of type T that carries only a name, which Status prints for materials
    /// and sprites.
    /// </summary>
    static T Art<T>(string name) where T : Object, new()
    {
        return new T { name = name };
    }

    /// <summary>
    /// The parent is set before the position, so position is a world position whether or not there
    /// is a parent.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Transform parent, string tag = "Untagged")
    {
        GameObject made = new GameObject(name) { tag = tag };
        made.transform.SetParent(parent);
        made.transform.position = position;
        return made;
    }

    /// <summary>
    /// Fields are looked up on the component's runtime type, public or not. A name the type does
    /// not have makes GetField return null and SetValue throw, and private fields declared on a
    /// base class are not found this way.
    /// </summary>
    public static T Set<T>(T component, params (string field, object value)[] fields)
    {
        foreach ((string field, object value) in fields)
        {
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }
}
