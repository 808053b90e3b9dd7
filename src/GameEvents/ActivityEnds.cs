/*
 * Holds an item id, five float stats, a player level, and nullable score and perfect values that
 * may stay unset.
 */
using UnityEngine;

namespace GameEvents {
	public class ActivityEnds {
		public string ItemId;
		public float Stamina;
		public float Fat;
		public float Muscle;
		public float Thin;
		public float XP;
		public int PlayerLevel;
		public double? Score;
		public bool? Perfect;
	}
}
