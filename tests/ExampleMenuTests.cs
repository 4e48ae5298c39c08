/*
 * Drives the start program through the menus with small input scripts and checks the resulting log
 * and game state. Each Run resets the shared engine state, writes the script to a fresh temporary
 * folder and returns the whole log. After then moves a position forward through the log, so each
 * expected scene, page or label must come after the one checked before it. Some tests also read
 * the game singleton to confirm the choices made.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static LogAssert;

// The menu jobs, each driven through the start program with an input script (screen 1024x768,
// buttons at the centres the log prints).
[Collection("Engine")]
public class ExampleMenuTests
{
	/// <summary>
	/// --data points inside the fresh folder, so no saved data carries over between runs; the test
	/// fails unless the program returns 0.
	/// </summary>
	static string Run(string script)
	{
		EngineHost.ResetAll();
		string dir = Path.Combine(Path.GetTempPath(), "example-menu-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string path = Path.Combine(dir, "input.txt");
		File.WriteAllText(path, script);
		StringWriter log = new StringWriter();
		Assert.Equal(0, Example.Program.Run(new[] { path, "--data", Path.Combine(dir, "data") }, log));
		return log.ToString();
	}

	[Fact]
	public void InputChoiceThenMouseOpensMainMenu()
	{
		string log = Run("wait 10\nclick 512 307\nwait 2s\n");

		int at = After(log, "scene \"InputSelect\" loaded", 0);
		at = After(log, "\"SELECT INPUT\"", at);
		// Both input labels are looked up from the same position, so they may appear in either
		// order after "SELECT INPUT".
		After(log, "\"MOUSE AND KEYBOARD\"", at);
		After(log, "\"CAMERA\"", at);
		at = After(log, "scene \"Menu\" loaded", at);
		at = After(log, "page MAIN", at);
		at = After(log, "\"TOURNAMENT\"", at);
		at = After(log, "\"QUICK GAME\"", at);
		at = After(log, "\"CREDITS\"", at);
		After(log, "\"EXIT\"", at);
	}

	[Fact]
	public void QuickMatchSetupLoadsTheChosenArena()
	{
		string log = Run(
			"wait 10\nclick 512 307\nwait 2s\n" +    // mouse
			"click 512 384\nwait 2s\n" +    // QUICK GAME
			"click 512 499\nwait 2s\n" +    // HARD
			"click 307 230\nwait 2s\n" +    // United States
			"screen\n" +
			"click 307 230\nwait 2s\n" +    // United States again: disabled
			"click 307 538\nwait 2s\n" +    // Poland
			"click 512 422\nwait 2s\n" +    // WOMEN
			"click 154 691\nwait 2s\n" +    // BACK
			"click 512 422\nwait 2s\n" +    // WOMEN
			"click 512 284\nwait 5s\n");    // CUBA

		int at = After(log, "page DIFFICULTY", 0);
		at = After(log, "page SELECT_TEAM", at);
		at = After(log, "\"SELECT YOUR TEAM\"", at);
		at = After(log, "screen", at);
		at = After(log, "\"SELECT THE OPPONENT\"", at);
		// BACK on the level page returns to the gender page, which is why SELECT_GENDER and
		// SELECT_LEVEL each appear twice.
		at = After(log, "page SELECT_GENDER", at);
		at = After(log, "page SELECT_LEVEL", at);
		at = After(log, "page SELECT_GENDER", at);
		at = After(log, "page SELECT_LEVEL", at);
		at = After(log, "page GAME_LOADING", at);
		at = After(log, "\"LOADING ", at);
		After(log, "scene \"CubaAndroid\" loaded", at);

		ManagerVolleyGame g = ManagerVolleyGame.instance();
		Assert.Equal(ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH, g.levelMode);
		Assert.Equal(ManagerGame.GameplayDifficulty.HARD, g.levelDifficulty);
		// The second click on United States did not change the pick, so team A stays 0 and team B
		// is Poland, the next click, at index 8.
		Assert.Equal(0, g.chooseTeamA);
		Assert.Equal(8, g.chooseTeamB);
		Assert.False(g.isMale);
		Assert.Equal("CubaAndroid", g.levelName);
		Assert.True(g.loadedFromMenu);
	}

	[Fact]
	public void CreditsRollBackToMainThenExitEndsTheProgram()
	{
		string log = Run("wait 10\nclick 512 307\nwait 2s\nclick 512 499\nwait 5s\nscreen\nwait 80s\nclick 512 614\nwait 2s\n");

		int at = After(log, "page CREDITS", 0);
		// The credits text is looked up after the screen dump that follows page CREDITS, so it
		// must be on screen at that moment.
		at = After(log, "\"Programmers:\"", After(log, "screen", at));
		at = After(log, "page MAIN", at);
		After(log, "Application.Quit", at);
		// EXIT quits the program before the input script runs out.
		Assert.DoesNotContain("end of the input script", log);
	}
}
