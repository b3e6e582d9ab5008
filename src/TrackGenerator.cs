/*
 * Drives track construction as a singleton Unity component. The Generate coroutine clears any
 * previous track, then places the start platform and gate. It builds one TrackSegment per
 * fixed-update step from audio analysis values, meshing each segment twice and building its
 * border, and ends with an end platform. CreateDecalMeshes and CreatePostDecoration are separate
 * coroutines that read the _segments and _meshes lists Generate fills, so they run after it. The
 * access methods map a track-wide line index onto a segment and its local line, and clear tears
 * down the created objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

sealed class TrackGenerator : MonoBehaviour
{
    private TrackGenerator()
    {
    }

	public string[] decorationNames = new string[]{"SpaceGate"};
	public const string decorationPrefix = "prefabs/";
	public string platformPrefabName = "Platform";
	public const float PLATFORM_SCALE_FACTOR = .59f;

    private static TrackGenerator _instance = null;
    private static object syncRoot = new System.Object();

    private ArrayList _segments;
    private ArrayList _meshes;
	private ArrayList decals;
	/// <summary>
	/// Static, so it is shared across instances; clear empties it along with the track.
	/// </summary>
	public static ArrayList _obstacles = new ArrayList();
	private ArrayList borders;
    public int _numSegments;
    public float _quadWidth;
    public float _quadLength;
    public int _numHQuads;
    public int _numVQuads;
    public GameObject _group;
	public GameObject getGroup()
	{
		return _group;
	}
	public bool isRunning	= false;
	/// <summary>
	/// isRunning stays true while Generate runs. isReady turns true only after the end platform is
	/// placed.
	/// </summary>
	public bool isReady	= false;
	private float progress = 0;
	private int currentSegmentIndex;
	private GameObject decoGroup;

    /// <summary>
    /// Double-checked lock: the GameObject and component are created on the first call only, and
    /// later calls return the same component.
    /// </summary>
    public static TrackGenerator instance()
    {
       if (_instance == null)
        {
            lock (syncRoot)
            {
                if (_instance == null)
                {
                    GameObject trackGen_ = new GameObject("TrackGenerator");
                    _instance = trackGen_.AddComponent<TrackGenerator>();
                }
            }
        }
        return _instance;
    }

	public IEnumerator CreatePostDecoration()
	{
		// Starts at 5 and steps by 5, so a gate stands at the first line of every fifth segment.
		// Segment 0 gets none here because Generate already places a gate at the start.
		for (int i = 5; i < _segments.Count; i+=5) {
			TrackSegment ts = ((TrackSegment)_segments [i]);
				GameObject go = ((GameObject)GameObject.Instantiate (Resources.Load (decorationPrefix + decorationNames[0])));
				go.transform.parent = instance()._group.transform;
				// The prefab's position after instantiation is added as an offset to the segment's
				// first line.
				go.transform.localPosition = ts.getPosAt(0) + go.transform.position;
				go.transform.localRotation = Quaternion.LookRotation (ts.getForwardAt(0), ts.getNormalAt(0));
				float scale = URConfig.instance().quad_width / 2;
				go.transform.localScale = new Vector3(scale, scale, scale);
				yield return new WaitForFixedUpdate();
		}
		//create final for the end
		{
			GameObject go = ((GameObject)GameObject.Instantiate (Resources.Load (decorationPrefix + decorationNames[0])));
			go.transform.parent = instance()._group.transform;
			go.transform.localPosition = GetLastPosInTrack() + go.transform.position;
			go.transform.localRotation = Quaternion.LookRotation (GetLastForwardInTrack(), GetLastNormalInTrack());
			float scale = URConfig.instance().quad_width / 2;
			go.transform.localScale = new Vector3(scale, scale, scale);
			yield return new WaitForFixedUpdate();
		}
	}

	private void CreateTrackBorder(TrackSegment ts_)
	{
		Material borderMat = Resources.Load ("materials/track_border_material") as Material;
		TrackBorder bord = ts_.border;
		bord.GenerateMesh (decoGroup.transform, borderMat);
		borders.Add (bord);
	}
	public IEnumerator CreateDecalMeshes()
	{
		TrackDecalMesh.GenerateIndicesAndUVs (_numHQuads);
		decals = new ArrayList (_numSegments);
		int counter = 0;
		int step = 0;
		for (int i = 0; i < _segments.Count; i ++) {
			// counter cycles through the L materials, and step advances each time counter wraps to
			// 0, so step changes once every L segments. Segments with i % 3 == 0 use step; all
			// others use material 0. With 3 materials, i = 0 gives 0, i = 3 gives 1 and i = 6
			// gives 2. With one material, counter and step both stay 0.
			counter = counter < Globals.Instance.TRACK_DECAL_MATERIALS.Length - 1 ? (counter + 1) : 0;
			if (counter == 0) {
				step = step < Globals.Instance.TRACK_DECAL_MATERIALS.Length - 1 ? (step + 1) : 0;
			}
			int decalMatIndex = i % 3 != 0 ? 0 : step;
			if (decalMatIndex >= Globals.Instance.TRACK_DECAL_MATERIALS.Length) {
				decalMatIndex = 0;
			}
			Material decalMat = Globals.Instance.TRACK_DECAL_MATERIALS [decalMatIndex];
			
			// Generate adds two meshes per segment, so index i * 2 is segment i's first mesh. The
			// decal is parented to that mesh's object.
			TrackSegmentMesh tsm = ((TrackSegmentMesh)(_meshes [i * 2]));
			TrackDecalMesh decal = new TrackDecalMesh (((TrackSegment)_segments [i]), tsm.segmentObject.transform, decalMat);
			decals.Add (decal);
			yield return new WaitForFixedUpdate();
		}
		yield return new WaitForFixedUpdate();
	}

    public void GenerateMesh(TrackSegment ts_)
    {
		TrackSegmentMesh tsm = new TrackSegmentMesh(ts_, 0);
		tsm.segmentObject.transform.parent = _group.transform;		
		TrackSegmentMesh tsm2 = new TrackSegmentMesh(ts_, 1);
		tsm2.segmentObject.transform.parent = _group.transform;
		_meshes.Add(tsm);
		_meshes.Add(tsm2);
		CreateTrackBorder (ts_);
    }

	public IEnumerator Generate(int numSegments_, int numHQuads_, int numVQuads_, float quadWidth_, float quadLength_)
    {
		isReady = false;
		isRunning = true;
        // Runs first, so a repeat call destroys the previous track's objects before the fields are
        // replaced.
        clear();

        _group = new GameObject("track_group");
        _numSegments = numSegments_;
        _numHQuads = numHQuads_;
        _numVQuads = numVQuads_;
        _quadWidth = quadWidth_;
        _quadLength = quadLength_;

        // make new segments
        _segments = new ArrayList(_numSegments);
        TrackSegment last = null;
        //make new meshes
        _meshes = new ArrayList(_numSegments * 2);
		if (borders != null) {
			borders.Clear ();
		}
		borders = new ArrayList ();
		decoGroup = new GameObject ("deco group");
		//startplatform
		GameObject startPlatform = ((GameObject)GameObject.Instantiate (Resources.Load (decorationPrefix + platformPrefabName)));
		startPlatform.transform.parent = instance()._group.transform;
		startPlatform.transform.position =  new Vector3(0, -3.5f, 0.05f);		
		startPlatform.transform.localScale = new Vector3(PLATFORM_SCALE_FACTOR * _quadWidth, 1, 1);
		//spacegate
		GameObject go = ((GameObject)GameObject.Instantiate (Resources.Load (decorationPrefix + decorationNames[0])));
		go.transform.parent = instance()._group.transform;
		go.transform.localPosition = go.transform.position;
		go.transform.forward = -Vector3.forward;
		float scale = URConfig.instance().quad_width / 2;
		go.transform.localScale = new Vector3(scale, scale, scale);

        // generate segments
        {
		for (int i = 0; i < _numSegments; i++) {
			// progress and currentSegmentIndex feed getStatus while the coroutine is suspended
			// between segments.
			progress = (float)i / _numSegments;
			currentSegmentIndex = i;

				// Pan from the audio analysis, scaled by the config's curve percentage, becomes
				// this segment's turn. Its sign is flipped when passed to TrackSegment.
				float curve = (AudioAnalyzer.Instance.GetPanAt(i)) * (URConfig.instance().curve / 100.0f);
				// The next line maps beat traffic t to 2t - 0.5, so 0 gives -0.5 and 0.5 gives
				// 0.5. The slope percentage then scales it: 0.5 with slope 50 gives 0.25.
				float slope = AudioAnalyzer.Instance.GetBeatTrafficAt(i);
				//normalize slopes
				slope =  slope * 2f - 0.5f;
				slope = slope * (URConfig.instance().slope / 100.0f);
				float concave = -URConfig.instance().concave;
				// The last segment is built level and without concavity.
				if (i == _numSegments - 1) {
					slope = 0;
					concave = 0;
				}

				TrackSegment ts = new TrackSegment(i, last, -curve, -slope, concave, 0);
				if (i == 0) {
					ts.generateTriangleIndices ();
				}
				// last goes into the next segment's constructor and, after the loop, positions the
				// end platform.
				last = ts;
				//make track mesh
				_segments.Add (ts);
				GenerateMesh (ts);
				// Yielding after every segment spreads the work over fixed-update steps instead of
				// one frame.
				yield return new WaitForFixedUpdate ();
            }

		}
		{
		//endPlatform
			GameObject endPlatform = ((GameObject)GameObject.Instantiate (Resources.Load (decorationPrefix + platformPrefabName)));
			endPlatform.transform.parent = instance()._group.transform;
			endPlatform.transform.forward = last.endPoint.flatForward;
			endPlatform.transform.localScale = new Vector3(PLATFORM_SCALE_FACTOR * _quadWidth, 1, 1);
			// Placed 3.5 units below the final end point along its normal, matching the start
			// platform's -3.5 height.
			endPlatform.transform.localPosition = last.endPoint.pos - last.endPoint.normal * 3.5f;
		}
		isReady = true;
		isRunning = false;
		yield return new WaitForFixedUpdate ();
    }

	public Status getStatus()
	{
		Status status_ = new Status ();
		status_.name = "Generating Track";
		status_.percentage = progress;
		status_.index = currentSegmentIndex;
		return status_;
	}
	
    #region "Public Access Methods"
    public Vector3 getPosAt(int line_)
    {
        // determine what segment this line lives
        int segmentIndex = line_ / _numVQuads;
		// get proper line offset in segment
		int segmentLine = line_ % _numVQuads;
		// get position for segmentLine
		TrackSegment ts = ((TrackSegment)_segments[segmentIndex]);
		return ts.getPosAt(segmentLine);
    }
	// get position with complete absolute track mesh offset including x offset 0.0 ~ 1.0
	public Vector3 getPosAt(int line_, float xOffset_)
	{
		// determine what segment this line lives in
		int segmentIndex = line_ / _numVQuads;		
		int segmentLine = line_ % _numVQuads;
		TrackSegment ts = ((TrackSegment)_segments[segmentIndex]);
		return ts.getPosAt(segmentLine, xOffset_);
	}
	public Vector3 getForwardAt(int line_, float xOffset_)
	{
		// determine what segment this line lives in
		int segmentIndex = line_ / _numVQuads;		
		int segmentLine = line_ % _numVQuads;
		// Converts the 0 to 1 offset to a column: 0.5 across 4 quads gives column 2.
		int x = Mathf.RoundToInt(xOffset_ * _numHQuads);
		TrackSegment ts = ((TrackSegment)_segments[segmentIndex]);
		return ts.getForwardAt(segmentLine, x);		
	}
	public Vector3 getNormalAt(int line_, float xOffset_)
	{
		// determine what segment this line lives in
		int segmentIndex = line_ / _numVQuads;		
		int segmentLine = line_ % _numVQuads;
		TrackSegment ts = ((TrackSegment)_segments[segmentIndex]);
		return ts.getNormalAt(segmentLine, xOffset_);	
	}
    public Vector3 getForwardAt(int line_)
    {
		int segmentIndex = line_ / _numVQuads;
		int segmentLine = line_ % _numVQuads;
		TrackSegment ts = ((TrackSegment)_segments[segmentIndex]);
		return ts.getForwardAt(segmentLine);
    }
	public Vector3 getNormalAt(int line_)
	{
		int segmentIndex = line_ / _numVQuads;
		int segmentLine = line_ % _numVQuads;
		TrackSegment ts = ((TrackSegment)_segments[segmentIndex]);
		return ts.getNormalAt(segmentLine);
	}
    public float GetCurveAngleAt(int line)
    {
        int segmentIndex = line / _numVQuads;
		int segmentLine = line % _numVQuads;
		TrackSegment ts = ((TrackSegment)_segments[segmentIndex]);
		return ts.GetCurveAngleAt(segmentLine);
    }

    public int getNumLines()
    {
		return _numSegments*_numVQuads;
    }
	public TrackSegment GetSegment(int index)
	{
		return (TrackSegment)_segments [index];
	}
    #endregion

    /// <summary>
    /// Does nothing unless a track exists. Borders and decals are destroyed in pairs from the end,
    /// then every segment mesh, then the group objects. Setting _segments to null turns a second
    /// call into a no-op.
    /// </summary>
    public void clear()
	{
        if (_segments != null)
        {
            _segments.Clear();
			while(borders.Count > 0)
			{
				TrackBorder bord = (TrackBorder)borders[borders.Count-1];
				TrackDecalMesh tdm = (TrackDecalMesh)decals[decals.Count-1];
				tdm.Clear();
				bord.Clear();
				borders.RemoveAt(borders.Count-1);
				decals.RemoveAt(decals.Count-1);
			}
			while(_meshes.Count > 0)
			{
				TrackSegmentMesh tsm = (TrackSegmentMesh)_meshes [_meshes.Count - 1];
				tsm.Destroy();
				_meshes.RemoveAt(_meshes.Count - 1);
			}
			_obstacles.Clear ();
			Destroy (_group);			
			_segments = null;
			_meshes = null;
			Destroy (decoGroup);
        }
    }

    public void setMaterial(Material mat_)
    {
        foreach (TrackSegmentMesh tsm in _meshes)
        {
            tsm.setMaterial(mat_);
        }
    }


	public Vector3 GetLastPosInTrack()
	{
		int segmentIndex = _segments.Count - 1;
		TrackSegment ts = ((TrackSegment)_segments[segmentIndex]);
		// Position uses line _numVQuads, the segment's end row, at the centre (0.5). The forward
		// and normal below come from the last quad line, _numVQuads - 1.
		return ts.getPosAt(_numVQuads, 0.5f );
	}

	public Vector3 GetLastForwardInTrack()
	{
		int segmentIndex = _segments.Count - 1;
		TrackSegment ts = ((TrackSegment)_segments[segmentIndex]);
		return ts.getForwardAt(_numVQuads - 1 );
	}

	public Vector3 GetLastNormalInTrack()
	{
		int segmentIndex = _segments.Count - 1;
		TrackSegment ts = ((TrackSegment)_segments[segmentIndex]);
		return ts.getNormalAt(_numVQuads - 1 );
	}
}
