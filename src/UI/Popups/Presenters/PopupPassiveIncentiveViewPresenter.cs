/*
 * Free-gift popup variant that adds no behaviour of its own.
 */
namespace UI.Popups.Presenters
{
	public class PopupPassiveIncentiveViewPresenter : PopupFreeGiftViewPresenter
	{
	}
}
