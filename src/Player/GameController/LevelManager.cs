/*
 * Runs the flow around a level: scoring a finished level, camera field-of-view zooms, scene
 * loading and unlocking worlds through a rewarded ad. CompletedLevel scores with the Player's move
 * count, saves through the GameManager on the same object and zooms in to reveal the completion
 * UI. BackToMenu zooms out, loads the level selection scene and then zooms back in from a 180°
 * field of view. Level scenes set lvlIndex so that Start spawns the UI; with it empty, CompleteUI
 * stays null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class LevelManager : MonoBehaviour
{
    private int overworldIndex = 0;

    [SerializeField]
    private int NormalFoV;

    #region Level management
    /// <summary>
    /// Two-digit world and level string handed to GameManager.CompletedLevel, e.g. "23".
    /// </summary>
    [SerializeField]
    private string lvlIndex;
    [SerializeField]
    private int minNumberOfMoves;

    #region UI variables
    [SerializeField]
    private GameObject UI;
    private GameObject CompleteUI;
    [SerializeField]
    private bool hiddenEmoji;
    #endregion
    private bool complete;
    #endregion

    private int worldToUnlock;
    [SerializeField]
    private Text[] AdvertisementText;

    // Start is called before the first frame update
    void Start()
    {
        if(lvlIndex != string.Empty)
        {
            CompleteUI = Instantiate(UI, transform.position, transform.rotation).transform.Find("Completed Level UI").gameObject;
        }
    }

    public void CompletedLevel()
    {
        // One star for finishing, two when the move count is at most minNumberOfMoves; with a
        // minimum of 6, 6 moves give 2 and 7 give 1.
        int stars = 1;
        if(FindObjectOfType<Player>().GetMoves() <= minNumberOfMoves)
        {
            stars = 2;
        }
        GetComponent<GameManager>().CompletedLevel(lvlIndex, stars);
        complete = true;

        StartCoroutine(LevelCompleteZoom());
    }

    public void BackToMenu()
    {
        // Skipped after completion, when Goal has already destroyed the Player component.
        if (!complete)
        {
            FindObjectOfType<Player>().Stop();
        }
        StartCoroutine(BackToMenuZoom());
    }

    public void StartLevel(string levelSceneName)
    {
        FindObjectOfType<MenuManager>().StartingPuzzle();
        SpawnLevel(levelSceneName);
    }

    #region Sets
    public void SpawnLevel(string levelName = "")
    {
        if (levelName == string.Empty)
        {
            SceneManager.LoadScene("Level Selection");
        }
        else
        {
            SceneManager.LoadScene(levelName);
        }
    }

    #endregion

    private IEnumerator LevelCompleteZoom()
    {
        Camera camera = Camera.main;

        float FoV = camera.fieldOfView;
        // Narrows by 0.5 per physics step and clamps at 30, so starting from 60 takes 60 steps
        // before the UI appears.
        while(FoV > 30)
        {
            FoV -= 0.5f;
            if(FoV < 30)
            {
                FoV = 30;
            }
            camera.fieldOfView = FoV;
            yield return new WaitForFixedUpdate();
        }

        CompleteUI.SetActive(true);
        if (hiddenEmoji)
        {
            yield return new WaitForSeconds(0.2f);

                // Finds the "hiddenEmoji" child of the completion UI and fades its alpha from 0 to
                // 1 over about one second of frame time.
                Image emoji = CompleteUI.transform.Find("hiddenEmoji").GetComponent<Image>();
                float t = 0;
                emoji.color = new Color(1, 1, 1, t);
                emoji.gameObject.SetActive(true);

                while(t < 1)
                {
                    t += Time.deltaTime;
                    emoji.color = new Color(1, 1, 1, t);
                    yield return new WaitForEndOfFrame();
                }
            
        }
    }


    private IEnumerator BackToMenuZoom(string levelName = "")
    {
        // BackToMenu passes no name, so from there the half-second pause, the level selection load
        // and LevelStartZoom all run; a name would load that scene with no zoom in.
        if(levelName == string.Empty)
        {
            yield return new WaitForSeconds(0.5f);
        }

        Camera camera = Camera.main;

        float FoV = camera.fieldOfView;
        // Narrows by 2.5 per physics step down to 1, e.g. 24 steps from 60.
        while (FoV > 1)
        {
            FoV -= 2.5f;
            if (FoV < 1)
            {
                FoV = 1;
            }
            camera.fieldOfView = FoV;
            yield return new WaitForFixedUpdate();
        }

        SpawnLevel(levelName);
        if(levelName == string.Empty)
        {
            StartCoroutine(LevelStartZoom());
        }

    }

    public IEnumerator LevelStartZoom()
    {
        yield return new WaitForSeconds(0.02f);

        Camera camera = Camera.main;

        // Starts fully wide and subtracts FoV^0.3 each physics step, about 4.75 on the first step
        // (180 → 175.25); steps shrink as it narrows, and the loop ends on the first value at or
        // below NormalFoV.
        float FoV = 180;

        while (FoV > NormalFoV)
        {
            FoV -= Mathf.Pow(FoV, 0.3f);
            camera.fieldOfView = FoV;
            yield return new WaitForFixedUpdate();
        }
    }

    public void UnlockWorld(int world)
    {
        Debug.Log("Unlock Button Pressed!");

        // Kept for the ad callback; the same number indexes unlockedWorlds from 0 in GameManager,
        // while AdvertisementText uses world - 1, so world 1 writes to the first text.
        worldToUnlock = world;
        ShowOptions options = new ShowOptions
        {
            resultCallback = AdCallbackhandler
        };

        if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            AdvertisementText[world - 1].text = "Whoops! Looks like you don't have an internet connection";
        }
    }

    void AdCallbackhandler(ShowResult result)
    {
        // Only a fully watched ad unlocks the world; skipped or failed results change nothing.
        switch (result)
        {
            case ShowResult.Finished:
                GetComponent<GameManager>().UnlockedWorld(worldToUnlock);
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }
}
