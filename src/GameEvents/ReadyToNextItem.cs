/*
 * Declares no fields, so nothing but the class type is passed with it.
 */
using UnityEngine;

namespace GameEvents {
	public class ReadyToNextItem {
	}
}
