/*
 * Prepares a scene at start. In a level, it builds the second world, links goals to their items
 * and hands the managers to the player. In the menu, it fills the level-select screen from saved
 * progress. The level steps run in a fixed order, because GoalSetup finds the second world by the
 * WorldTwo tag that WorldSetup assigns. GetLevelButtons both reveals unlocked worlds and gathers
 * their buttons, then LevelSelectSetup enables completed levels plus the next one with star icons,
 * and UpdateLevels re-runs this pass, optionally after TurnOffLevels clears every button.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(WorldManager))]
public class SetupManager : MonoBehaviour
{
    [SerializeField] private bool menu = false;
    [SerializeField] Material cubeTwo, objectTwo;
    [SerializeField] bool differentWorlds = false;
    [SerializeField] Sprite[] levelButtonSprites;
    [SerializeField] private Button[] bajs;
    [SerializeField] private Image[] worldBackgrounds;
    [SerializeField] GameObject[] levels, lockedWorlds;
    [SerializeField] Text totalMovesText;

    private void Start()
    {
        if (!menu)
        {
            WorldSetup();
            GoalSetup();
            PlayerSetup();
        }
        else
        {
            LevelSelectSetup();
        }
        
        if (menu)
        {
            // The menu also needs a LevelManager on this object to start its opening zoom.
            StartCoroutine(GetComponent<LevelManager>().LevelStartZoom());
        }
    }

    private void PlayerSetup()
    {
        Player p = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        // The player needs these managers before its first move or swap.
        p.SetManagers(GetComponent<WorldManager>(), GetComponent<GameManager>());
    }

    private void WorldSetup()
    {
        GameObject worldOne = GameObject.FindGameObjectWithTag("WorldOne");

        GameObject worldTwo;

        if (differentWorlds)
        {
            worldTwo = GameObject.FindGameObjectWithTag("WorldTwo");
        }
        else
        {
            // Without a separate second world, the first world is cloned 100 units along +x.
            worldTwo = Instantiate(worldOne, worldOne.transform.position + Vector3.right * 100, worldOne.transform.rotation);
        }

        Renderer[] allRenderers = worldTwo.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < allRenderers.Length; i++)
        {
            // Materials are chosen by the tag of each renderer's parent, so renderers under Cube
            // or Object parents are recoloured and all others keep their material.
            if (allRenderers[i].transform.parent.tag == "Cube")
            {
                allRenderers[i].material = cubeTwo;
            }
            else if (allRenderers[i].transform.parent.tag == "Object")
            {
                allRenderers[i].material = objectTwo;
            }
        }

        worldTwo.tag = "WorldTwo";
        worldTwo.name = "WorldTwo";

        WorldManager worldManager = GetComponent<WorldManager>();
        worldManager.SetBodies(worldOne.GetComponentsInChildren<Rigidbody>(), worldTwo.GetComponentsInChildren<Rigidbody>());
    }

    private void GoalSetup()
    {
        GameObject worldOne = GameObject.FindGameObjectWithTag("WorldOne");
        GameObject worldTwo = GameObject.FindGameObjectWithTag("WorldTwo");

        // Only the first Goal found in each world is used. It is told how many items that world
        // holds, and each item gets a reference back to it.
        Goal goalOne = worldOne.GetComponentInChildren<Goal>();
        Goal goalTwo = worldTwo.GetComponentInChildren<Goal>();

        Item[] collectableOne = worldOne.transform.GetComponentsInChildren<Item>();
        Item[] collectableTwo = worldTwo.transform.GetComponentsInChildren<Item>();

        goalOne.SetItems(collectableOne.Length);
        goalTwo.SetItems(collectableTwo.Length);

        for (int i = 0; i < collectableOne.Length; i++)
        {
            collectableOne[i].SetGoal(goalOne);
        }

        for (int i = 0; i < collectableTwo.Length; i++)
        {
            collectableTwo[i].SetGoal(goalTwo);
        }
    }

    private void LevelSelectSetup(bool update = false)
    {
        LevelProgress currentProgress = GetComponent<GameManager>().LoadProgress();

        // The rich-text size tag draws the first letter larger.
        totalMovesText.text = "<size=160>T</size>OTAL NUMBER OF MOVES: " + currentProgress.TotalMoves();
        Button[,] allButtons = GetLevelButtons();

        // for to turn on levels that been completed
        for (int i = 0; i < currentProgress.WorldOneComp() + 1; i++)
        {
            for (int j = 0; j < allButtons.GetLength(1); j++)
            {
                // Buttons are matched by name because their column order comes from the tag
                // search. For example, with WorldOneComp() = 2, i runs from 0 to 2 and enables the
                // buttons named 1, 2 and 3.
                if ((i + 1).ToString().Equals(allButtons[0, j].name) && i < allButtons.GetLength(1))
                {
                    allButtons[0, j].enabled = true;
                    // Star counts are shifted by one because sprite 0 is the one TurnOffLevels
                    // applies, so a level with 0 stars shows sprite 1.
                    int stars = currentProgress.stars[0, i] + 1;
                    LevelIcon(0, i, stars);
                }
            }
        }

        // Each later world repeats the same pass, gated on Unlocked in the saved progress.
        if (currentProgress.Unlocked(1))
        {
            for (int i = 0; i < currentProgress.WorldTwoComp() + 1; i++)
            {
                for (int j = 0; j < allButtons.GetLength(1); j++)
                {
                    if ((i + 1).ToString().Equals(allButtons[1, j].name) && i < allButtons.GetLength(1))
                    {
                        allButtons[1, j].enabled = true;
                        int stars = currentProgress.stars[1, i] + 1;
                        LevelIcon(1, i, stars);
                    }
                }
            }
        }

        if (currentProgress.Unlocked(2))
        {
            for (int i = 0; i < currentProgress.WorldThreeComp() + 1; i++)
            {
                for (int j = 0; j < allButtons.GetLength(1); j++)
                {
                    if ((i + 1).ToString().Equals(allButtons[2, j].name) && i < allButtons.GetLength(1))
                    {
                        allButtons[2, j].enabled = true;
                        int stars = currentProgress.stars[2, i] + 1;
                        LevelIcon(2, i, stars);
                    }
                }
            }
        }

        if (currentProgress.Unlocked(3))
        {
            for (int i = 0; i < currentProgress.WorldFourComp() + 1; i++)
            {
                for (int j = 0; j < allButtons.GetLength(1); j++)
                {
                    if ((i + 1).ToString().Equals(allButtons[3, j].name) && i < allButtons.GetLength(1))
                    {
                        allButtons[3, j].enabled = true;
                        int stars = currentProgress.stars[3, i] + 1;
                        LevelIcon(3, i, stars);
                    }
                }
            }
        }

        // MenuManager.LevelSetup runs only on the first setup, not on refreshes from UpdateLevels.
        if (!update)
        {
            FindObjectOfType<MenuManager>().LevelSetup();
        }
    }

    void LevelIcon(int world, int level, int icon)
    {
        Image[] allSprites = GetLevelSprites(world);

        Image button = null;

        for (int i = 0; i < allSprites.Length; i++)
        {
            // The image named level + 1 gets the sprite, and with no match nothing changes.
            if (allSprites[i].name.Equals((level + 1).ToString()))
            {
                button = allSprites[i];
                break;
            }
        }

        if (button != null)
        {
            button.sprite = levelButtonSprites[icon];
        }
    }

    Image[] GetLevelSprites(int world)
    {
        // Each world has room for eight level images, filled in tag-search order; an unknown world
        // index leaves every slot null.
        Image[] sprites = new Image[8];

        GameObject[] allLevels = new GameObject[0];
       
        switch (world)
        {
            case 0:
                allLevels = GameObject.FindGameObjectsWithTag("LevelsOne");
                break;
            case 1:
                allLevels = GameObject.FindGameObjectsWithTag("LevelsTwo");
                break;
            case 2:
                allLevels = GameObject.FindGameObjectsWithTag("LevelsThree");
                break;
            case 3:
                allLevels = GameObject.FindGameObjectsWithTag("LevelsFour");
                break;
        }

        for (int i = 0; i < allLevels.Length; i++)
        {
            sprites[i] = allLevels[i].GetComponent<Image>();
        }

        return sprites;
    }

    Button[,] GetLevelButtons()
    {
        GameManager gameManager = GetComponent<GameManager>();
        LevelProgress currentProgress = gameManager.LoadProgress();

        // Index 1 of worldBackgrounds and index 0 of levels and lockedWorlds belong to the second
        // world. An unlocked world shows its levels and hides its lock. A locked world whose
        // previous world has enough completions (5 here, then 7 and 5 below) is brightened and
        // shows its lock panel.
        if (gameManager.WorldIsUnlocked(1))
        {
            worldBackgrounds[1].color = new Color(1, 1, 1, 1);
            levels[0].SetActive(true);
            lockedWorlds[0].SetActive(false);
        }
        else if (currentProgress.WorldOneComp() >= 5)
        {
            worldBackgrounds[1].color = new Color(1, 1, 1, 1);
            lockedWorlds[0].SetActive(true);
        }

        if (gameManager.WorldIsUnlocked(2))
        {
            worldBackgrounds[2].color = new Color(1, 1, 1, 1);
            levels[1].SetActive(true);
            lockedWorlds[1].SetActive(false);
        }
        else if (currentProgress.WorldTwoComp() >= 7)
        {
            worldBackgrounds[2].color = new Color(1, 1, 1, 1);
            lockedWorlds[1].SetActive(true);
        }

        if (gameManager.WorldIsUnlocked(3))
        {
            worldBackgrounds[3].color = new Color(1, 1, 1, 1);
            levels[2].SetActive(true);
            lockedWorlds[2].SetActive(false);
        }
        else if (currentProgress.WorldThreeComp() >= 5)
        {
            worldBackgrounds[3].color = new Color(1, 1, 1, 1);
            lockedWorlds[2].SetActive(true);
        }

        // Rows are worlds and columns hold up to eight buttons in tag-search order, while rows of
        // locked worlds stay null.
        Button[,] buttons = new Button[4, 8];

        GameObject[] allLevelOne = GameObject.FindGameObjectsWithTag("LevelsOne");
        GameObject[] allLevelTwo = GameObject.FindGameObjectsWithTag("LevelsTwo");
        GameObject[] allLevelThree = GameObject.FindGameObjectsWithTag("LevelsThree");
        GameObject[] allLevelFour = GameObject.FindGameObjectsWithTag("LevelsFour");

        // The loop length comes from the first world, so each unlocked world is read at the same
        // indices.
        for (int i = 0; i < allLevelOne.Length; i++)
        {
            buttons[0, i] = allLevelOne[i].GetComponent<Button>();
            if (gameManager.WorldIsUnlocked(1))
            {
                buttons[1, i] = allLevelTwo[i].GetComponent<Button>();
            }
            if (gameManager.WorldIsUnlocked(2))
            {
                buttons[2, i] = allLevelThree[i].GetComponent<Button>();
            }
            if (gameManager.WorldIsUnlocked(3))
            {
                buttons[3, i] = allLevelFour[i].GetComponent<Button>();
            }
        }

        return buttons;
    }

    /// <summary>
    /// A reset first clears all icons and buttons, then re-enables them from current progress
    /// without re-running MenuManager.LevelSetup.
    /// </summary>
    public void UpdateLevels(bool resetProgress = false)
    {
        if (resetProgress)
        {
            TurnOffLevels();
        }
        LevelSelectSetup(true);
    }

    void TurnOffLevels()
    {
        LevelProgress currentProgress = GetComponent<GameManager>().LoadProgress();
        Button[,] allButtons = GetLevelButtons();

        // Every column gets sprite 0 even where no button was found, and the null checks cover the
        // empty slots.
        for (int i = 0; i < allButtons.GetLength(1); i++)
        {
            LevelIcon(0, i, 0);
            if (allButtons[0, i] != null)
            {
                allButtons[0, i].enabled = false;
            }
        }

        if (currentProgress.Unlocked(1))
        {
            for (int i = 0; i < allButtons.GetLength(1); i++)
            {
                LevelIcon(1, i, 0);
                if (allButtons[1, i] != null)
                {
                    allButtons[1, i].enabled = false;
                }
            }
        }

        if (currentProgress.Unlocked(2))
        {
            for (int i = 0; i < allButtons.GetLength(1); i++)
            {
                LevelIcon(2, i, 0);
                if (allButtons[2, i] != null)
                {
                    allButtons[2, i].enabled = false;
                }
            }
        }

        if (currentProgress.Unlocked(3))
        {
            for (int i = 0; i < allButtons.GetLength(1); i++)
            {
                LevelIcon(3, i, 0);
                if (allButtons[3, i] != null)
                {
                    allButtons[3, i].enabled = false;
                }
            }
        }
    }
}
