using UnityEngine;

namespace UI
{
	/// <summary>
	/// Counts the number on the label of its object up or down to Value over a short time.
	/// </summary>
	public class UILabelValueIncreaser : MonoBehaviour
	{
		private const float Duration = 1f;

		private UILabel _label;
		private int _value;
		private float _shown;
		private float _speed;

		public int Value
		{
			get { return _value; }
			set
			{
				_value = value;
				_speed = Mathf.Max(1f, Mathf.Abs(_value - _shown) / Duration);
			}
		}

		/// <summary>
		/// Shows the value at once, without counting.
		/// </summary>
		public void Init(int value)
		{
			_value = value;
			_shown = value;
			Refresh();
		}

		void Update()
		{
			if (_shown == _value)
			{
				return;
			}
			_shown = Mathf.MoveTowards(_shown, _value, _speed * Time.deltaTime);
			Refresh();
		}

		private void Refresh()
		{
			if (_label == null)
			{
				_label = GetComponent<UILabel>();
			}
			_label.text = Mathf.RoundToInt(_shown).ToString();
		}
	}
}
