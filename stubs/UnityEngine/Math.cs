// A plain stand-in for the Unity engine: vectors, rotations and the small helpers the scripts call.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public void Normalize() { this = normalized; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

        public static float Angle(Vector3 from, Vector3 to)
        {
            float d = from.magnitude * to.magnitude;
            if (d < 1e-15f) return 0f;
            return (float)(Math.Acos(Math.Clamp(Dot(from, to) / d, -1f, 1f)) * 180.0 / Math.PI);
        }

        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal)
        {
            // A zero normal divides by zero here and gives NaN, unlike Unity, which returns the
            // vector unchanged.
            return vector - planeNormal * (Dot(vector, planeNormal) / Dot(planeNormal, planeNormal));
        }

        internal N.Vector3 N { get { return new N.Vector3(x, y, z); } }
        internal static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

        public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Quaternion
    {
        internal N.Quaternion q;

        public static Quaternion identity { get { return new Quaternion { q = N.Quaternion.Identity }; } }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 z = forward.normalized;
            Vector3 x = Vector3.Cross(upwards, z).normalized;
            if (x.magnitude == 0f) return FromToRotation(Vector3.forward, z);
            Vector3 y = Vector3.Cross(z, x);
            var m = new N.Matrix4x4(x.x, x.y, x.z, 0f, y.x, y.y, y.z, 0f, z.x, z.y, z.z, 0f, 0f, 0f, 0f, 1f);
            return new Quaternion { q = N.Quaternion.CreateFromRotationMatrix(m) };
        }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 axis = Vector3.Cross(fromDirection, toDirection);
            if (axis.magnitude < 1e-6f) {
                if (Vector3.Dot(fromDirection, toDirection) >= 0f) return identity;
                axis = Vector3.Cross(fromDirection, Math.Abs(fromDirection.x) < 0.9f ? new Vector3(1f, 0f, 0f) : Vector3.up);
            }
            float angle = Vector3.Angle(fromDirection, toDirection) * (float)Math.PI / 180f;
            return new Quaternion { q = N.Quaternion.CreateFromAxisAngle(axis.normalized.N, angle) };
        }

        public static Quaternion Inverse(Quaternion rotation) { return new Quaternion { q = N.Quaternion.Inverse(rotation.q) }; }
        public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion { q = a.q * b.q }; }
        public static Vector3 operator *(Quaternion rotation, Vector3 point) { return Vector3.From(N.Vector3.Transform(point.N, rotation.q)); }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }
}
