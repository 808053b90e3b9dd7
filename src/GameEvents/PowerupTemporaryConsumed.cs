/*
 * Empty class whose type alone is the full content that it carries to receivers.
 */
using UnityEngine;

namespace GameEvents {
	public class PowerupTemporaryConsumed {
	}
}
