/*
 * Adds a rocking coin-package model to the free-gift popup. SetButtons loads the model from the
 * "Shop/Coins/" resources, shows it, fills the inherited buttons and sets the prop's rotation
 * tween. Hide removes the model only if one was created.
 */
using System;
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Presenters
{
	public class PopupNoCoinsViewPresenter : PopupFreeGiftViewPresenter
	{
		public UILabel DescriptionPackageLabel;

		public void SetButtons(string modelPath, float coins, int coinsAmount)
		{
			_modelObject = Create3dModel("Shop/Coins/" + modelPath, PropDummy, true, true);
			ShowObject(_modelObject);
			SetButtons(coins);
			float oscAngle = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("ShopOscilationAngle").GetProperty<float>("Food");
			_propDummyRotation = PropDummy.GetComponent<TweenRotation>();
			// The tween swings about Y between minus and plus the configured angle, so 15 gives
			// -15 to 15, while x and z keep the tween's existing values.
			_propDummyRotation.from = new Vector3(_propDummyRotation.from.x, -oscAngle, _propDummyRotation.from.z);
			_propDummyRotation.to = new Vector3(_propDummyRotation.from.x, oscAngle, _propDummyRotation.from.z);
		}

		public override void Hide(Action endAnimationCallback)
		{
			base.Hide(endAnimationCallback);
			if (_modelObject != null)
			{
				HideObject(_modelObject);
			}
		}
	}
}
