// Stand-in for Unity's math types: Vector2, Vector3, Quaternion, Color, Rect, Mathf and Random.
using System;
using System.Globalization;

namespace UnityEngine
{
   public struct Vector2
   {
      public float x, y;

      public Vector2(float x, float y) { this.x = x; this.y = y; }

      public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
      public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
   }

   public struct Vector3
   {
      public float x, y, z;

      public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
      public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }

      public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
      public static Vector3 one { get { return new Vector3(1, 1, 1); } }
      public static Vector3 up { get { return new Vector3(0, 1, 0); } }
      public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
      public static Vector3 right { get { return new Vector3(1, 0, 0); } }
      public static Vector3 back { get { return new Vector3(0, 0, -1); } }

      internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

      public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
      public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
      public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
      public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

      /// <summary>Nearly equal, as Unity compares vectors.</summary>
      public static bool operator ==(Vector3 a, Vector3 b) {
         float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
         return dx * dx + dy * dy + dz * dz < 9.99999944E-11f;
      }

      public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

      public override bool Equals(object other) { return other is Vector3 && x == ((Vector3)other).x && y == ((Vector3)other).y && z == ((Vector3)other).z; }
      public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

      public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
   }

   public struct Quaternion
   {
      public float x, y, z, w;

      public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

      public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

      public static Quaternion operator *(Quaternion a, Quaternion b) {
         return new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
      }

      public static Vector3 operator *(Quaternion q, Vector3 v) {
         // v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
         float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
         return new Vector3(
            v.x + q.w * tx + (q.y * tz - q.z * ty),
            v.y + q.w * ty + (q.z * tx - q.x * tz),
            v.z + q.w * tz + (q.x * ty - q.y * tx));
      }

      internal static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

      /// <summary>Degrees; Unity's order: z, then x, then y.</summary>
      internal static Quaternion Euler(float x, float y, float z) {
         double hx = x * Math.PI / 360, hy = y * Math.PI / 360, hz = z * Math.PI / 360;
         Quaternion qx = new Quaternion((float)Math.Sin(hx), 0, 0, (float)Math.Cos(hx));
         Quaternion qy = new Quaternion(0, (float)Math.Sin(hy), 0, (float)Math.Cos(hy));
         Quaternion qz = new Quaternion(0, 0, (float)Math.Sin(hz), (float)Math.Cos(hz));
         return qy * qx * qz;
      }

      internal static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

      public Vector3 eulerAngles {
         get {
            double m12 = 2 * (y * z - w * x), m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y);
            double m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z), m00 = 1 - 2 * (y * y + z * z), m20 = 2 * (x * z - w * y);
            double ax = Math.Asin(Math.Max(-1, Math.Min(1, -m12))), ay, az;
            if( Math.Abs(m12) < 0.99999 ) {
               ay = Math.Atan2(m02, m22);
               az = Math.Atan2(m10, m11);
            } else {
               ay = Math.Atan2(-m20, m00);
               az = 0;
            }
            return new Vector3(Degrees(ax), Degrees(ay), Degrees(az));
         }
      }

      static float Degrees(double radians) {
         // Unlike Unity, which returns raw floats such as 359.9999, the angle is rounded to four
         // decimals before it wraps into [0, 360): 359.99999 rounds to 360 and wraps to 0, -90
         // gives 270, and the negative zero from -0.00001 becomes a plain 0 through the d == 0
         // check.
         double d = Math.Round(radians * 180 / Math.PI, 4) % 360;
         return (float)(d < 0 ? d + 360 : d == 0 ? 0 : d);
      }
   }

   public struct Color
   {
      public float r, g, b, a;

      public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

      public static Color white { get { return new Color(1, 1, 1, 1); } }
      public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }

      public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
   }

   public struct Rect
   {
      /// <summary>
      /// Unlike Unity, whose Rect keeps its position and size, this stub ignores all four arguments
      /// and stores nothing.
      /// </summary>
      public Rect(float x, float y, float width, float height) { }
   }

   public static class Mathf
   {
      public static float Abs(float f) { return Math.Abs(f); }
      public static int Abs(int value) { return Math.Abs(value); }
      public static float Ceil(float f) { return (float)Math.Ceiling(f); }
      public static float Floor(float f) { return (float)Math.Floor(f); }
      /// <summary>Halves go to the even number, as Unity's Math.Round does.</summary>
      public static float Round(float f) { return (float)Math.Round(f); }
      public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
      public static int FloorToInt(float f) { return (int)Math.Floor(f); }
      public static int RoundToInt(float f) { return (int)Math.Round(f); }
      public static float Max(float a, float b) { return a > b ? a : b; }
      public static float Min(float a, float b) { return a < b ? a : b; }
      public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
      public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
      public static float Clamp01(float value) { return Clamp(value, 0, 1); }
      public static float Lerp(float a, float b, float t) { return a + (b - a) * (t < 0 ? 0 : t > 1 ? 1 : t); }
   }

   public static class Random
   {
      static System.Random rng = new System.Random();

      /// <summary>Seeds the generator so runs repeat.</summary>
      public static void InitState(int seed) { rng = new System.Random(seed); }

      /// <summary>min inclusive, max exclusive (min when max &lt;= min).</summary>
      public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

      /// <summary>Both ends inclusive.</summary>
      public static float Range(float min, float max) { return min + (max - min) * (rng.Next(0, 0x1000001) / (float)0x1000000); }
   }
}
