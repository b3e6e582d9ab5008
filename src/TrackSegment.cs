/*
 * Builds one piece of track as a row-major vertex grid of (_numHQuads + 1) columns by (_numVQuads
 * + 1) rows. The constructor continues from the previous segment: row 0 reuses that segment's last
 * row, and each later row comes from walking endPoint forward while bend, slope and concave ramp
 * from the previous segment's values to this one's. A mirrored, lowered copy forms the underside,
 * and static triangle and UV arrays serve every segment. Queries derive positions, normals,
 * forward vectors and curve angles per row, and getNormalAt(line, xOffset) needs _topNormals,
 * which TrackSegmentMesh fills.
 */
using UnityEngine;


public class TrackSegment
{
	public const int EMPTY_FLAG 	= 0;
	public const int LOOPING_FLAG 	= 1;
	public const int SCREW_FLAG		= 2;
	protected string _name;
	public int _numHQuads;
	public int _numVQuads;
	public int _index;
	
	public float _quadWidth;
	public float _width;
	
	public float _quadLength;
	
	TrackSegment _previous;
	
	public float _bend;
	public float _slope;
	public float _concave;
	protected int _flag;
	
	/// <summary>
	/// Vertex (x, y) sits at y * (_numHQuads + 1) + x, with columns 0 to _numHQuads across and rows
	/// 0 to _numVQuads along.
	/// </summary>
	public Vector3[] _verts;
	public Vector3[] _bottomVerts;
	
	/// <summary>
	/// Static, so one copy serves every segment; generateTriangleIndices must run before
	/// TrackSegmentMesh reads these, and running it again replaces them for all segments.
	/// </summary>
	public static Vector2[] _uvs;
	public static int[] _tris;
	
	public Vector3[] _topNormals = null;
	/// <summary>
	/// After construction this holds the frame the last row was placed from, which is where the
	/// next segment starts.
	/// </summary>
	public TrackPoint endPoint = null;
	
	public TrackBorder border = null;
	public float trackTextureLength = 20;
	
	public TrackSegment (int index_, TrackSegment predecessor_, float curve_, float slope_, float concave_, int flag_)
	{
		_slope = slope_;
		_bend = curve_;
		_concave = concave_;
		_previous = predecessor_;
		_index = index_;
		_name = "TrackSegment #" + _index;
		_quadWidth = TrackGenerator.instance ()._quadWidth;	
		_quadLength = TrackGenerator.instance ()._quadLength;		
		_numHQuads = TrackGenerator.instance ()._numHQuads;
		_numVQuads = TrackGenerator.instance ()._numVQuads;
		// Flat span of a row; 12 quads of width 2 give 24.
		_width = _quadWidth * _numHQuads;

		if (_previous != null) {
			endPoint = new TrackPoint (_previous.endPoint);
		} else {
			endPoint = new TrackPoint (Vector3.zero, Vector3.forward, Vector3.right);
		}
		// The vertices must exist before the border, which receives this segment, and the bottom
		// copy are made.
		generateSegment (endPoint);
		border = new TrackBorder (this);
		generateBottom ();
		
	}

	
	public string name ()
	{
		return _name;
	}
	
	public void generateTriangleIndices ()
	{
		// Two triangles per quad, so 12 by 4 quads give 96 triangles and 288 indices.
		int numTriangles = _numHQuads * _numVQuads * 2;
		int numIndices = numTriangles * 3;
		_tris = new int[numIndices];
		int horizontalStride = _numHQuads + 1;
		int verticalStride = _numVQuads + 1;
		int uvsCount = horizontalStride * verticalStride;
		_uvs = new Vector2[uvsCount];
		// generate the first line of quads
		for (int x = 0; x < _numHQuads + 1; ++x) {
			// The last column starts no quad but still needs a UV.
			if (x < _numHQuads) {
				int baseIndex = x * 6;
				// Each quad splits along its diagonal into (i, i + stride, i + stride + 1) and (i,
				// i + stride + 1, i + 1), where i is its first corner.
				_tris [baseIndex + 0] = x;
				_tris [baseIndex + 1] = x + horizontalStride;
				_tris [baseIndex + 2] = x + horizontalStride + 1;
				_tris [baseIndex + 3] = x;
				_tris [baseIndex + 4] = x + horizontalStride + 1;
				_tris [baseIndex + 5] = x + 1;
			}
			_uvs [x] = new Vector2 ((float)x / _numHQuads, 0.0f);
		}
		// generate the other lines of quads
		for (int y = 1; y < _numVQuads + 1; ++y) {
			for (int x = 0; x < _numHQuads + 1; ++x) {
				int i = y * horizontalStride + x;
				// The last row starts no quads, so only the rows before it write triangles.
				if (y < verticalStride - 1 && x < _numHQuads) {
					// Subtracting y turns the vertex index into a quad index, because each row has
					// one more vertex than quads; with 12 quads, row 1 column 0 is vertex 13, quad
					// 12, index 72.
					int baseIndex = (i - y) * 6;
					_tris [baseIndex + 0] = i;
					_tris [baseIndex + 1] = i + horizontalStride;
					_tris [baseIndex + 2] = i + horizontalStride + 1;
					_tris [baseIndex + 3] = i;
					_tris [baseIndex + 4] = i + horizontalStride + 1;
					_tris [baseIndex + 5] = i + 1;
				}
				// v grows by 1 / trackTextureLength per row, so one texture length spans 20 rows
				// by default.
				_uvs [i] = new Vector2 ((float)x / _numHQuads, y / trackTextureLength);
			}
		}
		
		
		TrackBorder.GenerateTriangleIndices (this);
	}
	
	/// <summary>
	/// Moves start_ row by row and places each row around it, so on return start_ holds the frame
	/// of the last row.
	/// </summary>
	void generateSegment (TrackPoint start_)
	{
		int horizontalStride = _numHQuads + 1;
		int verticalCount = _numVQuads + 1;
		int vertexCount = horizontalStride * verticalCount;
		_verts = new Vector3[vertexCount];
		
		float prev_bend_ = 0f;
		float prev_slope_ = 0f;
		float prev_concave_ = 0f;

		if (_previous != null) {
			prev_bend_ = _previous._bend;
			prev_slope_ = _previous._slope;
			prev_concave_ = _previous._concave;
		}

		float conc_ = prev_concave_;

		// Each step is a linear ramp: after row y the value is previous + y * step and reaches
		// this segment's value on the last row; from 0 to 1 over 4 rows gives 0.25, 0.5, 0.75 and
		// 1.
		float conc_step_ = (_concave - prev_concave_) / _numVQuads;
		float bend_ = prev_bend_;
		float bend_step_ = (_bend - prev_bend_) / _numVQuads;
		float slope_ = prev_slope_;
		float slope_step_ = (_slope - prev_slope_) / _numVQuads;
		// Only the first segment builds row 0 itself, and it uses the previous concave of 0, so
		// that row is flat.
		if (_previous == null) {
			// fx runs from -_width / 2 to +_width / 2 along baseLine, which centres the row on
			// pos; with 12 quads of 2 it goes -12, -10, and so on up to 12.
			float fx = -_numHQuads / 2f * _quadWidth;
			
			conc_ = prev_concave_;
			// Over the row, theta_ goes from 0 to PI. Sin lifts the middle by conc_ along the
			// normal and leaves both edges flat.
			float step_ = Mathf.PI / _numHQuads;
			float theta_ = 0f;
			for (int x = 0; x < horizontalStride; ++x) {
				//generate concave in side lines
				float next_concave_ = conc_ * Mathf.Sin (theta_);
				_verts [x] = start_.pos + start_.baseLine * fx;
				_verts [x] += start_.normal * next_concave_;
				fx += _quadWidth;
				theta_ += step_;
			}
			
		} else {
			// Row 0 copies the previous segment's last row so that the meshes share an edge. The
			// index uses this segment's vertexCount, so both segments need the same grid size.
			int index_ = vertexCount - horizontalStride;
			for (int x = 0; x < horizontalStride; ++x) {
				_verts [x] = _previous._verts [index_ + x];
			}
		}
		for (int y = 1; y < verticalCount; ++y) {
			bend_ += bend_step_;
			slope_ += slope_step_;
			//generate bend horizontal line 
			start_.Rotate (bend_, slope_, -bend_);
			// The forward step shrinks by 90% of slope times _quadLength: length 1.5 with slope
			// 0.2 moves 1.23, and a slope above about 1.11 makes the step negative.
			float offset_ = _quadLength * slope_ * 0.9f;
			start_.Move (_quadLength - offset_);
			float fx = -_numHQuads / 2f * _quadWidth;
		
			conc_ += conc_step_;
			float step_ = Mathf.PI / _numHQuads;
			float theta_ = 0;
			for (int x = 0; x < horizontalStride; ++x) {
				//generate concave in side lines
				int index = y * horizontalStride + x;
				float next_concave_ = conc_ * Mathf.Sin (theta_);
				_verts [index] = start_.pos + start_.baseLine * fx;
				_verts [index] += start_.normal * next_concave_;
				fx += _quadWidth;
				theta_ += step_;
			}
		}

	}
	
	void generateBottom ()
	{
		_bottomVerts = new Vector3[_verts.Length];
		for (int y = 0; y < _numVQuads + 1; ++y) {
			for (int x = 0; x < _numHQuads + 1; ++x) {
				int topIndex = y * (_numHQuads + 1) + x;
				// Columns are read in reverse, so the shared triangle indices wind the opposite
				// way here and the underside faces point away from the top. Each vertex also drops
				// 0.5 in world y.
				int botIndex = y * (_numHQuads + 1) + (_numHQuads - x);
				Vector3 pos_ = _verts [botIndex];			
				pos_.y -= 0.5f;
				_bottomVerts [topIndex] = pos_;
			}
		}
	}
	
	public Vector3[] getVerts ()
	{
		return _verts;
	}
	
	public Vector3 getLastLeftPoint ()
	{
		// Column 0 of the last row.
		return _verts [_verts.Length - _numHQuads - 1];
	}
	
	public Vector3 getLastRightPoint ()
	{
		return _verts [_verts.Length - 1];
	}
	
	/// <summary>
	/// Takes cross(last column minus column 0, up), so a last row running along +x gives +z.
	/// </summary>
	public Vector3 getForwardVector ()
	{
		Vector3 v1_ = getLastRightPoint ();
		Vector3 v0_ = getLastLeftPoint ();
		return new Plane (v0_, v1_, v0_ + new Vector3 (0, 1f, 0)).normal;
	}
	
	public Vector3 getNormal ()
	{
		Vector3 v0_ = getLastRightPoint ();
		Vector3 v1_ = getLastLeftPoint ();		
		// Column 1 of the row before last; with the last row along +x and the earlier row toward
		// -z, the normal comes out as +y.
		Vector3 v3_ = _verts [_verts.Length - 1 - 2 * _numHQuads];
		return new Plane (v1_, v0_, v3_).normal;
	}
	
	public Vector3 getBaseLine ()
	{
		Vector3 v0_ = getLastRightPoint ();
		Vector3 v1_ = getLastLeftPoint ();		
		return (v0_ - v1_).normalized;
	}

	
	public static float degToRad (float f_)
	{
		return f_ * Mathf.Deg2Rad;
	}

	public static Vector3 getForward (Vector3 v0_, Vector3 v1_)
	{
		return new Plane (v0_, v1_, v1_ + new Vector3 (0, 1f, 0)).normal;
	}
	public static Vector3 getForward (Vector3 v0_, Vector3 v1_, Vector3 vn_)
	{
		return new Plane (v0_, v1_, v1_ + vn_).normal;
	}
	
	public Vector3 getPosAt (int line_)
	{
		// This is the midpoint of the row's two end vertices on the straight chord, so it ignores
		// the concave offset of the middle vertices.
		int index0 = line_ * (_numHQuads + 1);
		int index1 = line_ * (_numHQuads + 1) + _numHQuads; 
		Vector3 v0_ = _verts [index1];
		Vector3 v1_ = _verts [index0];	
		return v0_ + (v1_ - v0_) / 2f;
	}
	
	public Vector3 getPosAt (int line_, float normalizedXOffset_)
	{
		// A value of 1 or more clamps to the last column; other values are expected in the range 0
		// up to 1.
		if (normalizedXOffset_ >= 1.0f) {
			return _verts [line_ * (_numHQuads + 1) + _numHQuads]; 
		}
		
		float offset = normalizedXOffset_ * _width;
		
		// Truncation picks the quad: with 12 quads of 2 and a value of 0.3, offset is 7.2 and
		// index is 3, so the point lies 1.2 from column 3 toward column 4.
		int index = (int)(normalizedXOffset_ * _numHQuads);
		
		Vector3 v0_ = _verts [line_ * (_numHQuads + 1) + index];
		Vector3 v1_ = _verts [line_ * (_numHQuads + 1) + index + 1];
		Vector3 dir = (v1_ - v0_).normalized;
		float nextOffset = offset - index * _quadWidth;
		return v0_ + dir * nextOffset;
		
	}
	
	public Vector3 getNormalAt (int line_, float xOffset_)
	{
		// _topNormals is null until a TOP TrackSegmentMesh is built for this segment. Between the
		// ends, the result blends the two end-column normals, not the neighbouring ones.
		if (xOffset_ >= 1f) {
			return _topNormals [line_ * (_numHQuads + 1) + _numHQuads];
		}
		if (xOffset_ <= 0f) { 
			return _topNormals [line_ * (_numHQuads + 1)];
		}
		
		Vector3 v0_ = _topNormals [line_ * (_numHQuads + 1)];
		Vector3 v1_ = _topNormals [line_ * (_numHQuads + 1) + _numHQuads];
		return Vector3.Lerp (v0_, v1_, xOffset_);
	}
	
	/// <summary>
	/// xOffset_ is an int, so getNormalAt only ever returns an end value: 0 or less gives column
	/// 0's normal, and 1 or more gives the last column's. Unlike getForwardAt(line), the result is
	/// negated.
	/// </summary>
	public Vector3 getForwardAt (int line_, int xOffset_)
	{

		int index0 = line_ * (_numHQuads + 1);
		int index1 = line_ * (_numHQuads + 1) + _numHQuads; 
		Vector3 v0_ = _verts [index1];
		Vector3 v1_ = _verts [index0];	
		return -getForward (v0_, v1_, getNormalAt (line_, xOffset_));
	}
	
	public Vector3 getForwardAt (int line_)
	{
		
		int index0 = line_ * (_numHQuads + 1);
		int index1 = line_ * (_numHQuads + 1) + _numHQuads; 
		
		// v1_ minus v0_ points from the last column to column 0, so for a row along +x with normal
		// +y, getForward returns -z.
		Vector3 v0_ = _verts [index1];
		Vector3 v1_ = _verts [index0];	
		return getForward (v0_, v1_, getNormalAt (line_));
	}
	
	/// <summary>
	/// Plane normal from the centre vertex, the next one across, and the centre vertex one row
	/// further along (for the last row, the centre one row back, mirrored ahead).
	/// </summary>
	public Vector3 getNormalAt (int line_)
	{
		Vector3 v0_ = _verts [line_ * (_numHQuads + 1) + (_numHQuads / 2)];
		Vector3 v2_ = _verts [line_ * (_numHQuads + 1) + (_numHQuads / 2) + 1];
		Vector3 v1_;
		if( line_ <  _numVQuads) {
			v1_ = _verts [line_ * (_numHQuads + 1) + (_numHQuads / 2) + _numHQuads + 1];
		} else {
			// The last row has no row after it: the centre vertex one row back, mirrored ahead.
			v1_ = v0_ + v0_ - _verts [line_ * (_numHQuads + 1) + (_numHQuads / 2) - _numHQuads - 1];
		}
	
		return new Plane (v0_, v1_, v2_).normal;
	}
	
	public Vector3 getBaseLineAt (int line_)
	{
		Vector3 v0_ = _verts [line_ * (_numHQuads + 1) + (_numHQuads / 2)];
		Vector3 v1_ = _verts [line_ * (_numHQuads + 1) + (_numHQuads / 2) + 1];
		// Copying the height makes the direction horizontal.
		v1_.y = v0_.y;
		return (v1_ - v0_).normalized;
	}

	public float GetCurveAngleAt(int line)
	{
		float ca = 0.0f;
		if(line > 0)
		{
			ca = Quaternion.FromToRotation(getForwardAt(line-1), getForwardAt(line)).eulerAngles.y;
		}
		else
		{
			// Row 0 has no row before it, so it compares rows 0 and 1 instead.
			ca = Quaternion.FromToRotation(getForwardAt(line), getForwardAt(line+1)).eulerAngles.y;
		}
		// eulerAngles.y lies in [0, 360); DeltaAngle maps it to (-180, 180] and the sign is
		// flipped, so 350 gives 10 and 5 gives -5.
		return -Mathf.DeltaAngle(0,ca);
	}
}
