/*
 * Has no members, so only the type carries meaning for any code receiving it.
 */
using UnityEngine;

namespace GameEvents {
	public class PopupChallengesClosed {
	}
}
