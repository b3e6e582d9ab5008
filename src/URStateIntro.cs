/*
 * Shows a skip hint and removes itself after five seconds or when Escape is pressed. Its finish
 * resets the track group's scale and position, loads the track material and pushes the in-game
 * state.
 */
using UnityEngine;

public class URStateIntro : URStateBasic {
	const float INTROTIME=5.0f;

	private float elapsedTime;
	private int step;

	// Use this for initialization
	void Start () {
		_name = "Intro";
		Screen.lockCursor = true;
		
		this.step = 0;
		this.elapsedTime = 0.0f;
	}

	void Update() {
		if(this != URStateManager.instance().top()) return;
		
		this.elapsedTime += Time.deltaTime;

		// Every 5 s the step advances, and at step 1 animate removes this state, so the intro
		// lasts about five seconds.
		if(this.elapsedTime>URStateIntro.INTROTIME) {
			this.step++;

			this.elapsedTime = 0.0f;
		}
		this.animate();
	}
	
	void OnGUI() {
		if(this != URStateManager.instance().top()) return;

		if(Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyDown) {
			URStateManager.instance().removeTop();
		}
		
		GUI.skin = GUISkins.instance().defaultMediumSkin;
	
		GUI.Label(new Rect(50, 50, 350, 90), "Press \"ESC\" to skip Intro");
	}

	private void animate() {
		switch(this.step) {
			case 0:
				break;
			case 1:
				URStateManager.instance().removeTop();
				break;
			default:
				// Intro complete
				break;
		}
	}

	/// <summary>
	/// Runs from removeTop, so it is reached both by the timeout and by Escape.
	/// </summary>
	public override void finish() {
		Debug.Log ("intro done");
		TrackGenerator.instance()._group.transform.localScale = new Vector3(1,1,1);
		TrackGenerator.instance()._group.transform.position = Vector3.zero;

		TrackGenerator.instance().setMaterial((Material)Resources.Load("materials/"+Globals.Instance.TRACK_MATERIAL));

		URStateManager.instance().pushState(this.gameObject.AddComponent<URStateIngame>());
	}
}
