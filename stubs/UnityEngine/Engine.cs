// A plain stand-in for the Unity engine: time, input, physics, camera, meshes and resources.
// There is no physics engine and no renderer: bodies keep their places, and the host sends the
// collision and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 s here, unlike Unity, where deltaTime is the measured length of the last
        /// frame.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float fixedTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum KeyCode { Q, A, W, S, E, D }

    public static class Input
    {
        internal static HashSet<int> buttonsDown = new HashSet<int>();
        internal static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        /// <summary>The nearest sphere in front of the ray's origin.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            // Only sphere colliders are tested here, and their transform scale is ignored, unlike
            // Unity, which casts against every collider type and scales the radius.
            foreach (SphereCollider sphere in Object.FindObjectsOfType<SphereCollider>()) {
                Vector3 toOrigin = ray.origin - sphere.transform.position;
                float b = Vector3.Dot(toOrigin, ray.direction);
                float disc = b * b - Vector3.Dot(toOrigin, toOrigin) + sphere.radius * sphere.radius;
                if (disc < 0f) continue;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t >= nearest) continue;
                nearest = t;
                hitInfo.point = ray.origin + ray.direction * t;
            }
            return nearest < float.MaxValue;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2) { ignored.Add((collider1, collider2)); }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return ignored.Contains((collider1, collider2)) || ignored.Contains((collider2, collider1));
        }
    }

    public class Collider : Component
    {
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public enum ForceMode { Force, Acceleration, Impulse }

    /// <summary>Forces change the velocity as over one fixed step; positions are not integrated.</summary>
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // The velocity changes at once and the body never moves, unlike Unity, which
            // integrates positions in each physics step.
            if (mode != ForceMode.Impulse) force *= Time.fixedDeltaTime;
            velocity += mode == ForceMode.Acceleration ? force : force / mass;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Vector3 impulse;
        public ContactPoint[] contacts;
    }

    /// <summary>A perspective camera of 800 x 600 pixels with a vertical field of view of 60 degrees.</summary>
    public class Camera : Component
    {
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float h = (float)Math.Tan(Math.PI / 6.0);
            Quaternion r = transform.rotation;
            Vector3 right = r * new Vector3(1f, 0f, 0f) * ((pos.x / 400f - 1f) * h * 800f / 600f);
            return new Ray(transform.position, r * Vector3.forward + right + r * Vector3.up * ((pos.y / 300f - 1f) * h));
        }
    }

    public class Mesh : Object
    {
        Vector3[] points = new Vector3[0];

        public Vector3[] vertices {
            get { return (Vector3[])points.Clone(); }
            set { points = (Vector3[])value.Clone(); }
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which recomputes the bounds from the vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            return assets.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
