/*
 * Keeps a single persistent menu controller that lets the player drag a row of world panels
 * sideways with the mouse and snaps the row to a neighbouring panel on release. Start destroys
 * later duplicates; the survivor lives across scene loads and caches the children of the object
 * tagged "Worlds" along with their starting positions. LevelSetup rebuilds that cache in a newly
 * loaded scene and jumps straight to the stored panel. The menu state follows the selected panel,
 * and swiping runs only on the statistics or world panels; StartingPuzzle switches the state to
 * Playing, which InLevel reports.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    private enum Menu
    {
        MainMenu,
        Options,
        Statistics,
        WorldOne,
        WorldTwo,
        WorldThree,
        WorldFour,
        Playing
    }

    [SerializeField]
    private GameObject worlds;
    [SerializeField]
    private Transform[] worldTrans;
    private Vector3[] worldPositions;
    private bool followMouse;
    private bool movingWorlds;

    private Vector3 offset;
    private int numOfWorlds;
    /// <summary>
    /// Index of the centred panel in worldTrans: 0 is statistics and 1 to 4 are worlds; it starts
    /// at 1 to match the initial WorldOne state.
    /// </summary>
    private int curWorldTransIndex = 1;

    private Vector3 targetPosition;
    /// <summary>
    /// dist is the gap to the snap target measured at release, and travelDist is how far MoveWorlds
    /// has stepped since; the snap ends when travelDist reaches dist.
    /// </summary>
    private float dist, travelDist;

    private Menu currentMenu;

    // Start is called before the first frame update
    void Start()
    {
        // A copy that arrives with a later scene finds the persistent instance as well and removes
        // itself.
        if(FindObjectsOfType<MenuManager>().Length > 1)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            currentMenu = Menu.WorldOne;

            worlds = GameObject.FindGameObjectWithTag("Worlds");
            worldTrans = new Transform[worlds.transform.childCount];
            for (int i = 0; i < worldTrans.Length; i++)
            {
                worldTrans[i] = worlds.transform.GetChild(i);
            }

            worldPositions = new Vector3[worldTrans.Length];
            for (int i = 0; i < worldPositions.Length; i++)
            {
                worldPositions[i] = worldTrans[i].position;
            }
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        if(currentMenu == Menu.Statistics || currentMenu == Menu.WorldOne || currentMenu == Menu.WorldTwo || currentMenu == Menu.WorldThree || currentMenu == Menu.WorldFour)
        {
            WorldSwipingPC();
        }
        
    }


    private void WorldSwipingPC()
    {
        if (movingWorlds)
        {
            MoveWorlds(targetPosition);
        }

        if (followMouse)
        {
            // Screen y and depth are fixed, so only horizontal mouse movement changes the point;
            // subtracting offset keeps the grabbed spot under the cursor.
            Vector3 curPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, 210f, 3f));
            worlds.transform.position = curPos - offset;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 mouse = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, 210f, 3f));
            offset = mouse - worlds.transform.position;

            followMouse = true;
        }
        if (Input.GetMouseButtonUp(0))
        {
            targetPosition = TargetPosition();
            dist = Mathf.Abs(targetPosition.x - worlds.transform.position.x);
            travelDist = 0f;
            movingWorlds = true;

            followMouse = false;
        }
    }

    

    private Vector3 TargetPosition()
    {
        // The negated x of the selected panel decides the snap: panel 1 dragged to x = 1.5 gives
        // -1.5, stepping back to index 0 (statistics); within ±1 the index stays. One release
        // moves at most one panel, clamped to the array bounds.
        float dist = -worldTrans[curWorldTransIndex].position.x;
       
        if(dist < -1f)
        {
            curWorldTransIndex--;
            if (curWorldTransIndex < 0)
            {
                curWorldTransIndex = 0;
            }
        }
        
        else if(dist > 1f){
            curWorldTransIndex++;
            if (curWorldTransIndex > worldTrans.Length - 1)
            {
                curWorldTransIndex = worldTrans.Length - 1;
            }
        }

        if(curWorldTransIndex == 0)
        {
            currentMenu = Menu.Statistics;
        }

        if (curWorldTransIndex == 1)
        {
            currentMenu = Menu.WorldOne;
        }

        if (curWorldTransIndex == 2)
        {
            currentMenu = Menu.WorldTwo;
        }

        if (curWorldTransIndex == 3)
        {
            currentMenu = Menu.WorldThree;
        }

        if (curWorldTransIndex == 4)
        {
            currentMenu = Menu.WorldFour;
        }

        // Offsets the row by the chosen panel's cached start position, negated, rather than its
        // current one.
        return Vector3.zero - worldPositions[curWorldTransIndex];
    }

    private void MoveWorlds(Vector3 targetPosition, float speed = 8f)
    {
        if(travelDist < dist)
        {
            // Moves at speed units per second; travelDist adds the full step each frame, so the
            // snap ends once enough time has passed for the measured distance.
            worlds.transform.position = Vector3.MoveTowards(worlds.transform.position, targetPosition, Time.deltaTime * speed);
            travelDist += Time.deltaTime * speed;
        }
        else
        {
            movingWorlds = false;
        }
        
    }

    private void MoveWorldsInstant(int worldIndex)
    {
        // Index 0 leaves currentMenu unchanged here, whereas TargetPosition sets Statistics for
        // it.
        worlds.transform.position = Vector3.zero - worldPositions[curWorldTransIndex];

        if (curWorldTransIndex == 1)
        {
            currentMenu = Menu.WorldOne;
        }

        if (curWorldTransIndex == 2)
        {
            currentMenu = Menu.WorldTwo;
        }

        if (curWorldTransIndex == 3)
        {
            currentMenu = Menu.WorldThree;
        }

        if (curWorldTransIndex == 4)
        {
            currentMenu = Menu.WorldFour;
        }
    }


    public void StartingPuzzle()
    {
        currentMenu = Menu.Playing;
    }

    /// <summary>
    /// Drops any drag in progress, re-finds the Worlds object in the current scene, re-caches its
    /// children and places the row at the current index without animation.
    /// </summary>
    public void LevelSetup()
    {
        followMouse = false;
        worlds = GameObject.FindGameObjectWithTag("Worlds");
        worldTrans = new Transform[worlds.transform.childCount];
        for (int i = 0; i < worldTrans.Length; i++)
        {
            worldTrans[i] = worlds.transform.GetChild(i);
        }

        worldPositions = new Vector3[worldTrans.Length];
        for (int i = 0; i < worldPositions.Length; i++)
        {
            worldPositions[i] = worldTrans[i].position;
        }

        MoveWorldsInstant(curWorldTransIndex);
    }

    public bool InLevel()
    {
        if (currentMenu == Menu.Playing)
        {
            return true;
        }

        return false;
    }
}
