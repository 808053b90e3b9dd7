/*
 * Declares no fields, so its meaning rests entirely on its type.
 */
using UnityEngine;

namespace GameEvents {
	public class ShopShown {
    }
}
