/*
 * Moves objects on a one-unit grid. A mover calls TryMove to check the next cell, where it may
 * collect an item, enter a goal or Push the blocker ahead, and each accepted step runs the Move
 * coroutine. Cells are probed with Physics.OverlapBox at a 0.4 half-extent, so only colliders
 * reaching into the inner 0.8 of the target cell count. While a step slides, pushed is true and
 * all constraints are frozen, and UnFreeze later restores vertical motion so the object can fall.
 * Together, falling and pushed make up IsMoving and block new steps.
 */
using UnityEngine;

public class Pushable : MonoBehaviour
{
    /// <summary>
    /// These are the offsets of extra cells the object occupies; when any are set, Push checks each
    /// shifted cell instead of the single neighbour.
    /// </summary>
    [SerializeField] Vector3[] multiPositions;
    [SerializeField] protected bool cantBePushed = false;
    protected bool falling = false;
    protected bool pushed = false;
    protected Rigidbody body;
    protected float moveSec = 0.6f;

    private void Start()
    {
        body = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        if (body.velocity.y < -0.2f)
        {
            falling = true;
        }
        else if (falling)
        {
            falling = false;
        }

        // Objects below -150 that are not tagged Player or Goal are destroyed, while Player and
        // Goal objects are halted there with gravity off.
        if(tag != "Player" && tag != "Goal")
        {
            if (body.transform.position.y < -150)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            if (body.transform.position.y < -150)
            {
                body.useGravity = false;
                body.velocity = new Vector3(0, 0, 0);
            }
        }
    }

    public bool Push(int x, int z)
    {
        if (!falling && !pushed && !cantBePushed)
        {
            if (multiPositions.Length > 0)
            {
                if (MultiPush(x, z))
                {
                    return true;
                }
                return false;
            }
            // Only the first overlapping collider is inspected. A non-Pushable there does not
            // block. An Item is pushed along, or destroyed if it cannot move, and this object
            // moves either way. Any other Pushable blocks, so pushes do not chain.
            Collider[] hitColliders = Physics.OverlapBox(transform.position + new Vector3(x, 0, z), Vector3.one * 0.4f, transform.rotation);
            if (hitColliders.Length > 0)
            {
                Pushable p = hitColliders[0].transform.GetComponent<Pushable>();
                if (p != null)
                {
                    Item i = hitColliders[0].transform.GetComponent<Item>();
                    if (i != null)
                    {
                        if (!p.Push(x, z))
                        {
                            Destroy(i.gameObject);
                        }
                        StartCoroutine(Move(x, z));
                        return true;
                    }
                    return false;
                }
                else
                {
                    StartCoroutine(Move(x, z));
                    return true;
                }
            }
            else
            {
                StartCoroutine(Move(x, z));
                return true;
            }
        }
        return false;
    }

    protected bool TryMove(int x, int z, out bool pushing)
    {
        pushing = false;
        if (!falling && !pushed)
        {
            Collider[] hitColliders;
            // The player probes only the Default layer, so colliders on other layers never affect
            // its steps.
            if (this is Player)
            {
                hitColliders = Physics.OverlapBox(transform.position + new Vector3(x, 0, z), Vector3.one * 0.4f, transform.rotation, LayerMask.GetMask("Default"));
            }
            else
            {
                hitColliders = Physics.OverlapBox(transform.position + new Vector3(x, 0, z), Vector3.one * 0.4f, transform.rotation);
            }
            
            if (hitColliders.Length > 0)
            {
                // Colliders that are not Pushable are skipped, the first Pushable found decides
                // the result, and a cell with none is free.
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    Pushable p = hitColliders[i].transform.GetComponent<Pushable>();
                    if (p != null)
                    {
                        Item collectable = hitColliders[i].transform.GetComponent<Item>();
                        if (collectable != null)
                        {
                            collectable.Collect(0);
                            return true;
                        }
                        else
                        {
                            Goal goal = hitColliders[i].GetComponent<Goal>();
                            if (goal != null)
                            {
                                // When goal.IsInfrontOf() is true and neither object is moving,
                                // the step goes ahead without pushing; otherwise the goal is
                                // pushed like any other block.
                                if (goal.IsInfrontOf() && !p.IsMoving() && !falling && !pushed)
                                {
                                    return true;
                                }
                                else if (p.Push(x, z))
                                {
                                    pushing = true;
                                    return true;
                                }
                                return false;
                            }
                            else if (p.Push(x, z))
                            {
                                pushing = true;
                                return true;
                            }
                            return false;
                        }
                    }
                }
                return true;
            }
            return true;
        }
        return false;
    }

    protected System.Collections.IEnumerator Move(int x, int z)
    {
        body.constraints = RigidbodyConstraints.FreezeAll;
        pushed = true;

        Vector3 endPosition = transform.position + new Vector3(x, 0, z);

        float distance = Vector3.Distance(transform.position, endPosition);
        float distanceMoved = 0f;

        // The object advances Time.deltaTime / moveSec per frame, so a one-unit step takes about
        // moveSec (0.6 s). The final assignment below snaps it exactly onto the target cell.
        while (distanceMoved < distance)
        {
            transform.position = Vector3.MoveTowards(transform.position, endPosition, Time.deltaTime / moveSec);
            distanceMoved += Time.deltaTime / moveSec;
            yield return new WaitForEndOfFrame();
        }

        transform.position = endPosition;
        // pushed stays true for 0.1 s after arrival. UnFreeze is called by name, so renaming it
        // breaks this call.
        Invoke("UnFreeze", 0.1f);
    }

    void UnFreeze()
    {
        // Only Y movement is released, which lets the object fall while staying in its grid
        // column.
        body.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        pushed = false;
    }

    public bool IsMoving()
    {
        if (falling || pushed)
        {
            return true;
        }
        return false;
    }

    public bool IsPushed()
    {
        return pushed;
    }

    bool MultiPush(int x, int z)
    {
        for (int i = 0; i < multiPositions.Length; i++)
        {
            Collider[] hitColliders = Physics.OverlapBox(transform.position + multiPositions[i] + new Vector3(x, 0, z), Vector3.one * 0.4f, transform.rotation);
            if (hitColliders.Length > 0)
            {
                // Colliders with this object's name are ignored so its own parts do not block it,
                // while any other Pushable in a shifted cell stops the whole push.
                if (hitColliders[0].name != name)
                {
                    Pushable p = hitColliders[0].transform.GetComponent<Pushable>();
                    if (p != null)
                    {
                        return false;
                    }
                }
            }
        }
        StartCoroutine(Move(x, z));
        return true;
    }

    private void OnCollisionExit(Collision other)
    {
        // When a moving Pushable stops touching this one, this body's velocity is zeroed.
        if (other.gameObject.GetComponent<Pushable>() != null)
        {
            if (other.gameObject.GetComponent<Pushable>().IsMoving())
            {
                body.velocity = Vector3.zero;
            }
        }
    }
}
