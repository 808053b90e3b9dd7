
namespace UI.Presenters
{
	/// <summary>
	/// A button with a number badge, shown while the number is above zero.
	/// </summary>
	public class BadgeButtonViewPresenter : ButtonViewPresenter
	{
		public UILabel NumberLabel;

		public void SetNumber(int number)
		{
			NumberLabel.text = number.ToString();
			NumberLabel.gameObject.SetActive(number > 0);
		}
	}
}
