/*
 * Runs the splash screen shown during startup on the top HUD camera. Startup code reports progress
 * through ShowStartConnection and the Notify methods, which set the loading bar to fixed steps.
 * The error methods replace the loading screen with an error popup. The first SceneLoadedEvent
 * removes the listener and hides the splash, and once the hide animation ends the presenter
 * reference is cleared.
 */
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
    public class SplashScreenEndEvent
    {}

    public class HUDSplashScreenViewController : HUDBaseController
    {
        private HUDSplashScreenViewPresenter _splashScreenView;
        
        public HUDSplashScreenViewPresenter SplashScreenView
        {
            get { return _splashScreenView; }
        }

        public HUDSplashScreenViewController()
        {
            InstantiateHud(UIPaths.KHUDSplashScreenView, GUIManager.CameraType.TopHUDCamera);
            _splashScreenView = (HUDSplashScreenViewPresenter)HudView;
            // The bundle version string is shown on the splash from the start.
            _splashScreenView.VersionText = CurrentBundleVersion.version;

            RegisterEvents();
        }

        public static HUDSplashScreenViewController Create()
        {
            return new HUDSplashScreenViewController();
        }

        private void RegisterEvents()
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.SceneLoadedEvent>(OnSceneLoadedEvent);
        }
        
        private void UnregisterEvents()
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.SceneLoadedEvent>(OnSceneLoadedEvent);
        }
        
        public void ShowStartConnection()
        {
            _splashScreenView.ShowLoadingScreen();
            // The bar steps follow the startup order: connection 0.2, login 0.4, game state 0.8
            // and finished 1. Calling them out of order moves the bar backwards.
            _splashScreenView.UpdateBar(0.2f);
        }

        public void ShowConnectionErrorPopup()
        {
            // The loading screen is hidden before the error popup opens, while the splash itself
            // stays up.
            _splashScreenView.HideLoadingScreen();

            MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, STRINGS.ConnErrorMessage, null,
                                                                  null, null);
        }

        public void ShowLoginErrorPopup()
        {
            _splashScreenView.HideLoadingScreen();

            MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, STRINGS.LoginErrorMessage, null,
                                                                  null, null);
        }

        public void NotifyGameStateInit()
        {
            _splashScreenView.UpdateBar(0.8f);
        }

        public void NotifyLoadFinished()
        {
            _splashScreenView.UpdateBar(1f);
        }

        public void NotifySuccessfulLogin()
        {
            _splashScreenView.UpdateBar(0.4f);
        }
        
        private void OnSceneLoadedEvent(GameEvents.SceneLoadedEvent e)
        {
            // The splash hides once, so its listener goes with the first loaded scene.
            UnregisterEvents();
            Hide();
        }

        public override void Hide()
        {
            // Once the splash has finished hiding, this check makes later calls return at once.
            // This override does not call base.Hide, so only the presenter's own hide runs.
            if (_splashScreenView == null)
            {
                return;
            }

            _splashScreenView.HideSplash(() =>
            {
                // After this is cleared, ShowStartConnection, the Notify methods and the error
                // methods must not be called, because they use the field without a check.
                _splashScreenView = null;
            });
        }

        private static class STRINGS
        {
            public const string LoginErrorButtonText = "Retry";
            public const string LoginErrorTitle = "Login error";
            public const string LoginErrorMessage = "We're having some problems our servers, please try again later";

            public const string ConnErrorButtonText = "Retry";
            public const string ConnErrorTitle = "Connection error";
            public const string ConnErrorMessage = "Please check your internet connection and try again";
        }
    }
}
