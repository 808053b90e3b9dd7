using UnityEngine;

namespace UI
{
	/// <summary>
	/// Shows its label's localization key ("$...") in the current language. The key is the label's
	/// text when none is set.
	/// </summary>
	[RequireComponent(typeof(UILabel))]
	public class LocalizedElement : MonoBehaviour
	{
		public string Key;

		void Start()
		{
			UpdateLanguage();
		}

		public void UpdateLanguage()
		{
			UILabel label = GetComponent<UILabel>();
			if (string.IsNullOrEmpty(Key))
			{
				Key = label.text;
			}
			label.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry(Key);
		}
	}
}
