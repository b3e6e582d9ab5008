/*
 * Lays a textured decal strip over the middle of one track segment. The static
 * GenerateIndicesAndUVs fills triangle indices and UVs for a grid numHQuads wide and twice as
 * long, and all decals share them. Each instance copies vertices from its segment, builds a mesh
 * on a new GameObject under the given parent, and Clear destroys both.
 */
using UnityEngine;

public class TrackDecalMesh
{
	private const float yOffset = 0.3f;
	private GameObject decalObject;
	private TrackSegment topSegment;
	// static values to be shared across decal meshes in order to speed up initial generation
	public static Vector2[] uvs;
	public static int[] tris;
	public Vector3[] verts;
	public Vector3[] normals;
	private static int numHQuads;
	private static int numVQuads;
	private static int numHVerts;
	private static int numVVerts;
	private static int numTris;
	private static int numTriIndices;
	public Material mat;
	private Mesh mesh;

	/// <summary>
	/// GenerateIndicesAndUVs must have run first, since GenerateVerts sizes its arrays from the
	/// static counts. mat is assigned before GenerateMesh, which reads it.
	/// </summary>
	public TrackDecalMesh(TrackSegment ts_, Transform parent_, Material mat_)
	{
		decalObject = new GameObject ();
		topSegment = ts_;
		decalObject.name = "decal" + ts_._index;
		GenerateVerts ();
		mat = mat_;
		decalObject.transform.parent = parent_;
		GenerateMesh ();
	}

	public static void GenerateIndicesAndUVs(int numHQuads_)
	{
		numHQuads = numHQuads_;
		numVQuads = numHQuads * 2; //quad width * 2 == quad length

		numHVerts = numHQuads + 1;
		numVVerts = numVQuads + 1;

		// E.g. 4 quads across give 8 rows, 64 triangles and 192 indices over a 5 by 9 vertex grid.
		numTris = numHQuads * numVQuads * 2;
		numTriIndices = numTris * 3;
		tris = new int[numTriIndices];
		uvs = new Vector2[numHVerts * numVVerts];

		for (int i = 0; i < numHVerts; i++) {
			if(i < numHQuads)
			{
				int tidx = i * 6;
				tris[tidx] = i;
				tris[tidx+1] = i + numHVerts;
				tris[tidx+2] = i + numHVerts + 1;
				tris[tidx+3] = i;
				tris[tidx+4] = i + numHVerts + 1;
				tris[tidx+5] = i + 1;
			}

			uvs[i] = new Vector2((float)i/numHQuads, 0);
		}

		for (int j = 1; j < numVVerts; j++) {
			for( int k = 0; k <  numHVerts; k++)
			{
				int i = j * numHVerts + k;
				if( j < numVVerts-1 && k < numHQuads )
				{
					int tidx = (i-j) * 6;	
					tris[tidx] = i;
					tris[tidx+1] = i + numHVerts;
					tris[tidx+2] = i + numHVerts + 1;
					tris[tidx+3] = i;
					tris[tidx+4] = i + numHVerts + 1;
					tris[tidx+5] = i + 1;
				}

				// One texture covers the whole strip: U runs 0 to 1 across it and V runs 0 to 1
				// along it.
				uvs[i] = new Vector2((float)k/numHQuads, (float)j/numVQuads);
			}
		}
	}

	private void GenerateVerts()
	{
		verts = new Vector3[numHVerts * numVVerts];
		normals = new Vector3[numHVerts * numVVerts];

		// Centres the strip lengthwise on the segment; with 20 vertical quads and 4 horizontal
		// quads (an 8-quad strip) it starts at line 10 - 4 = 6. The segment needs at least
		// numVQuads + startLine lines, or the read runs past _verts.
		int startLine = topSegment._numVQuads / 2 - ( numVQuads / 2 );
		int startIndex = startLine * numHVerts;
		for(int i = 0; i < numHVerts * numVVerts; i++)
		{
			// Copies one contiguous run of segment vertices, which lines up row by row only if the
			// segment's rows also hold numHQuads + 1 vertices. Each vertex is lifted yOffset along
			// its top normal so the decal sits above the track surface.
			normals[i] = topSegment._topNormals[startIndex];
			verts [i] = topSegment._verts[startIndex] + normals[i] * yOffset;
			startIndex += 1;
		}
	}

	private void GenerateMesh()
	{
		mesh = new Mesh ();
		mesh.name = "decal_" + topSegment._index;
		mesh.Clear ();
		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.triangles = tris;
		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();

		MeshFilter meshFilter = decalObject.AddComponent<MeshFilter> ();
		meshFilter.mesh = mesh;

		MeshRenderer meshRenderer = decalObject.AddComponent<MeshRenderer> ();
		meshRenderer.material = mat;
	}

	public void Clear()
	{
		Object.Destroy (mesh);
		Object.Destroy (decalObject);
	}
}
