/*
 * Holds one integer Quantity, which is zero when left unassigned.
 */
namespace GameEvents {
	public class BoxingPunchUpdate {
		public int Quantity;
	}
}
