// Stand-in for Unity's GlowEffect image-effect script (not Unity; a renderer part): nothing is drawn here, so it
// only holds its enabled state.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
    void OnEnable() { Debug.Log("GlowEffect: on"); }
    void OnDisable() { Debug.Log("GlowEffect: off"); }
}
