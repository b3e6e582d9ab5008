// Stand-in for Unity's meshes, renderers, materials, textures, lights, particles and colliders (not Unity). Nothing
// is drawn: meshes and materials hold their data, textures their size and pixels, colliders their boxes.

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public void Encapsulate(Vector3 p)
        {
            Vector3 lo = Vector3.Min(min, p), hi = Vector3.Max(max, p);
            center = (lo + hi) * 0.5f;
            size = hi - lo;
        }

        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];
        Vector3[] norms = new Vector3[0];

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
        /// <summary>
        /// Assigning triangles leaves bounds unchanged here. Unity recalculates the bounds on that
        /// assignment.
        /// </summary>
        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
        public Bounds bounds { get; private set; }

        public void Clear() { verts = new Vector3[0]; uvs = new Vector2[0]; tris = new int[0]; norms = new Vector3[0]; }
        /// <summary>
        /// Does nothing in this stub. Unity reorders the mesh's vertex and index data for faster
        /// drawing.
        /// </summary>
        public void Optimize() { }

        /// Each vertex normal is the normalised sum of the (area-weighted) normals of the triangles using it; a
        /// triangle (a, b, c) faces along Cross(b - a, c - a).
        public void RecalculateNormals()
        {
            norms = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i]], b = verts[tris[i + 1]], c = verts[tris[i + 2]];
                Vector3 n = Vector3.Cross(b - a, c - a);
                norms[tris[i]] += n;
                norms[tris[i + 1]] += n;
                norms[tris[i + 2]] += n;
            }
            for (int i = 0; i < norms.Length; i++) norms[i] = norms[i].normalized;
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        /// <summary>
        /// A coordinate outside the texture throws here through the array index, or lands in a
        /// neighbouring row when only x is out of range. Unity clamps or repeats it according to
        /// the wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        /// <summary>
        /// Does nothing here, since SetPixel and SetPixels already change the stored pixels. In
        /// Unity, Apply uploads those changes to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public sealed class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        internal Material() { }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
    }

    public class Renderer : Component
    {
        public bool castShadows = true;
        public bool receiveShadows = true;
        Material shared;
        bool instanced;

        public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }

        /// Reading gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (!instanced) { shared = shared == null ? new Material() : new Material(shared); instanced = true; }
                return shared;
            }
            set { shared = value; instanced = false; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public enum LightShadows { None, Hard }

    public sealed class Light : Behaviour
    {
        LightShadows lightShadows = LightShadows.None;

        public LightShadows shadows
        {
            get { return lightShadows; }
            // Every assignment also writes a log line, which Unity's Light does not do.
            set { lightShadows = value; Debug.Log(name + ": shadows " + value); }
        }
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

    public static class QualitySettings
    {
        public static QualityLevel currentLevel = QualityLevel.Good;
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
    }

    public sealed class ParticleAnimator : Component
    {
        public Color[] colorAnimation = { Color.white, Color.white, Color.white, Color.white, Color.white };
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// The axis-aligned world box around the collider's eight corners.
        internal Bounds WorldBounds()
        {
            Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(corner, size)));
            }
            return b;
        }
    }

    public sealed class CharacterController : Collider { }
}
