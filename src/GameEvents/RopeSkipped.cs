/*
 * Holds a single integer Quantity, which defaults to zero if left unassigned.
 */
namespace GameEvents {
	public class RopeSkipped {
		public int Quantity;
	}
}
