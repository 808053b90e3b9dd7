/*
 * Empty class with no fields; the type itself is all that it conveys.
 */
using UnityEngine;

namespace GameEvents {
	public class JumpRopeButtonEvent {
	}
}
