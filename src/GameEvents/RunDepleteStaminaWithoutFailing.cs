namespace GameEvents {
	/// <summary>
	/// Unlike its sibling events, the field here is lowercase stamina rather than Quantity.
	/// </summary>
	public class RunDepleteStaminaWithoutFailing {
		public float stamina;
	}
}
