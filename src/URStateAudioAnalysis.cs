using UnityEngine;

/// <summary>
/// Analysis state: the selected song is analysed on the analyzer's worker thread while its status and
/// progress are shown. Once the analyzer is ready it removes itself, and finish() starts the track generation.
/// </summary>
public class URStateAudioAnalysis : URStateBasic {

	void Start () {
		_name = "AudioAnalysis";
		Screen.lockCursor = true;
		// Every beat must reach the game modes' lowest colour limit, 1 - sensitivity.
		AudioAnalyzer.Instance.Analyze(URConfig.instance().GetFullSongPath(), 1 - URConfig.instance().analyzer_sensitivity);
	}

	void OnGUI()
	{
		if (this != URStateManager.instance().top())
			return;
		GUI.skin = GUISkins.instance().defaultSkin;

		if(AudioAnalyzer.Instance.isReady && !AudioAnalyzer.Instance.isRunning){
			URStateManager.instance().removeTop();
		}else{
			Status s = AudioAnalyzer.Instance.GetStatus();

			GUIWidgets.ProgressBar(Screen.width/2, Screen.height/2, s.percentage);
			GUI.Label(new Rect(Screen.width/2 - 60 , Screen.height/2+5, 440, 70), s.name);
		}
	}

	override public void finish()
	{
		URStateManager.instance().pushState(gameObject.AddComponent<URStateTrackGeneration>());
	}
}
