// Stand-in for the device's share sheet: logs the file and the text and reports them shared, on a later frame; a test may have the player cancel it.
using System;
using System.IO;
using UnityEngine;

namespace Share
{
	public class ShareSheet : MonoBehaviour
	{
		/// <summary>Stand-in only, set by tests: the player closes the sheet without sharing.</summary>
		public static bool TestCancelled { get; set; }

		private Action<bool> _finished;
		private bool _shared;

		/// <summary>Shows the sheet for the file and text; finished tells whether they were shared.</summary>
		public static void ShareFile(string path, string mimeType, string text, Action<bool> finished)
		{
			bool shared = !TestCancelled && File.Exists(path);
			Debug.LogFormat("[ShareSheet] {0} {1} ({2}) with text \"{3}\"", shared ? "shared" : "not shared", path, mimeType, text);
			ShareSheet sheet = new GameObject("ShareSheet").AddComponent<ShareSheet>();
			sheet._finished = finished;
			sheet._shared = shared;
		}

		// The sheet answers in the frame after it was shown, then closes.
		void Update()
		{
			Destroy(gameObject);
			if (_finished != null)
			{
				_finished(_shared);
			}
		}
	}
}
