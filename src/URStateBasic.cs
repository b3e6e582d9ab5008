using UnityEngine;

/// <summary>
/// Base of every state on the URStateManager stack. The hooks do nothing unless a state overrides them.
/// </summary>
public class URStateBasic : MonoBehaviour {
	public string _name;

	public virtual void finish() {}

	public virtual void resume() {}

	public virtual void notifyHit(int type_) {}

	public virtual void notifyMiss(int type_) {}

	/// <summary>
	/// Destroys this state's component (URStateManager.removeTop calls it after finish()).
	/// </summary>
	public void Destroy() {
		Object.Destroy(this);
	}
}
