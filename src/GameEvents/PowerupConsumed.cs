/*
 * Pairs a Transform with a list of GameObjects; both are null until assigned.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameEvents {
	public class PowerupConsumed {
		public Transform MouthTransform;		
		public List<GameObject> PowerupItems;
	}
}
