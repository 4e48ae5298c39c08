using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static LogAssert;

// The match jobs, each driven from the start through the start program with an input script from
// tests/data (the menus with the mouse: QUICK GAME, MEDIUM, the first two teams, MEN, the first arena).
[Collection("Engine")]
public class ExampleMatchTests
{
	static string Run(string script, [CallerFilePath] string source = "")
	{
		EngineHost.ResetAll();
		string dir = Path.Combine(Path.GetTempPath(), "example-match-" + Guid.NewGuid().ToString("N"));
		StringWriter log = new StringWriter();
		string path = Path.Combine(Path.GetDirectoryName(source), "data", script);
		Assert.Equal(0, Example.Program.Run(new[] { path, "--frames", "30000", "--data", dir }, log));
		return log.ToString();
	}

	// One whole quick match, holding A: the jobs that need many points read the same run.
	static readonly Lazy<string> fullMatch = new Lazy<string>(() => Run("match.txt"));

	static MatchCollection Points(string log)
	{
		return Regex.Matches(log, @"match: point (TEAM_[AB]) \((in|out|net), (\d+) touches\), referee (\w+), crowd (\d+) cheer (\d+) protest, camera (\d+) deg off the ball, power bars (\d+)/(\d+); score (\d+)-(\d+)(; set 1 to (TEAM_[AB]) (\d+)-(\d+))?");
	}

	[Fact]
	public void QuickMatchIsPlayedToItsWinnerThenTheMenuComesBack()
	{
		string log = fullMatch.Value;

		int at = After(log, "scene \"JamaicaAndroid\" loaded", 0);
		at = After(log, "match: STATE_INTRO", at);
		at = After(log, "match: STATE_SERVE_GO", at);
		at = After(log, "match: STATE_GAME", at);
		MatchCollection points = Points(log);
		int a = 0, b = 0, rallies = 0;
		string reasons = "";
		foreach (Match p in points)
		{
			if (p.Groups[1].Value == "TEAM_A") a++; else b++;
			reasons += p.Groups[2].Value + " ";
			if (int.Parse(p.Groups[3].Value) >= 3) rallies++;
			if (!p.Groups[12].Success)
			{
				Assert.Equal(a + "-" + b, p.Groups[10].Value + "-" + p.Groups[11].Value);
			}
		}
		Assert.Contains("in ", reasons);
		Assert.Contains("out ", reasons);
		Assert.Contains("net ", reasons);
		Assert.True(rallies >= 3, log);
		// quick match: one set to 15, won by two
		Match last = points[points.Count - 1];
		Assert.True(last.Groups[12].Success, log);
		Assert.Equal(a + "-" + b, last.Groups[14].Value + "-" + last.Groups[15].Value);
		Assert.True(Math.Max(a, b) >= 15 && Math.Abs(a - b) >= 2, log);
		string winner = a > b ? "United States" : "Italy";
		at = After(log, "match: STATE_POINT_MATCH \"" + winner + " wins the match\"", at);
		at = After(log, "scene \"Menu\" loaded", at);
		After(log, "page MAIN", at);
		Assert.Equal(Menu.MenuPageId.MAIN, ManagerVolleyGame.instance().currentPage);
	}

	[Fact]
	public void TimedKeysAndGestureIconsMakeTheTouchesSucceedFillThePowerBarAndAFullBarGivesTheSuperAttack()
	{
		// each key pressed early as its icon comes up (D serve, A bump, S set): team A's touches
		// succeed and each early one adds to power bar A
		string log = Run("match_keys.txt");
		MatchCollection keys = Points(log);
		Assert.Equal("TEAM_A", keys[0].Groups[1].Value);
		Assert.True(int.Parse(keys[0].Groups[3].Value) > 1);
		Assert.Equal("1", keys[0].Groups[8].Value);
		Assert.True(int.Parse(keys[keys.Count - 2].Groups[8].Value) >= 3, log);
		// with the bar full, the set to member 0 far enough away brings up the super attack icon; Z plays it:
		// a sure point inside the court, and the bar is spent
		int at = After(log, "] screen", 0);
		Assert.Contains("Texture \"ATTACK_SUPER\"", log.Substring(at, log.IndexOf("\n[", at, StringComparison.Ordinal) - at));
		Match super = keys[keys.Count - 1];
		Assert.Equal("TEAM_A in 0", super.Groups[1].Value + " " + super.Groups[2].Value + " " + super.Groups[8].Value);

		// the serve icon clicked early instead
		MatchCollection icons = Points(Run("match_icons.txt"));
		Assert.Equal("TEAM_A", icons[0].Groups[1].Value);
		Assert.True(int.Parse(icons[0].Groups[3].Value) > 1);
		Assert.Equal("1", icons[0].Groups[8].Value);
	}

	[Fact]
	public void InGameMenuPausesResumesAndExitsAndEscapeSkipsTheIntroOrLeaves()
	{
		string log = Run("match_menu.txt");
		int at = After(log, "match: STATE_INTRO", 0);
		// Escape skipped the intro: the serve comes before the intro's 6 seconds are over
		Match skip = Regex.Match(log.Substring(at), @"\[(\d+)\] match: STATE_SERVE_READY\b");
		Match intro = Regex.Match(log, @"\[(\d+)\] match: STATE_INTRO");
		Assert.True(int.Parse(skip.Groups[1].Value) - int.Parse(intro.Groups[1].Value) < 150, log);
		at = After(log, "match: STATE_GAME", at);
		at = After(log, "match: paused", at);
		at = After(log, "match: resumed", at);
		at = After(log, "match: paused", at);
		at = After(log, "scene \"Menu\" loaded", at);
		After(log, "page MAIN", at);

		log = Run("match_escape.txt");
		at = After(log, "match: STATE_GAME", 0);
		at = After(log, "scene \"Menu\" loaded", at);
		After(log, "page MAIN", at);
	}

	[Fact]
	public void CourtChangesWhenTheScoreReachesItsPoints()
	{
		string log = fullMatch.Value;
		int at = After(log, "match: STATE_CHANGE_COURT \"CHANGE COURT\" team A on the side x > 0, lights LightSideB on", 0);
		// the point before it brought one team to 7
		MatchCollection points = Points(log.Substring(0, at));
		Match p = points[points.Count - 1];
		Assert.True(p.Groups[10].Value == "7" || p.Groups[11].Value == "7", p.Value);
		After(log, "match: STATE_CHANGE_COURT \"CHANGE COURT\" team A on the side x < 0, lights LightSideA on", at);
	}

	[Fact]
	public void CrowdRefereeAndCameraFollowEachPoint()
	{
		int cheers = 0, protests = 0;
		foreach (Match p in Points(fullMatch.Value))
		{
			string reason = p.Groups[2].Value;
			string referee = p.Groups[4].Value;
			if (reason == "net") Assert.Equal("RefereeNet", referee);
			if (reason == "out") Assert.Equal("RefereePointOut", referee);
			if (reason == "in") Assert.Equal(p.Groups[1].Value == "TEAM_A" ? "RefereePointTeamA" : "RefereePointTeamB", referee);
			// the two billboard spectators: each cheers or protests
			Assert.Equal(2, int.Parse(p.Groups[5].Value) + int.Parse(p.Groups[6].Value));
			cheers += int.Parse(p.Groups[5].Value);
			protests += int.Parse(p.Groups[6].Value);
			Assert.True(int.Parse(p.Groups[7].Value) <= 30, p.Value);
		}
		Assert.True(cheers > 0 && protests > 0);
	}
}
