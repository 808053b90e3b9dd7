/*
 * Checks the settings popup and the popups around it: toggles and language that must survive a
 * restart, the localization table's format and lookup rules, the health-data bonus, account
 * linking and switching, and the rate-us and login popups. Most tests boot to the bedroom with
 * tutorials ended and English forced. They open popups through their controllers' Create and
 * ShowView and tap buttons with a short wait afterwards. Persistence is checked by restarting and
 * polling until the bedroom state returns. Changes to the table file and to environment variables
 * are undone in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UI;
using UI.Popups.Controllers;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	/// <summary>
	/// Records whether Unity sent OnApplicationQuit to it, so a test can see that a tap quit the
	/// application.
	/// </summary>
	private class QuitProbe : MonoBehaviour
	{
		public bool Quit;

		void OnApplicationQuit()
		{
			Quit = true;
		}
	}

	/// <summary>
	/// Boots as a player does: the settings button comes with the main HUD, after the game has loaded and
	/// the first-session tutorials have ended.
	/// </summary>
	private static void BootLoaded()
	{
		BootAndEndTheTutorials();
		// Forces English so the label texts compared below, such as "Settings", do not depend on
		// the language the boot picked.
		GameEngine.Instance.Localization = LocalizationManager.en_GB;
	}

	/// <summary>Quits, boots again and waits for the game to load, as a player waits for the main HUD.</summary>
	private static void RestartLoaded()
	{
		Restart();
		// Polls every 0.1 s for up to 300 rounds, about 30 s of waiting, and stops as soon as the
		// bedroom state is active; the assert fails the test if loading never finished.
		for (int i = 0; i < 300 && !GameStateManager.Instance.IsInState<GameStateBedroom>(); i++)
		{
			Wait(0.1f);
		}
		Assert.True(GameStateManager.Instance.IsInState<GameStateBedroom>());
	}

	private static PopupSettingsViewController OpenSettings()
	{
		var settings = PopupSettingsViewController.Create();
		settings.ShowView();
		Wait(0.1f);
		return settings;
	}

	private static void Tap(UI.Presenters.ButtonViewPresenter button)
	{
		// Fails with the button's name when the tap is not taken, then waits so the handler's
		// effects are visible to the next assertion.
		Assert.True(UICamera.Tap(button.gameObject), button.name + " could not be tapped");
		Wait(0.1f);
	}

	private static string[] TableLines()
	{
		var table = (TextAsset)Resources.Load("FitTheFat_Localization");
		// Blank lines, such as one left by a trailing newline, are dropped so that lines[0] is the
		// header and every other entry is a row.
		return table.text.Split('\n').Where(line => line.Length > 0).ToArray();
	}

	[Fact]
	public void MusicSoundAndMetricTogglesAreKeptAfterARestart()
	{
		BootLoaded();
		PlayerManager player = PlayerManager.Instance;
		bool music = player.MusicEnabled, sound = player.AudioEnabled, metric = player.IsMetricSystem;
		var view = OpenSettings().PopupSettingsView;

		// Taps the button that matches the current state, which flips it: with music on, the On
		// button is the one tapped and music turns off.
		Tap(music ? view.MusicOnButton : view.MusicOffButton);
		Tap(sound ? view.SoundEffectsOnButton : view.SoundEffectsOffButton);
		// The metric pair is tapped the other way round: when metric is on, its Off button is
		// tapped.
		Tap(metric ? view.MetricSystemOffButton : view.MetricSystemOnButton);

		Assert.Equal(!music, player.MusicEnabled);
		Assert.Equal(!sound, player.AudioEnabled);
		Assert.Equal(!metric, player.IsMetricSystem);
		// The toggles now show the other state: the music button for "off" is the one shown.
		Assert.Equal(!music, view.MusicOnButton.gameObject.activeSelf);
		Assert.Equal(music, view.MusicOffButton.gameObject.activeSelf);

		RestartLoaded();
		// The instance is read again after the restart instead of reusing the reference taken
		// before it.
		player = PlayerManager.Instance;
		Assert.Equal(!music, player.MusicEnabled);
		Assert.Equal(!sound, player.AudioEnabled);
		Assert.Equal(!metric, player.IsMetricSystem);
		view = OpenSettings().PopupSettingsView;
		Assert.Equal(!music, view.MusicOnButton.gameObject.activeSelf);
	}

	[Fact]
	public void SpanishSwitchesTheTextsOnScreenAndIsKeptAfterARestart()
	{
		BootLoaded();
		var settings = OpenSettings();
		var view = settings.PopupSettingsView;
		Assert.Equal("Settings", view.TitleLabel.text);
		Assert.Equal("Language", view.ChangeLanguageButton.ButtonLabel.text);

		Tap(view.ChangeLanguageButton);
		var languages = settings.PopupChangeLanguageViewController.PopupChangeLanguageView;
		// The current language's button takes no tap, so UICamera.Tap returns false.
		Assert.False(UICamera.Tap(languages.EnglishButton.gameObject), "the current language's button is disabled");
		Tap(languages.SpanishButton);

		Assert.Equal("esES", PlayerManager.Instance.Language);
		Assert.Equal("Ajustes", view.TitleLabel.text);
		Assert.Equal("Idioma", view.ChangeLanguageButton.ButtonLabel.text);
		Assert.Equal("Flag_esES", view.LanguageFlag.spriteName);
		// A label hidden at the switch shows Spanish when it comes back.
		var hiddenMusic = view.MusicOnButton.gameObject.activeSelf ? view.MusicOffButton : view.MusicOnButton;
		Assert.StartsWith("Música", hiddenMusic.ButtonLabel.text);

		RestartLoaded();
		Assert.Equal("esES", PlayerManager.Instance.Language);
		// After the restart, the saved language drives every lookup, not only the settings screen.
		Assert.Equal("Reiniciar", LocalizationManager.Instance.GetLocalizedEntry("$accounts.restart"));
		view = OpenSettings().PopupSettingsView;
		Assert.Equal("Ajustes", view.TitleLabel.text);
	}

	[Fact]
	public void LocalizationTableFollowsItsRules()
	{
		BootLoaded();
		string[] lines = TableLines();
		Assert.Equal(new[] { "key", "enGB", "esES", "deDE" }, lines[0].Split('\t'));
		string[][] rows = lines.Skip(1).Select(line => line.Split('\t')).ToArray();
		// Each row needs exactly four cells, none blank after trimming; the message names the key
		// of the failing row.
		Assert.All(rows, row => Assert.True(row.Length == 4 && row.All(cell => cell.Trim().Length > 0), "incomplete row " + row[0]));
		List<string> keys = rows.Select(row => row[0]).ToList();
		// Keys must already be lowercase and have no surrounding spaces.
		Assert.All(keys, key => Assert.Equal(key.ToLowerInvariant().Trim(), key));
		// Lists every key that appears more than once; the table must have none.
		Assert.Empty(keys.GroupBy(key => key).Where(group => group.Count() > 1).Select(group => group.Key));

		// Every key the code looks up is in the table.
		string src = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src"));
		IEnumerable<string> used = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
			.SelectMany(file => Regex.Matches(File.ReadAllText(file), "\"\\$([A-Za-z][A-Za-z0-9_.]*)\"").Select(match => match.Groups[1].Value.ToLowerInvariant()));
		Assert.Empty(used.Distinct().Except(keys));

		LocalizationManager localization = LocalizationManager.Instance;
		// Lookup ignores the key's case: the mixed-case key finds the lowercase row.
		Assert.Equal("Info", localization.GetLocalizedEntry("$Buttons.Info.Text"));
		// A missing key comes back as the key without its "$", then a dot and the current language
		// code.
		Assert.Equal("no.such.key.enGB", localization.GetLocalizedEntry("$no.such.key"));
		// Text without a leading "$" is returned unchanged except for trimming.
		Assert.Equal("plain text", localization.GetLocalizedEntry(" plain text "));
		localization.LanguageChanged(LocalizationManager.de_DE);
		Assert.Equal("Neu starten", localization.GetLocalizedEntry("$accounts.restart"));
		Assert.Equal("no.such.key.deDE", localization.GetLocalizedEntry("$no.such.key"));
	}

	[Fact]
	public void ARowRepeatingAKeyWithSpacesAroundItIsSkipped()
	{
		string path = Path.Combine(Resources.Root, "FitTheFat_Localization.tsv"), table = File.ReadAllText(path);
		try
		{
			string[] lines = table.Split('\n');
			// Inserts a copy of the first row right after it, with a leading space and " \tOther"
			// for each tab: "a.b\tX\tY\tZ" becomes " a.b \tOtherX \tOtherY \tOtherZ", so its key
			// equals "a.b" only once trimmed.
			File.WriteAllText(path, lines[0] + "\n" + lines[1] + "\n " + lines[1].Replace("\t", " \tOther") + "\n" + string.Join("\n", lines.Skip(2)));
			// Boots only after the file is rewritten, so the game loads the altered table.
			BootLoaded();
			// The first row's English value still wins, so the repeated key was skipped rather
			// than allowed to overwrite it.
			Assert.Equal(lines[1].Split('\t')[1], LocalizationManager.Instance.GetLocalizedEntry("$" + lines[1].Split('\t')[0]));
			Assert.Equal("Info", LocalizationManager.Instance.GetLocalizedEntry("$Buttons.Info.Text"));
		}
		finally
		{
			// Puts the original table back even when an assert fails, since other tests read the
			// same file.
			File.WriteAllText(path, table);
		}
	}

	[Fact]
	public void HealthDataGivesTheWeightBonusOnlyOnceTheDailyLimitIsReached()
	{
		try
		{
			// The step and workout-minute counts the health data is to report in this test.
			Environment.SetEnvironmentVariable("HEALTH_STEPS", "4000");
			Environment.SetEnvironmentVariable("HEALTH_WORKOUT_MINUTES", "10");
			BootLoaded();
			PlayerManager.Instance.SaveMetricSystem(true);
			// Waits up to about 30 s for fat to rise above zero, so that a drop can be measured.
			for (int i = 0; i < 300 && StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT) <= 0f; i++)
			{
				Wait(0.1f);
			}
			// Fat also ticks with time (its rate formula); the game's own pause of the stats' ticking
			// leaves the bonus as the only change.
			StatsManager.Instance.SetAutoUpdate(false);
			float fat = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT);
			Assert.True(fat > 0f);
			var settings = OpenSettings();
			Assert.Equal("Connect health data", settings.PopupSettingsView.ConnectHealthkitButton.ButtonLabel.text);

			// Not yet authorized: the tap asks, the player grants, and the real-life popup opens.
			Tap(settings.PopupSettingsView.ConnectHealthkitButton);
			Assert.True(HealthDataManager.Instance.IsAppAuthorized);
			// Once authorized, the tap closes settings and opens the real-life exercise popup.
			Assert.False(settings.IsShown);
			var view = (UI.Popups.Presenters.PopupRealLifeExerciseViewPresenter)UnityEngine.Object.FindObjectOfType(typeof(UI.Popups.Presenters.PopupRealLifeExerciseViewPresenter));
			Assert.Equal("4000", view.StepsMadeLabel.text);
			Assert.Equal(0f, view.CongratulationLabel.alpha);
			// The expected text implies limits of 10000 steps or 30 minutes: 10000 − 4000 = 6000
			// steps and 30 − 10 = 20 minutes remain.
			Assert.StartsWith("Walk 6000 more steps or work out 20:00 more", view.DescriptionLabel.text);
			// Below the limit, no fat is taken off.
			Assert.Equal(fat, StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT));
			Tap(view.ExitButton);
			Assert.False(view.gameObject.activeSelf);

			// Over the step limit: 0.2 kg comes off, as 0.4 fat points, once a day.
			Environment.SetEnvironmentVariable("HEALTH_STEPS", "12000");
			settings = OpenSettings();
			Assert.Equal("Real-life exercise", settings.PopupSettingsView.ConnectHealthkitButton.ButtonLabel.text);
			Tap(settings.PopupSettingsView.ConnectHealthkitButton);
			view = (UI.Popups.Presenters.PopupRealLifeExerciseViewPresenter)UnityEngine.Object.FindObjectOfType(typeof(UI.Popups.Presenters.PopupRealLifeExerciseViewPresenter));
			Assert.Equal("12000", view.StepsMadeLabel.text);
			Assert.Equal(1f, view.CongratulationLabel.alpha);
			Assert.StartsWith("Great job! Your real-life exercise took 0.2 kg off your pet.", view.DescriptionLabel.text);
			// 0.2 kg maps to 0.4 fat points, two points per kg, compared to three decimal places.
			Assert.Equal(fat - 0.4f, StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT), 3);

			// A second bonus on the same day leaves fat where it was.
			HealthDataManager.Instance.ApplyHealthBonuses(0.2f);
			Assert.Equal(fat - 0.4f, StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT), 3);
		}
		finally
		{
			// Setting a variable to null removes it, so later tests see no health values.
			Environment.SetEnvironmentVariable("HEALTH_STEPS", null);
			Environment.SetEnvironmentVariable("HEALTH_WORKOUT_MINUTES", null);
		}
	}

	[Fact]
	public void SwitchingAccountsWipesLocalDataAndAsksForARestart()
	{
		BootLoaded();
		// A saved setting that the account switch must wipe; the missing "language" key is checked
		// below.
		UserDataManager.Instance.SetUserData("language", "esES");
		GameEngine.Instance.SaveSettings();

		// Linking: the plugin answers through the GameEngine object, and settings then tells the
		// device is linked.
		GUIManager.Instance.ShowLinkAccount(false, "Link it");
		var link = (UI.Popups.Presenters.PopupLinkAccountViewPresenter)UnityEngine.Object.FindObjectOfType(typeof(UI.Popups.Presenters.PopupLinkAccountViewPresenter));
		Assert.Equal("Link it", link.DescriptionLabel.text);
		Assert.False(link.SwitchButton.gameObject.activeSelf);
		Tap(link.LinkButton);
		Assert.False(link.gameObject.activeSelf);
		// Sends the link reply to the GameEngine object as the plugin does; the id is then stored
		// under LinkedAccount.
		GameObject.Find("GameEngine").SendMessage("LinkPlayGamesID", "g-42");
		Assert.Equal("g-42", PlayerPrefs.GetString("LinkedAccount"));
		Tap(OpenSettings().PopupSettingsView.ConnectPlaystoreButton);
		Assert.Equal("This device is already linked to a Play Games account.", GameObject.Find("PopupAlertView").transform.Find("DescriptionLabel").GetComponent<UILabel>().text);
		// The same popup shown again after Cancel links once a tap.
		var starts = new List<string>();
		// Link attempts are counted by their log lines ending in "no answer": Cancel must start
		// none, and the later Link must start exactly one.
		Application.LogCallback onLog = (text, stack, type) => { if (text.EndsWith("no answer")) starts.Add(text); };
		Application.logMessageReceived += onLog;
		var again = PopupLinkAccountViewController.Create("GUI/Popups/PopupLinkAccountView");
		again.ShowView();
		Tap(again.PopupLinkAccountView.CancelButton);
		again.ShowView();
		Tap(again.PopupLinkAccountView.LinkButton);
		Application.logMessageReceived -= onLog;
		Assert.Single(starts);

		// Switching to the account already linked.
		GUIManager.Instance.ShowLinkAccount(true, "Switch?");
		link = (UI.Popups.Presenters.PopupLinkAccountViewPresenter)UnityEngine.Object.FindObjectOfType(typeof(UI.Popups.Presenters.PopupLinkAccountViewPresenter));
		// In switch mode the Link button is hidden and only Switch is offered.
		Assert.False(link.LinkButton.gameObject.activeSelf);
		Tap(link.SwitchButton);

		// The switch removes locally saved keys but keeps the linked account.
		Assert.False(PlayerPrefs.HasKey("language"));
		Assert.False(PlayerPrefs.HasKey("LocalDataAvailable"));
		Assert.True(PlayerPrefs.HasKey("LinkedAccount"));
		GameObject prompt = GameObject.Find("PopupErrorView");
		Assert.Equal("Account switched", prompt.GetComponent<UI.Popups.Presenters.PopupErrorViewPresenter>().TitleLabel.text);
		var accept = prompt.GetComponent<UI.Popups.Presenters.PopupErrorViewPresenter>().AcceptButton;
		Assert.Equal("Restart", accept.ButtonLabel.text);
		// The probe is created before the tap so the quit message reaches it.
		var probe = new GameObject("QuitProbe").AddComponent<QuitProbe>();
		Tap(accept);
		Assert.True(probe.Quit);
	}

	[Fact]
	public void RateUsRecordsTheAnswerAndLoginShowsItsButtons()
	{
		BootLoaded();
		var answers = new List<bool>();
		GameEngine.Instance.EventManager.AddListener<GameEvents.RateUsEvent>(e => answers.Add(e.Rated));

		var rateUs = PopupRateUsViewController.Create();
		rateUs.ShowView();
		Wait(0.1f);
		Assert.Equal("Rate us", rateUs.PopupRateUsView.TitleLabel.text);
		Tap(rateUs.PopupRateUsView.RateUsButton);
		Assert.False(rateUs.IsShown);

		var skipped = PopupRateUsViewController.Create();
		skipped.ShowView();
		Tap(skipped.PopupRateUsView.SkipButton);
		Assert.Equal(new[] { true, false }, answers);
		// Shown again, it answers once a tap.
		rateUs.ShowView();
		Tap(rateUs.PopupRateUsView.RateUsButton);
		Assert.Equal(new[] { true, false, true }, answers);

		var login = PopupLoginViewController.Create();
		login.ShowView();
		var loginView = login.PopupLoginView;
		Assert.All(new[] { loginView.ConnectGuess, loginView.ConnectPlaystore, loginView.ConnectFacebook, loginView.ConnectAppstore },
			button => Assert.True(button.gameObject.activeInHierarchy));
	}
}
