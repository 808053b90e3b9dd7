// Stand-in for the PlayFab SDK's PlayFab.Json (JsonWrapper, JsonObject, JsonArray), handing on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab.Json
{
	/// <summary>A decoded JSON object: numbers are long or double, nested values JsonObject or JsonArray.</summary>
	public class JsonObject : Dictionary<string, object>
	{
	}

	/// <summary>A decoded JSON array.</summary>
	public class JsonArray : List<object>
	{
	}

	public static class JsonWrapper
	{
		/// <summary>
		/// JsonObject, JsonArray and object give the decoded tree; other types are filled by Newtonsoft.
		/// Text that does not decode to the asked type gives its default.
		/// </summary>
		public static T DeserializeObject<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return default(T);
			}
			try
			{
				if (typeof(T) == typeof(JsonObject) || typeof(T) == typeof(JsonArray) || typeof(T) == typeof(object))
				{
					using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
					{
						object tree = ToTree(JToken.ReadFrom(reader));
						return tree is T ? (T)tree : default(T);
					}
				}
				return JsonConvert.DeserializeObject<T>(json);
			}
			catch (JsonException)
			{
				return default(T);
			}
		}

		public static string SerializeObject(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		private static object ToTree(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var obj = new JsonObject();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						obj[property.Name] = ToTree(property.Value);
					}
					return obj;
				case JTokenType.Array:
					var array = new JsonArray();
					foreach (JToken item in (JArray)token)
					{
						array.Add(ToTree(item));
					}
					return array;
				case JTokenType.Integer:
					return token.Value<long>();
				case JTokenType.Float:
					return token.Value<double>();
				case JTokenType.Boolean:
					return token.Value<bool>();
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return token.ToString();
			}
		}
	}
}
