// Stand-in of the Unity engine (not Unity itself): axis-aligned box physics with gravity, resting contacts,
// trigger and collision messages, and OverlapBox; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyConstraints constraints;
        public bool useGravity = true;

        /// <summary>
        /// The body is empty because bodies in this stub never sleep.
        /// </summary>
        public void WakeUp()
        {
        }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            // Only "Default" is known here and gives 0; Unity gives the index of any layer defined
            // in the project and -1 only for an unknown name.
            return layerName == "Default" ? 0 : -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
        }
    }

    public static class Physics
    {
        static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();

        /// <summary>
        /// The orientation is ignored and the box stays axis-aligned, where Unity rotates it.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = -1)
        {
            return Object.FindObjectsOfType<BoxCollider>()
                .Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && Meet((center - halfExtents, center + halfExtents), Box(c))).ToArray();
        }

        static (Vector3 min, Vector3 max) Box(BoxCollider c)
        {
            Vector3 at = c.transform.position + c.center;
            return (at - c.size * 0.5f, at + c.size * 0.5f);
        }

        // Boxes meet when they overlap or touch within 0.01.
        static bool Meet((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b)
        {
            return a.min.x <= b.max.x + 0.01f && b.min.x <= a.max.x + 0.01f && a.min.y <= b.max.y + 0.01f
                && b.min.y <= a.max.y + 0.01f && a.min.z <= b.max.z + 0.01f && b.min.z <= a.max.z + 0.01f;
        }

        internal static void Step()
        {
            BoxCollider[] colliders = Object.FindObjectsOfType<BoxCollider>();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                Fall(body, colliders);
            }
            HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    BoxCollider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !a.GetComponent<Rigidbody>() && !b.GetComponent<Rigidbody>() || !Meet(Box(a), Box(b)))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!contacts.Contains((a, b)))
                    {
                        Send(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter");
                    }
                    if (trigger)
                    {
                        Send(a, b, "OnTriggerStay");
                    }
                }
            }
            // When a pair parts, only OnCollisionExit is sent here; Unity also sends OnTriggerExit
            // for a trigger pair.
            foreach ((BoxCollider a, BoxCollider b) in contacts)
            {
                if (!now.Contains((a, b)) && a && b && !a.isTrigger && !b.isTrigger)
                {
                    Send(a, b, "OnCollisionExit");
                }
            }
            contacts = now;
        }

        // Frozen axes keep their velocity at 0; gravity moves a body down until it rests on a non-trigger collider.
        static void Fall(Rigidbody body, BoxCollider[] colliders)
        {
            RigidbodyConstraints frozen = body.constraints;
            if ((frozen & RigidbodyConstraints.FreezePositionX) != 0)
            {
                body.velocity.x = 0;
            }
            if ((frozen & RigidbodyConstraints.FreezePositionZ) != 0)
            {
                body.velocity.z = 0;
            }
            if ((frozen & RigidbodyConstraints.FreezePositionY) != 0)
            {
                body.velocity.y = 0;
            }
            if (!body.useGravity || (frozen & RigidbodyConstraints.FreezePositionY) != 0)
            {
                return;
            }
            body.velocity.y -= 9.81f * Time.fixedDeltaTime;
            float move = body.velocity.y * Time.fixedDeltaTime;
            bool landed = false;
            foreach (BoxCollider own in colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger))
            {
                (Vector3 min, Vector3 max) = Box(own);
                foreach (BoxCollider other in colliders.Where(c => c.gameObject != body.gameObject && !c.isTrigger))
                {
                    (Vector3 oMin, Vector3 oMax) = Box(other);
                    if (oMin.x < max.x - 0.01f && min.x < oMax.x - 0.01f && oMin.z < max.z - 0.01f && min.z < oMax.z - 0.01f
                        && oMax.y <= min.y + 0.01f && oMax.y - min.y >= move)
                    {
                        move = oMax.y - min.y;
                        landed = true;
                    }
                }
            }
            if (landed)
            {
                body.velocity.y = 0;
            }
            body.transform.position += new Vector3(0, move, 0);
        }

        static void Send(BoxCollider a, BoxCollider b, string message)
        {
            Tell(a.gameObject, message, b);
            Tell(b.gameObject, message, a);
        }

        static void Tell(GameObject target, string message, Collider other)
        {
            object argument = message.StartsWith("OnTrigger") ? other : new Collision { gameObject = other.gameObject };
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                PlayerLoop.Call(behaviour, message, argument);
            }
        }
    }
}
