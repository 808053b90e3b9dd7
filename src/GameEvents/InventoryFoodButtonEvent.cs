/*
 * Declares no fields, so any meaning comes from the type, not from data.
 */
using UnityEngine;

namespace GameEvents {
	public class InventoryFoodButtonEvent {
	}
}
