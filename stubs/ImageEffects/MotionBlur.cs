// Stand-in for Unity's MotionBlur image-effect script (not Unity; a renderer part): nothing is drawn here, so it
// only holds its enabled state.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
    void OnEnable() { Debug.Log("MotionBlur: on"); }
    void OnDisable() { Debug.Log("MotionBlur: off"); }
}
