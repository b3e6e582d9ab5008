/*
 * Runs the three-second countdown before a run. It turns the car to face along the start of the
 * track and slides it from where it was to a fixed start point. It shows the seconds left, and
 * when time is up it removes itself and resumes the state then on top.
 */
using UnityEngine;

public class URStatePreRoll : URStateBasic {
	private float _timer;
	private float _countDownTime = 3.0f;

	private GameObject car;
	private Vector3 carSpawnPosition;
	private Vector3 carStartPosition;

	public URStatePreRoll()
	{
	}

	void Start () {
		Debug.Log("start preroll");
		Screen.lockCursor = true;

		_name = "PreRoll";
		_timer = 0;
		GameObject main = GameObject.Find("URMain");

		car = main.GetComponent<URStateIngame>().car;
		carStartPosition = new Vector3(0,1.5f, -7);
		carSpawnPosition = car.transform.position;
		Quaternion orientation = Quaternion.LookRotation (TrackGenerator.instance().getForwardAt(0, 0.5f), TrackGenerator.instance().getNormalAt(0, 0.5f));
		car.transform.rotation = orientation;

		URStateIngame.gameMode.Repeat();

	}

	void Update(){


		if (this != URStateManager.instance().top())
			return;

		_timer += Time.deltaTime;
		// The lerp spans _countDownTime - 1 = 2 seconds and clamps t at 1, so the car rests at the
		// start point for the final second.
		car.transform.position = Vector3.Lerp(carSpawnPosition, carStartPosition, _timer/(_countDownTime-1.0f));
	}


	void OnGUI()
	{

		if (this != URStateManager.instance().top())
			return;
		GUI.skin = GUISkins.instance().defaultSkin;

		// Shows the remaining time to one decimal, counting down from 3.0.
		GUI.Label(new Rect(Screen.width/2-125, Screen.height/2-45,250,90), (_countDownTime-_timer).ToString("F1"));


		if(_timer >= _countDownTime){
			URStateManager.instance().removeTop();

		}
	}

	override public void finish()
	{
		URStateManager.instance().top().resume();
		Debug.Log("preroll finished");
	}

}
