/*
 * Generic error or confirmation popup. SetButtons stores its texts and optional accept and cancel
 * actions, and ShowView pushes them into the presenter, so SetButtons must come before ShowView.
 * Accept or cancel runs the matching action if one was given, then hides the popup. The exit
 * button hides it without running either action.
 */
using System;
using UnityEngine;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupErrorViewController : PopupViewController
    {
        public PopupErrorViewPresenter PopupErrorView;

        private bool _showCancel;
        private string _title;
        private string _description;
        private string _acceptTitle;
        private Action _acceptButtonAction;
        private Action _cancelButtonAction;

        /// <summary>
        /// Takes the prefab path from the caller, so different error layouts can share this
        /// controller.
        /// </summary>
        public PopupErrorViewController(string path) : base(path, GUIManager.CameraType.TopHUDCamera, true) { }

        public static PopupErrorViewController Create(string path)
        {
            return new PopupErrorViewController(path);
        }

        public override void ShowView(System.Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);
            PopupErrorView = (PopupErrorViewPresenter)PopupViewPresenter;
            PopupErrorView.SetButtons(_showCancel, _title, _description, _acceptTitle);
            PopupErrorView.AcceptButtonClicked += OnAcceptButtonClicked;
            PopupErrorView.CancelButtonClicked += OnCancelButtonClicked;
        }

        protected override void HandleExitButtonClicked(object sender, EventArgs e)
        {
            HideView();
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            PopupErrorView.AcceptButtonClicked -= OnAcceptButtonClicked;
            PopupErrorView.CancelButtonClicked -= OnCancelButtonClicked;
        }

        /// <summary>
        /// Only the description is required. The title, accept label and both actions default to
        /// null, and the cancel button is shown only when showCancel is true.
        /// </summary>
        public void SetButtons(bool showCancel, string errorDescription, string errorTitle = null,
            string acceptTitle = null, Action acceptAction = null, Action cancelAction = null)
        {
            _showCancel = showCancel;
            _title = errorTitle;
            _description = errorDescription;
            _acceptTitle = acceptTitle;
            _acceptButtonAction = acceptAction;
            _cancelButtonAction = cancelAction;
        }

        private void OnAcceptButtonClicked(object sender, EventArgs e)
        {
            // The callback runs first, then the popup is hidden.
            if (_acceptButtonAction != null)
                _acceptButtonAction();

            base.HideView();
        }

        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            if (_cancelButtonAction != null)
                _cancelButtonAction();

            base.HideView();
        }
    }
}
