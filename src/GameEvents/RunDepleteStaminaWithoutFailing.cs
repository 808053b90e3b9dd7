namespace GameEvents {
	/// <summary>
	/// The stamina the run started with, all of it spent without a stumble.
	/// </summary>
	public class RunDepleteStaminaWithoutFailing {
		public float stamina;
	}
}
