/*
 * Shows the player's stat bars and turns their button clicks into this presenter's own events.
 * Init writes every bar at once. Later updates can be put off by a delay through After, which runs
 * the change from a coroutine. The XP bar is never set directly after Init: SetXP only moves its
 * target, and Update eases the fill towards it each frame. Stamina values are kept so the
 * time-to-rest label can be worked out again whenever it is shown.
 */
using System;
using System.Collections;
using UnityEngine;
using Utils;

namespace UI.Presenters
{
	/// <summary>
	/// The stat bars: level and XP, weight, stamina (with the time left to rest while sleeping), food and
	/// coins. The stamina and food bars open the shop, their icons and the XP bar the tooltips.
	/// </summary>
	public class HUDStatsBarsViewPresenter : BaseViewPresenter
	{
		/// <summary>
		/// Fill change allowed per second, a full bar being 1, so moving from 0.2 to 0.7 takes half
		/// a second.
		/// </summary>
		private const float FillPerSecond = 1f;

		public UIWidget PlayerBarFake;
		public UILabel LevelLabel;
		public UISprite XpIcon;
		public ButtonViewPresenter XPBar;
		public UISprite XpFill;
		public UILabel WeightLabel;
		public UISprite WeightFill;
		public ButtonViewPresenter WeightIcon;
		public ButtonViewPresenter StaminaProgressBar;
		public UISprite StaminaFill;
		public UILabel StaminaLabel;
		public UILabel StaminaTimeLabel;
		public ButtonViewPresenter StaminaIcon;
		public ButtonViewPresenter FoodProgressBar;
		public UISprite FoodFill;
		public UILabel FoodLabel;
		public ButtonViewPresenter FoodIcon;
		public ButtonViewPresenter CoinsButton;
		public UILabel CoinsLabel;

		public event EventHandler CoinsClicked;
		public event EventHandler FoodShopClicked;
		public event EventHandler StaminaShopClicked;
		public event EventHandler FoodButtonTooltipClicked;
		public event EventHandler WeightButtonTooltipClicked;
		public event EventHandler XPButtonTooltipClicked;
		public event EventHandler StaminaButtonTooltipClicked;

		/// <summary>
		/// The fill Update eases XpFill towards; Init sets it, SetXP changes it after its delay.
		/// </summary>
		private float _xpTarget;
		/// <summary>
		/// Last stamina and maximum, kept so RefreshStaminaTime can work out the time again when
		/// ShowStaminaTime turns the label on later.
		/// </summary>
		private int _stamina;
		private int _staminaMax;

		void Awake()
		{
			// Each button's click is raised again as this presenter's event with the same sender
			// and args; Forward does nothing when no one listens.
			CoinsButton.ButtonClicked += (sender, args) => Forward(CoinsClicked, sender, args);
			FoodProgressBar.ButtonClicked += (sender, args) => Forward(FoodShopClicked, sender, args);
			StaminaProgressBar.ButtonClicked += (sender, args) => Forward(StaminaShopClicked, sender, args);
			FoodIcon.ButtonClicked += (sender, args) => Forward(FoodButtonTooltipClicked, sender, args);
			WeightIcon.ButtonClicked += (sender, args) => Forward(WeightButtonTooltipClicked, sender, args);
			XPBar.ButtonClicked += (sender, args) => Forward(XPButtonTooltipClicked, sender, args);
			StaminaIcon.ButtonClicked += (sender, args) => Forward(StaminaButtonTooltipClicked, sender, args);
			StaminaTimeLabel.gameObject.SetActive(false);
		}

		/// <summary>
		/// The XP fill is set together with its target so the bar starts at its value instead of
		/// easing up; a delay of 0 makes After run each change at once.
		/// </summary>
		public void Init(uint level, float xpPercent, float weight, float weightPercent, int stamina, int staminaMax, int food, int foodMax, uint coins)
		{
			SetLevel(level);
			_xpTarget = xpPercent;
			XpFill.fillAmount = xpPercent;
			SetWeight(weight, weightPercent, 0f);
			SetStamina(stamina, staminaMax, false, 0f);
			SetFood(food, foodMax, false, 0f);
			SetCoins(coins, 0f);
		}

		void Update()
		{
			// The XP bar fills towards its value; after ResetXp it fills again from empty.
			XpFill.fillAmount = Mathf.MoveTowards(XpFill.fillAmount, _xpTarget, FillPerSecond * Time.deltaTime);
		}

		public void SetLevel(uint level)
		{
			LevelLabel.text = level.ToString();
		}

		/// <summary>
		/// Only the target changes here; Update does the filling, so a ResetXp just before makes
		/// the bar refill from empty up to percent.
		/// </summary>
		public void SetXP(float percent, float delay)
		{
			After(delay, () => _xpTarget = percent);
		}

		/// <summary>
		/// The target is left as it is, so from the next frame Update climbs back towards it at
		/// FillPerSecond.
		/// </summary>
		public void ResetXp()
		{
			XpFill.fillAmount = 0f;
		}

		public void SetWeight(float weight, float percent, float delay)
		{
			After(delay, () =>
			{
				// The unit is chosen when the action runs; the number is shown as given with one
				// decimal, e.g. 72.5 becomes "72.5 kg" or "72.5 lb".
				WeightLabel.text = string.Format("{0:0.0} {1}", weight, MonoBehaviourSingleton<PlayerManager>.Instance.IsMetricSystem ? "kg" : "lb");
				WeightFill.fillAmount = percent;
			});
		}

		public void SetStamina(int stamina, int max, bool hasAnimation, float amount)
		{
			// Stored before RefreshStaminaTime, which reads these fields.
			_stamina = stamina;
			_staminaMax = max;
			SetBar(StaminaFill, StaminaLabel, stamina, max);
			RefreshStaminaTime();
		}

		public void SetFood(int food, int max, bool hasAnimation, float amount)
		{
			SetBar(FoodFill, FoodLabel, food, max);
		}

		public void SetCoins(uint coins, float amount)
		{
			CoinsLabel.text = coins.ToString();
		}

		/// <summary>
		/// The time until stamina is full at the sleeping rate, shown while the pet sleeps.
		/// </summary>
		public void ShowStaminaTime(bool show)
		{
			StaminaTimeLabel.gameObject.SetActive(show);
			RefreshStaminaTime();
		}

		/// <summary>
		/// Briefly enlarges the bar of the collected resource by a fifth of its scale over half a
		/// second; any other type leaves bar null and nothing happens.
		/// </summary>
		public void CollectEffect(Resource.ResourceType type)
		{
			GameObject bar = null;
			switch (type)
			{
				case Resource.ResourceType.COINS: bar = CoinsButton.gameObject; break;
				case Resource.ResourceType.FOOD: bar = FoodProgressBar.gameObject; break;
				case Resource.ResourceType.STAMINA: bar = StaminaProgressBar.gameObject; break;
				case Resource.ResourceType.XP: bar = PlayerBarFake.gameObject; break;
				case Resource.ResourceType.WEIGHT: bar = WeightIcon.gameObject; break;
			}
			if (bar != null)
			{
				iTween.PunchScale(bar, iTween.Hash("amount", Vector3.one * 0.2f, "time", 0.5f));
			}
		}

		public void ShowCoinsButton()
		{
			CoinsButton.Show();
		}

		public void HideCoinsButton()
		{
			CoinsButton.Hide();
		}

		private void RefreshStaminaTime()
		{
			if (StaminaTimeLabel.gameObject.activeSelf)
			{
				// Missing stamina over the sleeping rate, e.g. 40 of 100 at 2 per second gives 30
				// seconds, "00:30"; stamina above the maximum counts as 0 missing.
				StaminaTimeLabel.text = TimeUtils.FormatTime(Mathf.Max(0, _staminaMax - _stamina) / GameStateSleep.StaminaPerSecond);
			}
		}

		private static void SetBar(UISprite fill, UILabel label, int value, int max)
		{
			// A maximum of 0 or less gives an empty bar instead of a division by zero; 3 of 4
			// fills 0.75 and reads "3/4".
			fill.fillAmount = max > 0 ? (float)value / max : 0f;
			label.text = string.Format("{0}/{1}", value, max);
		}

		private void After(float delay, Action action)
		{
			// A coroutine cannot start on an inactive object, so with no delay or an inactive HUD
			// the change is made at once.
			if (delay > 0f && gameObject.activeInHierarchy)
			{
				StartCoroutine(RunAfter(delay, action));
			}
			else
			{
				action();
			}
		}

		private IEnumerator RunAfter(float delay, Action action)
		{
			// WaitForSeconds counts scaled game time.
			yield return new WaitForSeconds(delay);
			action();
		}

		private static void Forward(EventHandler handler, object sender, EventArgs args)
		{
			if (handler != null)
			{
				handler(sender, args);
			}
		}
	}
}
