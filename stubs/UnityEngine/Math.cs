// Plain stand-in for the Unity engine's maths types (vectors, quaternions, colours, Mathf, Random) on System.Numerics: not the real engine.
using System;
using System.Globalization;
using N = System.Numerics.Vector3;
using Q = System.Numerics.Quaternion;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float this[int index]
        {
            // Any index other than 0 or 1 reads and writes z here; Unity throws
            // IndexOutOfRangeException for an index outside 0 to 2.
            get => index == 0 ? x : index == 1 ? y : z;
            set
            {
                if (index == 0) x = value;
                else if (index == 1) y = value;
                else z = value;
            }
        }

        public static Vector3 zero => default;
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => ((N)this).Length();
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static implicit operator N(Vector3 v) => new N(v.x, v.y, v.z);
        public static implicit operator Vector3(N v) => new Vector3(v.X, v.Y, v.Z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => N.Add(a, b);
        public static Vector3 operator -(Vector3 a, Vector3 b) => N.Subtract(a, b);
        public static Vector3 operator -(Vector3 a) => -(N)a;
        public static Vector3 operator *(Vector3 a, float d) => (N)a * d;
        public static Vector3 operator *(float d, Vector3 a) => (N)a * d;
        public static Vector3 operator /(Vector3 a, float d) => (N)a / d;

        public static float Dot(Vector3 a, Vector3 b) => N.Dot(a, b);
        public static Vector3 Cross(Vector3 a, Vector3 b) => N.Cross(a, b);
        public static float Distance(Vector3 a, Vector3 b) => N.Distance(a, b);
        public static Vector3 Scale(Vector3 a, Vector3 b) => (N)a * b;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => N.Lerp(a, b, Mathf.Clamp01(t));
        public static Vector3 Project(Vector3 vector, Vector3 onNormal) => Dot(onNormal, onNormal) < 1e-10f ? zero : onNormal * (Dot(vector, onNormal) / Dot(onNormal, onNormal));
        public static Vector3 ClampMagnitude(Vector3 vector, float maxLength) => Dot(vector, vector) > maxLength * maxLength ? vector.normalized * maxLength : vector;

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public static Vector4 Lerp(Vector4 a, Vector4 b, float t)
        {
            var v = System.Numerics.Vector4.Lerp(new System.Numerics.Vector4(a.x, a.y, a.z, a.w), new System.Numerics.Vector4(b.x, b.y, b.z, b.w), Mathf.Clamp01(t));
            return new Vector4 { x = v.X, y = v.Y, z = v.Z, w = v.W };
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => Q.Identity;

        public static implicit operator Q(Quaternion q) => new Q(q.x, q.y, q.z, q.w);
        public static implicit operator Quaternion(Q q) => new Quaternion { x = q.X, y = q.Y, z = q.Z, w = q.W };
        public static Quaternion operator *(Quaternion a, Quaternion b) => Q.Multiply(a, b);
        public static Vector3 operator *(Quaternion q, Vector3 v) => N.Transform(v, q);

        public static Quaternion Euler(float x, float y, float z) => Q.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad);
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
        public static Quaternion Inverse(Quaternion rotation) => Q.Inverse(rotation);
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => Q.Slerp(a, b, Mathf.Clamp01(t));
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color blue => new Color(0, 0, 1);

        public static implicit operator Vector4(Color c) => new Vector4 { x = c.r, y = c.g, z = c.b, w = c.a };
        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = MathF.PI / 180;

        /// <summary>
        /// Math.Clamp throws ArgumentException when min exceeds max; Unity's Mathf.Clamp does not
        /// throw in that case.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Abs(float f) => MathF.Abs(f);
    }

    public static class Random
    {
        public static int Range(int minInclusive, int maxExclusive) => System.Random.Shared.Next(minInclusive, maxExclusive);
    }
}
