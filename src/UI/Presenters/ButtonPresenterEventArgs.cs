using System;

namespace UI.Presenters
{
	/// <summary>
	/// Arguments of a button presenter's events; the sender is the button.
	/// </summary>
	public class ButtonPresenterEventArgs : EventArgs
	{
	}
}
