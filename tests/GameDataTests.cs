/*
 * Tests PlayFab sign-in and the title settings handed over at boot, and the round trip of user
 * data and statistics. Values saved locally are pushed to the server on the next start, and a
 * start without the local prefs file pulls the account's data back. The last tests cover
 * BaseDataModel reads that convert JSON values to the asked type or fall back to a default.
 */
using System.Collections.Generic;
using System.IO;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using Xunit;

public class GameDataTests : GameTest
{
	[Fact]
	public void BootSignsInAndHandsTheSettingsOn()
	{
		Boot();
		Wait(2f);

		Assert.True(PlayFabManager.Instance.Ready());
		Assert.False(string.IsNullOrEmpty(PlayFabManager.Instance.PlayFabID));
		Assert.True(SettingsGlobalsManager.Instance.Ready());
		Assert.True(UserDataManager.Instance.Ready());
		// Both numbers come from the title data the settings manager loads at boot.
		Assert.Equal(0.5f, SettingsGlobalsManager.Instance.GetSettings("UnitConversion").GetProperty<float>("FatKiloPerPoint"));
		Assert.Equal(10000, SettingsGlobalsManager.Instance.GetHealthDataDailyLimits().GetProperty<int>("Steps"));
	}

	[Fact]
	public void SavedDataIsPushedToTheServerAndPulledBackWithoutLocalData()
	{
		Boot();
		Wait(2f);
		UserDataManager.Instance.SetUserData("Tutorial_1", true);
		UserDataManager.Instance.SetStatistic("RopesSkipped", 12);

		// The second start has local data: it pushes it.
		Restart();
		Wait(2f);
		// The server copy holds user data as strings, so the bool true reads back as "True".
		Assert.Equal("True", PlayFabManager.Instance.UserData["Tutorial_1"]);
		Assert.Equal(12, PlayFabManager.Instance.UserStatisticsData["RopesSkipped"]);

		// Without the local data, the same account's data is pulled back.
		PlayerLoop.Quit();
		// Deleting PlayerPrefs.txt from the same data folder removes the local data, so this boot
		// has to take the values from the server.
		PlayerLoop.Reset();
		File.Delete(Path.Combine(DataDir, "PlayerPrefs.txt"));
		Boot();
		Wait(2f);
		Assert.True(UserDataManager.Instance.Ready());
		Assert.True(UserDataManager.Instance.GetUserData<bool>("Tutorial_1"));
		Assert.Equal(12, UserDataManager.Instance.GetStatistic("RopesSkipped"));
		// A key that exists nowhere gives the passed default.
		Assert.Equal("fallback", UserDataManager.Instance.GetUserData("Missing", "fallback"));
	}

	[Fact]
	public void GetPropertyConvertsToTheAskedTypeAndFallsBackToTheDefault()
	{
		var model = new BaseDataModel("{\"Int\":3,\"Float\":2.5,\"Text\":\"7\",\"Flag\":\"true\",\"Negative\":-1,\"List\":[1,2,\"x\"]}");

		Assert.Equal(3, model.GetProperty<int>("Int"));
		Assert.Equal(3u, model.GetProperty<uint>(0, "Int"));
		Assert.Equal(2.5f, model.GetProperty(0f, "Float"));
		// The string "7" is parsed into a long, while an int asked for as a string gives "3", and
		// the string "true" gives a bool.
		Assert.Equal(7L, model.GetProperty<long>("Text"));
		Assert.Equal("3", model.GetProperty(string.Empty, "Int"));
		Assert.True(model.GetProperty(false, "Flag"));
		// −1 cannot be a uint, so the default 5 is returned; a missing string with no default is
		// null.
		Assert.Equal(5u, model.GetProperty(5u, "Negative"));
		Assert.Equal(9, model.GetProperty(9, "Missing"));
		Assert.Null(model.GetProperty<string>("Missing"));
		Assert.Equal(3, model.GetProperty<JsonArray>("List").Count);
		// GetList keeps only the elements that convert to int and drops "x", while the raw
		// JsonArray still has all three.
		Assert.Equal(new List<int> { 1, 2 }, model.GetList<int>("List"));

		// A model built from a catalog item reads its properties from the item's CustomData JSON.
		var item = new BaseDataModel(new CatalogItem { ItemId = "food_burger", CustomData = "{\"Level\":2}" });
		Assert.Equal(2u, item.GetProperty<uint>("Level"));
	}

	[Fact]
	public void OneArgumentSetPropertyIsKeyedByThePropertyName()
	{
		var stat = new StatDataModel();
		// The property setter stores the value under its own name, "StatType", which the generic
		// read then finds.
		stat.StatType = "BaseStat";

		Assert.Equal("BaseStat", stat.GetProperty<string>("StatType"));
	}
}
