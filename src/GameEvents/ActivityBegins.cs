/*
 * Plain data holder with an item id, five float stats, and player and activity levels.
 */
using UnityEngine;

namespace GameEvents {
	public class ActivityBegins
    {
		public string ItemId;
		public float Stamina;
		public float Fat;
		public float Muscle;
		public float Thin;
		public float XP;
		public int PlayerLevel;
		public int ActivityLevel;
	}
}
