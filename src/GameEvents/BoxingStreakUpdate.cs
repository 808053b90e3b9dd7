/*
 * Carries a single integer Quantity that defaults to zero if never set.
 */
namespace GameEvents {
	public class BoxingStreakUpdate {
		public int Quantity;
	}
}
