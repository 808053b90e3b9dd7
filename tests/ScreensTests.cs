/*
 * Opens the splash, the error and progress popups and a few shop popups through GUIManager and
 * their controllers. It then taps their buttons through UICamera and checks what they ran and
 * whether their views went inactive.
 */
using UI;
using UI.Popups.Controllers;
using UnityEngine;
using Xunit;

public class ScreensTests : GameTest
{
	private static GameObject Child(GameObject view, string name)
	{
		return view.transform.Find(name).gameObject;
	}

	private static string Label(GameObject view, string name)
	{
		return Child(view, name).GetComponent<UILabel>().text;
	}

	[Fact]
	public void SplashShowsTheVersionFillsTheBarForwardAndHidesWhenTheRoomIsLoaded()
	{
		Boot();
		var splash = GUIManager.Instance.HUDSplashScreenViewController;
		var view = splash.SplashScreenView;
		Assert.Equal("1.2.2", view.VersionLabel.text);

		float last = 0f;
		// Steps up to 1800 frames at 30 per second, one minute, until the splash is gone. The bar
		// must never shrink along the way.
		for (int frame = 0; frame < 30 * 60 && splash.SplashScreenView != null; frame++)
		{
			Wait(1f / 30f);
			Assert.True(view.LoadingBar.fillAmount >= last, "the loading bar went back");
			last = view.LoadingBar.fillAmount;
		}

		// The bar reaches full before the splash hides.
		Assert.Equal(1f, last);
		Assert.Null(splash.SplashScreenView);
		Assert.False(view.gameObject.activeInHierarchy);
	}

	[Fact]
	public void ErrorAcceptRunsTheCallersActionAndClosesIt()
	{
		Boot();
		bool accepted = false;
		GUIManager.Instance.ShowError(true, "No connection", "Error", "Retry", () => accepted = true);
		GameObject view = GameObject.Find("PopupErrorView");
		Assert.Equal("No connection", Label(view, "DescriptionLabel"));
		Assert.Equal("Retry", Child(view, "AcceptButton").GetComponentInChildren<UILabel>().text);

		Assert.True(UICamera.Tap(Child(view, "AcceptButton")));

		Assert.True(accepted);
		Assert.False(view.activeInHierarchy);
	}

	[Fact]
	public void ErrorCancelClosesItWithoutTheAction()
	{
		Boot();
		bool accepted = false;
		// With a null title and accept text, the popup still opens.
		GUIManager.Instance.ShowError(true, "Try again?", null, null, () => accepted = true);
		GameObject view = GameObject.Find("PopupErrorView");

		Assert.True(UICamera.Tap(Child(view, "CancelButton")));

		Assert.False(accepted);
		Assert.False(view.activeInHierarchy);
	}

	[Fact]
	public void ProgressWindowIsShownUntilHidden()
	{
		Boot();
		GUIManager.Instance.ShowProgressWindow(GUIManager.ProgressType.Purchase);
		GameObject view = GameObject.Find("PopupPurchaseProgressView");
		Assert.NotNull(view);
		// The label carries some text for the purchase progress.
		Assert.NotEqual("", Label(view, "PurchaseProgressLabel"));

		GUIManager.Instance.HideProgressWindow();

		Assert.False(view.activeInHierarchy);
	}

	[Fact]
	public void AShopItemsInfoRunsTheCallbackOfItsHideAndTheDailySaleShownAgainRaisesBuyOnce()
	{
		Boot();
		Wait(2f);
		var info = PopupInfoFoodViewController.Create();
		info.SetProp(FoodItemsManager.Instance.GetFoodDetails("food_burger"), false, true);
		info.ShowView();
		bool hidden = false;
		info.HideView(() => hidden = true);
		// HideView runs its callback before it returns.
		Assert.True(hidden);

		var sale = PopupDailySaleViewController.Create();
		sale.ShowView();
		sale.HideView();
		// After a hide and a second show, one tap still raises BuyButtonButtonClicked only once.
		sale.ShowView();
		int buys = 0;
		sale.PopupDailySaleView.BuyButtonButtonClicked += (sender, e) => buys++;
		Assert.True(UICamera.Tap(sale.PopupDailySaleView.BuyButton.gameObject));
		Assert.Equal(1, buys);
	}

	[Fact]
	public void PopupExitButtonClosesIt()
	{
		Boot();
		PopupLoginViewController login = PopupLoginViewController.Create();
		login.ShowView();
		GameObject exit = Child(GameObject.Find("PopupLoginView"), "ExitButton");

		Assert.True(UICamera.Tap(exit));
		Assert.False(login.IsShown);
		// GameObject.Find skips inactive objects, so this holds whether the view was hidden or
		// destroyed.
		Assert.False(GameObject.Find("PopupLoginView") != null);
	}
}
