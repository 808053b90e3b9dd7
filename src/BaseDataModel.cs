using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab.Json;

/// <summary>
/// Base of the data models: a bag of properties read from the server, either one entry of a title-data
/// array or a catalog item's custom data (the item itself is kept in itemData).
/// </summary>
public class BaseDataModel
{
	protected CatalogItem itemData;

	private JsonObject _properties = new JsonObject();

	public BaseDataModel()
	{
	}

	public BaseDataModel(string json)
	{
		SetData(JsonWrapper.DeserializeObject<JsonObject>(json));
	}

	public BaseDataModel(JsonObject data)
	{
		SetData(data);
	}

	public BaseDataModel(CatalogItem item)
	{
		SetCatalogItem(item);
	}

	public virtual void SetData(JsonObject data)
	{
		_properties = data ?? new JsonObject();
	}

	public virtual void SetCatalogItem(CatalogItem item)
	{
		itemData = item;
		SetData(JsonWrapper.DeserializeObject<JsonObject>(item.CustomData));
	}

	public T GetProperty<T>(string key)
	{
		return GetProperty(default(T), key);
	}

	/// <summary>
	/// The value under key converted to T (JSON numbers come as long or double, text may hold a number or
	/// a bool); the default when it is missing, null or does not convert.
	/// </summary>
	public T GetProperty<T>(T defaultValue, string key)
	{
		object value;
		if (!_properties.TryGetValue(key, out value) || value == null)
		{
			return defaultValue;
		}
		T result;
		if (!TryConvert(value, out result))
		{
			Debug.LogWarningFormat("[{0}] {1} = {2} is not a {3}", GetType().Name, key, value, typeof(T).Name);
			return defaultValue;
		}
		return result;
	}

	/// <summary>
	/// The JSON array under key with each entry converted to T; entries that do not convert are left out.
	/// </summary>
	public List<T> GetList<T>(string key)
	{
		List<T> list = new List<T>();
		JsonArray array = GetProperty<JsonArray>(key);
		if (array != null)
		{
			foreach (object value in array)
			{
				T item;
				if (value != null && TryConvert(value, out item))
				{
					list.Add(item);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Sets a property; called from a property's setter without a key, the key is that property's name.
	/// </summary>
	public void SetProperty<T>(T value, [CallerMemberName] string key = null)
	{
		_properties[key] = value;
	}

	/// <summary>
	/// Stat modifiers by stat name, from entries {"Stat", "Id", "Property", "Value"}.
	/// </summary>
	public Dictionary<string, List<BaseStat.Modifier>> ProcessModifiers(JsonArray modifiers)
	{
		Dictionary<string, List<BaseStat.Modifier>> result = new Dictionary<string, List<BaseStat.Modifier>>();
		foreach (object entry in modifiers)
		{
			BaseDataModel modifier = new BaseDataModel(entry as JsonObject);
			string stat = modifier.GetProperty<string>("Stat");
			if (string.IsNullOrEmpty(stat))
			{
				Debug.LogErrorFormat("[{0}] modifier names no stat: {1}", GetType().Name, JsonWrapper.SerializeObject(entry));
				continue;
			}
			if (!result.ContainsKey(stat))
			{
				result[stat] = new List<BaseStat.Modifier>();
			}
			result[stat].Add(new BaseStat.Modifier {
				id = modifier.GetProperty<string>("Id"),
				property = modifier.GetProperty<string>("Property"),
				value = modifier.GetProperty<float>("Value")
			});
		}
		return result;
	}

	private static bool TryConvert<T>(object value, out T result)
	{
		if (value is T)
		{
			result = (T)value;
			return true;
		}
		try
		{
			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			result = (T)(type.IsEnum ? Enum.Parse(type, value.ToString(), true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
			return true;
		}
		catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException)
		{
			result = default(T);
			return false;
		}
	}
}
