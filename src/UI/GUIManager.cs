using System;
using System.Collections.Generic;
using UI.Controllers;
using UI.Popups.Controllers;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Holds the NGUI hierarchy (the UI root and a camera per screen layer, as the boot scene held them)
	/// and shows the screens shared by the whole game: errors, alerts and the purchase progress window.
	/// </summary>
	public class GUIManager : MonoBehaviourSingleton<GUIManager>
	{
		public enum CameraType
		{
			HUDCamera,
			TopHUDCamera,
			SubHUDCamera,
			UISelfieCamera
		}

		public enum ProgressType
		{
			AddToInventory,
			Purchase,
			AwardItems
		}

		private const string KPopupErrorView = "GUI/Popups/PopupErrorView";
		private const string KPopupAlertView = "GUI/Popups/PopupAlertView";

		// Drawn bottom to top.
		private static readonly CameraType[] CameraOrder = { CameraType.UISelfieCamera, CameraType.HUDCamera, CameraType.SubHUDCamera, CameraType.TopHUDCamera };

		private readonly Dictionary<CameraType, Camera> _cameras = new Dictionary<CameraType, Camera>();
		private readonly List<HUDBaseController> _viewControllers = new List<HUDBaseController>();
		private readonly List<PopupErrorViewController> _errorViewControllers = new List<PopupErrorViewController>();
		private PopupPurchaseProgressViewController _progressViewController;

		/// <summary>
		/// The camera of the main HUD, to place things on the 2D screen.
		/// </summary>
		public Camera Camera2D
		{
			get { return _cameras[CameraType.HUDCamera]; }
		}

		public HUDSplashScreenViewController HUDSplashScreenViewController { get; private set; }

		void Awake()
		{
			CreateCameras();
			HUDSplashScreenViewController = HUDSplashScreenViewController.Create();
		}

		private void CreateCameras()
		{
			GameObject root = new GameObject("UI Root", typeof(UIRoot));
			DontDestroyOnLoad(root);
			for (int i = 0; i < CameraOrder.Length; i++)
			{
				string name = CameraOrder[i].ToString();
				GameObject go = new GameObject(name);
				go.transform.parent = root.transform;
				go.layer = LayerMask.NameToLayer(name.Replace("Camera", string.Empty));
				go.AddComponent<UICamera>();
				Camera camera = go.GetComponent<Camera>();
				camera.orthographic = true;
				camera.orthographicSize = 1f;
				camera.nearClipPlane = -10f;
				camera.farClipPlane = 10f;
				camera.clearFlags = CameraClearFlags.Depth;
				camera.cullingMask = 1 << go.layer;
				camera.depth = i;
				_cameras[CameraOrder[i]] = camera;
			}
		}

		/// <summary>
		/// Instantiates the prefab under the camera of the type, named as the prefab. With forceLayer
		/// the whole copy takes the camera's layer, otherwise only its root does.
		/// </summary>
		public GameObject InstantiatePrefabInsideNGUIHierarchy(GameObject prefab, CameraType cameraType = CameraType.HUDCamera, bool forceLayer = false)
		{
			GameObject parent = _cameras[cameraType].gameObject;
			GameObject go = NGUITools.AddChild(parent, prefab);
			go.CleanNameClone();
			if (forceLayer)
			{
				go.SetLayerRecursively(parent.layer);
			}
			return go;
		}

		public void RegisterViewController(HUDBaseController viewController)
		{
			if (!_viewControllers.Contains(viewController))
			{
				_viewControllers.Add(viewController);
			}
		}

		public void UnregisterViewController(HUDBaseController viewController)
		{
			_viewControllers.Remove(viewController);
		}

		#region Shop and inventory

		private PopupShopViewController _popupShopViewController;
		private PopupInventoryViewController _popupInventoryViewController;

		/// <summary>
		/// The shop popup, made on first use.
		/// </summary>
		public PopupShopViewController PopupShopViewController
		{
			get
			{
				if (_popupShopViewController == null)
				{
					_popupShopViewController = PopupShopViewController.Create();
				}
				return _popupShopViewController;
			}
		}

		/// <summary>
		/// The inventory popup, made on first use.
		/// </summary>
		public PopupInventoryViewController PopupInventoryViewController
		{
			get
			{
				if (_popupInventoryViewController == null)
				{
					_popupInventoryViewController = PopupInventoryViewController.Create();
				}
				return _popupInventoryViewController;
			}
		}

		public bool IsInventoryShown()
		{
			return _popupInventoryViewController != null && _popupInventoryViewController.IsShown;
		}

		/// <summary>
		/// Opens the inventory on the tab, or closes it and brings back the room's HUD.
		/// </summary>
		public void ActivateInventory(bool show, EInventoryState state)
		{
			if (show)
			{
				if (!IsInventoryShown())
				{
					PopupInventoryViewController.ActivateShopState(state);
					PopupInventoryViewController.ShowView();
				}
			}
			else if (IsInventoryShown())
			{
				PopupInventoryViewController.CloseView(true);
			}
		}

		/// <summary>
		/// Opens the shop on the tab in place of the room's HUD (an open shop turns to the tab), or
		/// closes it; its HideView brings the HUD back.
		/// </summary>
		public void ActivePopupShop(bool show, EShopState state)
		{
			if (show)
			{
				PopupShopViewController.ActivateShopState(state);
				if (PopupShopViewController.IsShown)
				{
					PopupShopViewController.ChangeTab();
				}
				else
				{
					ActiveHUDGameStates(false, EGameState.Bedroom);
					PopupShopViewController.ShowView();
				}
			}
			else if (_popupShopViewController != null && _popupShopViewController.IsShown)
			{
				_popupShopViewController.HideView();
			}
		}

		#endregion

		/// <summary>
		/// The element a tutorial step points at: asked of the shown view controllers of that class
		/// name (the step's WidgetObject); null while none of them gives it.
		/// </summary>
		public GameObject GetButtonElement(string viewControllerName, UIButtonType type)
		{
			foreach (HUDBaseController viewController in _viewControllers.ToArray())
			{
				if (viewController.GetType().Name == viewControllerName)
				{
					GameObject element = viewController.GetButtonElement(type);
					if (element != null)
					{
						return element;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Covers the screen until HideProgressWindow; shown again while up, it only changes its text.
		/// </summary>
		public void ShowProgressWindow(ProgressType type)
		{
			if (_progressViewController == null)
			{
				_progressViewController = PopupPurchaseProgressViewController.Create();
			}
			if (!_progressViewController.IsShown)
			{
				_progressViewController.ShowView();
				// A purchase under way cannot be dismissed.
				_progressViewController.PopupViewPresenter.ExitButton.HideWithoutTransition();
			}
			_progressViewController.SetPurchaseType(type);
		}

		public void HideProgressWindow()
		{
			if (_progressViewController != null && _progressViewController.IsShown)
			{
				_progressViewController.HideView();
			}
		}

		/// <summary>
		/// An error prompt with the text; Accept runs acceptAction and closes it, Cancel (when shown)
		/// and the exit button just close it.
		/// </summary>
		public void ShowError(bool showCancel, string errorText, string title = null, string acceptTitle = null, Action acceptAction = null)
		{
			ShowPrompt(KPopupErrorView, showCancel, errorText, title, acceptTitle, acceptAction);
		}

		/// <summary>
		/// As ShowError, on the alert prompt.
		/// </summary>
		public void ShowAlert(bool showCancel, string alertText, string title = null, string acceptTitle = null, Action acceptAction = null)
		{
			ShowPrompt(KPopupAlertView, showCancel, alertText, title, acceptTitle, acceptAction);
		}

		private void ShowPrompt(string path, bool showCancel, string text, string title, string acceptTitle, Action acceptAction)
		{
			// Each prompt gets its own view, so prompts can stack; those already closed are released.
			_errorViewControllers.RemoveAll(closed =>
			{
				if (closed.IsShown)
				{
					return false;
				}
				NGUITools.Destroy(closed.PopupViewPresenter.gameObject);
				return true;
			});
			PopupErrorViewController popup = PopupErrorViewController.Create(path);
			popup.SetButtons(showCancel, text, title, acceptTitle, acceptAction);
			popup.ShowView();
			_errorViewControllers.Add(popup);
		}

		// Account linking
		private const string KPopupLinkAccountView = "GUI/Popups/PopupLinkAccountView";
		private PopupLinkAccountViewController _linkAccountViewController;

		/// <summary>
		/// The link account popup: with accountLinked it offers to switch to the account this sign-in is
		/// already linked to, otherwise to link it. Each opening gets a fresh controller.
		/// </summary>
		public void ShowLinkAccount(bool accountLinked, string description)
		{
			if (_linkAccountViewController != null)
			{
				if (_linkAccountViewController.IsShown)
				{
					return;
				}
				NGUITools.Destroy(_linkAccountViewController.PopupViewPresenter.gameObject);
			}
			_linkAccountViewController = PopupLinkAccountViewController.Create(KPopupLinkAccountView);
			_linkAccountViewController.SetButtons(accountLinked, description);
			_linkAccountViewController.ShowView();
		}

		// Level-ups: the popup that claims the reward, and the coins flying to the bar before the claim.

		private const float CollectParticlesTime = 1f;

		void Start()
		{
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.LevelUpEvent>(OnLevelUp);
		}

		private void OnLevelUp(GameEvents.LevelUpEvent e)
		{
			StartCoroutine(ShowLevelUp());
		}

		/// <summary>
		/// A level reached in a gym activity is shown once the activity is over.
		/// </summary>
		private System.Collections.IEnumerator ShowLevelUp()
		{
			while (MonoBehaviourSingleton<GameStateManager>.Instance.PlayerIsInGymActivity)
			{
				yield return null;
			}
			PopupLevelUpViewController.Create().ShowView();
		}

		/// <summary>
		/// The resource's particles fly from the player to its bar; the callback runs when they arrive.
		/// </summary>
		public void CollectParticlesFromPlayer(Resource.ResourceType type, int amount, Action callback)
		{
			StartCoroutine(CollectParticles(callback));
		}

		private System.Collections.IEnumerator CollectParticles(Action callback)
		{
			yield return new WaitForSeconds(CollectParticlesTime);
			callback();
		}

		#region Selfie and stats share

		private const int ShareImageSize = 1024;

		private PopupSelfieViewController _popupSelfieViewController;
		private PopupSelfieShareViewController _popupSelfieShareViewController;

		/// <summary>
		/// Shows the selfie: the share card on the selfie camera and the selfie popup over it.
		/// </summary>
		public void TakeSelfie()
		{
			TakeSelfie(IncentivesDataModel.EnumIncentiveType.NONE, 0);
		}

		/// <summary>
		/// As TakeSelfie, offering the gift that sharing it grants (none for an amount of 0).
		/// </summary>
		public void TakeSelfie(IncentivesDataModel.EnumIncentiveType incentiveType, int amount)
		{
			if (_popupSelfieViewController == null)
			{
				_popupSelfieShareViewController = PopupSelfieShareViewController.Create();
				_popupSelfieViewController = PopupSelfieViewController.Create();
			}
			if (_popupSelfieViewController.IsShown)
			{
				return;
			}
			_popupSelfieViewController.SetCoinsReward(incentiveType, amount);
			_popupSelfieShareViewController.ShowView();
			// The card is only drawn to be shared: the selfie popup closes it.
			_popupSelfieShareViewController.PopupViewPresenter.ExitButton.HideWithoutTransition();
			_popupSelfieViewController.ShowView();
		}

		/// <summary>
		/// Raises StatsScreenShotFinished once the stats share card shown this frame is drawn.
		/// </summary>
		public void TakeStatsScreenshot()
		{
			StartCoroutine(StatsScreenshot());
		}

		private System.Collections.IEnumerator StatsScreenshot()
		{
			yield return new WaitForEndOfFrame();
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.StatsScreenShotFinished());
		}

		/// <summary>
		/// Writes the selfie share card as a PNG in the persistent data folder; gives its path, or null
		/// when it could not be written.
		/// </summary>
		public string WriteHighResolutionSelfie()
		{
			return WriteSelfieCamera("Selfie.png");
		}

		/// <summary>
		/// As WriteHighResolutionSelfie, for the stats share card.
		/// </summary>
		public string WriteHighResolutionStats()
		{
			return WriteSelfieCamera("Stats.png");
		}

		private string WriteSelfieCamera(string fileName)
		{
			Camera camera = _cameras[CameraType.UISelfieCamera];
			RenderTexture target = new RenderTexture(ShareImageSize, ShareImageSize, 24);
			camera.targetTexture = target;
			camera.Render();
			RenderTexture.active = target;
			Texture2D image = new Texture2D(ShareImageSize, ShareImageSize, TextureFormat.RGB24, false);
			image.ReadPixels(new Rect(0, 0, ShareImageSize, ShareImageSize), 0, 0);
			image.Apply();
			RenderTexture.active = null;
			camera.targetTexture = null;
			Destroy(target);

			string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);
			try
			{
				System.IO.File.WriteAllBytes(path, image.EncodeToPNG());
			}
			catch (System.IO.IOException e)
			{
				Debug.LogErrorFormat("[GUIManager] {0} not written: {1}", path, e.Message);
				path = null;
			}
			Destroy(image);
			return path;
		}

		#endregion

		// Gym activities: the bar of the four activities, and the way back to the gym after one.

		private HUDActivitiesViewController _hudActivitiesViewController;

		public void ActiveHUDActivities(bool show)
		{
			if (_hudActivitiesViewController == null)
			{
				if (!show)
				{
					return;
				}
				_hudActivitiesViewController = HUDActivitiesViewController.Create();
			}
			if (show)
			{
				_hudActivitiesViewController.ActiveButtons();
				_hudActivitiesViewController.Show();
			}
			else
			{
				_hudActivitiesViewController.Hide();
			}
		}

		/// <summary>
		/// Once an activity and the popups after it are done: back to the gym, whose state shows its HUDs.
		/// Called outside an activity, it leaves the game as it is.
		/// </summary>
		public void ActiveHUDAfterGymActivity()
		{
			if (MonoBehaviourSingleton<GameStateManager>.Instance.PlayerIsInGymActivity)
			{
				MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(new GameStateGym());
			}
		}

		#region Main HUDs

		private HUDStatsBarsViewController _hudStatsBarsViewController;
		private HUDConfigSocialViewController _hudConfigSocialViewController;
		private HUDSelfieTutorialViewController _hudSelfieTutorialViewController;
		private HUDPowerupEffectsViewController _hudPowerupEffectsViewController;
		private HUDBubblesViewController _hudBubblesViewController;
		private HUDThinkingBubblesViewController _hudThinkingBubblesViewController;

		public HUDGameStatesViewController HUDGameStatesViewController { get; private set; }

		/// <summary>
		/// The main screen, once the managers are ready: the stat bars, the social, selfie and settings
		/// buttons and the powerup timers stay up; the room HUDs wait for the game states to show them.
		/// </summary>
		public void CreateMainGUI()
		{
			_hudStatsBarsViewController = HUDStatsBarsViewController.Create();
			_hudStatsBarsViewController.Show();
			_hudConfigSocialViewController = HUDConfigSocialViewController.Create();
			_hudConfigSocialViewController.Show();
			_hudSelfieTutorialViewController = HUDSelfieTutorialViewController.Create();
			_hudSelfieTutorialViewController.Show();
			_hudPowerupEffectsViewController = HUDPowerupEffectsViewController.Create();
			// Both timers start hidden; showing the view brings up those of the active powerups.
			_hudPowerupEffectsViewController.HudView.HideWithoutTransition();
			_hudPowerupEffectsViewController.Show();

			_hudBubblesViewController = HUDBubblesViewController.Create();
			_hudBubblesViewController.Hide();
			HUDGameStatesViewController = HUDGameStatesViewController.Create();
			HUDGameStatesViewController.Hide();
			_hudThinkingBubblesViewController = HUDThinkingBubblesViewController.Create();
			_hudThinkingBubblesViewController.Hide();

			// A tap on a HUD button restarts the HUDs' timers.
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ResetGameStateHUDTimes>(e => MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResetHUDTimes()));
		}

		/// <summary>
		/// Shows the room buttons with the room's own off, with the bedroom's side buttons in the bedroom and
		/// the activities in the gym; or hides the room buttons.
		/// </summary>
		public void ActiveHUDGameStates(bool show, EGameState state)
		{
			if (show)
			{
				HUDGameStatesViewController.ActivateGameState(state);
				HUDGameStatesViewController.Show();
				ActiveHUDBubbles(state == EGameState.Bedroom);
				ActiveHUDActivities(state == EGameState.Gym);
			}
			else if (HUDGameStatesViewController.HudView.gameObject.activeSelf)
			{
				HUDGameStatesViewController.Hide();
			}
		}

		public void ActiveHUDBubbles(bool show)
		{
			Active(_hudBubblesViewController, show);
		}

		public void ActiveHUDThinkingBubbles(bool show)
		{
			Active(_hudThinkingBubblesViewController, show);
		}

		public void ActiveHUDThinkingBubblesForceState(EBubbleType bubbleType)
		{
			_hudThinkingBubblesViewController.ForceBubbleState(bubbleType);
		}

		private static void Active(HUDBaseController hud, bool show)
		{
			if (hud.HudView.gameObject.activeSelf != show)
			{
				if (show)
				{
					hud.Show();
				}
				else
				{
					hud.Hide();
				}
			}
		}

		#endregion
	}
}
