/*
 * Wraps the NGUI UIButton on the same object. It exposes enabling through isEnabled and re-raises
 * NGUI's OnPress and OnClick messages as C# events, with a new args object each time.
 */
using System;
using UnityEngine;

namespace UI.Presenters
{
	/// <summary>
	/// A button: raises ButtonPressed/ButtonReleased from NGUI's OnPress and ButtonClicked from its
	/// OnClick. A disabled button gets no touches.
	/// </summary>
	[RequireComponent(typeof(UIButton))]
	public class ButtonViewPresenter : BaseViewPresenter
	{
		public UILabel ButtonLabel;

		public event EventHandler<ButtonPresenterEventArgs> ButtonClicked;
		public event EventHandler<ButtonPresenterEventArgs> ButtonPressed;
		public event EventHandler<ButtonPresenterEventArgs> ButtonReleased;

		private UIButton _button;

		public UIButton Button
		{
			get
			{
				// The lookup runs only on first use and is then cached. RequireComponent keeps a
				// UIButton on the object.
				if (_button == null)
				{
					_button = GetComponent<UIButton>();
				}
				return _button;
			}
		}

		public void Enable()
		{
			Button.isEnabled = true;
		}

		public void Disable()
		{
			Button.isEnabled = false;
		}

		void OnPress(bool isPressed)
		{
			// A single OnPress message serves both edges: true raises ButtonPressed and false
			// raises ButtonReleased.
			EventHandler<ButtonPresenterEventArgs> handler = isPressed ? ButtonPressed : ButtonReleased;
			if (handler != null)
			{
				handler(this, new ButtonPresenterEventArgs());
			}
		}

		void OnClick()
		{
			if (ButtonClicked != null)
			{
				ButtonClicked(this, new ButtonPresenterEventArgs());
			}
		}
	}
}
