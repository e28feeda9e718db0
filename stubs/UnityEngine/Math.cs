// Stand-in for the Unity engine's value types and maths (Vector2, Vector3, Color, Rect, Bounds,
// Mathf, Random), with the engine's ranges: Random.value and float Range include both ends, int
// Range excludes the upper one.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float a_x, float a_y)
        {
            x = a_x;
            y = a_y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0, 0); }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

        public override string ToString()
        {
            return FormattableString.Invariant($"({x:0.00}, {y:0.00})");
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float a_x, float a_y, float a_z)
        {
            x = a_x;
            y = a_y;
            z = a_z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})");
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float a_r, float a_g, float a_b, float a_a = 1)
        {
            r = a_r;
            g = a_g;
            b = a_b;
            a = a_a;
        }

        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float a_x, float a_y, float a_width, float a_height)
        {
            x = a_x;
            y = a_y;
            width = a_width;
            height = a_height;
        }

        public Rect(Vector2 a_position, Vector2 a_size) : this(a_position.x, a_position.y, a_size.x, a_size.y)
        {
        }

        public float xMin
        {
            get { return x; }
            set { width += x - value; x = value; }
        }

        public float yMin
        {
            get { return y; }
            set { height += y - value; y = value; }
        }

        public float xMax
        {
            get { return x + width; }
            set { width = value - x; }
        }

        public float yMax
        {
            get { return y + height; }
            set { height = value - y; }
        }

        /// <summary>
        /// This property can only be read here, unlike Unity, whose Rect.center can also be set to
        /// move the rect.
        /// </summary>
        public Vector2 center
        {
            get { return new Vector2(x + width / 2, y + height / 2); }
        }

        public bool Contains(Vector2 a_point)
        {
            return a_point.x >= xMin && a_point.x < xMax && a_point.y >= yMin && a_point.y < yMax;
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 a_center, Vector3 a_size)
        {
            center = a_center;
            size = a_size;
        }

        public Vector3 extents
        {
            get { return size * 0.5f; }
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Sqrt(float a) { return (float)Math.Sqrt(a); }
        public static float Sin(float a) { return (float)Math.Sin(a); }
        public static float Cos(float a) { return (float)Math.Cos(a); }
        public static float Pow(float a, float b) { return (float)Math.Pow(a, b); }
        public static float Clamp01(float a) { return a < 0 ? 0 : a > 1 ? 1 : a; }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static int FloorToInt(float a) { return (int)Math.Floor(a); }
        public static int RoundToInt(float a) { return (int)Math.Round(a, MidpointRounding.ToEven); }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        /// <summary>
        /// Setting a seed starts a System.Random sequence, so the numbers drawn after it differ
        /// from those Unity gives for the same seed.
        /// </summary>
        public static void InitState(int a_seed)
        {
            _random = new System.Random(a_seed);
        }

        /// <summary>A value from 0 to 1, both included.</summary>
        public static float value
        {
            get { return _random.Next(0x1000001) / (float)0x1000000; }
        }

        public static float Range(float a_min, float a_max)
        {
            return a_min + (a_max - a_min) * value;
        }

        /// <summary>The upper bound is excluded; an empty range gives the lower bound.</summary>
        public static int Range(int a_min, int a_max)
        {
            return a_max > a_min ? _random.Next(a_min, a_max) : a_min;
        }
    }
}
