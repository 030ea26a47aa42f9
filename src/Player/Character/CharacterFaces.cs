/*
 * Shows the character's facial expression by swapping the material on the first child Renderer.
 * Update counts seconds while the idle flag is set, switching to the moreIdle face after 2 s and
 * the sleeping face after 10 s. SetFace picks a face by string, resets that timer and can schedule
 * BackToIdle to restore the idle face. Once "dead" has been set, every later SetFace and
 * BackToIdle call does nothing. characterRend is assigned in Start, so SetFace must not run before
 * it.
 */
using UnityEngine;

public class CharacterFaces : MonoBehaviour
{
    [SerializeField]
    private Material idle, moreIdle, sleeping,
        falling, pushingLeft, pushingRight,
        landing, goal, dead;

    private Renderer characterRend;

    private float idleTime;
    private bool isIdle = true;

    private bool isDead;

    // Start is called before the first frame update
    void Start()
    {
        characterRend = GetComponentInChildren<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isIdle)
        {
            idleTime += Time.deltaTime;
        }

        // Both checks run every frame, so past 10 s the first assigns moreIdle and the second
        // replaces it with sleeping in the same frame.
        if (idleTime > 2)
        {
            characterRend.material = moreIdle;
        }
        if (idleTime > 10)
        {
            characterRend.material = sleeping;
        }
    }

    public void SetFace(string face, float duration = 0)
    {
        if (!isDead)
        {
            switch (face)
            {
                case "idle":
                    characterRend.material = idle;
                    break;
                case "moreIdle":
                    characterRend.material = moreIdle;
                    break;
                case "falling":
                    characterRend.material = falling;
                    break;
                case "pushingLeft":
                    characterRend.material = pushingLeft;
                    break;
                case "pushingRight":
                    characterRend.material = pushingRight;
                    break;
                case "landing":
                    characterRend.material = landing;
                    break;
                case "goal":
                    characterRend.material = goal;
                    break;
                case "dead":
                    characterRend.material = dead;
                    isDead = true;
                    break;
            }

            // Any face other than "idle" stops the idle timer until BackToIdle sets the flag
            // again; an unknown string changes no material but still does this.
            if (face != "idle")
            {
                isIdle = false;
            }
            idleTime = 0;

            // With the default duration of 0, no return is scheduled and the face stays until the
            // next call; each call with a duration schedules its own BackToIdle.
            if (duration > 0)
            {
                Invoke("BackToIdle", duration);
            }
        }
    }

    private void BackToIdle()
    {
        // Re-checked because a BackToIdle scheduled earlier can fire after the dead face has been
        // set.
        if (!isDead)
        {
            isIdle = true;
            idleTime = 0;
            characterRend.material = idle;
        }
    }

}
