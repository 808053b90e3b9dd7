/*
 * Has no members, so nothing but the type reaches the code that receives it.
 */
using UnityEngine;

namespace GameEvents {
	public class ShowHideGameStatesEvent {
	}
}
