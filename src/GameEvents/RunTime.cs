/*
 * Holds one float Quantity, so it can carry fractional values as well as whole ones.
 */
namespace GameEvents {
	public class RunTime {
		public float Quantity;
	}
}
