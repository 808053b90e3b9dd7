using System;

namespace Utils
{
	/// <summary>
	/// The text an enum value goes by in the game's data.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class FieldAliasAttribute : Attribute
	{
		public string Alias { get; private set; }

		public FieldAliasAttribute(string alias)
		{
			Alias = alias;
		}
	}
}
