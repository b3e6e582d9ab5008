// Stand-in for Unity's GlowEffect image-effect script (not Unity; a renderer part): nothing is drawn here, so it
// only holds its enabled state and settings.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
    public float glowIntensity = 1.5f;
    public int blurIterations = 3;
    public float blurSpread = 0.7f;
    public Color glowTint = new Color(1, 1, 1, 0);

    void OnEnable() { Debug.Log("GlowEffect: on"); }
    void OnDisable() { Debug.Log("GlowEffect: off"); }
}
