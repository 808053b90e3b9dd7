/*
 * Fieldless class, so only its type tells receivers anything about what it means.
 */
using UnityEngine;

namespace GameEvents {
	public class ShopClosed {
    }
}
