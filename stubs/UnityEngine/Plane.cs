// Stand-in for Unity's Plane (not Unity): the plane of points p with Dot(normal, p) + distance == 0.
namespace UnityEngine
{
    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        // Through three points; the normal follows the winding a -> b -> c.
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            normal = Vector3.Cross(b - a, c - a).normalized;
            distance = -Vector3.Dot(normal, a);
        }
    }
}
