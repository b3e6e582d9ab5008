/*
 * Runs a race. Start launches the decoration and obstacle coroutines, builds the game mode chosen
 * in URConfig, spawns the car, starts the song and at once pushes a pre-roll state on top. While
 * this state is on top, Update counts frames and drives the game mode, and OnGUI watches for the
 * song ending (pushing post-roll) or Escape (pushing pause). finish restores the camera and
 * removes the car. resume restarts the song and the car's emitter when a state above it finishes.
 */
using UnityEngine;

public class URStateIngame : URStateBasic {
	public GameObject car;
	/// <summary>
	/// Static, so the current mode outlives this component and is replaced on each Start. Hits and
	/// misses forwarded by the manager reach it through here.
	/// </summary>
	public static URGameMode gameMode;

	private Quaternion defaultCameraRotation;
	private Vector3 defaultCameraPosition;

	// fps counter
	private float time;
	/// <summary>
	/// fps holds the number of frames counted over the last second or so.
	/// </summary>
	private int fps, frames;

	// Use this for initialization
	void Start () {
		// start generator coroutines
		StartCoroutine(TrackGenerator.instance().CreatePostDecoration());
		StartCoroutine(TrackGenerator.instance().CreateDecalMeshes());

		_name = "InGame";
		Screen.lockCursor = true;

		// Cleanup old game mode
		if(URStateIngame.gameMode != null) {
			URStateIngame.gameMode = null;
		}
		// Setup new game mode
		switch(URConfig.instance().game_mode)
		{
			case URConfig.GameMode.catch_all:
				URStateIngame.gameMode = new URCatchAll();
				break;
			case URConfig.GameMode.points:
				URStateIngame.gameMode = new URPoints();
				break;
			case URConfig.GameMode.hold_speed:
				URStateIngame.gameMode = new URHoldSpeed();
				break;
			default:
				Debug.Log("Invalid GameMode. Resetting to \"Catch All\"");
				URStateIngame.gameMode = new URPoints();
				break;
		}
		StartCoroutine(URStateIngame.gameMode.CreateObstacles());

		// init does its work only while this state is on top, so it has to run before the pre-roll
		// push below.
		init();

		time = 0.0f;
		fps = 0;
		frames = 0;

		AudioPlayer ap = GameObject.Find("URMain").GetComponent<AudioPlayer>();

		// The song started in init is paused here, so pre-roll runs over a paused song.
		if(ap.IsPlaying())
			ap.Pause();
		Debug.Log ("push preroll");
		URStateManager.instance().pushState(this.gameObject.AddComponent<URStatePreRoll>());
	}

	void Update() {
		// While another state is on top, the car's emitter is switched off on every frame.
		if(this != URStateManager.instance().top()) {
			EmitOnlyIngame emitter = this.car.GetComponent<EmitOnlyIngame>();
			if(emitter != null) 
				emitter.Toggle(false);

			return;
		}
		time+=Time.deltaTime;
		// Once more than a second has built up, the count is published and restarted. For example,
		// 61 frames over 1.01 s sets fps to 61.
		if(time>1) {
			time = 0;
			fps = frames;
			frames = 0;
		}

		frames++;

		URStateIngame.gameMode.update();
	}
	
	void OnGUI() {
		if(this != URStateManager.instance().top()) return;

		AudioPlayer ap = GameObject.Find("URMain").GetComponent<AudioPlayer>();

		// When the song ends, post-roll is pushed. From then on this state is no longer on top, so
		// OnGUI returns early.
		if(ap.isFinished()) {
			Debug.Log ("ap finished");
			URStateManager.instance().pushState(this.gameObject.AddComponent<URStatePostRoll>());

			EmitOnlyIngame emitter = this.car.GetComponent<EmitOnlyIngame>();
			if(emitter != null)
				emitter.Toggle(false);

			return;
		}
		
		if(Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyDown) {
			// pause song
			if(ap && ap.IsPlaying())
				ap.Pause();
			
			EmitOnlyIngame emitter = this.car.GetComponent<EmitOnlyIngame>();
			if(emitter != null) 
				emitter.Toggle(false);

			URStateManager.instance().pushState(this.gameObject.AddComponent<URStatePause>());
		}

		GUI.skin = GUISkins.instance().defaultSmallSkin;
		URStateIngame.gameMode.GUIFunction();
	}
	
	void init() {
		if(this != URStateManager.instance().top()) return;

		// The prefab name is looked up in the vehicle name list at the configured car index, under
		// Resources/prefabs.
		this.car = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/"+Globals.Instance.getVehicleNames()[URConfig.instance().car_index]));
		// The car is placed 0.5 units above and 50 units behind the prefab's own position.
		this.car.transform.position = this.car.transform.position+new Vector3(0.0f, 0.5f, -50.0f);
		EmitOnlyIngame emitter = this.car.GetComponent<EmitOnlyIngame>();
		if(emitter != null)
			emitter.Toggle(true);

		// The camera pose is saved here so that finish can put it back.
		defaultCameraRotation = GameObject.Find("Main Camera").transform.rotation;
		defaultCameraPosition = GameObject.Find("Main Camera").transform.localPosition;

		GameObject mc = GameObject.Find("Main Camera");
		SmoothFollow sm = mc.GetComponent<SmoothFollow>();
		sm.Target = this.car.transform;

		AudioPlayer ap = GameObject.Find("URMain").GetComponent<AudioPlayer>();
		
		Debug.Log("start audio");
		ap.Play();
	}

	/// <summary>
	/// Called by removeTop. It detaches the camera from any parent, restores the saved pose, turns
	/// the emitter off, destroys the car and clears the follow target.
	/// </summary>
	public override void finish() {
		GameObject mc = GameObject.Find("Main Camera");
		mc.transform.parent = null;
		mc.transform.position = this.defaultCameraPosition;
		mc.transform.rotation = this.defaultCameraRotation;

		EmitOnlyIngame emitter = this.car.GetComponent<EmitOnlyIngame>();
		if(emitter != null) 
			emitter.Toggle(false);

		// Destroy vehicle
		if(this.car)  {
			DestroyObject(this.car);
		}

		SmoothFollow sm = mc.GetComponent<SmoothFollow>();
		sm.Target = null;
	}

	/// <summary>
	/// Resumes the song if it is not playing, and turns the emitter back on only if playback really
	/// runs again.
	/// </summary>
	public override void resume() {
		Screen.lockCursor = true;

		AudioPlayer ap = GameObject.Find("URMain").GetComponent<AudioPlayer>();

		if(ap) {
			if(!ap.IsPlaying())
				ap.Resume();

			if(ap.IsPlaying()) {
				// Activate Emitter
				EmitOnlyIngame emitter = car.GetComponent<EmitOnlyIngame>();
				if(emitter != null) 
					emitter.Toggle(true);
			}
		}
	}

	// 0 -- success
	// 1 -- wrong shape
	// 2 -- wrong color
	// 3 -- obstacle too big
	// 4 -- stuck
	public override void notifyHit(int type_) {
		// Code 2 also switches on the camera's motion blur before the game mode sees the hit.
		if(type_ == 2) {
			GameObject mc = GameObject.Find("Main Camera");
			MotionBlur mb = mc.GetComponent<MotionBlur>();
			mb.enabled = true;
		}

		URStateIngame.gameMode.notifyHit(type_);
	}

	public override void notifyMiss(int type_) {
		URStateIngame.gameMode.notifyMiss(type_);
	}
}
