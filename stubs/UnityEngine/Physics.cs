// Stand-in for Unity's physics and camera (Unity is not here): box colliders as world-space
// bounds, ray and sphere casts filtered by layer, trigger and collision messages for bodies, and
// a perspective camera that turns screen points into rays and back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual void GetBounds(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override void GetBounds(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 world = t.TransformPoint(corner);
                min = Vector3.Min(min, world);
                max = Vector3.Max(max, world);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        /// <summary>
        /// Unity's Rigidbody starts with a drag of 0, not 5, and this stub applies no gravity.
        /// </summary>
        public float drag = 5f;

        /// <summary>Gravity and the ground keep the game's bodies at their height, so pushes only move them across it.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // The mode is ignored and the force goes straight into velocity, unlike Unity, which
            // divides Force and Impulse by mass and scales Force and Acceleration by the time
            // step.
            velocity += new Vector3(force.x, 0f, force.z);
        }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                // A fixed table of names; Unity reads the project's layer settings, so built-in
                // layers such as "Default" give 0 there but -1 here.
                case "HUD": return 8;
                case "Interactive": return 9;
                case "Floor": return 10;
                case "Wall": return 11;
                case "Player": return 13;
                case "Enemy": return 14;
                default: return -1;
            }
        }
    }

    public static class Physics
    {
        static HashSet<long> s_Contacts = new HashSet<long>();

        static IEnumerable<Collider> Colliders()
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Collider c in go.GetComponents<Collider>())
                    {
                        if (c.enabled)
                        {
                            yield return c;
                        }
                    }
                }
            }
        }

        static bool Cast(Vector3 origin, Vector3 dir, float radius, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            dir = dir.normalized;
            float best = float.MaxValue;
            foreach (Collider c in Colliders())
            {
                // The test is against each collider's world-aligned bounding box, so a rotated box
                // is hit over a larger region than Unity's oriented test; for sphere casts the hit
                // point is the sphere's centre, not the contact point on the surface that Unity
                // reports.
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Vector3 min, max;
                c.GetBounds(out min, out max);
                Vector3 pad = new Vector3(radius, radius, radius);
                min -= pad;
                max += pad;
                bool inside = true;
                float tNear = 0f;
                float tFar = maxDistance;
                for (int i = 0; i < 3 && tNear <= tFar; i++)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        inside = false;
                    }
                    if (Math.Abs(dir[i]) < 1e-8f)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i])
                        {
                            tNear = float.MaxValue;
                        }
                        continue;
                    }
                    float t1 = (min[i] - origin[i]) / dir[i];
                    float t2 = (max[i] - origin[i]) / dir[i];
                    tNear = Math.Max(tNear, Math.Min(t1, t2));
                    tFar = Math.Min(tFar, Math.Max(t1, t2));
                }
                if (!inside && tNear <= tFar && tNear < best)
                {
                    best = tNear;
                    hit.collider = c;
                    hit.distance = tNear;
                    hit.point = origin + dir * tNear;
                }
            }
            return hit.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, 0f, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, 0f, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Cast(origin, direction, 0f, out hit, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, radius, out hit, maxDistance, layerMask);
        }

        internal static void Reset()
        {
            s_Contacts.Clear();
        }

        /// <summary>Moves bodies by their velocity, then sends trigger and collision messages for each overlap.</summary>
        internal static void Step(float dt)
        {
            List<Collider> all = new List<Collider>(Colliders());
            HashSet<long> now = new HashSet<long>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                Rigidbody body = go.rigidbody;
                if (body == null || !go.activeInHierarchy)
                {
                    continue;
                }
                // Bodies pass through one another with no push-back, and neither OnTriggerStay,
                // OnTriggerExit nor OnCollisionExit is ever sent, unlike Unity.
                go.transform.position += body.velocity * dt;
                body.velocity = body.velocity * Math.Max(0f, 1f - body.drag * dt);
                foreach (Collider mine in go.GetComponents<Collider>())
                {
                    if (!mine.enabled)
                    {
                        continue;
                    }
                    Vector3 aMin, aMax;
                    mine.GetBounds(out aMin, out aMax);
                    foreach (Collider other in all)
                    {
                        if (other.gameObject == go || other.m_Destroyed || !other.enabled)
                        {
                            continue;
                        }
                        Vector3 bMin, bMax;
                        other.GetBounds(out bMin, out bMax);
                        if (aMin.x >= bMax.x || aMax.x <= bMin.x || aMin.y >= bMax.y || aMax.y <= bMin.y || aMin.z >= bMax.z || aMax.z <= bMin.z)
                        {
                            continue;
                        }
                        int a = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(mine);
                        int b = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(other);
                        long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
                        if (!now.Add(key))
                        {
                            continue;
                        }
                        bool entered = !s_Contacts.Contains(key);
                        Vector3 point = (Vector3.Max(aMin, bMin) + Vector3.Min(aMax, bMax)) * 0.5f;
                        if (mine.isTrigger || other.isTrigger)
                        {
                            if (entered)
                            {
                                go.SendMessage("OnTriggerEnter", other);
                                other.gameObject.SendMessage("OnTriggerEnter", mine);
                            }
                        }
                        else
                        {
                            string message = entered ? "OnCollisionEnter" : "OnCollisionStay";
                            ContactPoint[] contacts = { new ContactPoint { point = point } };
                            go.SendMessage(message, new Collision { gameObject = other.gameObject, contacts = contacts });
                            other.gameObject.SendMessage(message, new Collision { gameObject = go, contacts = contacts });
                        }
                    }
                }
            }
            s_Contacts = now;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.LiveObjects())
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.camera != null)
                    {
                        return go.camera;
                    }
                }
                return null;
            }
        }

        float TanHalf
        {
            get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            float aspect = (float)Screen.width / Screen.height;
            float nx = (2f * screen.x / Screen.width - 1f) * TanHalf * aspect;
            float ny = (2f * screen.y / Screen.height - 1f) * TanHalf;
            // The ray starts at the camera's position, while Unity starts it on the near clip
            // plane.
            return new Ray(transform.position, transform.rotation * new Vector3(nx, ny, 1f));
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float sx = (local.x / (local.z * TanHalf * aspect) + 1f) * 0.5f * Screen.width;
            float sy = (local.y / (local.z * TanHalf) + 1f) * 0.5f * Screen.height;
            return new Vector3(sx, sy, local.z);
        }
    }
}
