/*
 * Carries a single integer Quantity that stays zero unless a sender sets it.
 */
namespace GameEvents {
	public class IncentiveGiftUpdate {
		public int Quantity;
	}
}
