using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Singleton loader; Instance creates a hidden GameObject on first use, so every Load call shares
/// one download field.
/// </summary>
public class WWWLoader : MonoBehaviour {

	private static GameObject go;
	private static WWWLoader instance = null;
	
	private WWW download;
	public event EventHandler<WWWEvent> OnFinishedLoading;
	public WWW Download {
		get {return download;}
	}

	public static WWWLoader Instance {
		get {
			if(instance == null) {
				go = new GameObject("WWWLoader");
				instance = go.AddComponent<WWWLoader>();
			}
			return instance;
		}
	}

	private void FireFinishedLoading(WWW www) {
		if(OnFinishedLoading != null) {
			OnFinishedLoading(this, new WWWEvent(www));
		}
	}

	/// <summary>
	/// Each call starts a new coroutine that overwrites download, so Download reflects only the
	/// latest request.
	/// </summary>
	public void Load(string url) {
		StartCoroutine(LoadRoutine(url));
	}

	private IEnumerator LoadRoutine(string url) {
		WWW www = download = new WWW(url);
		yield return www;

		// Fires after the request finishes, including on error, with this call's own request;
		// handlers should check the WWW error state.
		FireFinishedLoading(www);
	}

}
