/*
 * Six named modes, valued 0 to 5 in declaration order.
 */
using UnityEngine;

public enum BlendMode {
	Copy,
	Multiply,
	MultiplyDouble,
	Add,
	AddSmoooth,
	Blend
}
