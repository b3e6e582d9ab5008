/*
 * Plays the song through Unity's AudioSource and WWW when IsWebMode holds, and through the native
 * AudioAnalyzerPlugin otherwise, behind one set of playback calls. Other scripts reach it through
 * Instance, which Awake assigns. Positions come back in samples, or, via GetBufferPosition, as
 * indices into AudioAnalyzer's arrays. Start hands the useAnalysisFile setting to the analyzer.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

[RequireComponent(typeof(AudioSource))]
public class AudioPlayer : MonoBehaviour {

    private static AudioPlayer instance = null;
    
    public static AudioPlayer Instance
    {
        get{
            return instance;
        }
    }
    
    public bool forceWebMode = false;
    
    public string testFile = "testOgg.ogg";
    public string audioPath = "Assets/Audio/";
    public bool useAnalysisFile;
    /// <summary>
    /// Kept as a field so the download backing the clip outlives Load.
    /// </summary>
    private WWW www;
    private bool isInitialized = false;
    
    // for pause functionality!
    private bool isPaused = false;
    
    [DllImport ("AudioAnalyzerPlugin")]
    private static extern void loadSong (string name);
    
    [DllImport ("AudioAnalyzerPlugin")]
    private static extern void play ();
    
    [DllImport ("AudioAnalyzerPlugin", EntryPoint = "aa_stop")]
    private static extern void stop ();
    
    [DllImport ("AudioAnalyzerPlugin", EntryPoint = "aa_pause")]
    private static extern void pause ();
    
    [DllImport ("AudioAnalyzerPlugin", EntryPoint = "reset")]
    private static extern void reset ();

    [DllImport ("AudioAnalyzerPlugin")]
    private static extern bool isPlaying ();
    
    [DllImport ("AudioAnalyzerPlugin")]
    private static extern int getPosition ();
    
    [DllImport ("AudioAnalyzerPlugin")]
    private static extern void setSpeed (float speed);
    
    [DllImport ("AudioAnalyzerPlugin")]
    private static extern void setVolume (float volume);
    
	/// <summary>
	/// True if class is correctly initialized. (Song is loaded or WWWClip is ready for playing)
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is ready; otherwise, <c>false</c>.
	/// </value>
	public bool IsReady {
		get {
			return isInitialized;
		}
	}
    /// <summary>
    /// True on the OSX and Windows web players, or whenever forceWebMode is set, which runs the web
    /// path on other platforms.
    /// </summary>
    public bool IsWebMode
    {
        get {
            return Application.platform == RuntimePlatform.OSXWebPlayer 
                || Application.platform == RuntimePlatform.WindowsWebPlayer
                || forceWebMode;
        }
    }
	
	public float Volume {
		get {
			return audio.volume;
		}
		// In native mode the plugin volume is set as well, so both outputs carry the same value.
		set {
			audio.volume = value;
			if (!IsWebMode) {
				Debug.Log("setVolume: " + value);
				setVolume(value);	
			}
		}
	}

	void Awake()
	{
		// Instance stays null until this runs, so other scripts should not use it before Awake.
		instance = this;
	}
	
	void Start()
	{
		AudioAnalyzer.Instance.useAnalysisFile = useAnalysisFile;
	}
    
    void OnApplicationQuit()
    {
        AudioAnalyzer.Instance.Stop();
    }
    
    /// <summary>
    /// Loads the audio file into memory. Always returns true.
    /// </summary>
    /// <param name='fileName'>
    /// File name.
    /// </param>
    public bool Load(string fileName)
    {
		if (Instance.IsWebMode) {
			fileName = ((!Application.isWebPlayer) ? "file://" : "") + fileName;
			Debug.Log("AudioPlayer: Load: " + fileName);
			www = new WWW(fileName);
			audio.clip = www.audioClip;
			Debug.Log("clip: " + audio.clip + " " + www.error);
		} else {
			loadSong (fileName);
			Debug.Log ("song loaded");
		}
		// Set whether or not the download or the native load succeeded.
		isInitialized = true;
        return true;
    }
    
    /// <summary>
    /// Play this instance.
    /// </summary>
    public void Play()
    {
		Debug.Log("AudioPlayer: play");
		if (Instance.IsWebMode) {
			// The coroutine waits until the streamed clip can play.
			StartCoroutine (PlayRoutine ());
		} else {
			play ();
			Debug.Log ("AudioPlayer.position: " + GetPosition ());
		}
		
		// player has lowest volume when just started.
		Volume = URConfig.instance().song_volume;
    }
    
    public void Stop()
    {
		if (Instance.IsWebMode) {
			audio.Stop (); 
		} else {
			stop (); 
		}
    }
	
	public void Pause()
	{
		if (Instance.IsWebMode) {
			audio.Pause ();
		} else {
			pause ();
		}
		// Remembered so isFinished does not report a paused song as ended; Resume clears it.
		isPaused = true;
	}
	
    public int GetPosition()
    {
        if (Instance.IsWebMode) {
            // Both branches return a position in samples.
            return audio.timeSamples;
        }
        return getPosition ();
    }
	
	public int GetBufferPosition()
	{
		// Divides by the analyzer's buffer size, so the result indexes its arrays. For example,
		// sample 44100 maps to buffer 86.
		return GetPosition() / AudioAnalyzer.AUDIOBUFFER_SIZE;
	}
	
	public int GetLengthInBuffers()
	{
		return AudioAnalyzer.Instance.lengthInBuffers;
	}

	public void Resume()
	{
		Debug.Log ("ap resume");
		isPaused = false;
		if (Instance.IsWebMode) {
			audio.Play ();
		} else {
			pause ();
		}
	}
	
	public bool IsPlaying()
	{
        if (Instance.IsWebMode) {
            return audio.isPlaying;
        }
		return isPlaying (); 
	}
	
	/// <summary>
	/// Determines whether this song is finished.
	/// </summary>
	/// <returns>
	/// The finished.
	/// </returns>
	public bool isFinished()
	{
        if (Instance.IsWebMode) {
            return  !audio.isPlaying && !isPaused;
        }
		// A song counts as finished only when it is neither playing nor paused.
		return !IsPlaying() && !isPaused;
	}
    
    public void Rewind()
    {
		// Web mode restarts the source from the beginning; native mode calls the plugin's reset.
		if (Instance.IsWebMode) {
			audio.Stop();
			audio.Play();
		} else {
        	reset();
		}
    }

	public void SetSpeed(float speed)
	{
		if (Instance.IsWebMode) {
			// Changing the AudioSource pitch changes both playback speed and pitch.
			audio.pitch = speed;
		} else {
			setSpeed (speed);
		}
	}
   
	IEnumerator PlayRoutine()
	{
		while (!audio.clip.isReadyToPlay) {
			yield return null;
		}
		audio.Play ();
	}
}
