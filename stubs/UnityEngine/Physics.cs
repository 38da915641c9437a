// Stand-in for the Unity engine's physics (UnityEngine): rigidbodies that move by their velocity
// (no gravity), sphere colliders, trigger and collision messages, and ray casts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += force / mass * (mode == ForceMode.Force ? Time.deltaTime : 1f);

        /// <summary>
        /// A radius of zero gives no force here, unlike Unity, which then applies the full force at
        /// any distance.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            if (away.magnitude < explosionRadius)
            {
                AddForce(away.normalized * explosionForce * (1f - away.magnitude / explosionRadius));
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Collision
    {
        internal Collision(GameObject other, Vector3 relativeVelocity)
        {
            gameObject = other;
            this.relativeVelocity = relativeVelocity;
        }

        public GameObject gameObject { get; }
        public Vector3 relativeVelocity { get; }
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        static HashSet<(SphereCollider, SphereCollider)> s_contacts = new HashSet<(SphereCollider, SphereCollider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask);

        /// <summary>Hits the nearest sphere on the mask's layers that the ray enters from outside.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            bool hit = false;
            Vector3 d = direction.normalized;
            foreach (SphereCollider sphere in Host.Live<SphereCollider>().Where(s => (layerMask & (1 << s.gameObject.layer)) != 0))
            {
                Vector3 toOrigin = origin - sphere.transform.position;
                float b = Vector3.Dot(toOrigin, d);
                float c = Vector3.Dot(toOrigin, toOrigin) - sphere.radius * sphere.radius;
                float distance = -b - System.MathF.Sqrt(System.MathF.Max(b * b - c, 0f));
                if (c > 0f && b * b >= c && distance >= 0f && distance <= hitInfo.distance)
                {
                    hitInfo.distance = distance;
                    hit = true;
                }
            }
            return hit;
        }

        internal static void Reset() => s_contacts.Clear();

        /// <summary>
        /// Moves the bodies, then sends OnTriggerEnter, Stay and Exit, and OnCollisionEnter when
        /// solid colliders meet, to both objects of each touching pair that has a Rigidbody.
        /// </summary>
        internal static void Simulate()
        {
            foreach (Rigidbody body in Host.Live<Rigidbody>())
            {
                body.transform.position += body.velocity * Time.deltaTime;
                body.transform.rotation = Quaternion.AngleAxis(body.angularVelocity.magnitude * Mathf.Rad2Deg * Time.deltaTime, body.angularVelocity) * body.transform.rotation;
            }
            SphereCollider[] colliders = Host.Live<SphereCollider>().ToArray();
            HashSet<(SphereCollider, SphereCollider)> contacts = new HashSet<(SphereCollider, SphereCollider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    SphereCollider a = colliders[i], b = colliders[j];
                    Rigidbody bodyA = a.GetComponent<Rigidbody>(), bodyB = b.GetComponent<Rigidbody>();
                    if ((bodyA == null && bodyB == null) || Vector3.Distance(a.transform.position, b.transform.position) > a.radius + b.radius)
                    {
                        continue;
                    }
                    bool entered = !s_contacts.Contains((a, b));
                    contacts.Add((a, b));
                    if (a.isTrigger || b.isTrigger)
                    {
                        Touch(a, b, entered ? "OnTriggerEnter" : "OnTriggerStay", b, a);
                    }
                    else if (entered)
                    {
                        Vector3 relative = (bodyA == null ? Vector3.zero : bodyA.velocity) - (bodyB == null ? Vector3.zero : bodyB.velocity);
                        // Only OnCollisionEnter is sent and the velocities stay as they are, so
                        // solid spheres pass through each other; Unity also pushes the bodies
                        // apart and sends OnCollisionStay and OnCollisionExit.
                        Touch(a, b, "OnCollisionEnter", new Collision(b.gameObject, relative), new Collision(a.gameObject, -relative));
                    }
                }
            }
            foreach ((SphereCollider a, SphereCollider b) in s_contacts.Where(pair => !contacts.Contains(pair) && pair.Item1 && pair.Item2))
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Touch(a, b, "OnTriggerExit", b, a);
                }
            }
            s_contacts = contacts;
        }

        static void Touch(Collider a, Collider b, string message, object toA, object toB)
        {
            a.gameObject.Send(message, toA);
            b.gameObject.Send(message, toB);
        }
    }
}
