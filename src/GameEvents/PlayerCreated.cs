/*
 * Fieldless class, so its type is the only information that a receiver gets.
 */
using UnityEngine;

namespace GameEvents {
	public class PlayerCreated {
	}
}
