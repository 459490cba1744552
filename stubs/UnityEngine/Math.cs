// A stand-in for the Unity engine: its vector, rotation, colour and curve math, computed for real
// (System.Numerics does the work where it can). Only the members that the scripts call.
using System;
using N = System.Numerics;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 one => new Vector2(1, 1);
        public float magnitude => new N.Vector2(x, y).Length();
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 n => new N.Vector3(x, y, z);

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);

        /// <summary>
        /// Any index other than 0 or 1 reads and writes z here, whereas Unity throws
        /// IndexOutOfRangeException for indices outside 0 to 2.
        /// </summary>
        public float this[int i] {
            get { return i == 0 ? x : i == 1 ? y : z; }
            set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
        }

        public float magnitude => n.Length();
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.n + b.n);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.n - b.n);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.n);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.n * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.n / d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(N.Vector3.Lerp(a.n, b.n, Mathf.Clamp01(t)));

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion {
        private N.Quaternion q;

        private Quaternion(N.Quaternion q) {
            this.q = q;
        }

        private const float Rad = MathF.PI / 180;

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        // Unity's order: z first, then x, then y, which is System.Numerics' yaw, pitch, roll.
        public static Quaternion Euler(Vector3 euler) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(euler.y * Rad, euler.x * Rad, euler.z * Rad));

        public Vector3 eulerAngles {
            get {
                Vector3 forward = this * new Vector3(0, 0, 1), right = this * new Vector3(1, 0, 0), up = this * Vector3.up;
                float flat = MathF.Sqrt(forward.x * forward.x + forward.z * forward.z);
                // Facing straight up or down, y and z turn about one axis: z is 0, as Unity gives it
                float x = MathF.Atan2(-forward.y, flat);
                float y = flat > 1e-4f ? MathF.Atan2(forward.x, forward.z) : MathF.Atan2(-right.z, right.x);
                float z = flat > 1e-4f ? MathF.Atan2(right.y, up.y) : 0;
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
        }

        private static float Degrees(float radians) => ((radians / Rad) % 360 + 360) % 360;

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion a, Vector3 v) => new Vector3(N.Vector3.Transform(v.n, a.q));

        internal static Quaternion Inverse(Quaternion a) => new Quaternion(N.Quaternion.Inverse(a.q));

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Slerp(a.q, b.q, Mathf.Clamp01(t)));

        /// <summary>
        /// A zero forward, or a forward parallel to upwards, gives NaN here, whereas Unity still
        /// returns a rotation (identity for a zero forward).
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
            N.Vector3 z = N.Vector3.Normalize(forward.n);
            N.Vector3 x = N.Vector3.Normalize(N.Vector3.Cross(upwards.n, z));
            N.Vector3 y = N.Vector3.Cross(z, x);
            return new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1)));
        }
    }

    public static class Mathf {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0;
    }

    public static class Random {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// max is never returned here, because NextDouble stays below 1; Unity's float Range
        /// includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0, 0, 0, 1);
        public static Color clear => new Color(0, 0, 0, 0);

        public static Color Lerp(Color from, Color to, float t) {
            N.Vector4 v = N.Vector4.Lerp(new N.Vector4(from.r, from.g, from.b, from.a), new N.Vector4(to.r, to.g, to.b, to.a), Mathf.Clamp01(t));
            return new Color(v.X, v.Y, v.Z, v.W);
        }
    }

    public struct Bounds {
        private Vector3 min, max;

        internal Bounds(Vector3 min, Vector3 max) {
            this.min = min;
            this.max = max;
        }

        public bool Contains(Vector3 point) => point.n == N.Vector3.Clamp(point.n, min.n, max.n);
    }

    public struct Keyframe {
        public float time, value;

        public Keyframe(float time, float value) {
            this.time = time;
            this.value = value;
        }
    }

    // Linear between its keys, held past the ends.
    public class AnimationCurve {
        private readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) {
            this.keys = keys;
        }

        /// <summary>
        /// Tangents are not used here. Unity evaluates Hermite segments, and Keyframe(time, value)
        /// gives zero tangents, so Unity's curve from (0,0) to (1,1) returns about 0.16 at 0.25,
        /// where this returns 0.25.
        /// </summary>
        public float Evaluate(float time) {
            if (keys.Length == 0) return 0;
            int i = Array.FindIndex(keys, key => key.time >= time);
            if (i <= 0) return i == 0 ? keys[0].value : keys[keys.Length - 1].value;
            return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
        }
    }
}
