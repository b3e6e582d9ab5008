/*
 * Turns one TrackSegment into a rendered mesh on a new GameObject. A TOP flag uses the segment's
 * _verts and a BOTTOM flag uses its mirrored _bottomVerts; both take the segment's static UV and
 * triangle arrays, so generateTriangleIndices must have run first. A top mesh hands its
 * recalculated normals back to the segment.
 */
using UnityEngine;

public class TrackSegmentMesh
{
	public const int TOP = 0;
	public const int BOTTOM = 1;
	public GameObject segmentObject = null;
	public Mesh _modelMesh = null;
	protected MeshFilter _meshFilter;
	protected MeshRenderer _meshRenderer;
	public Material _mat = null;
	TrackSegment _ts = null;
	int flag = 0;
	
	public TrackSegmentMesh (TrackSegment ts_, int flag_)
	{
		segmentObject = new GameObject ();
		flag = flag_;
		_ts = ts_;
		generate ();
	}
	
	void generate ()
	{
		_mat = Resources.Load ("materials/track_material_road") as Material;
		if (flag == TOP) {
			_modelMesh = new Mesh ();
			_modelMesh.Clear ();
			_modelMesh.name = "TopSegment " + _ts._index;
			_modelMesh.vertices = _ts._verts;
			// UVs
			_modelMesh.uv = TrackSegment._uvs;
			_modelMesh.triangles = TrackSegment._tris;
		}
		if (flag == BOTTOM) {
			_modelMesh = new Mesh ();
			_modelMesh.Clear ();
			_modelMesh.name = "BottomSegment " + _ts._index;
			_modelMesh.vertices = _ts._bottomVerts;
			_modelMesh.uv = TrackSegment._uvs;
			_modelMesh.triangles = TrackSegment._tris;
			
		}
		
		segmentObject.name = _modelMesh.name;
		_modelMesh.Optimize ();
		_modelMesh.RecalculateNormals ();
		_modelMesh.RecalculateBounds ();
		
		if (flag == TOP) {
			// The segment's getNormalAt(line, xOffset) reads these normals.
			_ts._topNormals = _modelMesh.normals;
		}
		_meshFilter = segmentObject.AddComponent (typeof(MeshFilter)) as MeshFilter;
		_meshFilter.mesh = _modelMesh;
		
		_meshRenderer = segmentObject.AddComponent (typeof(MeshRenderer)) as MeshRenderer;
		// The underside neither casts nor receives shadows.
		if (flag == BOTTOM) {
			segmentObject.renderer.receiveShadows = false;
			segmentObject.renderer.castShadows = false;
		}
		
		// Resources.Load returns null when the material is not found, and in that case the default
		// material is tinted green.
		if (_mat) {
			_meshRenderer.renderer.material = _mat;
		} else {
			_meshRenderer.renderer.material.color = new Color (0.2f, 0.7f, 0.2f);
		}
	}

	public void setMaterial (Material mat_)
	{
		if (mat_) {
			_mat = mat_;
			_meshRenderer.renderer.material = _mat;
		} else {
			_meshRenderer.renderer.material.color = new Color (0.2f, 0.7f, 0.2f);
		}
	}
	
	public void Destroy ()
	{
		GameObject.Destroy (_meshRenderer);
		GameObject.Destroy (_meshFilter);
		// A Mesh created with new is not freed along with its GameObject, so it is destroyed
		// explicitly.
		GameObject.Destroy (_modelMesh);
		GameObject.Destroy (segmentObject);
	}
}
