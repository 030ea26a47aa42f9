/*
 * Keeps two sets of pushable rigidbodies, one per world, and lets only the current world's set
 * move. SetBodies fills a two-row table, freezes every body, and schedules LoadWorldOne to release
 * row 0. SwapWorld freezes the old row, schedules the new row's release, and flickers the player
 * 100 units along x, killing them if a non-item pushable occupies the target. While anything is
 * pushed, Update snaps the current row's resting bodies to whole coordinates. SomethingMoving and
 * SomethingPushed scan the current row and drop bodies that have fallen below y -0.05; SetBodies
 * must run first, since these methods index the table it builds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldManager : MonoBehaviour
{
    /// <summary>
    /// Row index into bodies, either 0 or 1; it selects which world the per-frame checks and
    /// snapping act on.
    /// </summary>
    private int curWorld;
    private CameraManager cm;
    private Player player;
    private bool playing;
    /// <summary>
    /// Time spent with something pushed; snapping in Update only starts once it passes
    /// antiFallToEarlyThing.
    /// </summary>
    private float antiTime;
    private float antiFallToEarlyThing = 0.4f;
    /// <summary>
    /// Row 0 holds world one and row 1 world two; both rows take the longer list's length, so the
    /// shorter row ends in nulls.
    /// </summary>
    private Rigidbody[,] bodies;

    private void Start()
    {
        player = FindObjectOfType<Player>();
    }

    private void Update()
    {
        if(playing && SomethingPushed())
        {
            antiTime += Time.deltaTime;

            if(antiTime > antiFallToEarlyThing)
            {
                for(int i = 0; i < bodies.GetLength(1); i++)
                {
                    var body = bodies[curWorld, i];
                    if(body != null)
                    {
                        if(!body.GetComponent<Pushable>().IsPushed())
                        {
                            // Only bodies that are resting or rising, not falling faster than 0.2,
                            // are snapped, so a falling block is not pulled back up.
                            if(body.velocity.y > -0.2f)
                            {
                                body.velocity = Vector3.zero;
                                var pos = body.transform.position;
                                // Adding 0.5 away from zero and then truncating rounds half away
                                // from zero: 2.6 becomes 3.1 and then 3, -2.6 becomes -3, and 2.4
                                // becomes 2.
                                if(pos.x < 0) pos.x -= 0.5f;
                                else pos.x += 0.5f;
                                if(pos.y < 0) pos.y -= 0.5f;
                                else pos.y += 0.5f;
                                if(pos.z < 0) pos.z -= 0.5f;
                                else pos.z += 0.5f;
                                var posInt = new Vector3((int)pos.x, (int)pos.y, (int)pos.z);
                                body.transform.position = posInt;
                            }                
                        }
                    }
                }
                // Snapping repeats every frame from 0.4 s until the timer passes 0.7 s, then the
                // cycle restarts from zero while pushing continues.
                if(antiTime > 0.7f) antiTime = 0f;
            }
        }
        else antiTime = 0f;
    }

    public void SetBodies(Rigidbody[] bodiesOne, Rigidbody[] bodiesTwo)
    {
        playing = true;
        curWorld = 0;

        int max;
        if(bodiesOne.Length > bodiesTwo.Length) max = bodiesOne.Length;
        else max = bodiesTwo.Length;

        bodies = new Rigidbody[2, max];
        for(int i = 0; i < bodiesOne.Length; i++)
        {
            bodies[0, i] = bodiesOne[i];
        }
        for(int i = 0; i < bodiesTwo.Length; i++)
        {
            bodies[1, i] = bodiesTwo[i];
        }

        for(int i = 0; i < max; i++)
        {
            if(bodies[0, i] != null)
            {
                // All bodies start fully frozen; neither world moves until a load call relaxes its
                // constraints.
                bodies[0, i].constraints = RigidbodyConstraints.FreezeAll;
            }

            if(bodies[1, i] != null)
            {
                bodies[1, i].constraints = RigidbodyConstraints.FreezeAll;
            }

            // LoadWorldOne acts only if curWorld is still 0 when it fires 0.7 s later.
            Invoke("LoadWorldOne", 0.7f);
        }
    }


    public void SwapWorld(Rigidbody playerBody)
    {
        // The player stays fully frozen during the warp; Warp restores its constraints unless the
        // player dies.
        playerBody.constraints = RigidbodyConstraints.FreezeAll;
        Vector3 start = playerBody.transform.position, end;
        Color startColor, endColor;

        if(curWorld == 0)
        {
            startColor = new Color(0f, 0.1f, 0f);
            endColor = new Color(0.1f, 0f, 0f);

            curWorld = 1;
            // The worlds sit 100 units apart on x, so world two is reached by moving right and
            // world one by moving left.
            end = playerBody.transform.position + (Vector3.right * 100f);
            // The new world is released after 1 s; LoadWorldTwo checks curWorld, so a swap back
            // before then leaves it frozen.
            Invoke("LoadWorldTwo", 1f);
            UnloadWorldOne();
        }
        else
        {
            startColor = new Color(0.1f, 0f, 0f);
            endColor = new Color(0f, 0.1f, 0f);

            curWorld = 0;
            end = playerBody.transform.position + (Vector3.left * 100f);
            Invoke("LoadWorldOne", 1f);
            UnloadWorldTwo();
        }

        if(IntoWall(end))
        {
            StartCoroutine(Warp(playerBody, start, end, startColor, endColor, true));
        }
        else StartCoroutine(Warp(playerBody, start, end, startColor, endColor));
    }

    private IEnumerator Warp(Rigidbody playerBody, Vector3 start, Vector3 end, Color startColor, Color endColor, bool die = false)
    {
        var player = playerBody.GetComponent<Player>();
        player.SetMoving(true);

        if(die) 
        {
            player.Die();
        }

        // Positions alternate end, start, end, start, end, so the player finishes at end; waits
        // are 0.1, 0.1025, 0.11, 0.1225 and 0.14 s, about 0.575 s in total.
        for(int i = 0; i < 5; i++)
        {
            if(i % 2 == 0)
            {
                playerBody.transform.position = end;
            }
            else 
            {
                playerBody.transform.position = start;
            }

            yield return new WaitForSeconds(0.1f + Mathf.Pow(0.05f * i, 2));
        }

        player.SetMoving(false);

        // Only vertical movement is left free; a dying player keeps the FreezeAll set by
        // SwapWorld.
        if(!die) playerBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
    }

    private bool IntoWall(Vector3 position)
    {
        // Half-extents of 0.3 give a 0.6-unit box at the target point, oriented by this manager's
        // rotation.
        var cols = Physics.OverlapBox(position, Vector3.one * 0.3f, transform.rotation);
        for(int i = 0; i < cols.Length; i++)
        {
            var push = cols[i].transform.GetComponent<Pushable>();
            if(push != null)
            {
                // The first pushable found decides the result: an item is collected at once and
                // does not block, while any other pushable means the target is solid.
                var item = cols[i].transform.GetComponent<Item>();
                if(item != null) 
                {
                    item.Collect(0f);
                    return false;
                }
                return true;
            }
        }
        return false;
    }

    private void LoadWorldOne()
    {
        if(curWorld == 0)
        {
            for(int i = 0; i < bodies.GetLength(1); i++)
            {
                if(bodies[0, i] != null)
                {
                    // Bodies whose Pushable reports moving keep their frozen constraints; the rest
                    // are limited to vertical motion and woken so gravity applies again.
                    if(!bodies[0, i].GetComponent<Pushable>().IsMoving())
                    {
                        bodies[0, i].constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
                        bodies[0, i].WakeUp();
                    }
                }
            }
        }
    }

    private void LoadWorldTwo()
    {
        if(curWorld == 1)
        {
            for(int i = 0; i < bodies.GetLength(1); i++)
            {
                if(bodies[1, i] != null)
                {
                    if(!bodies[1, i].GetComponent<Pushable>().IsMoving())
                    {
                        bodies[1, i].constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
                        bodies[1, i].WakeUp();
                    }
                }
            }
        }
    }

    private void UnloadWorldOne()
    {
        // Freezing the whole row stops the world being left from reacting while the other is
        // active.
        for(int i = 0; i < bodies.GetLength(1); i++)
        {
            if(bodies[0, i] != null)
            {
                bodies[0, i].constraints = RigidbodyConstraints.FreezeAll;
            }
        }
    }

    private void UnloadWorldTwo()
    {
        for(int i = 0; i < bodies.GetLength(1); i++)
        {
            if(bodies[1, i] != null)
            {
                bodies[1, i].constraints = RigidbodyConstraints.FreezeAll;
            }
        }
    }

    /// <summary>
    /// A coroutine, so callers must start it with StartCoroutine; it wakes only the current world's
    /// bodies after the delay.
    /// </summary>
    public IEnumerator WakeUp(float delay)
    {
        yield return new WaitForSeconds(delay);

        if(curWorld == 0)
        {
            for(int i = 0; i < bodies.GetLength(1); i++)
            {
                if(bodies[0, i] != null)
                {
                    bodies[0, i].WakeUp();
                }
            }
        }
        else
        {
            for(int i = 0; i < bodies.GetLength(1); i++)
            {
                if(bodies[1, i] != null)
                {
                    bodies[1, i].WakeUp();
                }
            }
        }
    }

    public bool SomethingMoving()
    {
        for(int i = 0; i < bodies.GetLength(1); i++)
        {
            var body = bodies[curWorld, i];
            if(body != null)
            {
                // A body below -0.05 has fallen out of play and is removed from the table, so
                // later scans skip it.
                if(body.transform.position.y < -0.05f) {
                    bodies[curWorld, i] = null;
                }
                else if(body.GetComponent<Pushable>().IsMoving()) 
                {
                    // Returns at the first moving body, so later entries in the row are not
                    // checked for falling on this call.
                    return true;
                }
            }
        }
        return false;
    }

    public bool SomethingPushed()
    {
        // The player's own push is checked first, before any scan of the current row.
        if(player != null && player.IsPushed())
        {
            return true;
        }
        for(int i = 0; i < bodies.GetLength(1); i++)
        {
            var body = bodies[curWorld, i];
            if(body != null)
            {
                if(body.transform.position.y < -0.05f) {
                    bodies[curWorld, i] = null;
                }
                else if(body.GetComponent<Pushable>().IsPushed()) 
                {
                    return true;
                }
            }
        }
        return false;
    }
}
