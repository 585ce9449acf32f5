// Stand-in for the Unity engine's API: value types and maths (vectors, rotations, colours, Mathf, Random).
// Plain: nothing is drawn or simulated.
using System;

namespace UnityEngine {

[Serializable]
public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
}

[Serializable]
public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
    public Vector3 normalized {
        get { float m = magnitude; return m > 1e-5f ? this / m : zero; }
    }

    public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

    public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
    public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
    public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
}

[Serializable]
public struct Quaternion {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    public static Quaternion AngleAxis(float angle, Vector3 axis) {
        Vector3 n = axis.normalized;
        double half = angle * Math.PI / 360;
        float s = (float)Math.Sin(half);
        return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
    }

    public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
        return new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    // Rotates a vector: q * v * q^-1.
    public static Vector3 operator *(Quaternion q, Vector3 v) {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
        return new Vector3(r.x, r.y, r.z);
    }

    public static bool operator ==(Quaternion a, Quaternion b) {
        // Unity tests the signed dot product, so q and -q count as different there; the absolute
        // value here makes them equal.
        return Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.999999f;
    }
    public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

    public override bool Equals(object other) { return other is Quaternion && this == (Quaternion)other; }
    public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode() ^ w.GetHashCode(); }
    public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
}

[Serializable]
public struct Color {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1) {}

    public static Color red { get { return new Color(1, 0, 0); } }
    public static Color green { get { return new Color(0, 1, 0); } }
    public static Color white { get { return new Color(1, 1, 1); } }

    public static Color Lerp(Color a, Color b, float t) {
        t = Mathf.Clamp01(t);
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    /// <summary>
    /// Each channel is compared within 1e-5 here, while Unity compares colours as four-component
    /// vectors by their distance, so a near-equal pair can give a different answer.
    /// </summary>
    public static bool operator ==(Color a, Color b) {
        return Math.Abs(a.r - b.r) < 1e-5f && Math.Abs(a.g - b.g) < 1e-5f && Math.Abs(a.b - b.b) < 1e-5f && Math.Abs(a.a - b.a) < 1e-5f;
    }
    public static bool operator !=(Color a, Color b) { return !(a == b); }

    public override bool Equals(object other) { return other is Color && this == (Color)other; }
    public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
    public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
}

public static class Mathf {
    public const float Infinity = float.PositiveInfinity;

    public static float Min(float a, float b) { return a < b ? a : b; }
    public static int Min(int a, int b) { return a < b ? a : b; }
    public static float Max(float a, float b) { return a > b ? a : b; }
    public static int Max(int a, int b) { return a > b ? a : b; }
    public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    public static float Clamp01(float value) { return Clamp(value, 0, 1); }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    public static float Ceil(float f) { return (float)Math.Ceiling(f); }
    public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
}

public static class Random {
    private static System.Random generator = new System.Random();

    // Setting the seed restarts the sequence, so a run with the same seed draws the same numbers.
    public static int seed {
        // Numbers come from System.Random, so a seed does not give the numbers Unity would draw.
        // Unity's seed can also be read, but this one can only be set.
        set { generator = new System.Random(value); }
    }

    // The upper bound is excluded; an empty range gives min.
    public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

    // Both bounds included.
    public static float Range(float min, float max) { return min + (float)(generator.NextDouble() * (max - min)); }

    public static Vector3 insideUnitSphere {
        get {
            while (true) {
                Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                if (v.magnitude <= 1f) {
                    return v;
                }
            }
        }
    }
}
}
