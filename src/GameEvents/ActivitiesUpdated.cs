/*
 * Has no fields, so the class type is the only information it carries.
 */
using UnityEngine;

namespace GameEvents {
	public class ActivitiesUpdated {
	}
}
