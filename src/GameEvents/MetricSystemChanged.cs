/*
 * Declares no data, so the class type is the whole of what it carries.
 */
using UnityEngine;

namespace GameEvents {
	public class MetricSystemChanged {

	}
}
