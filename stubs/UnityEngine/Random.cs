// Stand-in for Unity's Random (not Unity): random numbers from one shared System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        static int currentSeed;

        public static int seed
        {
            get { return currentSeed; }
            set { currentSeed = value; rng = new System.Random(value); }
        }

        public static float value { get { return (float)rng.NextDouble(); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // Integer in min..max-1; min when the range is empty.
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

        // Uniform on the sphere: z uniform in -1..1 (Archimedes), azimuth uniform.
        public static Vector3 onUnitSphere
        {
            get
            {
                double z = 2.0 * rng.NextDouble() - 1.0, phi = 2.0 * Math.PI * rng.NextDouble();
                double r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(phi)), (float)(r * Math.Sin(phi)), (float)z);
            }
        }

        // Uniform in the ball: a uniform direction scaled by the cube root of a uniform number.
        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(rng.NextDouble(), 1.0 / 3.0); } }

        // Uniform in the disc: radius is the square root of a uniform number.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = Math.Sqrt(rng.NextDouble()), phi = 2.0 * Math.PI * rng.NextDouble();
                return new Vector2((float)(r * Math.Cos(phi)), (float)(r * Math.Sin(phi)));
            }
        }
    }
}
