/*
 * Shows a full-screen colour fade on the top HUD camera. The panel is created on the first
 * SetFadeInOut call and reused after that. Each call then forwards the colour to the presenter
 * according to the requested state, plus the time for the combined fade.
 */
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
    public class HUDFadeInOutViewController : HUDBaseController
    {
        private FadeState _state;
        private HUDFadeInOutViewPresenter _hudView;

        public static HUDFadeInOutViewController Create()
        {
            return new HUDFadeInOutViewController();
        }

        public void SetFadeInOut(FadeState state, Color backgroundColor, float time)
        {
            // Runs before the switch so the presenter exists in every branch. A state outside the
            // three cases still creates the panel but starts no fade.
            CreatePanel();
            _state = state;

            switch (_state)
            {
                case FadeState.FADE_IN:
                    SetFadeIn(backgroundColor);
                    break;

                case FadeState.FADE_OUT:
                    SetFadeOut(backgroundColor);
                    break;
                case FadeState.FADE_IN_OUT:
                    SetFadeInOut(backgroundColor, time);
                    break;
            }
        }

        private void SetFadeInOut(Color backgroundColor, float time)
        {
            _hudView.SetFadeInOut(backgroundColor, time);
        }

        private void SetFadeIn(Color backgroundColor)
        {
            _hudView.SetFadeIn(backgroundColor);
        }

        private void SetFadeOut(Color backgroundColor)
        {
            _hudView.SetFadeOut(backgroundColor);
        }

        void CreatePanel()
        {
            // This guard stops repeat fades from loading a second panel.
            if (_hudView != null)
            {
                return;
            }

            InstantiateHud(UIPaths.HUDFadeInOutView, GUIManager.CameraType.TopHUDCamera);
            _hudView = (HUDFadeInOutViewPresenter) HudView;
        }
    }
}
