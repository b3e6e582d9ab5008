/*
 * Parents its object to the camera named Main Camera at local position pos. Each frame it resets
 * the object's rotation and drifts it forward and upward, and it destroys the object once timeOut
 * seconds have passed.
 */
using UnityEngine;

public class Timed3DTextFadeOut : MonoBehaviour 
{
	float elapsedTime;
	public float timeOut = 0.7f;
	public Vector3 pos = new Vector3(0.0f, 7f, 20f);
	public float speed = 20f;
	void Start () 
	{
		elapsedTime = 0;
		GameObject mainCamera = GameObject.Find("Main Camera");
		transform.parent = mainCamera.transform;
		transform.localRotation = Quaternion.identity;
		transform.localPosition = pos;
	}
	
	void Update () 
	{
		transform.localRotation = Quaternion.identity;
		elapsedTime += Time.deltaTime;
		pos += Time.deltaTime * (Vector3.forward * speed + Vector3.up * speed/2);
		transform.localPosition =  pos;
		if(elapsedTime > timeOut)
			DestroyObject(gameObject);
	}
}
