using UnityEngine;

/// <summary>
/// A block on the track at buffer index; type 0 is green, 1 blue, 2 red. It stays in the scene when hit,
/// since Repeat replays the same blocks.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class Obstacle : MonoBehaviour {
	public int index;
	public int type;

	public void setVolume(float volume_) {
		audio.volume = volume_;
	}

	void OnTriggerEnter(Collider other) {
		audio.Play();
		URStateManager.instance().notifyHit(type);
	}
}
