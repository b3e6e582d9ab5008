using System.Collections.Generic;

/// <summary>
/// Stack of states used by URStateManager; top() of an empty stack gives null.
/// </summary>
public class CStack {
	private List<URStateBasic> _items = new List<URStateBasic>();

	public void push(URStateBasic state_) {
		_items.Add(state_);
	}

	public URStateBasic pop() {
		URStateBasic ret = top();
		removeTop();
		return ret;
	}

	public URStateBasic top() {
		return empty() ? null : _items[_items.Count - 1];
	}

	public void removeTop() {
		if (!empty()) {
			_items.RemoveAt(_items.Count - 1);
		}
	}

	public bool empty() {
		return _items.Count == 0;
	}

	public int height() {
		return _items.Count;
	}
}
