// Plain stand-in for the Unity engine: UnityEngine.Random, the engine's own seeded generator
// (xorshift128 over a copyable state). Not Unity, and not Unity's sequence.
using System;

namespace UnityEngine
{
    public static class Random
    {
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        static State current = Seeded(0);

        public static State state
        {
            get { return current; }
            set { current = value; }
        }

        public static void InitState(int seed)
        {
            current = Seeded(seed);
        }

        /// <summary> An int from min up to, not including, max; min itself when max is not above it. </summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return min + (int)(Next() % (uint)(max - min));
        }

        /// <summary> A float from min to max, both included. </summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * Value();
        }

        static float Value()
        {
            return (Next() & 0xFFFFFF) / (float)0xFFFFFF;
        }

        /// <summary> A point in the circle of radius 1, spread evenly over its area. </summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = Value() * 2 * Math.PI;
                double radius = Math.Sqrt(Value());
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }

        static State Seeded(int seed)
        {
            // Spreads the seed over the four words, none of them zero.
            uint x = (uint)seed;
            var seeded = new State();
            seeded.s0 = Mix(ref x);
            seeded.s1 = Mix(ref x);
            seeded.s2 = Mix(ref x);
            seeded.s3 = Mix(ref x) | 1;
            return seeded;
        }

        static uint Mix(ref uint x)
        {
            x = x * 1812433253u + 1;
            uint z = x;
            z = (z ^ (z >> 16)) * 0x45d9f3bu;
            z = (z ^ (z >> 16)) * 0x45d9f3bu;
            return z ^ (z >> 16);
        }

        static uint Next()
        {
            uint t = current.s0 ^ (current.s0 << 11);
            current.s0 = current.s1;
            current.s1 = current.s2;
            current.s2 = current.s3;
            current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
            return current.s3;
        }
    }
}
