/*
 * Shows the account-link popup with a switch flag and description supplied beforehand through
 * SetButtons, and handles its switch, link and cancel buttons. Switching wipes local preferences,
 * stores the local social user's name as the linked account, and shows a dialog whose only button
 * quits the app. Linking starts an Android Java activity that is told which Unity object and
 * method should receive the token. Handlers attach on show and detach on hide, so each button that
 * closes the popup also stops further clicks from reaching this controller.
 */
using System;
using UI.Popups.Presenters;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UI.Popups.Controllers
{
    public class PopupLinkAccountViewController : PopupViewController
    {
        public PopupLinkAccountViewPresenter PopupLinkAccountView;
        private bool _switchAccountEnabled;
        private string _descriptionText;

        public PopupLinkAccountViewController(string path) : base(path, GUIManager.CameraType.TopHUDCamera, true)
        {
        }

        public static PopupLinkAccountViewController Create(string path)
        {
            return new PopupLinkAccountViewController(path);
        }

        public override void ShowView(Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);

            PopupLinkAccountView = (PopupLinkAccountViewPresenter)this.PopupViewPresenter;
            PopupLinkAccountView.SetButtons(_switchAccountEnabled, _descriptionText);

            PopupLinkAccountView.SwitchButtonClicked += this.OnSwitchButtonClicked;
            PopupLinkAccountView.LinkButtonClicked += this.OnLinkButtonClick;
            PopupLinkAccountView.CancelButtonClicked += this.OnCancelButtonClicked;
        }

        protected override void HandleExitButtonClicked(object sender, EventArgs e)
        {
            HideView();
        }


        public override void HideView(Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            PopupLinkAccountView.SwitchButtonClicked -= this.OnSwitchButtonClicked;
            PopupLinkAccountView.LinkButtonClicked -= this.OnLinkButtonClick;
            PopupLinkAccountView.CancelButtonClicked -= this.OnCancelButtonClicked;
        }

        /// <summary>
        /// Call this before ShowView, which hands both values to the presenter; calling it later
        /// does not update a popup that is already showing.
        /// </summary>
        public void SetButtons(bool switchAccountEnabled, string descriptionText)
        {
            _switchAccountEnabled = switchAccountEnabled;
            _descriptionText = descriptionText;
        }

        void OnSwitchButtonClicked(object sender, EventArgs e)
        {
            // DeleteAll clears every saved preference, not only account data, before the linked
            // name is written and saved to disk.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetString("LinkedAccount", Social.localUser.userName);
            PlayerPrefs.Save();
            string description = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$account.linkedexistingaccount.description");
            string title = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$account.linkedexistingaccount.title");
            string buttonLabel = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$accounts.restart");

            // The dialog's single action quits the application, so the next launch starts from the
            // cleared preferences.
            MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, description, title, buttonLabel, () =>
                {
                    Application.Quit();
                });
            HideView();
        }

        void OnLinkButtonClick(object sender, EventArgs e)
        {
            // Start receives this state value, and the activity reports back by messaging the
            // GameEngine object's LinkPlayGamesID method; both names are set as statics before
            // Start runs.
            int playGamesClientState = 2;
            string mainActivityClass = "com.beldavel.googlefitplugin.GooglePlusActivity";

            // Attaches the calling thread to the JVM before any Java class is touched; the using
            // block disposes the Java class reference afterwards.
            AndroidJNI.AttachCurrentThread();
            using (AndroidJavaClass activity = new AndroidJavaClass(mainActivityClass))
            {
                activity.SetStatic<string>("UnityObjectName", "GameEngine");
                activity.SetStatic<string>("OnTokenReceivedCallback", "LinkPlayGamesID");
                activity.CallStatic("Start", playGamesClientState);
            }
            HideView();
        }

        void OnCancelButtonClicked(object sender, EventArgs e)
        {
            HideView();
        }
    }
}
