/*
 * Drives the car off the end of the finished track, then hands over to the results screen. Start
 * takes the car from the in-game state and reads the track length and the car's current line. It
 * also fixes a target point beyond the last track point. Each Update moves the car one track line
 * per frame with a bob along the normal. After the last line it glides the car to the target over
 * one second and removes this state. finish then pushes URStateStats.
 */
using UnityEngine;

public class URStatePostRoll : URStateBasic {

	private float _timer;
	private float _countDownTime = 1.0f;

	private GameObject car;
	private Vector3 carCurrentPosition;
	private Vector3 carTargetPosition;

	private int currentLineInTrack;
	private int numLinesInTrack;

	public URStatePostRoll()
	{
	}

	void Start () {

		Screen.lockCursor = true;

		_name = "PostRoll";
		_timer = 0;
		GameObject main = GameObject.Find("URMain");
		URStateIngame ingameComponent = main.GetComponent<URStateIngame>();

		car = ingameComponent.car;
		VehicleMover vm = car.GetComponent<VehicleMover>();
		numLinesInTrack = TrackGenerator.instance().getNumLines();
		currentLineInTrack = vm.pos;
		// The target is the last track point, one forward step further, plus a fixed offset (1,
		// 1.5, 20), so the car ends up past and above the track end.
		carTargetPosition = TrackGenerator.instance().GetLastPosInTrack() + TrackGenerator.instance().GetLastForwardInTrack() + new Vector3(1.0f, 1.5f, 20.0f);

	}

	void Update(){


		if (this != URStateManager.instance().top())
			return;

		VehicleMover vm = car.GetComponent<VehicleMover>();
		// The phase stays in [0, 1) and advances waveLength cycles per second; on reaching 1 it
		// snaps back to 0.
		vm.waveTime += Time.deltaTime * vm.waveLength;
		if(vm.waveTime >= 1.0f)vm.waveTime = 0.0f;
		if(currentLineInTrack < (numLinesInTrack-1)){
			currentLineInTrack++;
			carCurrentPosition = TrackGenerator.instance().getPosAt(currentLineInTrack, vm.xPos) + vm.height * TrackGenerator.instance().getNormalAt(currentLineInTrack, vm.xPos);
			// The bob along the normal is sin(waveTime * 360°) * waveAmplitude, so a waveTime of
			// 0.25 gives the full amplitude.
			carCurrentPosition = carCurrentPosition + TrackGenerator.instance().getNormalAt(currentLineInTrack, vm.xPos)*(Mathf.Sin(vm.waveTime*360.0f*Mathf.Deg2Rad)*vm.waveAmplitude);
			car.transform.position = carCurrentPosition;

			car.transform.up = Vector3.Lerp(car.transform.up, Vector3.up, (float)currentLineInTrack / numLinesInTrack);
			car.transform.forward = -TrackGenerator.instance().getForwardAt(currentLineInTrack);
		}else{
			_timer += Time.deltaTime;
			// carCurrentPosition still holds the last on-track position, and _timer/_countDownTime
			// runs from 0 to 1 over one second.
			Vector3 lerpPos =  Vector3.Lerp(carCurrentPosition, carTargetPosition, _timer/_countDownTime);
			car.transform.position = lerpPos + TrackGenerator.instance().getNormalAt(currentLineInTrack, vm.xPos)*(Mathf.Sin(vm.waveTime*360.0f*Mathf.Deg2Rad)*vm.waveAmplitude);
			car.transform.up = Vector3.Lerp(car.transform.up, Vector3.up, _timer/_countDownTime);							
		}

		if(_timer >= _countDownTime){
			URStateManager.instance().removeTop();
					
		}
	}


	void OnGUI()
	{
		if (this != URStateManager.instance().top())
			return;
	}

	override public void finish()
	{
		URStateManager.instance().pushState(gameObject.AddComponent<URStateStats>());
	}

}
