/*
 * Names a stat and gives its StatDataModel.EnumStatsType category alongside that name.
 */
using UnityEngine;
using System;

namespace GameEvents {
	public class FitnessStatChanged {
		public string Name;
		public StatDataModel.EnumStatsType Type;
	}
}
