/*
 * Pairs an item id with an unsigned level, so the level can never be negative.
 */
using UnityEngine;

namespace GameEvents {
	public class ActivityLevel {
		public string ItemId;
		public uint Level;
	}
}
