/*
 * Holds one integer Quantity, and zero is its value if never assigned.
 */
namespace GameEvents {
	public class DumbbelsRepMade {
		public int Quantity;
	}
}
