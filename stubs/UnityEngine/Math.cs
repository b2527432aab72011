// A stand-in for the Unity engine: vectors, rotations, colours, easing and random numbers. Only the
// members that src/ and the start call.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        /// <summary>
        /// Equal within a small tolerance, so that loops easing toward a target end.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            // Vectors within 0.001 of each other count as equal here; Unity's operator uses a much
            // tighter tolerance, about 1e-5.
            return (a - b).magnitude < 0.001f;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Vector3 v && this == v;
        }

        public override int GetHashCode()
        {
            // Every vector hashes to 0 here, unlike Unity, whose hash mixes the three components.
            return 0;
        }

        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            return new Vector3(Mathf.SmoothDamp(current.x, target.x, ref currentVelocity.x, smoothTime),
                Mathf.SmoothDamp(current.y, target.y, ref currentVelocity.y, smoothTime),
                Mathf.SmoothDamp(current.z, target.z, ref currentVelocity.z, smoothTime));
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 gap = target - current;
            float distance = gap.magnitude;
            return distance <= maxDistanceDelta ? target : current + gap * (maxDistanceDelta / distance);
        }
    }

    /// <summary>
    /// Kept as Euler angles in [0, 360), all that the callers use.
    /// </summary>
    public struct Quaternion
    {
        private Vector3 angles;

        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }

        public Vector3 eulerAngles
        {
            get { return angles; }
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return new Quaternion { angles = new Vector3(Mathf.repeat(euler.x, 360), Mathf.repeat(euler.y, 360), Mathf.repeat(euler.z, 360)) };
        }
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

        public static bool operator ==(Color x, Color y)
        {
            // Channels are compared exactly here; Unity compares colours with a small tolerance.
            return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        }

        public static bool operator !=(Color x, Color y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Color c && this == c;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(r, g, b, a);
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Clamp(float value, float min, float max)
        {
            // Math.Clamp throws when min > max, unlike Unity's Mathf.Clamp, which returns a value
            // without throwing.
            return Math.Clamp(value, min, max);
        }

        public static int Clamp(int value, int min, int max)
        {
            return Math.Clamp(value, min, max);
        }

        public static float Clamp01(float value)
        {
            return Math.Clamp(value, 0, 1);
        }

        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }

        internal static float repeat(float t, float length)
        {
            float wrapped = t - (float)Math.Floor(t / length) * length;
            return wrapped >= length ? 0 : wrapped;
        }

        /// <summary>
        /// Moves a by t of the short way round to b.
        /// </summary>
        public static float LerpAngle(float a, float b, float t)
        {
            float delta = repeat(b - a, 360);
            if (delta > 180)
            {
                delta -= 360;
            }
            return a + delta * Clamp01(t);
        }

        /// <summary>
        /// A critically damped spring, one Time.deltaTime step toward the target, that gets there
        /// in about smoothTime; the velocity is kept in the ref. It stops at the target rather than
        /// pass it.
        /// </summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            float omega = 2 / Math.Max(smoothTime, 0.0001f);
            // Math.Exp is exact here, and there is no maxSpeed limit; Unity approximates the decay
            // with a polynomial and clamps the change by maxSpeed.
            float decay = (float)Math.Exp(-omega * Time.deltaTime);
            float gap = current - target;
            float push = (currentVelocity + omega * gap) * Time.deltaTime;
            currentVelocity = (currentVelocity - omega * push) * decay;
            float output = target + (gap + push) * decay;
            if (target - current > 0 == output > target)
            {
                currentVelocity = 0;
                return target;
            }
            return output;
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>
        /// The upper bound is left out.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            // System.Random.Next throws when min > max; Unity returns a value instead.
            return generator.Next(minInclusive, maxExclusive);
        }
    }
}
