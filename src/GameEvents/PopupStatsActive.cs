/*
 * Carries one Active flag, which defaults to false when it is not set.
 */
using UnityEngine;

namespace GameEvents {
	public class PopupStatsActive {
		#region Variables
		public bool Active;
		#endregion
	}
}
