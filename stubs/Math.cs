// Stands in for the Unity engine: its vector, rotation, ray and plane math.
using System;

namespace UnityEngine {
    public record struct Vector2Int(int x, int y) {
        public static Vector2Int operator +(Vector2Int a, Vector2Int b) => new Vector2Int(a.x + b.x, a.y + b.y);

        public static float Distance(Vector2Int a, Vector2Int b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        public override string ToString() => $"({x}, {y})";
    }

    /// <summary>
    /// Here == compares components exactly, as a record struct does, while Unity's Vector3 ==
    /// counts vectors within about 1e-5 of each other as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z) {
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);

        public float magnitude => MathF.Sqrt(Dot(this, this));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        /// <summary>Moves at most maxDistanceDelta toward the target, landing exactly on it.</summary>
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
            var toTarget = target - current;
            float distance = toTarget.magnitude;
            return distance <= maxDistanceDelta ? target : current + toTarget * (maxDistanceDelta / distance);
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public record struct Quaternion(float x, float y, float z, float w) {
        /// <summary>Turns about z, then x, then y, in degrees.</summary>
        public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        private static Quaternion Axis(float x, float y, float z, float degrees) {
            float half = degrees * MathF.PI / 360;
            return new Quaternion(x * MathF.Sin(half), y * MathF.Sin(half), z * MathF.Sin(half), MathF.Cos(half));
        }
    }

    /// <summary>The direction is taken as given, of length one.</summary>
    public record struct Ray(Vector3 origin, Vector3 direction) {
        /// <summary>
        /// Unity's Ray normalizes its direction when it is built. This one keeps the direction as
        /// given, so distance counts lengths of that vector.
        /// </summary>
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit {
        public Transform transform;
    }

    public record struct Plane(Vector3 normal, float distance) {
        public bool Raycast(Ray ray, out float enter) {
            float along = Vector3.Dot(ray.direction, normal);
            enter = along == 0 ? 0 : -(Vector3.Dot(ray.origin, normal) + distance) / along;
            return along != 0 && enter > 0;
        }
    }
}
