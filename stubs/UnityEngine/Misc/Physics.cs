// Stand-in for UnityEngine.Physics: each frame moves the rigidbodies by their velocity under gravity and sends OnTriggerEnter when a trigger starts to overlap another collider.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        static readonly Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>One physics step: bodies fall and move; new trigger contacts (a trigger and a collider, one of them on a rigidbody, boxes overlapping) are told to both objects.</summary>
        internal static void Simulate(float step)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.useGravity) body.velocity += s_Gravity * step;
                if (body.velocity != Vector3.zero) body.position += body.velocity * step;
            }
            Collider[] colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger || a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    touching.Add((a, b));
                    if (s_Touching.Contains((a, b))) continue;
                    if (a && b && a.gameObject.activeInHierarchy) a.gameObject.SendMessage("OnTriggerEnter", b);
                    if (a && b && b.gameObject.activeInHierarchy) b.gameObject.SendMessage("OnTriggerEnter", a);
                }
            }
            s_Touching = touching;
        }
    }

    public partial class Collider
    {
        /// <summary>The rigidbody on the collider's object or its parents.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }
}
