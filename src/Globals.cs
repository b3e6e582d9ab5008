/*
 * Scene component that publishes itself as Globals.Instance in Awake and applies the stored
 * configuration to the scene in Start. Start loads one skybox material per configured name and
 * pulls a too-large skybox index back to the last one. It switches to the configured fullscreen
 * resolution only when that differs from the current one. It then sets shadows and glow, and
 * starts the wiring tracker when skate control is on.
 */
using UnityEngine;

public class Globals : MonoBehaviour {

	public const string VERSION_STRING = "v. 1.0.1";
	
	public string[] SKYBOX_MATERIAL_NAMES;
	public string[] CAR_NAMES;
	public string TRACK_MATERIAL;
	public Material[] TRACK_DECAL_MATERIALS;

	public static Material[] skyBoxes = null;

	private static Globals instance;
	public static Globals Instance{
		get{return instance;}
	}
	
	
	
	// Use this for initialization
	void Awake () {
		// Unity runs Awake before any Start, so other components can read Instance from their
		// Start methods.
		instance = this;
	}
	void Start ()
	{
		URStateManager.instance();
        skyBoxes = new Material[SKYBOX_MATERIAL_NAMES.Length];
        for (int i = 0; i < SKYBOX_MATERIAL_NAMES.Length; i++)
        {
            skyBoxes[i] = (Material)Resources.Load("materials/skyboxes/" + SKYBOX_MATERIAL_NAMES[i]);
        }
        // Example: with 4 skyboxes and a stored index of 6, the index becomes 3 and is written
        // back to the configuration.
        if (URConfig.instance().skybox_index >= skyBoxes.Length)
        {
            URConfig.instance().skybox_index = skyBoxes.Length - 1;
        }
        if (Screen.currentResolution.width != Screen.resolutions[URConfig.instance().resolution_index].width || Screen.currentResolution.height != Screen.resolutions[URConfig.instance().resolution_index].height)
        {
            Screen.SetResolution(Screen.resolutions[URConfig.instance().resolution_index].width, Screen.resolutions[URConfig.instance().resolution_index].height, true);
        }
        RenderSettings.skybox       = skyBoxes[URConfig.instance().skybox_index];
        Light sun                   = GameObject.Find("The Light").GetComponent<Light>();
        sun.shadows                 = URConfig.instance().shadows ? LightShadows.Hard : LightShadows.None;
        GlowEffect glow             = GameObject.Find("Main Camera").GetComponent<GlowEffect>();
        glow.enabled = URConfig.instance().glow;
        if (URConfig.instance().skate_control)
        {
            WiringTracker.Instance.Run();
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnApplicationQuit()
    {
        TrackGenerator.instance().clear();
    }

    public string[] getSkyBoxNames()
    {
        return SKYBOX_MATERIAL_NAMES;
    }

    public string[] getVehicleNames()
    {
        return CAR_NAMES;
    }
}
