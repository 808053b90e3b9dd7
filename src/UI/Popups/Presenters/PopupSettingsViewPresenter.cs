/*
 * Awake writes each label's localization key and makes every button pass its click on as its own
 * event. Music, sound and metric buttons first update their own look, so the view changes before
 * any listener applies the setting. SetButtons sets everything from the current state and also
 * refreshes the health label and the language flag. On and off buttons of music and sound show one
 * at a time; kg and lbs show together.
 */
using System;
using UI.Presenters;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The settings view. Music and sound show the button of their current state and a tap flips it;
	/// kg and lbs are both shown with the current one disabled. Every button's click is passed on as
	/// its own event.
	/// </summary>
	public class PopupSettingsViewPresenter : PopupViewPresenter
	{
		/// <summary>
		/// Activated on every SetButtons call and never hidden here.
		/// </summary>
		public UISprite BackgroundFade;
		/// <summary>
		/// Its sprite name is "Flag_" plus the player's Language, so each language needs a sprite
		/// of that name.
		/// </summary>
		public UISprite LanguageFlag;

		public ButtonViewPresenter MusicOnButton;
		public ButtonViewPresenter MusicOffButton;
		public ButtonViewPresenter SoundEffectsOnButton;
		public ButtonViewPresenter SoundEffectsOffButton;
		/// <summary>
		/// Both stay visible; the current unit's button is disabled so it can't be chosen again.
		/// </summary>
		public ButtonViewPresenter MetricSystemOnButton;
		public ButtonViewPresenter MetricSystemOffButton;
		public ButtonViewPresenter ChangeLanguageButton;
		public ButtonViewPresenter MakeSuggestionButton;
		/// <summary>
		/// Awake sets no key for this label; HealthManagerChanged chooses it.
		/// </summary>
		public ButtonViewPresenter ConnectHealthkitButton;
		public ButtonViewPresenter RestorePurchasesButton;
		public ButtonViewPresenter VideoTutorialButton;
		public ButtonViewPresenter SupportButton;
		public ButtonViewPresenter ConnectPlaystoreButton;
		public ButtonViewPresenter ConnectFacebookButton;
		public ButtonViewPresenter ConnectAppstoreButton;

		public event EventHandler MusicOnButtonClicked;
		public event EventHandler MusicOffButtonClicked;
		public event EventHandler SoundEffectsOnButtonClicked;
		public event EventHandler SoundEffectsOffButtonClicked;
		public event EventHandler MetricSystemOnButtonClicked;
		public event EventHandler MetricSystemOffButtonClicked;
		public event EventHandler ChangeLanguageButtonClicked;
		public event EventHandler MakeSuggestionButtonClicked;
		public event EventHandler ConnectHealthkitButtonClicked;
		public event EventHandler RestorePurchasesButtonClicked;
		public event EventHandler VideoTutorialButtonClicked;
		public event EventHandler SupportButtonClicked;
		public event EventHandler ConnectPlaystoreButtonClicked;
		public event EventHandler ConnectFacebookButtonClicked;
		public event EventHandler ConnectAppstoreButtonClicked;

		void Awake()
		{
			// The keys the prefab's labels hold; their LocalizedElement shows them in the current language.
			TitleLabel.text = "$settingsmenu.title.text";
			MusicOnButton.ButtonLabel.text = "$settingsmenu.music.on.text";
			MusicOffButton.ButtonLabel.text = "$settingsmenu.music.off.text";
			SoundEffectsOnButton.ButtonLabel.text = "$settingsmenu.sound.on.text";
			SoundEffectsOffButton.ButtonLabel.text = "$settingsmenu.sound.off.text";
			MetricSystemOnButton.ButtonLabel.text = "$kg.text";
			MetricSystemOffButton.ButtonLabel.text = "$lbs.text";
			ChangeLanguageButton.ButtonLabel.text = "$settingsmenu.language.text";
			MakeSuggestionButton.ButtonLabel.text = "$settingsmenu.suggestion.text";
			RestorePurchasesButton.ButtonLabel.text = "$settingsmenu.restorepurchases.text";
			VideoTutorialButton.ButtonLabel.text = "$settingsmenu.videotutorial.text";
			SupportButton.ButtonLabel.text = "$settingsmenu.support.text";
			ConnectPlaystoreButton.ButtonLabel.text = "$settingsmenu.playgames.text";
			ConnectFacebookButton.ButtonLabel.text = "$settingsmenu.facebook.text";
			ConnectAppstoreButton.ButtonLabel.text = "$settingsmenu.gamecenter.text";

			// Each event is named after the button tapped, not the new state: tapping the visible
			// "on" button calls SetToggle with false, which hides "on", shows "off", then raises
			// MusicOnButtonClicked.
			MusicOnButton.ButtonClicked += (sender, e) => { SetToggle(MusicOnButton, MusicOffButton, false); Raise(MusicOnButtonClicked); };
			MusicOffButton.ButtonClicked += (sender, e) => { SetToggle(MusicOnButton, MusicOffButton, true); Raise(MusicOffButtonClicked); };
			SoundEffectsOnButton.ButtonClicked += (sender, e) => { SetToggle(SoundEffectsOnButton, SoundEffectsOffButton, false); Raise(SoundEffectsOnButtonClicked); };
			SoundEffectsOffButton.ButtonClicked += (sender, e) => { SetToggle(SoundEffectsOnButton, SoundEffectsOffButton, true); Raise(SoundEffectsOffButtonClicked); };
			// Tapping kg disables kg and enables lbs before raising the event.
			MetricSystemOnButton.ButtonClicked += (sender, e) => { SetMetricSystem(true); Raise(MetricSystemOnButtonClicked); };
			MetricSystemOffButton.ButtonClicked += (sender, e) => { SetMetricSystem(false); Raise(MetricSystemOffButtonClicked); };
			ChangeLanguageButton.ButtonClicked += (sender, e) => Raise(ChangeLanguageButtonClicked);
			MakeSuggestionButton.ButtonClicked += (sender, e) => Raise(MakeSuggestionButtonClicked);
			ConnectHealthkitButton.ButtonClicked += (sender, e) => Raise(ConnectHealthkitButtonClicked);
			RestorePurchasesButton.ButtonClicked += (sender, e) => Raise(RestorePurchasesButtonClicked);
			VideoTutorialButton.ButtonClicked += (sender, e) => Raise(VideoTutorialButtonClicked);
			SupportButton.ButtonClicked += (sender, e) => Raise(SupportButtonClicked);
			ConnectPlaystoreButton.ButtonClicked += (sender, e) => Raise(ConnectPlaystoreButtonClicked);
			ConnectFacebookButton.ButtonClicked += (sender, e) => Raise(ConnectFacebookButtonClicked);
			ConnectAppstoreButton.ButtonClicked += (sender, e) => Raise(ConnectAppstoreButtonClicked);
		}

		/// <summary>
		/// Each call sets the toggles from the given state, then refreshes the health key and the
		/// labels of all localized elements, hidden ones too.
		/// </summary>
		public void SetButtons(bool audioEnabled, bool musicEnabled, bool isMetricSystem)
		{
			BackgroundFade.gameObject.SetActive(true);
			SetToggle(MusicOnButton, MusicOffButton, musicEnabled);
			SetToggle(SoundEffectsOnButton, SoundEffectsOffButton, audioEnabled);
			SetMetricSystem(isMetricSystem);
			HealthManagerChanged();
			ChangeLanguageFlag();
		}

		/// <summary>
		/// The health button reads "connect" until the player has authorized the health data.
		/// </summary>
		public void HealthManagerChanged()
		{
			LocalizedElement element = ConnectHealthkitButton.ButtonLabel.GetComponent<LocalizedElement>();
			// A non-empty Key stops UpdateLanguage from falling back to the label's text, so the
			// chosen key is the one shown.
			element.Key = MonoBehaviourSingleton<HealthDataManager>.Instance.IsAppAuthorized ? "$settingsmenu.healthdata.text" : "$settingsmenu.healthdata.connect.text";
			element.UpdateLanguage();
		}

		/// <summary>
		/// Shows the current language's flag. The labels of buttons hidden at the switch are
		/// refreshed too, which the manager's refresh of active elements leaves out.
		/// </summary>
		public void ChangeLanguageFlag()
		{
			LanguageFlag.spriteName = "Flag_" + MonoBehaviourSingleton<PlayerManager>.Instance.Language;
			// Passing true includes inactive children, such as the hidden half of each toggle
			// pair.
			foreach (LocalizedElement element in GetComponentsInChildren<LocalizedElement>(true))
			{
				element.UpdateLanguage();
			}
		}

		/// <summary>
		/// Exactly one of the pair is visible afterwards: isOn true shows onButton, false shows
		/// offButton.
		/// </summary>
		private static void SetToggle(ButtonViewPresenter onButton, ButtonViewPresenter offButton, bool isOn)
		{
			if (isOn)
			{
				offButton.HideWithoutTransition();
				onButton.ShowWithoutTransition();
			}
			else
			{
				onButton.HideWithoutTransition();
				offButton.ShowWithoutTransition();
			}
		}

		/// <summary>
		/// Only Enable and Disable are used here, so neither button is hidden.
		/// </summary>
		private void SetMetricSystem(bool isMetricSystem)
		{
			if (isMetricSystem)
			{
				MetricSystemOnButton.Disable();
				MetricSystemOffButton.Enable();
			}
			else
			{
				MetricSystemOnButton.Enable();
				MetricSystemOffButton.Disable();
			}
		}

		/// <summary>
		/// A handler is null when nothing subscribed; the click then passes on to no one.
		/// </summary>
		private void Raise(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
