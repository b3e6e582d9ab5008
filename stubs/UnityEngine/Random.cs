// Stand-in for Unity's Random (not Unity): random numbers from one shared System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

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
    }
}
