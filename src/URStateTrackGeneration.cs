/*
 * Loading step before a run. Start loads the chosen song, clears the track, pulls the camera back
 * for a wide view and starts track generation as a coroutine. OnGUI shows a progress bar and label
 * until the generator reports ready. finish places the camera near its original spot and pushes
 * the intro.
 */
using UnityEngine;

public class URStateTrackGeneration : URStateBasic {

	GameObject camera;
	Vector3 originalCameraPos;

	public URStateTrackGeneration()
	{
	}

	void Start () {
		_name = "Track Generation";
		Screen.lockCursor = true;
		AudioPlayer ap = GameObject.Find("URMain").GetComponent<AudioPlayer>();
		ap.Load(URConfig.instance().GetFullSongPath());

		URConfig ur_configInstance = URConfig.instance();
		AudioAnalyzer ur_analyzer = AudioAnalyzer.Instance;


		TrackGenerator.instance().clear();

		camera = GameObject.Find("Main Camera");
		originalCameraPos = camera.transform.position;
		// The original position is kept so finish can place the camera relative to it.
		camera.transform.position = originalCameraPos + new Vector3(0,10,-40);	
		camera.transform.LookAt(Vector3.up*10);


		// Generation runs as a coroutine, which lets OnGUI draw progress between its steps.
		StartCoroutine(TrackGenerator.instance().Generate(ur_analyzer.numOfSegments, ur_configInstance.num_hquads,  AudioAnalyzer.numOfLinesInSegment, ur_configInstance.quad_width, ur_configInstance.quad_length));
	}

	void Update(){


		if (this != URStateManager.instance().top())
			return;
	}


	void OnGUI()
	{

		if (this != URStateManager.instance().top())
			return;
		GUI.skin = GUISkins.instance().defaultSkin;

		// Removing this state as soon as the track is ready starts the intro through finish.
		if(TrackGenerator.instance().isReady){
			URStateManager.instance().removeTop();
		}else{
			Status s = TrackGenerator.instance().getStatus();

			GUIWidgets.ProgressBarCrop(Screen.width/2, Screen.height/2, s.percentage);

			GUI.skin = GUISkins.instance().defaultSkin;
			GUI.Label(new Rect(Screen.width/2 - 60 , Screen.height/2+5, 440, 70), "Generating Track");
			GUI.skin = GUISkins.instance().defaultMediumSkin;
		}
	}

	override public void finish()
	{
		camera.transform.position = originalCameraPos +  new Vector3(0,15,-10);
		URStateManager.instance().pushState(gameObject.AddComponent<URStateIntro>());
	}

}
