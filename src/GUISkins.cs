/*
 * Lazily created singleton that, on the first instance() call, loads the default, small and medium
 * GUISkins from Resources under GUISkins/.
 */
using UnityEngine;

public sealed class GUISkins
{

	private const string prefix = "GUISkins/";
	private const string defaultSkinName = prefix + "default";
	private const string defaultSkinSmallName = prefix + "default_small";
	private const string defaultSkinMediumName = prefix + "default_medium";
    
	public static GUIStyle progressBarBackground;
	public static GUIStyle progressBarForeground;
	
	public GUISkin defaultSkin;
	public GUISkin defaultSmallSkin;
	public GUISkin defaultMediumSkin;
	
	private GUISkins () {
		defaultSkin = (GUISkin)Resources.Load(defaultSkinName);
		defaultSmallSkin = (GUISkin)Resources.Load(defaultSkinSmallName);
		defaultMediumSkin = (GUISkin)Resources.Load(defaultSkinMediumName);
	}
	
	private static GUISkins _instance = null;
	private static object syncRoot = new object();
	
	public static GUISkins instance() 
	{
		// Double-checked locking: the lock is taken only while no instance exists, and the inner
		// check stops two threads from both constructing one.
		if(_instance == null) {
			lock (syncRoot)
			{
				if(_instance == null) {
					_instance = new GUISkins();
				}
			}
		}
		return _instance;
	}
}
