/*
 * Contains no data, so the class type is the whole message that it carries.
 */
using UnityEngine;

namespace GameEvents {
	public class ShopItemInfoEvent {
	}
}
