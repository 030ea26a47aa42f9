/*
 * Flickers the camera between its current position and a point 100 units to the left (world 1) or
 * right (any other value), as a coroutine the caller runs with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public IEnumerator Warp(int targetWorld)
    {
        Vector3 startPosition = transform.position;
        Vector3 endPosition;
        if (targetWorld == 1)
        {
            endPosition = transform.position + (Vector3.left * 100f);
        }
        else
        {
            endPosition = transform.position + (Vector3.right * 100f);
        }

        // The five passes land on end, start, end, start, end, so the camera finishes at
        // endPosition; each wait is 0.1 + (0.15·i)² seconds, growing from 0.1 s at i = 0 to 0.46 s
        // at i = 4.
        for (int i = 0; i < 5; i++)
        {
            if (i % 2 == 0)
            {
                transform.position = endPosition;
            }
            else
            {
                transform.position = startPosition;
            }

            yield return new WaitForSeconds(0.1f + Mathf.Pow(0.15f * i, 2));
        }
    }
}
