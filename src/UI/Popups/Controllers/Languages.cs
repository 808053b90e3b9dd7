namespace UI.Popups.Controllers
{
	/// <summary>
	/// The languages the player can choose; each name is its column in the localization table.
	/// </summary>
	public enum Languages
	{
		enGB,
		esES
	}
}
