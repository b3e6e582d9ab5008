/*
 * Overlays a pause menu. Continue pops it, and STOP! pops it and pushes the stats state. The
 * sliders and toggles write settings into URConfig and apply them at once. Its finish calls resume
 * on whatever state is on top after the pop, which is the in-game state when the pause was pushed
 * from there.
 */
using UnityEngine;
using System.Threading;

public class URStatePause : URStateBasic {

	// Use this for initialization
	void Start () {
		_name = "Pause";

		Screen.lockCursor = false;
	}
	
	void Update() {
		if(this != URStateManager.instance().top()) return;
	}

	void OnGUI()
	{
		if(this != URStateManager.instance().top()) return;

		GUI.skin = GUISkins.instance().defaultSkin;

		Thread.Sleep(10);

		GUI.Box(new Rect(10, 20, Screen.width-20, 50), "Paused!");
		// removeTop calls finish, which resumes the state below.
		if(GUI.Button(new Rect(Screen.width/2-125, 210, 250, 90), "Continue")) {
			URStateManager.instance().removeTop();
		}
		if(GUI.Button(new Rect(Screen.width/2-125, 320, 250, 90), "STOP!")) {
			// Popping runs finish first, so the in-game state's resume runs before the stats state
			// is pushed on top.
			URStateManager.instance().removeTop();
			URStateManager.instance().pushState(this.gameObject.AddComponent<URStateStats>());
			return;
		}

		//--------------------------------------------------------------
		// Volume
		//--------------------------------------------------------------
		URConfig.instance().song_volume = GUIWidgets.LabeledSlider(20, 100, "Volume", 0, 1, URConfig.instance().song_volume);
		// Once any control changes, GUI.changed stays set for the rest of this pass. Each block
		// therefore returns after applying its own change, so that later blocks do not apply
		// theirs as well.
		if(GUI.changed) {
			AudioPlayer.Instance.Volume = URConfig.instance().song_volume; // Apply Volume Immediately
			return;
		}
		//--------------------------------------------------------------
		// Effect Volume
		//--------------------------------------------------------------
		URConfig.instance().effect_volume = GUIWidgets.LabeledSlider(20, 200, "Effect Volume", 0, 1, URConfig.instance().effect_volume);
		if(GUI.changed) {
			for(int i=0; i<TrackGenerator._obstacles.Count; i++) {
				// Only objects whose exact type is Obstacle get the new volume, since subclasses
				// fail this GetType comparison.
				if(TrackGenerator._obstacles[i].GetType() == typeof(Obstacle)) {
					Obstacle obstacle = (Obstacle)TrackGenerator._obstacles[i];
					obstacle.setVolume(URConfig.instance().effect_volume);
				}
			}
			return;
		}
		//--------------------------------------------------------------
		// Control Sensitivity
		//--------------------------------------------------------------
		URConfig.instance().mouse_sensitivity = URConfig.max_mouse_sensitivity * GUIWidgets.LabeledSlider(20, 300, "Control Sensitivity", 0, 1, URConfig.instance().mouse_sensitivity / URConfig.max_mouse_sensitivity);
		//--------------------------------------------------------------
		// Shadows
		//--------------------------------------------------------------
		URConfig.instance().shadows = GUIWidgets.FramedToggle(20, 400, URConfig.instance().shadows, "Toggle Shadows", "  On/Off");
		if(GUI.changed){
			Light l = GameObject.Find("The Light").GetComponent<Light>();
			// Shadows are hard when the toggle is on and off otherwise.
			l.shadows = URConfig.instance().shadows ? LightShadows.Hard : LightShadows.None;
			return;
		}
		//--------------------------------------------------------------
		// Glow
		//--------------------------------------------------------------
		URConfig.instance().glow = GUIWidgets.FramedToggle(20, 500, URConfig.instance().glow, "Glow", "  On/Off");
		if(GUI.changed){
			GlowEffect ge = GameObject.Find("Main Camera").GetComponent<GlowEffect>();
			if(ge == null) {
				Debug.Log("Glow Effect not found");
			} else {
				ge.enabled = URConfig.instance().glow;
			}
			return;
		}
	}

	public override void finish() {
		URStateManager.instance().top().resume();
	}
}
