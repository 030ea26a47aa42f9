/*
 * Turns keyboard and touch input into one-cell moves and world swaps for the player, using the
 * grid stepping it inherits. Update only records the latest request in the move, jump, x, z and
 * face fields. FixedUpdate acts on that request once the player is not falling or sliding and the
 * world manager reports nothing moving, then starts the cooldowns in moveTime and jumpTime. A
 * Deadly collision or a fast fall only sets a flag, and the death is carried out after landing.
 * SetManagers must run before the first accepted move or swap, because both use the managers it
 * stores.
 */
using UnityEngine;

public class Player : Pushable
{
    [SerializeField] private bool noSwaping = false;
    /// <summary>
    /// These hold the Time.time values before which the next move or swap is refused.
    /// </summary>
    private float moveTime = 0.0f, jumpTime = 0.0f;
    private bool die = false, jump = false, move = false, pushing = false, stop = false;
    private int x = 0, z = 0, moves = 0;
    private float moveDelay = 0.85f, jumpDelay = 0.9f;
    /// <summary>
    /// This is the minimum swipe length in screen pixels; any touch that moves less counts as a
    /// tap.
    /// </summary>
    private float swipeDis = 50;
    private string face = "idle";
    WorldManager wm;
    GameManager gm;
    CharacterFaces faces;
    Vector3 pressPos;
    Vector3 releasePos;
    [SerializeField] private ParticleSystem walkDust;

    void Start()
    {
        // Moves are blocked for the first second, while swaps open 0.2 s earlier because Movement
        // compares them against moveTime - 0.2.
        moveTime = Time.time + 1;
        body = GetComponent<Rigidbody>();
        faces = GetComponent<CharacterFaces>();
    }

    void Update()
    {
        MobileInput();
        CheckInput();
    }

    private void FixedUpdate()
    {
        Movement();
        CheckVelocity();
        BelowWorld();
    }

    void Movement()
    {
        if (!die && !stop)
        {
            if (!noSwaping)
            {
                // A swap may start 0.2 s before the move cooldown ends, but it must also wait out
                // its own 0.9 s jumpTime. The jump flag stays set while these checks fail, so a
                // pending swap fires as soon as they pass.
                if (jump && !falling && !pushed && Time.time > (moveTime - 0.2f) && Time.time > jumpTime && !wm.SomethingMoving())
                {
                    jump = false;
                    moveTime = Time.time + moveDelay;
                    jumpTime = Time.time + jumpDelay;
                    wm.SwapWorld(body);
                    moves += 1;
                    gm.AddToTotalMoves();
                }
            }
            if (move && !falling && !pushed && !wm.SomethingMoving() && Time.time > moveTime)
            {
                // The request is cleared before TryMove runs, so a blocked move is dropped rather
                // than retried.
                move = false;
                if (TryMove(x, z, out pushing))
                {
                    walkDust.Play();
                    moveTime = Time.time + moveDelay;
                    StartCoroutine(Move(x, z));
                    StartCoroutine(wm.WakeUp(moveSec));
                    if (pushing)
                    {
                        // The pushing face is held for 0.75 s, just short of the 0.85 s cooldown.
                        faces.SetFace(face, moveDelay - 0.1f);
                    }
                    else
                    {
                        faces.SetFace("idle", 0);
                    }
                    moves += 1;
                    gm.AddToTotalMoves();
                }
            }
        }
    }

    void CheckInput()
    {
        // Each pressed direction overwrites the one before it, so when several arrive in one frame
        // the later check wins. Up and Down reuse the right and left pushing faces.
        if (Input.GetButtonDown("Right"))
        {
            move = true;
            face = "pushingRight";
            x = 1;
            z = 0;
        }
        if (Input.GetButtonDown("Left"))
        {
            move = true;
            face = "pushingLeft";
            x = -1;
            z = 0;
        }
        if (Input.GetButtonDown("Up"))
        {
            move = true;
            face = "pushingRight";
            x = 0;
            z = 1;
        }
        if (Input.GetButtonDown("Down"))
        {
            move = true;
            face = "pushingLeft";
            x = 0;
            z = -1;
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            jump = true;
        }
    }

    void MobileInput()
    {
        //mobile input
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                pressPos = Input.GetTouch(0).position;
            }
        }
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                releasePos = Input.GetTouch(0).position;

                float xSwipe, ySwipe, swipe;
                // The differences are press minus release, so the signs are inverted: a press at x
                // 100 released at x 300 gives -200, which is past -50 and maps to x = 1.
                xSwipe = pressPos.x - releasePos.x;
                ySwipe = pressPos.y - releasePos.y;

                if (Mathf.Abs(xSwipe) > Mathf.Abs(ySwipe))
                {
                    swipe = xSwipe;
                }
                else
                {
                    swipe = ySwipe;
                }

                if (swipe > swipeDis || swipe < -swipeDis)
                {
                    if (swipe == xSwipe)
                    {
                        if (swipe < 0)
                        {
                            move = true;
                            face = "pushingRight";
                            x = 1;
                            z = 0;
                        }
                        else
                        {
                            move = true;
                            face = "pushingLeft";
                            x = -1;
                            z = 0;
                        }
                    }
                    else if (swipe == ySwipe)
                    {
                        if (swipe < 0)
                        {
                            move = true;
                            face = "pushingRight";
                            x = 0;
                            z = 1;
                        }
                        else
                        {
                            move = true;
                            face = "pushingLeft";
                            x = 0;
                            z = -1;
                        }
                    }
                }
                else
                {
                    // A touch that moves 50 pixels or less is a tap and requests a swap.
                    jump = true;
                }
            }
        }
    }

    void CheckVelocity()
    {
        if (body.velocity.y < -0.2f)
        {
            falling = true;
            faces.SetFace("falling", 0);
        }
        else
        {
            if (falling)
            {
                falling = false;
                faces.SetFace("landing", 0.5f);
            }
            // Death is acted on only once the body has stopped falling and is not sliding, so a
            // fatal fall plays out before the dead face, camera detach and restart.
            if (die && !falling && !pushed)
            {
                faces.SetFace("dead", 0);
                // The camera is unparented so it is not destroyed with this object 0.4 s later.
                Camera.main.transform.SetParent(null);
                Destroy(gameObject, 0.4f);
                gm.RestartGame(1);
            }
        }

        // A downward speed above 4 marks the fall as fatal, and the branch above carries it out
        // after landing.
        if (body.velocity.y < -4)
        {
            die = true;
        }
    }

    void BelowWorld()
    {
        if (transform.position.y < -0.01f)
        {
            Camera.main.transform.SetParent(null);
            gm.RestartGame(1.5f);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<Item>())
        {
            Item item = other.gameObject.GetComponent<Item>();
            // This passes the time left on the move cooldown minus 0.1 s. For example, if the
            // trigger fires 0.3 s into a 0.85 s cooldown, the value is 0.45.
            item.Collect(moveTime - Time.time - 0.1f);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Deadly")
        {
            die = true;
        }
    }

    public void Die()
    {
        faces.SetFace("dead", 0);
        die = true;
        body.constraints = RigidbodyConstraints.FreezeAll;
        GetComponent<BoxCollider>().enabled = false;
    }

    public void SetManagers(WorldManager worldManager, GameManager gameManager)
    {
        wm = worldManager;
        gm = gameManager;
    }

    public bool Dead()
    {
        return die;
    }

    public void SetMoving(bool b)
    {
        // Setting this to true blocks moves and swaps, since Movement requires pushed to be false.
        pushed = b;
    }

    public int GetMoves()
    {
        return moves;
    }

    public void Stop()
    {
        stop = true;
    }
}
