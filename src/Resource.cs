/// <summary>
/// Resource kinds, each with a lowercase alias through FieldAlias. NONE has no alias and comes
/// first, so it is the default value zero.
/// </summary>
public class Resource
{
	public enum ResourceType
	{
		NONE,
		[Utils.FieldAlias("coins")]
		COINS,
		[Utils.FieldAlias("food")]
		FOOD,
		[Utils.FieldAlias("stamina")]
		STAMINA,
		[Utils.FieldAlias("xp")]
		XP,
		[Utils.FieldAlias("weight")]
		WEIGHT,
		[Utils.FieldAlias("mood")]
		MOOD,
		[Utils.FieldAlias("level")]
		LEVEL,
		[Utils.FieldAlias("fat")]
		FAT,
		[Utils.FieldAlias("muscle")]
		MUSCLE,
		[Utils.FieldAlias("thin")]
		THIN
	};
}
