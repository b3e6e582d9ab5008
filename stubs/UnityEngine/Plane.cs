// Stand-in for Unity's Plane (not Unity): a plane through three points, of which the game reads the normal.
namespace UnityEngine
{
    public struct Plane
    {
        public Vector3 normal;

        // Through three points; the normal follows the winding a -> b -> c.
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            normal = Vector3.Cross(b - a, c - a).normalized;
        }
    }
}
