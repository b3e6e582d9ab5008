/*
 * Builds the two tube-shaped rails that run along the left and right edges of one track segment.
 * Generate walks the segment's vertex rows and, for each row, places a ring of numBorderHQuads + 1
 * points on a circle that touches the track edge. GenerateMesh turns the two vertex arrays into
 * Unity meshes under the given parent, and Clear destroys them again. Triangle indices and UVs are
 * static and shared by every border. GenerateTriangleIndices must therefore run before any
 * GenerateMesh call, with a segment whose _numVQuads matches the one being meshed.
 */
using UnityEngine;

public class TrackBorder
{
	/// <summary>
	/// Radius of the rail tube in world units. It is also how far the circle centre sits outside
	/// the track edge.
	/// </summary>
	private const float borderRadius = 1.5f;
	/// <summary>
	/// How many times the border texture repeats along one segment's length.
	/// </summary>
	private const float borderTexRepeat = 4;
	private TrackSegment ts;
	public Vector3[] borderVertsLeft;
	public Vector3[] borderVertsRight;
	public static Vector2[] borderUVsLeft, borderUVsRight;
	public static int[] borderTris;
	private GameObject borderMeshLeft, borderMeshRight;
	private Mesh leftMesh, rightMesh;

	#region "Border"
	public TrackBorder(TrackSegment ts_)
	{
		ts = ts_;
		Generate();
	}
	/// <summary>
	/// Faces around the tube. Each ring has one vertex more than this, because the last vertex
	/// repeats the first at 360 degrees and so gives the texture a seam.
	/// </summary>
	public static int numBorderHQuads = 6;
	public static void GenerateTriangleIndices(TrackSegment ts_)
	{
		int numSegmentVQuads_ = ts_._numVQuads;
		int numBorderVQuads_ = numSegmentVQuads_ + 1;
		int numBorderQuads_ = numBorderHQuads * numSegmentVQuads_ * 2; //number of quads in border
		// Six indices per quad (two triangles), e.g. 20 rows give 6 * 20 * 2 * 3 = 720 indices.
		int numBorderTriIndices_ = numBorderQuads_ * 3;
		borderTris = new int[numBorderTriIndices_];
		int numHVerts_ = numBorderHQuads + 1;
		int numUVs_ = numHVerts_ * numBorderVQuads_;
		borderUVsLeft = new Vector2[numUVs_];
		borderUVsRight = new Vector2[numUVs_];
		float uvFactor = 1f;
		for (int i = 0; i < numHVerts_; i++) {
			if (i < numBorderHQuads) {
				int tidx = i * 6;
				borderTris [tidx] = i;
				borderTris [tidx + 1] = i + numHVerts_;
				borderTris [tidx + 2] = i + numHVerts_ + 1;
				borderTris [tidx + 3] = i;
				borderTris [tidx + 4] = i + numHVerts_ + 1;
				borderTris [tidx + 5] = i + 1;
			}
			float step = (1f / numBorderHQuads);
			// V drops by two sixths per vertex and resets to 1 once it goes below zero, so the
			// texture repeats around the ring instead of spanning it once. The left side takes 1 -
			// uvFactor, which mirrors the right side.
			uvFactor -= step * 2;
			if (uvFactor < 0)
				uvFactor = 1;
			borderUVsLeft [i] = new Vector2 (0, 1 - uvFactor);
			borderUVsRight [i] = new Vector2 (0, uvFactor);
		}
		for (int j = 1; j < numBorderVQuads_; j++) {
			uvFactor = 1;
			float step = (1f / numBorderHQuads);
			for (int k = 0; k < numBorderHQuads + 1; k++) {
				int i = j * numHVerts_ + k;
				if (j < numBorderVQuads_ - 1 && k < numBorderHQuads) {
					// i - j is the quad number, because each earlier row has one more vertex than
					// quads. With 7 vertices per row, j = 1 and k = 0 give i = 7, quad 6 and tidx
					// = 36.
					int tidx = (i - j) * 6;
					borderTris [tidx] = i;
					borderTris [tidx + 1] = i + numHVerts_;
					borderTris [tidx + 2] = i + numHVerts_ + 1;
					borderTris [tidx + 3] = i;
					borderTris [tidx + 4] = i + numHVerts_ + 1;
					borderTris [tidx + 5] = i + 1;
				}
				uvFactor -= step * 2;
				if (uvFactor < 0)
					uvFactor = 1;
				// U grows along the segment so the texture repeats borderTexRepeat times. With 20
				// quad rows, 20 / 4 = 5, so U = j / 5 reaches 4 at the end row, j = 20.
				borderUVsLeft [i] = new Vector2 (j / (numSegmentVQuads_ / borderTexRepeat), 1 - uvFactor);
				borderUVsRight [i] = new Vector2 (j / (numSegmentVQuads_ / borderTexRepeat), uvFactor);
			}
		}
	}
	private void Generate()
	{
		int numSegmentVQuads_ = ts._numVQuads;
		int numBorderVQuads_ = numSegmentVQuads_ + 1;
		int numBorderVerts_ = (numBorderHQuads + 1) * numBorderVQuads_;
		borderVertsLeft = new Vector3[numBorderVerts_];
		borderVertsRight = new Vector3[numBorderVerts_];
		//generate vertices
		//make cylinder for track border
		for (int i = 0; i < numBorderVQuads_; i++) {
			//calculate normal and right vectors as prerequisite for corner calculation
			Vector3 normal_ = Vector3.up;
			Vector3 right_ = Vector3.right;
			Vector3 forward_ = Vector3.forward;
			// Rows before the end row read the segment's own line frames. The extra end row takes
			// its normal from the segment's endPoint and reuses the previous line's forward.
			if (i < numBorderVQuads_ - 1) {
				normal_ = ts.getNormalAt (i);
				right_ = ts.getBaseLineAt (i);
				forward_ = ts.getForwardAt (i);
			} else {
				normal_ = ts.endPoint.normal;
				right_ = ts.getBaseLineAt (i);
				forward_ = ts.getForwardAt (i - 1);
			}
			//calculate left and right origins for this line
			Vector3 originLeft_ = ts.getPosAt (i) - right_ * ts._quadWidth * ts._numHQuads / 2;
			// The edges sit half the track width, _quadWidth * _numHQuads / 2, from the centre
			// line. With a quad width of 2 and 4 quads, that is 4 units to either side.
			Vector3 originRight_ = ts.getPosAt (i) + right_ * ts._quadWidth * ts._numHQuads / 2;
			GenerateBorderVerts (i, originLeft_, originRight_, normal_, right_, forward_);
		}
	}
	private void GenerateBorderVerts(int line_, Vector3 originLeft_, Vector3 originRight_, Vector3 normal_, Vector3 baseLine_, Vector3 forward_)
	{
		int numBorderHVerts_ = numBorderHQuads + 1;
		int bidx_ = line_ * numBorderHVerts_;
		//sets the center of the circle for the rotation calculation
		Vector3 cOriginLeft_ = originLeft_ - baseLine_ * borderRadius;
		// Moving each centre one radius further out makes step 0 of the ring land exactly on the
		// track edge.
		Vector3 cOriginRight_ = originRight_ + baseLine_ * borderRadius;
		//the border quads form a full circle, rotation step is 360 / numBorderHQuads degrees
		float stepSize = 360f / numBorderHQuads;
		for (int j = 0; j < numBorderHVerts_; j++) {
			// Step j turns the side vector about forward, so the ring lies in the plane across the
			// track. The last step reaches 360 degrees and repeats step 0's position.
			Quaternion q_ = Quaternion.AngleAxis (stepSize * j, forward_);
			Vector3 right_new = q_ * baseLine_;
			borderVertsLeft [bidx_ + j] = cOriginLeft_ + right_new * borderRadius;
			//Calculate again for right hand side but inverse rotation
			q_ = Quaternion.AngleAxis (stepSize * j, forward_);
			// The right ring starts from -baseLine, pointing back toward the track, so its step 0
			// is originRight itself. The angle matches the left ring's.
			right_new = q_ * -baseLine_;
			borderVertsRight [bidx_ + j] = cOriginRight_ + right_new * borderRadius;
		}
	}
	public void GenerateMesh(Transform parent_, Material mat_)
	{
		//create GameObjects for borders
		borderMeshLeft = new GameObject ("borderLeft" + ts._index);
		borderMeshRight = new GameObject ("borderRight" + ts._index);
		borderMeshLeft.transform.parent = parent_;
		borderMeshRight.transform.parent = parent_;
		// create mesh for left hand side border
		leftMesh = new Mesh ();
		leftMesh.Clear ();
		leftMesh.name = "borderMeshLeft" + ts._index;
		leftMesh.vertices = borderVertsLeft;
		leftMesh.uv = borderUVsLeft;
		leftMesh.triangles = borderTris;
		leftMesh.RecalculateNormals ();
		leftMesh.RecalculateBounds ();
		MeshFilter meshFilter = borderMeshLeft.AddComponent<MeshFilter> ();
		meshFilter.mesh = leftMesh;

		// create mesh for right hand side border
		rightMesh = new Mesh ();
		rightMesh.Clear ();
		rightMesh.name = "borderMeshRight" + ts._index;
		rightMesh.vertices = borderVertsRight;
		rightMesh.uv = borderUVsRight;
		rightMesh.triangles = borderTris;
		rightMesh.RecalculateNormals ();
		rightMesh.RecalculateBounds ();
		MeshFilter meshFilter2 = borderMeshRight.AddComponent<MeshFilter> ();
		meshFilter2.mesh = rightMesh;

		//add the mesh renderer component
		MeshRenderer meshRenderer = borderMeshLeft.AddComponent<MeshRenderer> ();
		// set the shadow settings things off for performance optimizing
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;
		meshRenderer.material = mat_;
		//make one for the right hand side too
		MeshRenderer meshRenderer2 = borderMeshRight.AddComponent<MeshRenderer> ();
		// set the shadow settings things off for performance optimizing
		meshRenderer2.castShadows = false;
		meshRenderer2.receiveShadows = false;
		meshRenderer2.material = mat_;
	}
	/// <summary>
	/// Reads the objects that GenerateMesh created, so GenerateMesh must have run first. The
	/// renderer, filter and mesh are destroyed before their GameObjects.
	/// </summary>
	public void Clear()
	{
		//clear left hand side border
		Object.Destroy (borderMeshLeft.GetComponent<MeshRenderer> ());
		Object.Destroy (borderMeshLeft.GetComponent<MeshFilter> ());
		Object.Destroy (leftMesh);
		//clear right hand side border
		Object.Destroy (borderMeshRight.GetComponent<MeshRenderer> ());
		Object.Destroy (borderMeshRight.GetComponent<MeshFilter> ());
		Object.Destroy (rightMesh);
		Object.Destroy (borderMeshLeft);
		Object.Destroy (borderMeshRight);
	}
	#endregion
}
