/*
 * Holds no fields, so nothing beyond the type is passed along with it.
 */
using UnityEngine;

namespace GameEvents {
	public class LanguageChanged {

	}
}
