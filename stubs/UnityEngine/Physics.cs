// Plain stand-in for the Unity engine's physics (box colliders, rigidbodies, raycasts, overlap tests): not the real engine.
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics.Vector3;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse,
        VelocityChange
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate
    }

    public class Rigidbody : Component
    {
        Vector3 current;
        public float drag;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;

        public Vector3 velocity
        {
            get => Alive().current;
            set => Alive().current = value;
        }

        Rigidbody Alive() => destroyed ? throw new MissingReferenceException("The object of type 'Rigidbody' has been destroyed but you are still trying to access it.") : this;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                // Ignores mass, unlike Unity, where Force and Impulse are divided by the body's
                // mass.
                velocity += mode == ForceMode.Force ? force * Time.deltaTime : force;
            }
        }
    }

    public class Collider : Component
    {
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The box is axis-aligned, with no rotation and no center offset, unlike Unity's box
        /// colliders.
        /// </summary>
        internal (Vector3 min, Vector3 max) Box()
        {
            var half = Vector3.Scale(transform.localScale, size) / 2;
            return (transform.position - half, transform.position + half);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        static IEnumerable<Collider> Active(int layerMask) => Engine.objects.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components.OfType<Collider>());

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Raycast(origin, direction, out _, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var d = direction.normalized;
            foreach (var c in Active(layerMask))
            {
                var (min, max) = c.Box();
                float near = 0, far = maxDistance;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
                    if (t1 > t2)
                    {
                        (t1, t2) = (t2, t1);
                    }
                    if (t1 > near)
                    {
                        near = t1;
                        axis = i;
                    }
                    far = t2 < far ? t2 : far;
                }
                if (axis < 0 || near > far || (hitInfo.collider != null && near >= hitInfo.distance))
                {
                    continue;
                }
                var normal = Vector3.zero;
                normal[axis] = d[axis] > 0 ? -1 : 1;
                hitInfo = new RaycastHit { point = origin + d * near, normal = normal, distance = near, collider = c };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Active(layerMask).Where(c =>
            {
                var (min, max) = c.Box();
                return Vector3.Distance(position, N.Clamp(position, min, max)) <= radius;
            }).ToArray();

        internal static void Simulate(float dt)
        {
            // No gravity is applied here, unlike Unity, which adds gravity to non-kinematic bodies
            // that use it.
            foreach (var rb in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).Where(r => !r.isKinematic).ToArray())
            {
                rb.velocity *= Mathf.Clamp01(1 - rb.drag * dt);
                rb.transform.position += rb.velocity * dt;
                var own = rb.GetComponent<Collider>();
                if (own == null)
                {
                    continue;
                }
                foreach (var other in Active(~0).Where(c => c != own).ToArray())
                {
                    var (a, b) = own.Box();
                    var (c, d) = other.Box();
                    var push = Vector3.zero;
                    float best = float.MaxValue;
                    for (int i = 0; i < 3 && best > 0; i++)
                    {
                        float up = d[i] - a[i], down = b[i] - c[i];
                        best = System.Math.Min(best, System.Math.Min(up, down));
                        if (best == up || best == down)
                        {
                            push = Vector3.zero;
                            push[i] = best == up ? up : -down;
                        }
                    }
                    if (best <= 0)
                    {
                        continue;
                    }
                    rb.transform.position += push;
                    var v = rb.velocity;
                    for (int i = 0; i < 3; i++)
                    {
                        if (v[i] * push[i] < 0)
                        {
                            v[i] = 0;
                        }
                    }
                    rb.velocity = v;
                }
            }
        }
    }
}
