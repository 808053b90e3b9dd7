using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The boot object: it holds what the boot scene held. Its Awake adds the managers (each registers itself
/// through AddManager in its own Awake), the GUIManager and the GameStateManager, which starts GameStateInit.
/// </summary>
public class GameEngine : MonoBehaviourSingleton<GameEngine>
{
	private readonly List<ManagerInterface> _managers = new List<ManagerInterface>();
	private readonly EventManager _eventManager = new EventManager();
	private readonly Dictionary<string, Coroutine> _timers = new Dictionary<string, Coroutine>();

	public List<ManagerInterface> AllManagers
	{
		get { return _managers; }
	}

	public EventManager EventManager
	{
		get { return _eventManager; }
	}

	/// <summary>The camera settings from the title data, set by PlayFabManager.</summary>
	public CameraSettingsDataModel DefaultCameraSettings { get; set; }

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		gameObject.AddComponent<UI.GUIManager>();
		gameObject.AddComponent<PlayFabManager>();
		gameObject.AddComponent<UserDataManager>();
		gameObject.AddComponent<SettingsGlobalsManager>();
		gameObject.AddComponent<PaymentManager>();
		gameObject.AddComponent<AdsManager>();
		gameObject.AddComponent<AnalyticsManager>();
		gameObject.AddComponent<PlayerManager>();
		gameObject.AddComponent<StatsManager>();
		gameObject.AddComponent<FitnessManager>();
		gameObject.AddComponent<SoundManager>().soundPrefab = Resources.Load<GameObject>("Sound");
		gameObject.AddComponent<FoodItemsManager>();
		gameObject.AddComponent<PowerupItemsManager>();
		gameObject.AddComponent<WardrobeItemsManager>();
		gameObject.AddComponent<CoinsItemsManager>();
		gameObject.AddComponent<SpecialPackItemsManager>();
		gameObject.AddComponent<ActivityManager>();
		gameObject.AddComponent<InventoryManager>();
		gameObject.AddComponent<ChallengeManager>();
		gameObject.AddComponent<HealthDataManager>();
		// Reads PlayerManager.Language in its Awake: after UserDataManager and PlayerManager.
		gameObject.AddComponent<UI.LocalizationManager>();
		gameObject.AddComponent<IncentivesManager>();
		gameObject.AddComponent<TutorialManager>();
		gameObject.AddComponent<GameStateManager>();
	}

	public void AddManager(ManagerInterface manager)
	{
		if (!_managers.Contains(manager))
		{
			_managers.Add(manager);
			Debug.LogFormat("[GameEngine] manager {0} registered", manager.GetType().Name);
		}
	}

	/// <summary>
	/// Calls back after the given seconds. Timers are keyed by id: starting one again restarts it with the
	/// new callback.
	/// </summary>
	public void StartTimer(string id, float seconds, Action callback)
	{
		Coroutine running;
		if (_timers.TryGetValue(id, out running))
		{
			StopCoroutine(running);
		}
		_timers[id] = StartCoroutine(RunTimer(id, seconds, callback));
	}

	private IEnumerator RunTimer(string id, float seconds, Action callback)
	{
		yield return new WaitForSeconds(seconds);
		_timers.Remove(id);
		callback();
	}

	public void SaveSettings()
	{
		MonoBehaviourSingleton<UserDataManager>.Instance.Save();
	}

	/// <summary>
	/// The player's language, a column of the localization table: every text switches to it and the
	/// player keeps it.
	/// </summary>
	public string Localization
	{
		set
		{
			MonoBehaviourSingleton<UI.LocalizationManager>.Instance.LanguageChanged(value);
			MonoBehaviourSingleton<PlayerManager>.Instance.Language = value;
		}
	}

	/// <summary>
	/// The Play Games plugin's answer to the link account popup, sent to this object by name: the
	/// account now linked is kept as the device's linked account.
	/// </summary>
	public void LinkPlayGamesID(string playGamesId)
	{
		Debug.LogFormat("[GameEngine] Play Games account {0} linked", playGamesId);
		PlayerPrefs.SetString("LinkedAccount", playGamesId);
		PlayerPrefs.Save();
	}
}
