/*
 * Exposes a challenge template's fields as typed properties over BaseDataModel property storage.
 * Each property passes string.Empty or 0 along with a key equal to its own name, and all setters
 * are private.
 */
using UnityEngine;

public class ChallengeDataModel : BaseDataModel
{
	public string Id {
		get { return this.GetProperty<string>(string.Empty, "Id"); }
		private set { this.SetProperty(value, "Id"); }
	}

	public string Type {
		get { return this.GetProperty<string>(string.Empty, "Type"); }
		private set { this.SetProperty(value, "Type"); }
	}

	public string Description {
		get { return this.GetProperty<string>(string.Empty, "Description"); }
		private set { this.SetProperty(value, "Description"); }
	}

	public int RewardMin {
		get { return this.GetProperty<int>(0, "RewardMin"); }
		private set { this.SetProperty(value, "RewardMin"); }
	}

	public int RewardMax {
		get { return this.GetProperty<int>(0, "RewardMax"); }
		private set { this.SetProperty(value, "RewardMax"); }
	}

	/// <summary>
	/// The encoded rule string parsed by BaseInProgress, with '&amp;' between blocks and '|'
	/// between rules.
	/// </summary>
	public string Rules {
		get { return this.GetProperty<string>(string.Empty, "Rules"); }
		private set { this.SetProperty(value, "Rules"); }
	}
}
