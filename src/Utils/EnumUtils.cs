using System;
using System.Reflection;

namespace Utils
{
	public static class EnumUtils
	{
		/// <summary>
		/// The value whose FieldAlias or name matches the text; NONE (the default value) otherwise.
		/// </summary>
		public static T ToEnum<T>(this string text) where T : struct
		{
			if (!string.IsNullOrEmpty(text))
			{
				foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
				{
					FieldAliasAttribute alias = field.GetCustomAttribute<FieldAliasAttribute>();
					if ((alias != null && alias.Alias == text) || field.Name == text)
					{
						return (T)field.GetValue(null);
					}
				}
			}
			T none;
			return Enum.TryParse("NONE", out none) ? none : default(T);
		}
	}
}
