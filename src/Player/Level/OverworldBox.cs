/*
 * An overworld entry box: a living, still player inside its trigger makes it enterable, and Update
 * then draws the player in and starts the named level through LevelManager.StartLevel. It follows
 * the same distance steps as Goal but does not stop the player or change its face. Entry is gated
 * by the open flag, which stays false until SetItems runs and then follows the same item count as
 * Goal.
 */
using UnityEngine;

public class OverworldBox : MonoBehaviour
{

    [SerializeField]
    private string levelName;


    private int itemsNeeded, curItems;
    private bool open;
    private bool canEnter;
    float time;
    private Transform player;

    [SerializeField]
    private bool upsideDown;

    private void Update()
    {

        if (canEnter)
        {
            // The cached transform becomes null if the player's object is destroyed, which
            // abandons the entry.
            if (player == null)
            {
                canEnter = false;
                return;
            }

            float dist = Vector3.Distance(transform.position, player.position);

            if (dist < 0.95f)
            {
                if (!upsideDown)
                {
                    GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
                }

                // Under 0.05 the player is parented and frozen, its Player component removed, the
                // box limited to vertical motion, and the level scene loaded.
                if (dist < 0.05f)
                {
                    player.parent = transform;
                    player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
                    Destroy(player.GetComponent<Player>());
                    GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
                    canEnter = false;
                    EnterLevel();
                }
            }
        }
    }

    public void Collected()
    {
        curItems++;
        if (curItems == itemsNeeded)
        {
            open = true;
        }
    }

    public void SetItems(int amount)
    {
        itemsNeeded = amount;
        if (itemsNeeded == 0)
        {
            open = true;
        }
    }

    private void EnterLevel()
    {
        FindObjectOfType<LevelManager>().StartLevel(levelName);
    }

    private void OnTriggerStay(Collider other)
    {
        if (open)
        {
            if (other.tag == "Player")
            {
                Player p = other.GetComponent<Player>();
                player = p.transform;
                // Unlike Goal, there is no enter callback and the box's own movement is not
                // checked; a dead or moving player cancels entry and restores the Default layer.
                if (!p.Dead() && !p.IsMoving() && !canEnter)
                {
                    gameObject.layer = 9;
                    canEnter = true;
                }
                else if (p.Dead() || p.IsMoving())
                {
                    gameObject.layer = LayerMask.NameToLayer("Default");
                    canEnter = false;
                }
            }
        }
    }
}
