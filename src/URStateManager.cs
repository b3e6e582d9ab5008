/*
 * Keeps the stack of game states as a lazily built singleton. Only the top state acts, because
 * each state checks top() in Update and OnGUI. Building the instance pushes the main menu onto the
 * URMain object and loads the logo.
 */
using UnityEngine;

internal class URStateManager {
	// a state is a data structure, not a visual thing
	static CStack _states;
	GameObject parent;

	private URStateManager() {
		_states = new CStack();
		parent = GameObject.Find("URMain");
		this.pushState(parent.AddComponent<URStateMainMenu>());
		
		URStateManager.URLOGO = (Texture2D)Resources.Load("textures/musicracer_logo_transparent");
	}
	
	private static URStateManager _instance = null;
	private static object syncRoot = new object();
	
	public static Texture2D URLOGO = null;
	
	public static URStateManager instance() {
		if(_instance == null) {
			// The lock is taken only while no instance exists, and the second null check stops two
			// threads from each building one.
			lock (syncRoot) {
				if(_instance == null) {
					_instance = new URStateManager();
				}
			}
		}
		
		return _instance;
	}
	
	public void pushState(URStateBasic state_) {
		_states.push(state_);
	}
	
	public URStateBasic popState() {
		return _states.pop();
	}

	public URStateBasic top() {
		return _states.top();
	}

	/// <summary>
	/// The state is unlinked before finish runs, so a finish that pushes a new state, as the intro
	/// does, pushes onto the state underneath.
	/// </summary>
	public void removeTop() {
		URStateBasic state = _states.top();
		_states.removeTop();
		state.finish();
		state.Destroy();
	}
	
	public bool empty() {
		return _states.empty();
	}

	public void notifyHit(int type_) {
		_states.top ().notifyHit(type_);
	}

	public void notifyMiss(int type_) {
		_states.top().notifyMiss(type_);
	}

	public void BackToMainMenu() {
		// Removes states one by one, each with its own finish, until only the bottom main menu is
		// left.
		while(_states.height() > 1) {
			this.removeTop();
		}

		AudioPlayer ap = GameObject.Find("URMain").GetComponent<AudioPlayer>();
		ap.Stop();
		TrackGenerator.instance().clear();

		GameObject mc = GameObject.Find("Main Camera");
		mc.transform.position = Vector3.zero;
		mc.transform.LookAt(Vector3.forward);
	}
}
