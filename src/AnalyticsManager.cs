/*
 * Registers itself with GameEngine when awoken and turns each call into one named event logged
 * through AnalyticsService, with the arguments packed into a dictionary of parameters. It keeps no
 * state, and Ready reports true at once.
 */
using System.Collections.Generic;
using Analytics;

/// <summary>
/// Records the game's analytics events.
/// </summary>
public class AnalyticsManager : MonoBehaviourSingleton<AnalyticsManager>, ManagerInterface
{
	void Awake()
	{
		GameEngine.Instance.AddManager(this);
	}

	public void Initialize() { }

	public void PostInitialize() { }

	public bool Ready() { return true; }

	public void TrackAddToCart(uint price, string currency, string name, string category, string itemId)
	{
		AnalyticsService.LogEvent("AddToCart", new Dictionary<string, object> {
			{ "Price", price }, { "Currency", currency }, { "Name", name }, { "Category", category }, { "ItemId", itemId }
		});
	}

	public void TrackCheckout(uint price, string currency, int itemCount)
	{
		AnalyticsService.LogEvent("Checkout", new Dictionary<string, object> {
			{ "Price", price }, { "Currency", currency }, { "ItemCount", itemCount }
		});
	}

	public void TrackView(string name, string type, Dictionary<string, object> parameters)
	{
		// The caller's dictionary is copied, not changed; Name and Type are written last, so they
		// replace any entries under those keys.
		var values = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
		values["Name"] = name;
		values["Type"] = type;
		AnalyticsService.LogEvent("View", values);
	}

	public void TrackRateUs()
	{
		AnalyticsService.LogEvent("RateUs");
	}

	public void TrackVideoTutorial()
	{
		AnalyticsService.LogEvent("VideoTutorial");
	}

	public void TrackSupport()
	{
		AnalyticsService.LogEvent("Support");
	}

	public void TrackHealthDataView(string source)
	{
		AnalyticsService.LogEvent("HealthDataView", new Dictionary<string, object> { { "Source", source } });
	}
}
