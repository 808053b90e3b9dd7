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
	}
}
