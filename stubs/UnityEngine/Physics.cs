// Stand-in for the Unity engine (UnityEngine): physics. Every collider is a sphere at its object's
// position; a rigidbody moves by its velocity each frame.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;

        /// <summary>One fixed step (0.02 s) of Unity's default force mode.</summary>
        public void AddForce(Vector3 force) { velocity = velocity + force * (0.02f / mass); }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => Vector3.Distance(c.transform.position, position) <= radius + c.radius).ToArray();
        }

        /// <summary>The nearest sphere that the ray enters within maxDistance; spheres holding the origin, and the
        /// "Ignore Raycast" layer, are not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.gameObject.layer != 2))
            {
                Vector3 toCenter = c.transform.position - ray.origin;
                float along = Vector3.Dot(toCenter, ray.direction);
                float off2 = Vector3.Dot(toCenter, toCenter) - along * along;
                float r2 = c.radius * c.radius;
                if (toCenter.magnitude <= c.radius || off2 > r2) continue;
                float t = along - (float)Math.Sqrt(r2 - off2);
                if (t < 0 || t > maxDistance || t >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = c, distance = t };
            }
            return hitInfo.collider != null;
        }
    }
}
