/*
 * Sends a UI click to BackToMenu on the GameController's LevelManager.
 */
using UnityEngine;

public class UIButtonScript : MonoBehaviour
{
    public void BackToMenu()
    {
        GameObject.FindGameObjectWithTag("GameController").GetComponent<LevelManager>().BackToMenu();
    }
}
