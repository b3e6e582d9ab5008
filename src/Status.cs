/*
 * A plain value holding a name, a percentage and an index, copied on assignment.
 */
using UnityEngine;

public struct Status {
	public string name;
	public float percentage;
	public int index;
}
