// The start: does Unity's part. It loads "Start", then reads commands on standard input, one a line; each is
// followed by two seconds of frames and one status line of what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game with no engine loop of its own: each frame is one PlayerLoop.Frame call, and each
/// duration in seconds becomes a frame count by dividing by Time.deltaTime.
/// </summary>
public static class Program
{
    /// <summary>
    /// The number of numeric arguments each command takes. Do rejects a line whose count differs,
    /// so "wait" alone or "swipe 3" prints the usage line. The four arrow words have no case of
    /// their own in Do and reach its default branch.
    /// </summary>
    static readonly Dictionary<string, int> commands = new Dictionary<string, int>
    {
        { "right", 0 }, { "left", 0 }, { "up", 0 }, { "down", 0 }, { "space", 0 }, { "swipe", 2 }, { "drag", 1 },
        { "level", 2 }, { "back", 0 }, { "unlock", 1 }, { "reset", 0 }, { "wait", 1 }
    };
    /// <summary>
    /// The last count from Player.GetMoves that Frames saw. It keeps its value on frames where
    /// FindObjectOfType finds no Player, so Status can still print it.
    /// </summary>
    static int moves;

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Start");
        // Runs one frame, because deltaTime divided by itself rounds to 1. The Start scene gets
        // that frame before the first status line.
        Frames(Time.deltaTime);
        Console.WriteLine(Status());
        string line;
        // Loops until standard input ends, when ReadLine gives null. A bad line prints the usage
        // text and changes nothing.
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Do(line) ? Status() : "usage: right | left | up | down | space | swipe DX DY | drag DX | level W L | back | unlock N | reset | wait S");
        }
    }

    public static bool Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each argument after the command word is parsed with the invariant culture, so "0.5"
        // reads the same under any locale. A word that is not a number becomes NaN, which the
        // check below rejects; for example, "swipe 3 x" gives n = {3, NaN}.
        float[] n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        // words.Length is tested first, so words[0] is never read for an empty or all-space line.
        // For such a line n is already empty, because Skip(1) of an empty array yields nothing.
        if (words.Length == 0 || !commands.TryGetValue(words[0], out int count) || n.Length != count || n.Any(float.IsNaN))
        {
            return false;
        }
        // Looked up once before the command runs. In a scene with no object tagged GameController
        // this is null, and level, unlock or reset then throw; the catch below logs that.
        GameObject controller = GameObject.FindGameObjectWithTag("GameController");
        try
        {
            switch (words[0])
            {
                case "space":
                    Input.Press(KeyCode.Space);
                    break;
                case "swipe":
                    // A swipe is a touch that begins at the origin and, one frame later, ends at
                    // (DX, DY), so the two numbers are the swipe's displacement.
                    Input.SetTouch(TouchPhase.Began, Vector3.zero);
                    Frames(Time.deltaTime);
                    Input.SetTouch(TouchPhase.Ended, new Vector3(n[0], n[1], 0));
                    break;
                case "drag":
                    // A drag presses the button at the origin, runs a frame, moves the pointer to
                    // DX, runs a frame, then releases. PressMouse's false and true mean down and
                    // up.
                    Input.mousePosition = Vector3.zero;
                    Input.PressMouse(0, false);
                    Frames(Time.deltaTime);
                    Input.mousePosition = new Vector3(n[0], 0, 0);
                    Frames(Time.deltaTime);
                    Input.PressMouse(0, true);
                    break;
                case "level":
                    // W picks the tag of world W's buttons (1 gives "LevelsOne"), and L is matched
                    // against the button names "1" to "8". FindGameObjectsWithTag sees only active
                    // objects, so buttons in an inactive Levels group are never found. A W outside
                    // 1 to 4 throws, and the throw is logged.
                    Button button = GameObject.FindGameObjectsWithTag(Scenes.levelTags[(int)n[0] - 1]).Select(b => b.GetComponent<Button>()).FirstOrDefault(b => b.name == n[1].ToString());
                    if (button != null && button.enabled)
                    {
                        // The level name is W and L joined; for example, "level 1 1" passes "11",
                        // the one level scene that Scenes registers.
                        controller.GetComponent<LevelManager>().StartLevel(n[0] + "" + n[1]);
                    }
                    break;
                case "back":
                    UnityEngine.Object.FindObjectOfType<UIButtonScript>().BackToMenu();
                    break;
                case "unlock":
                    controller.GetComponent<LevelManager>().UnlockWorld((int)n[0]);
                    break;
                case "reset":
                    controller.GetComponent<GameManager>().DeleteProgress();
                    break;
                case "wait":
                    Frames(n[0]);
                    break;
                default:
                    // An arrow word becomes a button name by capitalizing its first letter, so
                    // "left" presses "Left".
                    Input.Press(char.ToUpper(words[0][0]) + words[0].Substring(1));
                    break;
            }
        }
        catch (Exception e)
        {
            // A command that throws is only logged. The two seconds of frames and the status line
            // still follow, and Do still returns true.
            Debug.Log(e);
        }
        // Every valid command is followed by two seconds of frames; at a deltaTime of 0.02 that is
        // 100 frames.
        Frames(2);
        return true;
    }

    public static void Frames(float seconds)
    {
        // The count is Math.Round of seconds over the step. At a step of 0.02, wait 0.5 gives 25
        // frames, and a wait under half a step gives none.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
        {
            PlayerLoop.Frame();
            Player player = UnityEngine.Object.FindObjectOfType<Player>();
            if (player != null)
            {
                moves = player.GetMoves();
            }
        }
    }

    static string Status()
    {
        string status = SceneManager.GetActiveScene().name;
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        GameObject worlds = GameObject.FindGameObjectWithTag("Worlds");
        if (player != null)
        {
            Player script = player.GetComponent<Player>();
            // The worlds lie side by side along x. A player beyond x 50 is in world two, whose
            // origin is at 100; for example, x 103 gives left = (100,0,0), cell x 3 and world 2.
            Vector3 left = new Vector3(player.transform.position.x > 50 ? 100 : 0, 0, 0);
            // The line adds " | complete" when the Player object has no Player component and " |
            // dead" when Dead() is true. The face is the material name of the first Renderer under
            // the player.
            status += " | player " + Cell(player.transform.position - left) + " world " + (left.x > 0 ? 2 : 1) + " | moves " + moves
                + (script == null ? " | complete" : script.Dead() ? " | dead" : "") + " | face " + player.GetComponentInChildren<Renderer>().material.name;
            // Boxes and items count only within 50 in x of the player's world origin, so the other
            // world's pieces stay off the line.
            foreach (GameObject box in GameObject.FindGameObjectsWithTag("Object").Where(b => Math.Abs(b.transform.position.x - left.x) < 50))
            {
                status += " | box " + Cell(box.transform.position - left);
            }
            status += " | items " + UnityEngine.Object.FindObjectsOfType<Item>().Count(i => Math.Abs(i.transform.position.x - left.x) < 50);
        }
        else if (worlds != null)
        {
            // Child 0 of Worlds is Statistics, and its child 0 is the Total Moves text, as
            // LevelSelection builds them. The x position of Worlds follows.
            status += " | " + worlds.transform.GetChild(0).GetChild(0).GetComponent<Text>().text + " | worlds x " + worlds.transform.position.x;
            for (int w = 0; w < 4; w++)
            {
                // Child w + 1 is the page of world w + 1, because Statistics is child 0. World 1
                // has no Locked child, so locked is null there.
                Transform locked = worlds.transform.GetChild(w + 1).Find("Locked");
                // Lists each enabled level button by name and sprite name. The advert text, child
                // 0 of Locked, is added only when it is not empty.
                status += " | world " + (w + 1) + ":" + string.Concat(GameObject.FindGameObjectsWithTag(Scenes.levelTags[w])
                    .Where(b => b.GetComponent<Button>().enabled).Select(b => " " + b.name + " " + b.GetComponent<Image>().sprite.name))
                    + (locked != null && locked.gameObject.activeSelf ? " locked" : "")
                    + (locked != null && locked.GetChild(0).GetComponent<Text>().text != "" ? " advert: " + locked.GetChild(0).GetComponent<Text>().text : "");
            }
        }
        return status;
    }

    static string Cell(Vector3 at)
    {
        // Rounds each axis to the nearest whole cell; for example, (2.6, -0.4, -3) gives "3,0,-3".
        return (int)Math.Round(at.x) + "," + (int)Math.Round(at.y) + "," + (int)Math.Round(at.z);
    }
}
