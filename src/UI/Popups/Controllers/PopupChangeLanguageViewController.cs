/*
 * Drives the language picker popup. On show it highlights the player's current language. A Spanish
 * or English click stores the new code in GameEngine.Localization, updates the presenter's
 * selection and raises a LanguageChanged game event. Button handlers are added in ShowView and
 * removed in HideView.
 */
using System;
using UnityEngine;
using UI.Popups.Presenters;
using UI;
using Utils;

namespace UI.Popups.Controllers
{
    public class PopupChangeLanguageViewController : PopupViewController
    {
        public PopupChangeLanguageViewPresenter PopupChangeLanguageView;

        /// <summary>
        /// Protected, so instances come from Create.
        /// </summary>
        protected PopupChangeLanguageViewController() : base(UIPaths.KPopupChangeLanguageView, GUIManager.CameraType.TopHUDCamera, true) { }

        public static PopupChangeLanguageViewController Create()
        {
            return new PopupChangeLanguageViewController();
        }

        public override void ShowView(System.Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);
            PopupChangeLanguageView = (PopupChangeLanguageViewPresenter)PopupViewPresenter;
            PopupChangeLanguageView.SpanishButtonClicked += OnSpanishButtonClicked;
            PopupChangeLanguageView.EnglishButtonClicked += OnEnglishButtonClicked;
            // PlayerManager.Language holds a code string such as "esES", which is parsed into the
            // Languages enum to mark the current button.
            SelectLanguageButton(EnumUtils.ToEnum<Languages>(MonoBehaviourSingleton<PlayerManager>.Instance.Language));
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            PopupChangeLanguageView.SpanishButtonClicked -= OnSpanishButtonClicked;
            PopupChangeLanguageView.EnglishButtonClicked -= OnEnglishButtonClicked;
        }

        private void OnSpanishButtonClicked(object sender, EventArgs e)
        {
            // Nothing changes when the player's stored language already equals the clicked one.
            if (MonoBehaviourSingleton<PlayerManager>.Instance.Language != LocalizationManager.es_ES)
                SelectLanguageButton(Languages.esES);
        }

        private void OnEnglishButtonClicked(object sender, EventArgs e)
        {
            if (MonoBehaviourSingleton<PlayerManager>.Instance.Language != LocalizationManager.en_GB)
                SelectLanguageButton(Languages.enGB);
        }

        public void SelectLanguageButton(Languages selectedLanguage)
        {
            // The enum name is the code itself, so Languages.esES becomes "esES" and matches the
            // LocalizationManager constants.
            MonoBehaviourSingleton<GameEngine>.Instance.Localization = selectedLanguage.ToString();
            PopupChangeLanguageView.SelectLanguageButton(selectedLanguage);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.LanguageChanged());
        }
    }
}
