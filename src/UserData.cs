/*
 * Wraps one value with a dirty flag and its last change time. Equal values change nothing, other
 * types are converted first, and Reset clears the flag only for changes up to a save time.
 */
using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

internal class UserData<T>
{
	private T _value;
	private DateTime _changeDate;

	public UserData(object value, bool newValue = true)
	{
		SetValue(value);
		// Overrides what SetValue set, so a value loaded with newValue false starts clean.
		Changed = newValue;
	}

	public bool Changed
	{
		get;
		private set;
	}

	public void SetValue(T value)
	{
		if (!value.Equals(_value))
		{
			Changed = true;
			_changeDate = DateTime.Now;
      _value = value;
    }
  }

	public void SetValue(object value)
	{
		if (value is T)
		{
			SetValue((T)value);
		}
		else
		{
			try
			{
				// e.g. a long 5 becomes int 5; on failure the old value is kept, but
				// OverflowException is not caught.
				T converted = (T)System.Convert.ChangeType(value, typeof(T));
				SetValue(converted);
			}
			catch (Exception exception) when (exception is InvalidCastException || exception is FormatException)
			{
				string message = string.Format("[{0}] error converting object {1} to type {2}", GetType().Name, value, typeof(T));
				Fabric.Crashlytics.Crashlytics.RecordCustomException(exception.GetType().Name, message, exception.StackTrace);
				Debug.LogError(message);
			}
		}
	}

	public N GetValue<N>()
	{
		try
		{
			return (N)System.Convert.ChangeType(_value, typeof(N));
		}
		catch (Exception exception) when (exception is InvalidCastException || exception is FormatException)
		{
			string message = string.Format("[{0}] error converting object {1} to type {2}", GetType().Name, _value, typeof(N));
			Fabric.Crashlytics.Crashlytics.RecordCustomException(exception.GetType().Name, message, exception.StackTrace);
			Debug.LogError(message);
		}
		// Conversion failure returns the type's default, e.g. 0 for int.
		return default(N);
	}

	public T GetValue()
	{
		return _value;
	}

	public void Reset(DateTime lastSaveDate)
	{
		// A change made after lastSaveDate keeps Changed true.
		if (_changeDate.CompareTo(lastSaveDate) <= 0)
		{
			Changed = false;
			_changeDate = DateTime.Now;
		}
	}
}
