namespace UI.Presenters
{
	/// <summary>
	/// A round progress bar: its sprite filled by the share of the value, 0 to 1.
	/// </summary>
	public class RadialProgressBarViewPresenter : BaseViewPresenter
	{
		public UISprite FillSprite;

		public void SetValue(float value)
		{
			FillSprite.fillAmount = value;
		}
	}
}
