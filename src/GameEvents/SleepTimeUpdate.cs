/*
 * Carries one float DeltaTime value, which stays zero unless it is assigned.
 */
using UnityEngine;

namespace GameEvents {
	public class SleepTimeUpdate {
		public float DeltaTime;
	}
}
