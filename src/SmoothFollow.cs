/*
 * Chase camera that, in LateUpdate, sits distance behind the target, raised along the track normal
 * by height, and looks 2 × distance ahead. It also slides sideways by the smoothed curve angle at
 * the song's current buffer. Shake adds jitter for shakeDuration seconds, and the scroll wheel
 * changes height in the InGame state.
 */
using UnityEngine;
using System.Collections;

public class SmoothFollow : MonoBehaviour {
    public float distance = 25.0f;
    public float height = 13.0f;
    public float damping = 250.0f;
    public float elongation = 10.0f;
    public float sideSmoothing = 10;
    public float heightSmoothing = 10;
    
    // shake
    public float shakeAmplitude = 1.0f;
    public float shakeDuration = 1.0f;
    public float shakeReactiveness = 1.0f;
    private Vector3 curShake = Vector3.zero;
    private bool isShaking = false;
    
    private float lastSideStep = 0.0f;
    private float lastHeight = 0.0f;
    
    private VehicleMover vehicleMover = null;
    
    private Transform target;
    public Transform Target { 
        get { return target; } 
        // Caches the target's VehicleMover, whose pos and xPos give the track normal in
        // LateUpdate.
        set { target = value;
            if (target != null) {
                vehicleMover = target.GetComponent<VehicleMover>();
            }
        }
    }
    
    void Start ()
    {
        // Clears any Target set earlier, so Target must be assigned after Start.
        target = null;
    }
    
    void LateUpdate () {

        if (target == null) return;
        
        float side = TrackGenerator.instance().GetCurveAngleAt(AudioPlayer.Instance.GetBufferPosition());
        side = side * elongation;
        
        // The lerp factor is sideSmoothing × deltaTime; at 10 and 0.02 s per frame, each frame
        // moves 20% toward the new side offset.
        float sideStep = Mathf.Lerp(lastSideStep, side, sideSmoothing * Time.deltaTime);
        
        Vector3 targetPos = target.transform.position - (target.transform.forward * distance);
        targetPos += 
                    TrackGenerator.instance().getNormalAt(vehicleMover.pos, vehicleMover.xPos) * height;
        
        transform.position = targetPos;

        Vector3 lookAt = target.position + (target.forward * distance*2);
        // Aiming before the sideways step makes transform.right point across the view; aiming
        // again keeps the same look point after the shift.
        transform.LookAt(lookAt);
        transform.position += transform.right * sideStep;
        transform.LookAt(lookAt);
        
        lastSideStep = sideStep;
        
        if (isShaking)
        {
            Vector3 shake = Random.insideUnitSphere * shakeAmplitude;
            curShake = Vector3.Lerp(curShake, shake, Time.deltaTime * shakeReactiveness);
            // Translate moves in the camera's local space.
            transform.Translate(curShake);
        }
    }
    
    void OnGUI() 
    {
            if (Event.current.type == EventType.ScrollWheel && URStateManager.instance().top()._name == "InGame") {
                height += 10 * Input.GetAxis("Mouse ScrollWheel");
            }
            // Height stays within 0 to 20.
            if (height > 20.0f) {
                height = 20.0f;   
            }
            if (height < 0) {
                height = 0;
            }
    }
    
    public void Shake()
    {
        isShaking = true;
        StartCoroutine(ShakeRoutine(shakeDuration));
    }
    
    IEnumerator ShakeRoutine(float s)
    {
        yield return new WaitForSeconds(s);
        isShaking = false;
    }
	
}
