/*
 * Holds one float Quantity, so it can carry fractional amounts, not just counts.
 */
namespace GameEvents {
	public class DistanceWalked {
		public float Quantity;
	}
}
