/*
 * Holds no fields, so its class type is the only information it conveys.
 */
using UnityEngine;

namespace GameEvents {
	public class StatsScreenShotFinished {
	}
}
