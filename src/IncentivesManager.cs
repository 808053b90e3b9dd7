using System.Collections.Generic;
using UI.Popups.Controllers;
using UnityEngine;

/// <summary>
/// The incentives of the Incentives title data (a reward for watching a video, sharing a selfie or visiting
/// the fan page) and the free gift: SecondsNextFreeGift seconds after the last one was taken or skipped, a
/// gift is on screen for the thinking bubble to offer; tapping it opens the free gift popup.
/// </summary>
public class IncentivesManager : DataManagerSingleton<IncentivesManager, IncentivesDataModel>, ManagerInterface
{
	// The categories a free gift draws from, one at random.
	private static readonly IncentivesDataModel.EnumIncentiveType[] GiftCategories = {
		IncentivesDataModel.EnumIncentiveType.COINS,
		IncentivesDataModel.EnumIncentiveType.NO_WEIGHT_GAIN,
		IncentivesDataModel.EnumIncentiveType.DOUBLE_WEIGHT_LOSS
	};

	private static readonly PopupFreeGiftViewController.ActionType[] GiftActions = {
		PopupFreeGiftViewController.ActionType.WATCH_GIFT_VIDEO,
		PopupFreeGiftViewController.ActionType.SELFIE,
		PopupFreeGiftViewController.ActionType.FACEBOOK_LINK
	};

	private bool _ready = false;
	private bool _initialized = false;
	private float _secondsNextFreeGift;
	private float _secondsLeft;
	private PopupFreeGiftViewController _popupFreeGiftViewController;

	public bool HasFreeGiftOnScreen { get; private set; }

	public override void Awake()
	{
		GameEngine.Instance.AddManager(this);
		base.Awake();
		GameEngine.Instance.EventManager.AddListener<GameEvents.GiftGlowing>(OnGiftGlowing);
	}

	public override void SetData(string data)
	{
		base.SetData(data);
		_ready = true;
	}

	public void Initialize()
	{
	}

	public void PostInitialize()
	{
		_secondsNextFreeGift = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSecondsForNextGift().GetProperty<float>("Seconds");
		ResetIncentiveValues();
		_initialized = true;
	}

	public bool Ready()
	{
		return _ready;
	}

	void Update()
	{
		if (!_initialized || HasFreeGiftOnScreen)
		{
			return;
		}
		_secondsLeft -= Time.deltaTime;
		if (_secondsLeft <= 0f)
		{
			HasFreeGiftOnScreen = true;
		}
	}

	/// <summary>
	/// The gift was taken or skipped: the next one comes SecondsNextFreeGift seconds from now.
	/// </summary>
	public void ResetIncentiveValues()
	{
		HasFreeGiftOnScreen = false;
		_secondsLeft = _secondsNextFreeGift;
	}

	/// <summary>
	/// One of the incentives of the category, at random; null when it has none.
	/// </summary>
	public IncentivesDataModel GetRandomIncentiveByCategory(IncentivesDataModel.EnumIncentiveType category)
	{
		List<IncentivesDataModel> incentives = itemList.FindAll(i => i.ECategory == category);
		return incentives.Count == 0 ? null : incentives[Random.Range(0, incentives.Count)];
	}

	/// <summary>
	/// The gift bubble was tapped: the free gift popup offers a random incentive for a random action.
	/// </summary>
	private void OnGiftGlowing(GameEvents.GiftGlowing e)
	{
		if (!e.IsShow || !HasFreeGiftOnScreen || (_popupFreeGiftViewController != null && _popupFreeGiftViewController.IsShown))
		{
			return;
		}
		IncentivesDataModel incentive = GetRandomIncentiveByCategory(GiftCategories[Random.Range(0, GiftCategories.Length)]);
		if (incentive == null)
		{
			Debug.LogWarning("[IncentivesManager] No incentive for the free gift");
			return;
		}
		// A new popup each time: its buttons' handlers are added on every show.
		_popupFreeGiftViewController = PopupFreeGiftViewController.Create();
		_popupFreeGiftViewController.ShowView();
		_popupFreeGiftViewController.SetButtons(incentive.MaxAmount, incentive.EIncentiveType, GiftActions[Random.Range(0, GiftActions.Length)], incentive.DisplayDescription);
	}
}
