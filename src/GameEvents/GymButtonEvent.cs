/*
 * Fieldless class whose type alone is the entire message that it conveys.
 */
using UnityEngine;

namespace GameEvents {
	public class GymButtonEvent {
	}
}
