/*
 * Turns the particle emitter off at start; Toggle then sets emission on or off.
 */
using UnityEngine;

[RequireComponent(typeof (ParticleEmitter))]
public class EmitOnlyIngame : MonoBehaviour {
	public ParticleEmitter emitter;

	void Start () {
		emitter.emit = false;
	}

	void Update () {}

	public void Toggle (bool emit_) {
		emitter.emit = emit_;
	}
}
