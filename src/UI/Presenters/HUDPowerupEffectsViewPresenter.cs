/*
 * Shows two timed powerup icons on the HUD, each with a radial fill bar, plus one shared label
 * that fades in as a tooltip when an icon is tapped. InitButtons must run first: it loads the
 * localized format strings and records which effects are active. Update then polls
 * PowerupItemsManager each frame, rebuilding each active effect's tooltip text and bar fill, and
 * hides an icon once its time runs out. A tap copies that effect's latest text into the label and
 * starts a countdown, after which Update fades the label out.
 */
using UnityEngine;

namespace UI.Presenters
{
    public class HUDPowerupEffectsViewPresenter : BaseViewPresenter
    {
        // Serialized Properties
        public ButtonViewPresenter NoWeightGainView;
        public UISprite NoWeightGainRadialBar;
        public ButtonViewPresenter DoubleWeightLossView;
        public UISprite DoubleWeightLossRadialBar;
        public UILabel EffectLabel;

        /// <summary>
        /// Seconds the tooltip label stays visible after a tap; also the value the countdown is
        /// reset to after each fade-out.
        /// </summary>
        private float _tooltipTime = 3.0f;

        /// <summary>
        /// Localized format strings, each passed to string.Format with the remaining time (or an
        /// infinity sign) as the single argument.
        /// </summary>
        string _noWeightGainLocString;
        string _doubleWeigthLocString;

        /// <summary>
        /// Set by a tap; while true, Update counts _timeToHideTooltip down.
        /// </summary>
        private bool _tooltipShown;

        private float _timeToHideTooltip;

        /// <summary>
        /// Latest tooltip texts, rebuilt every frame by Update while the effect is active and
        /// copied into EffectLabel on a tap.
        /// </summary>
        string _noWeightGainText;
        string _doubleWeightLossText;

        public bool IsNoWeightGainActivate 
        {
            get { return _isNoWeightGainActivate; }
            set { _isNoWeightGainActivate = value; }
        }

        public bool IsDoubleWeightLossActivate
        {
            get { return _isDoubleWeightLossActivate; }
            set { _isDoubleWeightLossActivate = value; }
        }

        private bool _isNoWeightGainActivate;
        private bool _isDoubleWeightLossActivate;

        void Awake()
        {
            // The icons' taps, as the prefab wired them.
            NoWeightGainView.ButtonClicked += (sender, args) => OnNoWeightGainTooltipClicked();
            DoubleWeightLossView.ButtonClicked += (sender, args) => OnDoubleWeightTooltipClicked();
        }
    
        public void InitButtons(bool isNoWeightGainActivate, bool isDoubleWeightLossActivate)
        {
            
            // Starts the tooltip countdown from its full length.
            _timeToHideTooltip = _tooltipTime;

            _noWeightGainLocString = LocalizationManager.Instance.GetLocalizedEntry("$powerupeffect.noweightgain.text");
            _doubleWeigthLocString = LocalizationManager.Instance.GetLocalizedEntry("$powerupeffect.doubleweigthloss.text");

            // These flags decide whether Update polls an effect and whether the Show and Hide
            // overrides touch its icon.
            _isNoWeightGainActivate = isNoWeightGainActivate;
            _isDoubleWeightLossActivate = isDoubleWeightLossActivate;

            if (_isNoWeightGainActivate)
                NoWeightGainView.Show();

            if (_isDoubleWeightLossActivate)
                DoubleWeightLossView.Show();
        }

        public override void ShowWithoutTransition()
        {
            base.ShowWithoutTransition();

            if(_isNoWeightGainActivate)
                NoWeightGainView.ShowWithoutTransition();

            if(_isDoubleWeightLossActivate)
                DoubleWeightLossView.ShowWithoutTransition();
        }

        public override void HideWithoutTransition()
        {
            // Unlike the other overrides, this hides both icons whether or not their effect is
            // active.
            base.HideWithoutTransition();
            NoWeightGainView.HideWithoutTransition();
            DoubleWeightLossView.HideWithoutTransition();
        }

        public override void Show(System.Action endAnimationCallback)
        {
            base.Show(endAnimationCallback);
            if (_isNoWeightGainActivate) NoWeightGainView.Show();
            if (_isDoubleWeightLossActivate) DoubleWeightLossView.Show();
        }

        public override void Hide(System.Action endAnimationCallback)
        {
            base.Hide(endAnimationCallback);
            if (_isNoWeightGainActivate) NoWeightGainView.Hide();
            if (_isDoubleWeightLossActivate) DoubleWeightLossView.Hide();
        }

        public void OnDoubleWeightTooltipClicked()
        {
            // A second tap while the tooltip is visible only swaps the text; the countdown
            // continues from its current value.
            _tooltipShown = true;
            EffectLabel.text = _doubleWeightLossText;

            ShowText(true);
        }

        public void OnNoWeightGainTooltipClicked()
        {
            _tooltipShown = true;
            EffectLabel.text = _noWeightGainText;

            ShowText(true);
        }

        /// <summary>
        /// A time of -1 shows an infinity sign. With the default timeTotal of 0 the radial bar is
        /// left unchanged.
        /// </summary>
        void SetDoubleWeightLoss(long time, long timeTotal = 0)
        {
            if(time != -1)
            { 
                _doubleWeightLossText = string.Format(_doubleWeigthLocString, Utils.TimeUtils.FormatTime(time));
            }
            else
            {
                _doubleWeightLossText = string.Format(_doubleWeigthLocString, "∞");
            }

            if(timeTotal > 0)
            {
                // The float cast avoids integer division, which would give 0 whenever time is
                // below timeTotal. For example, 30 of 120 gives a fill of 0.25.
                var relative = (float)time / timeTotal;
                DoubleWeightLossRadialBar.fillAmount = Mathf.Clamp(relative, 0, 1);
            }
        }

        /// <summary>
        /// Same logic as SetDoubleWeightLoss, for the no-weight-gain icon and text.
        /// </summary>
        void SetNoWeightGainLabel(long time, long timeTotal = 0)
        {
            if (time != -1)
            {
                _noWeightGainText = string.Format(_noWeightGainLocString, Utils.TimeUtils.FormatTime(time));
            }
            else
            {
                _noWeightGainText = string.Format(_noWeightGainLocString, "∞");
            }

            if (timeTotal > 0)
            {
                var relative = (float)time / timeTotal;
                NoWeightGainRadialBar.fillAmount = Mathf.Clamp(relative, 0, 1);
            }
        }

        void Update()
        {
            if(_isDoubleWeightLossActivate)
            {
                // A positive remaining time is shown with its bar, and -1 is shown as unlimited.
                // Any other value counts as expired: the flag is cleared so later frames skip this
                // effect, and the icon hides.
                if(PowerupItemsManager.Instance.RemainingTimeDoubleWeightLoss > 0)
                {
                    SetDoubleWeightLoss(PowerupItemsManager.Instance.RemainingTimeDoubleWeightLoss, PowerupItemsManager.Instance.TimeDoubleWeightLoss);
                }
                else if(PowerupItemsManager.Instance.RemainingTimeDoubleWeightLoss == -1)
                {
                    SetDoubleWeightLoss(-1);
                }
                else
                {
                    _isDoubleWeightLossActivate = false;
                    DoubleWeightLossView.Hide();
                }
            }

            if (_isNoWeightGainActivate)
            {
                if (PowerupItemsManager.Instance.RemainingTimeNoWeightGain > 0)
                {
                    SetNoWeightGainLabel(PowerupItemsManager.Instance.RemainingTimeNoWeightGain, PowerupItemsManager.Instance.TimeNoWeightGain);
                }
                else if (PowerupItemsManager.Instance.RemainingTimeNoWeightGain == -1)
                {
                    SetNoWeightGainLabel(-1);
                }
                else
                {
                    _isNoWeightGainActivate = false;
                    NoWeightGainView.Hide();
                }
            }

            if (_tooltipShown)
            {
                // Frame time is subtracted so the label hides about _tooltipTime seconds after the
                // tap.
                _timeToHideTooltip -= Time.deltaTime;

                if (_timeToHideTooltip <= 0)
                {
                    _tooltipShown = false;
                    // The countdown is reset so the next tap gets the full display time.
                    _timeToHideTooltip = _tooltipTime;

                    ShowText(false);
                }
            }
        }

        private void ShowText(bool active)
        {
            // Fades the label's alpha to 1 or 0 over 0.3 seconds.
            TweenAlpha.Begin(EffectLabel.gameObject, 0.3f, active ? 1 : 0);
        }
    }
}
