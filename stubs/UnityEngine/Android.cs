// Stand-in for UnityEngine.AndroidJNI and AndroidJavaClass: there is no Java VM, so no Play Games account; calls are logged and nothing answers.
using System;

namespace UnityEngine
{
	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { Debug.Log("[AndroidJNI] AttachCurrentThread"); return 0; }
	}

	public class AndroidJavaClass : IDisposable
	{
		private readonly string _className;

		public AndroidJavaClass(string className)
		{
			_className = className;
			Debug.Log("[AndroidJavaClass] " + className);
		}

		public void SetStatic<FieldType>(string fieldName, FieldType val)
		{
			Debug.Log("[AndroidJavaClass] " + _className + "." + fieldName + " = " + val);
		}

		/// <summary>No Java side runs and no Play Games account is there, so nothing is sent back.</summary>
		public void CallStatic(string methodName, params object[] args)
		{
			Debug.Log("[AndroidJavaClass] " + _className + "." + methodName + "(" + string.Join(", ", args) + "): no Play Games account, no answer");
		}

		public void Dispose() { }
	}
}
