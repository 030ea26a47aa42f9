/*
 * An exit box that opens once its required items are collected and, when the player stops next to
 * it, draws the player in and finishes the level. Items call Collected and set-up code calls
 * SetItems. The trigger callbacks decide whether entry may start, switching the box to layer 9 and
 * setting the in-front flag that IsInfrontOf exposes. FixedUpdate then tracks the distance,
 * stopping the player, freezing the box and finally parenting the player, showing the goal face,
 * removing the Player component and reporting completion to LevelManager.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
    /// <summary>
    /// The box opens only when curItems equals itemsNeeded exactly; collections beyond that leave
    /// it open.
    /// </summary>
    private int itemsNeeded, curItems;
    private bool open;
    private bool canEnter;

    private Transform playerTrans;
    private Player player;

    [SerializeField]
    private bool upsideDown;
    private bool infront;


    public bool IsInfrontOf()
    {
        return infront;
    }

    private void FixedUpdate()
    {
        if (canEnter && playerTrans != null)
        {
            float dist = Vector3.Distance(transform.position, playerTrans.position);

            // Beyond 1.2 units the entry is cancelled and the box returns to the Default layer.
            if (dist > 1.2f)
            {
                infront = false;
                gameObject.layer = LayerMask.NameToLayer("Default");
                canEnter = false;
            }
            else
            {
                if(playerTrans == null)
                {
                    canEnter = false;
                    return;
                }

                // The thresholds nest: under 0.5 the player is stopped, under 0.95 the box is
                // frozen unless upsideDown, under 0.05 the player enters; at 0.3 the first two
                // happen but not entry.
                if (dist < 0.5f)
                {
                    playerTrans.GetComponent<Player>().Stop();
                }

                if (dist < 0.95f)
                {
                    if (!upsideDown)
                    {
                        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
                    }

                    if (dist < 0.05f)
                    {
                        // A dead player is not taken in and canEnter stays set, so the check
                        // repeats every physics step.
                        if (!player.Dead())
                        {
                            playerTrans.parent = transform;
                            playerTrans.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
                            playerTrans.GetComponent<CharacterFaces>().SetFace("goal");
                            Destroy(playerTrans.GetComponent<Player>());
                            // After entry the box can move only vertically, carrying the parented
                            // player with it.
                            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
                            canEnter = false;
                            CompletedLevel();
                        }
                    }
                }
            }
        }
    }

    public void Collected()
    {
        curItems++;
        if(curItems == itemsNeeded)
        {
            open = true;
        }
    }

    public void SetItems(int amount)
    {
        itemsNeeded = amount;
        // A goal needing no items is open at once.
        if (itemsNeeded == 0)
        {
            open = true;
        }
    }

    private void CompletedLevel()
    {
        FindObjectOfType<LevelManager>().CompletedLevel();
    }


    private void OnTriggerEnter(Collider other)
    {
        if (open)
        {
            if(other.tag == "Player")
            {
                player = other.GetComponent<Player>();
                playerTrans = player.transform;
                // Entry needs a still player and no entry under way; an upside-down box may start
                // entry even while it is being pushed. In the else branch && binds tighter, so it
                // reads: player moving, or box moving while not upside down.
                if ((!player.IsMoving() && !canEnter && !GetComponent<Pushable>().IsMoving()) || (!player.IsMoving() && !canEnter && upsideDown))
                {
                    infront = true;
                    gameObject.layer = 9;
                    canEnter = true;
                }
                else if (player.IsMoving() || GetComponent<Pushable>().IsMoving() && !upsideDown)
                {
                    infront = false;
                    gameObject.layer = LayerMask.NameToLayer("Default");
                    canEnter = false;
                }
            }   
        }
    }

    /// <summary>
    /// Repeats the enter checks every physics step, so a player that comes to rest inside the
    /// trigger can still start entry.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (open)
        {
            if (other.tag == "Player")
            {
                player = other.GetComponent<Player>();
                playerTrans = player.transform;
                if ((!player.IsMoving() && !canEnter && !GetComponent<Pushable>().IsMoving()) || (!player.IsMoving() && !canEnter && upsideDown))
                {
                    infront = true;
                    gameObject.layer = 9;
                    canEnter = true;
                }
                else if(player.IsMoving() || GetComponent<Pushable>().IsMoving() && !upsideDown)
                {
                    infront = false;
                    gameObject.layer = LayerMask.NameToLayer("Default");
                    canEnter = false;
                }
            }
        }
    }

}
