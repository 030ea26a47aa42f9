/*
 * Splash screen: narrows the main camera's field of view by 0.01 each physics step, never below
 * 30, until play time passes startDelay, then fades startImage out and loads the Level Selection
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartGame : MonoBehaviour
{
    private Camera cam;
    private float FoV;
    private bool startingGame = false;
    [SerializeField] private Image startImage;
    [SerializeField] private float startDelay = 3.0f;

    private void Start()
    {
        cam = Camera.main;
        FoV = cam.fieldOfView;
    }

    private void FixedUpdate()
    {
        if (Time.time > startDelay && !startingGame)
        {
            startingGame = true;
            StartCoroutine(FadeOut());
        }
        else if (!startingGame)
        {
            SlowZoom();
        }
    }

    void SlowZoom()
    {
        FoV -= 0.01f;
        if (FoV < 30)
        {
            FoV = 30;
        }

        cam.fieldOfView = FoV;
    }

    System.Collections.IEnumerator FadeOut()
    {
        float a = 1;
        while (a > 0)
        {
            // Alpha drops by one physics step each step, so the fade lasts about one second.
            a -= Time.fixedDeltaTime;
            startImage.color = new Color(1, 1, 1, a);
            yield return new WaitForFixedUpdate();
        }
        SceneManager.LoadScene("Level Selection");
    }
}
