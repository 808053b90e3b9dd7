/*
 * Runs the settings popup. ShowView casts the base presenter, fills its toggles from
 * PlayerManager, subscribes a handler to each button event and to language changes, and may start
 * the HealthKit tutorial. HideView removes those subscriptions. If any handler set
 * settingsChanged, HideView also saves settings through GameEngine. Several handlers hide the
 * popup first and run their follow-up in the hide callback, so the next popup or alert appears
 * only after this one has closed. ShowView must run before any handler or GetButtonElement,
 * because PopupSettingsView is assigned there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PlayFab.ClientModels;
using PlayFab;
using UnityEngine;

namespace UI.Popups.Controllers
{
	public class PopupSettingsViewController: PopupViewController
	{
		// DATA
		private bool settingsChanged;
		/// <summary>
		/// Stays null until ShowView assigns it from the base presenter.
		/// </summary>
		public Presenters.PopupSettingsViewPresenter PopupSettingsView;
		public PopupChangeLanguageViewController PopupChangeLanguageViewController;
		
		// Constructor
		public PopupSettingsViewController(): base(UIPaths.KPopupSettingsView, GUIManager.CameraType.TopHUDCamera, true)
		{
			// Created once here and reused on every change-language click, so repeated clicks
			// reopen the same controller instead of building a new one.
			this.PopupChangeLanguageViewController = PopupChangeLanguageViewController.Create();
		}
		
		// Public methods
		public static PopupSettingsViewController Create()
		{	
			return new PopupSettingsViewController();
		}
		
		public override void ShowView(Action endAnimationCallback = null)
		{
			base.ShowView(endAnimationCallback);
			// A direct cast, so it throws InvalidCastException if the prefab's presenter is not a
			// PopupSettingsViewPresenter.
			this.PopupSettingsView = (Presenters.PopupSettingsViewPresenter)this.PopupViewPresenter;
			// Seeds the view with the stored sound, music and metric states so the toggles match
			// the player's current preferences when the popup opens.
			this.PopupSettingsView.SetButtons(MonoBehaviourSingleton<PlayerManager>.Instance.AudioEnabled, 
			                                  MonoBehaviourSingleton<PlayerManager>.Instance.MusicEnabled, 
			                                  MonoBehaviourSingleton<PlayerManager>.Instance.IsMetricSystem);
			
			// Each subscription here has a matching removal in HideView. Without it, a second
			// ShowView would add a second subscription and every click would run its handler
			// twice.
			this.PopupSettingsView.MusicOnButtonClicked  += this.OnMusicOnButtonClicked;
			this.PopupSettingsView.MusicOffButtonClicked += this.OnMusicOffButtonClicked;
			this.PopupSettingsView.SoundEffectsOnButtonClicked  += this.OnSoundEffectsOnButtonClicked;
			this.PopupSettingsView.SoundEffectsOffButtonClicked += this.OnSoundEffectsOffButtonClicked;
			this.PopupSettingsView.ChangeLanguageButtonClicked += this.OnChangeLanguageButtonClicked;
			this.PopupSettingsView.MakeSuggestionButtonClicked += this.OnMakeSuggestionButtonClicked;
			this.PopupSettingsView.ConnectHealthkitButtonClicked += this.OnConnectHealthkitButtonClicked;
			this.PopupSettingsView.RestorePurchasesButtonClicked += this.OnRestorePurchasesButtonClicked;
			this.PopupSettingsView.VideoTutorialButtonClicked += this.OnVideoTutorialButtonClicked;
			this.PopupSettingsView.SupportButtonClicked += this.OnSupportButtonClicked;
			this.PopupSettingsView.ConnectPlaystoreButtonClicked += this.OnConnectPlaystoreButtonClicked;
			this.PopupSettingsView.ConnectFacebookButtonClicked += this.OnConnectFacebookButtonClicked;
			this.PopupSettingsView.ConnectAppstoreButtonClicked += this.OnConnectAppstoreButtonClicked;
			this.PopupSettingsView.MetricSystemOffButtonClicked += this.OnMetricSystemOffButtonClicked;
			this.PopupSettingsView.MetricSystemOnButtonClicked += this.OnMetricSystemOnButtonClicked;
			// Listening while open lets the language flag refresh as soon as the language popup
			// changes the language.
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.LanguageChanged>(this.OnLanguageChanged);
			// The HealthKit tutorial starts only when HealthKit is available, no other tutorial is
			// running, and this one is not yet completed. The background fade is turned off first.
			if(MonoBehaviourSingleton<HealthDataManager>.Instance.IsHealthKitAvailable
				&& (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial == null)
				&& (!MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialCompleted(TutorialManager.TutorialHealthkit)))
			{
				this.PopupSettingsView.BackgroundFade.gameObject.SetActive(false);
				MonoBehaviourSingleton<TutorialManager>.Instance.StartTutorial(TutorialManager.TutorialHealthkit);
			}
		}
		public override void HideView(Action endAnimationCallback = null)
		{
			base.HideView(endAnimationCallback);
			this.PopupSettingsView.MusicOnButtonClicked -= this.OnMusicOnButtonClicked;
			this.PopupSettingsView.MusicOffButtonClicked -= this.OnMusicOffButtonClicked;
			this.PopupSettingsView.SoundEffectsOnButtonClicked -= this.OnSoundEffectsOnButtonClicked;
			this.PopupSettingsView.SoundEffectsOffButtonClicked -= this.OnSoundEffectsOffButtonClicked;
			this.PopupSettingsView.ChangeLanguageButtonClicked -= this.OnChangeLanguageButtonClicked;
			this.PopupSettingsView.MakeSuggestionButtonClicked -= this.OnMakeSuggestionButtonClicked;
			this.PopupSettingsView.ConnectHealthkitButtonClicked -= this.OnConnectHealthkitButtonClicked;
			this.PopupSettingsView.RestorePurchasesButtonClicked -= this.OnRestorePurchasesButtonClicked;
			this.PopupSettingsView.VideoTutorialButtonClicked -= this.OnVideoTutorialButtonClicked;
			this.PopupSettingsView.SupportButtonClicked -= this.OnSupportButtonClicked;
			this.PopupSettingsView.ConnectPlaystoreButtonClicked -= this.OnConnectPlaystoreButtonClicked;
			this.PopupSettingsView.ConnectFacebookButtonClicked -= this.OnConnectFacebookButtonClicked;
			this.PopupSettingsView.ConnectAppstoreButtonClicked -= this.OnConnectAppstoreButtonClicked;
			this.PopupSettingsView.MetricSystemOffButtonClicked -= this.OnMetricSystemOffButtonClicked;
			this.PopupSettingsView.MetricSystemOnButtonClicked -= this.OnMetricSystemOnButtonClicked;
			// Opening and closing the popup without touching a setting writes nothing.
			if(this.settingsChanged)
			{
				MonoBehaviourSingleton<GameEngine>.Instance.SaveSettings();
			}
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.LanguageChanged>(this.OnLanguageChanged);
			
		}
		
		// Callbacks
		private void OnMusicOnButtonClicked(object sender, EventArgs e)
		{
			// Each toggle handler marks the change before calling into PlayerManager, so the save
			// in HideView covers it.
			this.settingsChanged = true;
			MonoBehaviourSingleton<PlayerManager>.Instance.ActiveMusic (false);
		}
		private void OnMusicOffButtonClicked(object sender, EventArgs e)
		{
			this.settingsChanged = true;
			MonoBehaviourSingleton<PlayerManager>.Instance.ActiveMusic (true);
		}
		private void OnSoundEffectsOnButtonClicked(object sender, EventArgs e)
		{
			this.settingsChanged = true;
			MonoBehaviourSingleton<PlayerManager>.Instance.ActiveAudio (false);
		}
		private void OnSoundEffectsOffButtonClicked(object sender, EventArgs e)
		{
			this.settingsChanged = true;
			MonoBehaviourSingleton<PlayerManager>.Instance.ActiveAudio (true);
		}
		
		private void OnMetricSystemOffButtonClicked(object sender, EventArgs e)
		{
			this.settingsChanged = true;
			MonoBehaviourSingleton<PlayerManager>.Instance.SaveMetricSystem (false);
		}
		private void OnMetricSystemOnButtonClicked(object sender, EventArgs e)
		{
			this.settingsChanged = true;
			MonoBehaviourSingleton<PlayerManager>.Instance.SaveMetricSystem (true);
		}
		
		private void OnChangeLanguageButtonClicked(object sender, EventArgs e)
		{
			// The language popup opens over this one, and this popup stays shown underneath.
			this.PopupChangeLanguageViewController.ShowView();
		}
		private void OnMakeSuggestionButtonClicked(object sender, EventArgs e)
		{
			Debug.Log("OnMakeSuggestionButtonClicked");
		}
		private void OnConnectHealthkitButtonClicked(object sender, EventArgs e)
		{
			// Takes one of three branches. If HealthKit is unsupported, an error is shown. If the
			// app is already authorized, it goes straight to the health view. Otherwise it
			// authenticates asynchronously.
			if(! MonoBehaviourSingleton<HealthDataManager>.Instance.IsHealthKitAvailable)
			{
				MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$healthmanager.error.unsuported"));
			}
			else if(MonoBehaviourSingleton<HealthDataManager>.Instance.IsAppAuthorized)
			{
				this.ShowHealthDataView();
			}
			else
			{
				MonoBehaviourSingleton<HealthDataManager>.Instance.Authenticate(
					delegate(bool authenticated)
					{
						// A failed authentication does nothing. On success the settings are marked
						// changed, the view refreshes its health state, and the health data popup
						// opens.
						if(authenticated)
						{
							this.settingsChanged = true;
							this.PopupSettingsView.HealthManagerChanged();
							this.ShowHealthDataView();
						}
					});
			}
		}
		private void OnRestorePurchasesButtonClicked(object sender, EventArgs e)
		{
			// Restoring is only started here. The popup hides right away without waiting for the
			// restore to finish.
			MonoBehaviourSingleton<PaymentManager>.Instance.RestorePurchases();
			this.HideView();
		}
		private void OnVideoTutorialButtonClicked(object sender, EventArgs e)
		{
			MonoBehaviourSingleton<AnalyticsManager>.Instance.TrackVideoTutorial();
			// The URL is read from the "VideoTutorialUrl" entry of the global settings, under its
			// "Url" property.
			string tutorialUrl = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("VideoTutorialUrl").GetProperty<string>("Url");
			Application.OpenURL(tutorialUrl);
		}
		private void OnSupportButtonClicked(object sender, EventArgs e)
		{
			MonoBehaviourSingleton<AnalyticsManager>.Instance.TrackSupport();
			// Collects one line per Google Play to PlayFab pair, then one line with the
			// "LinkedAccount" preference. That line ends blank when the preference is not set. For
			// example, two pairs give three lines.
			StringBuilder linkedIdsBuilder = new StringBuilder();
			List<GooglePlayFabIdPair> googlePlayLinkedIds = MonoBehaviourSingleton<PlayFabManager>.Instance.LinkedPlayGamesIDs();
			foreach(var pair in googlePlayLinkedIds) 
			{
				linkedIdsBuilder.AppendLine(string.Format("GooglePlay {0} linked to Account {1}", pair.GoogleId, pair.PlayFabId));
			}
			linkedIdsBuilder.AppendLine(string.Format("GooglePlay: {0}", PlayerPrefs.GetString("LinkedAccount", string.Empty)));
			// The localized template receives the PlayFab ID as {0}, the device model as {1} and
			// the linked-id lines as {2}.
			string email = string.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$settingsmenu.support.link.text"), 
			                             MonoBehaviourSingleton<PlayFabManager>.Instance.PlayFabID,
			                             SystemInfo.deviceModel,
			                             linkedIdsBuilder.ToString());
			// EscapeUriString percent-encodes characters such as spaces and line breaks so the
			// composed text can be passed to OpenURL.
			email = Uri.EscapeUriString(email);
			Application.OpenURL(email);
		}
		private void OnConnectPlaystoreButtonClicked(object sender, EventArgs e)
		{
			Debug.Log("OnConnectPlaystoreButtonClicked");

			// The linking logic runs in the hide callback, after this popup has closed. A stored
			// "LinkedAccount" preference shows an alert. Otherwise the link dialog appears only
			// for an authenticated social user. If that user is not authenticated, nothing is
			// shown.
			this.HideView(delegate() {
				if(PlayerPrefs.HasKey("LinkedAccount")) 
				{
					MonoBehaviourSingleton<GUIManager>.Instance.ShowAlert(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry ("$accounts.existingplaygames.alert"));
				} 
				else 
				{
					if (Social.localUser.authenticated)
					{
						List<GooglePlayFabIdPair> googlePlayLinkedIds = MonoBehaviourSingleton<PlayFabManager>.Instance.LinkedPlayGamesIDs();
						// The account counts as linked when PlayFab reports at least one Google
						// Play pair. In that case the description names the first pair's PlayFab
						// ID.
						bool accountLinked = googlePlayLinkedIds.Count > 0;
						string description = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$account.linkplaygames.description");
						if(accountLinked)
						{
							description = string.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$account.existingplaygames.description"), googlePlayLinkedIds[0].PlayFabId);
						}
						MonoBehaviourSingleton<GUIManager>.Instance.ShowLinkAccount(accountLinked, description);
					} 
				}
			});
		}
		private void OnConnectFacebookButtonClicked(object sender, EventArgs e)
		{
			Debug.Log("OnConnectFacebookButtonClicked");
		}
		private void OnConnectAppstoreButtonClicked(object sender, EventArgs e)
		{
			// Follows the same flow as the Play Store handler, using Game Center pairs and Game
			// Center text.
			this.HideView(delegate() {
				if(PlayerPrefs.HasKey("LinkedAccount")) 
				{
					MonoBehaviourSingleton<GUIManager>.Instance.ShowAlert(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry ("$accounts.existinggamecenter.alert"));
				} 
				else 
				{
					if (Social.localUser.authenticated)
					{
						List<GameCenterPlayFabIdPair> gameCenterLinkedIds = MonoBehaviourSingleton<PlayFabManager>.Instance.LinkedGameCenterIDs();
						// A linked account is one with any Game Center pair. The description then
						// cites the PlayFab ID at index 0.
						bool accountLinked = gameCenterLinkedIds.Count > 0;
						string description = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$account.linkgamecenter.description");
						if(accountLinked)
						{
							description = string.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$account.existinggamecenter.description"), gameCenterLinkedIds[0].PlayFabId);
						}
						MonoBehaviourSingleton<GUIManager>.Instance.ShowLinkAccount(accountLinked, description);
					} 
				}
			});
		}
		private void OnLanguageChanged(GameEvents.LanguageChanged e)
		{
			// Refreshes the flag shown on the change-language button to match the new language.
			this.PopupSettingsView.ChangeLanguageFlag();
		}
		
		// Private Methods
		private void ShowHealthDataView()
		{
			// Hides this popup first. When the hide callback runs, it opens the health data popup
			// and tracks the view with the "GoogleFit" label.
			this.HideView(
				delegate() {
					var popupHealthDataViewController = PopupRealLifeExerciseViewController.Create();
					popupHealthDataViewController.ShowView();
					MonoBehaviourSingleton<AnalyticsManager>.Instance.TrackHealthDataView("GoogleFit");
				}
			);
		}

		// Tutorials
		public override GameObject GetButtonElement(UIButtonType type)
		{
			// Used by tutorials to locate a button. Only HealthkitButton is mapped, and every
			// other type returns null.
			switch (type) 
			{
				case UIButtonType.HealthkitButton:
					return this.PopupSettingsView.ConnectHealthkitButton.gameObject;
			}
			return null;
		}

		protected override void HandleExitButtonClicked(object sender, EventArgs e)
		{
			// While any tutorial is running, the exit button is ignored, so the popup stays open
			// until that tutorial ends.
			if(MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial != null)
			{
				return;
			}

			// The exit callback runs before the hide starts.
			if(this.ExitCallback != null)
			{
				this.ExitCallback();	
			}
			this.HideView();
			
		}
	}
}
