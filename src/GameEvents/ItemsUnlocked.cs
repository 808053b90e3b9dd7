/*
 * Carries a list of item id strings, and that list is null until assigned.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameEvents {
	public class ItemsUnlocked {
		public List<string> ItemIds;
	}
}
