/*
 * Has no members, so the type by itself is the only information it carries.
 */
using UnityEngine;

namespace GameEvents {
	public class SelfieClosed {
    }
}
