/*
 * A collectible that reports to its Goal and is destroyed, either at once or after a delay. A
 * non-player collider entering from above destroys it without counting; SetGoal must be called
 * before Collect.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    private Goal goal;

    public void Collect(float delay = 0f)
    {
        if(delay == 0f)
        {
            goal.Collected();
            Destroy(gameObject);
        }
        else
        {
            Invoke("DelayedCollect", delay);
        }
    }

    private void DelayedCollect()
    {
        goal.Collected();
        Destroy(gameObject);
    }

    public void Squished()
    {
        Destroy(gameObject);
    }

    public void SetGoal(Goal goal)
    {
        this.goal = goal;
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag != "Player"){
            // Only a collider whose position is higher than the item's counts as squashing it.
            if(other.transform.position.y > transform.position.y)
            {
                Squished();
            }
        }
    }
}
