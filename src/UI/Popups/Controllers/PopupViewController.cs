/*
 * Wraps one popup prefab, found by its Resources path. The first ShowView loads it into the NGUI
 * hierarchy under the chosen camera and attaches the exit handler; later ShowView calls reactivate
 * the same instance. Showing and hiding run the presenter's animations, and the controller is
 * registered with GUIManager while shown and unregistered as soon as hiding starts. Subclasses
 * hook into LoadPrefabs, InitViewData, OnViewShown and OnViewHidden, with each base call needed to
 * keep the loading, exit wiring and IsShown working.
 */
using System;
using UI.Controllers;
using UI.Popups.Presenters;
using UnityEngine;
using Utils;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// Base of the popups: loads the prefab on the first ShowView, shows and hides the view and closes
	/// it from its exit button.
	/// </summary>
	public class PopupViewController : HUDBaseController
	{
		/// <summary>
		/// Used to load the prefab and passed with both BreakIfNull checks in LoadPrefabs.
		/// </summary>
		private readonly string _path;
		private readonly GUIManager.CameraType _cameraType;
		private readonly bool _forceLayer;

		/// <summary>
		/// Runs when the exit button closes the popup.
		/// </summary>
		public Action ExitCallback { get; set; }

		/// <summary>
		/// Set true right after Show starts, but cleared only in Hide's completion callback, so it
		/// is still true while the hide animation plays.
		/// </summary>
		public bool IsShown { get; private set; }

		/// <summary>
		/// Null until the first ShowView.
		/// </summary>
		public PopupViewPresenter PopupViewPresenter
		{
			get { return HudView as PopupViewPresenter; }
		}

		public PopupViewController(string path) : this(path, GUIManager.CameraType.HUDCamera, true)
		{
		}

		public PopupViewController(string path, GUIManager.CameraType cameraType, bool forceLayer)
		{
			_path = path;
			_cameraType = cameraType;
			_forceLayer = forceLayer;
		}

		public virtual void ShowView(Action endAnimationCallback = null)
		{
			// HudView is first assigned in LoadPrefabs, so a null here means the first show, and
			// InitViewData, with its exit subscription, runs once per controller.
			if (PopupViewPresenter == null)
			{
				LoadPrefabs();
				InitViewData();
			}
			else
			{
				// HideView deactivates the object once its animation ends, so it must be active
				// again before Show.
				PopupViewPresenter.gameObject.SetActive(true);
			}
			PopupViewPresenter.Show(endAnimationCallback);
			OnViewShown();
			MonoBehaviourSingleton<GUIManager>.Instance.RegisterViewController(this);
		}

		public virtual void HideView(Action endAnimationCallback = null)
		{
			// Needs an earlier ShowView: before it the presenter is null.
			PopupViewPresenter.Hide(() =>
			{
				OnViewHidden();
				PopupViewPresenter.gameObject.SetActive(false);
				if (endAnimationCallback != null)
				{
					endAnimationCallback();
				}
			});
			// Unregisters at once, without waiting for the hide animation to end.
			MonoBehaviourSingleton<GUIManager>.Instance.UnregisterViewController(this);
		}

		protected virtual void LoadPrefabs()
		{
			GameObject prefab = Resources.Load<GameObject>(_path).BreakIfNull(_path);
			GameObject view = MonoBehaviourSingleton<GUIManager>.Instance.InstantiatePrefabInsideNGUIHierarchy(prefab, _cameraType, _forceLayer);
			// Assigning HudView is what makes PopupViewPresenter non-null from here on.
			HudView = view.GetComponent<PopupViewPresenter>().BreakIfNull(_path);
		}

		protected virtual void InitViewData()
		{
			PopupViewPresenter.ExitButtonClicked += HandleExitButtonClicked;
		}

		protected virtual void OnViewShown()
		{
			IsShown = true;
		}

		protected virtual void OnViewHidden()
		{
			IsShown = false;
		}

		protected virtual void HandleExitButtonClicked(object sender, EventArgs e)
		{
			// The callback runs before the hide starts, while IsShown is still true.
			if (ExitCallback != null)
			{
				ExitCallback();
			}
			HideView();
		}
	}
}
