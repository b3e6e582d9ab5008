/*
 * Moves the vehicle along the generated track each frame. Player input becomes a sideways
 * velocity, and the lateral position xPos is kept in 0 to 1 with a pull toward the centre. The
 * song's buffer position is used to look up position, normal and forward on the track. A sine bob
 * along the normal and a roll from the track curve and steering are added on top, and skate
 * sensors replace keyboard and mouse when the wiring tracker is running at Start.
 */
using UnityEngine;

public class VehicleMover : MonoBehaviour {
    /** BEGIN - to be initialized by track generator ****************/
    
    public float rotSpeed = 45.0f;
    public float rollAmount = 45.0f;
    public float sensorMultiplier = 4.0f;
    public float height = 1.5f;
    public float rollSmoothing = 10.0f;
    public float xPos = 0.5f;
    public float reactiveness = 2.0f;
    public float waveLength = 0.75f;
    public float waveAmplitude = 1.0f;
    public float gravity = 0.1f;
    
    /** END ****************/ 
    public int pos;
    public float waveTime;
    public float lastRoll = 0.0f;
    public float xVelocity = 0.0f;
    
    private WiringTracker wt = null;
    private bool skateControl = false;
    
    // Use this for initialization
    void Start () {
        // Checked once, so a tracker started later is not used.
        if (WiringTracker.Instance != null && WiringTracker.Instance.isRunning) {
            wt = WiringTracker.Instance;
            skateControl = true;
        }
    }
    
    // Update is called once per frame
    void Update () {
    
        // Looks up the player by name every frame; a GameObject named URMain with an AudioPlayer
        // must exist.
        AudioPlayer ap = GameObject.Find("URMain").GetComponent<AudioPlayer>();

        if (ap.isFinished()) {
        }
        
        // Only the PreRoll state lets the vehicle update while no song plays.
        if (!ap.IsPlaying() && URStateManager.instance().top()._name != "PreRoll") {
            return;
        }
        float val = 0.0f;
        
        if (skateControl) {
            // The sensor difference is scaled by 1/1024, so a difference of 512 gives 0.5 before
            // the time, sensitivity and multiplier factors.
            val = (-wt.sensor0+wt.sensor1)/1024.0f;
            val *= Time.deltaTime;
            val *= URConfig.instance().mouse_sensitivity;
            val *= sensorMultiplier;
        } else {
			// The keyboard axis wins over mouse movement whenever it is nonzero.
			if (Input.GetAxis("Horizontal") != 0.0f) {
				val = Input.GetAxis("Horizontal") * Time.deltaTime * URConfig.instance().mouse_sensitivity;
			} else {
            	val = Input.GetAxis("Mouse X") * Time.deltaTime * URConfig.instance().mouse_sensitivity;
			}
        }
        
		// While the button is held, velocity follows the input at once; otherwise it eases toward
		// it at reactiveness × deltaTime.
		if (Input.GetButton("Horizontal")) {
			xVelocity = val;
		} else {
			xVelocity = Mathf.Lerp(xVelocity, val, Time.deltaTime * reactiveness);
		}
        xPos += xVelocity;
        
        // boundaries:
        if (xPos > 1.0f) {
            xPos = 1.0f;
        }
        if (xPos < 0.0f) {
            xPos = 0.0f;
        }
        
        // add gravity
        if (xPos > 0.5f) {
            xPos -= Time.deltaTime * gravity;
        }
        if (xPos < 0.5f) {
            xPos += Time.deltaTime * gravity;
        }
        
        pos = ap.GetPosition();
        // Converts the sample position into the buffer index used by the track and analyzer
        // arrays.
        pos /= AudioAnalyzer.AUDIOBUFFER_SIZE;
        
        Vector3 normal = TrackGenerator.instance().getNormalAt(pos, xPos);
        if (ap.IsPlaying()) {
            transform.position 
                =  TrackGenerator.instance().getPosAt(pos, xPos) + height * normal; 
        } else {
            // In the pre-roll the car is placed across the track at its x; the state moves it on.
            transform.position = new Vector3(TrackGenerator.instance().getPosAt(pos, xPos).x, transform.position.y, transform.position.z);
        }
        // rotate to face forward direction
        transform.rotation = Quaternion.LookRotation(TrackGenerator.instance().getForwardAt(pos, xPos), normal);
        
        // slight up/down wave movement
        waveTime += Time.deltaTime*waveLength;
        if (waveTime >= 1.0f) {
            waveTime = 0.0f;
        }
        
        // waveTime runs from 0 to 1 at waveLength per second, so one full sine bob takes 1 / 0.75
        // ≈ 1.33 s with the defaults.
        transform.position += normal * ( Mathf.Sin(waveTime*360.0f*Mathf.Deg2Rad) * waveAmplitude);
        
        // roll in curves, based on song curve
        float rollTarget = TrackGenerator.instance().GetCurveAngleAt(pos)*rollAmount;
        // and controls:
        rollTarget += rotSpeed * -xVelocity;
        // Clamped to ±90 degrees before smoothing.
        rollTarget = Mathf.Clamp(rollTarget, -90.0f, 90.0f);
        float roll = Mathf.LerpAngle(lastRoll, rollTarget, Time.deltaTime * rollSmoothing);
        lastRoll = roll;
        // The roll is applied about the local forward axis after LookRotation has set the heading.
        transform.Rotate(Vector3.forward, roll);
    }
}
