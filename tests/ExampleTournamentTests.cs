using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;
using static LogAssert;

// The tournament jobs, driven from the start through the start program with the input scripts of
// tests/data (the mouse, the first team, MEN; the matches won by answering each gesture icon shown with its
// key). One tournament is played in two runs on one save folder: the first match, then the rest continued.
[Collection("Engine")]
public class ExampleTournamentTests
{
	class Run
	{
		public string Log;
		public PlayerData Save;
		public ManagerVolleyGame Game;
		public ManagerTournament Tournament;
	}

	static Run Play(string script, string dir, int frames, [CallerFilePath] string source = "")
	{
		EngineHost.ResetAll();
		StringWriter log = new StringWriter();
		string path = Path.Combine(Path.GetDirectoryName(source), "data", script);
		Assert.Equal(0, Example.Program.Run(new[] { path, "--frames", frames.ToString(), "--data", dir }, log));
		Run run = new Run { Log = log.ToString(), Game = ManagerVolleyGame.instance(), Tournament = ManagerTournament.singleton };
		using (FileStream f = File.OpenRead(Path.Combine(dir, "players.xml")))
		{
			run.Save = ((PlayersDb)new XmlSerializer(typeof(PlayersDb)).Deserialize(f)).players.Single();
		}
		return run;
	}

	static string NewDir()
	{
		return Path.Combine(Path.GetTempPath(), "example-tournament-" + Guid.NewGuid().ToString("N"));
	}

	static readonly string saveDir = NewDir();
	static readonly Lazy<Run> first = new Lazy<Run>(() => Play("tournament_new.txt", saveDir, 400000));
	static readonly Lazy<Run> rest = new Lazy<Run>(() => { Assert.NotNull(first.Value); return Play("tournament_continue.txt", saveDir, 400000); });

	static ManagerTournament.TournamentPlays PlayersMatch(List<ManagerTournament.TournamentPlays> plays, int stage)
	{
		return plays.Single(p => p.m_Stage == stage && p.m_PlayerTeam);
	}

	static int Opponent(ManagerTournament.TournamentPlays p, int team)
	{
		Assert.True(p.m_SquadIdA == team || p.m_SquadIdB == team);
		return p.m_SquadIdA == team ? p.m_SquadIdB : p.m_SquadIdA;
	}

	[Fact]
	public void NewTournamentDrawsTheFirstRoundAndLoadsThePlayersMatch()
	{
		// the same input, stopped once the first match has loaded
		Run run = Play("tournament_new.txt", NewDir(), 600);
		int at = After(run.Log, "page NEW_OR_CONTINUE", 0);
		at = After(run.Log, "page SELECT_TEAM", at);
		at = After(run.Log, "page SELECT_GENDER", at);
		at = After(run.Log, "page GAME_LOADING", at);

		// eight first-round matches among the sixteen teams, the player's team in one of them
		List<ManagerTournament.TournamentPlays> plays = run.Tournament.m_Plays;
		Assert.Equal(8, run.Tournament.m_Stage);
		Assert.Equal(8, plays.Count);
		Assert.All(plays, p => Assert.Equal(8, p.m_Stage));
		Assert.Equal(Enumerable.Range(0, 16), plays.SelectMany(p => new[] { p.m_SquadIdA, p.m_SquadIdB }).OrderBy(i => i));
		int opponent = Opponent(PlayersMatch(plays, 8), 0);

		// that match loads: the first arena, easy, the player's team against its opponent, best of three sets
		ManagerVolleyGame g = run.Game;
		Assert.Equal(ManagerGame.GameplayMode.GAMEPLAY_ARCADE, g.levelMode);
		Assert.Equal("JamaicaAndroid", g.levelName);
		Assert.Equal(ManagerGame.GameplayDifficulty.EASY, g.levelDifficulty);
		Assert.Equal(0, g.chooseTeamA);
		Assert.Equal(opponent, g.chooseTeamB);
		Assert.True(g.isMale);
		at = After(run.Log, "log: EASY 0 " + opponent + " True", at);
		After(run.Log, "scene \"JamaicaAndroid\" loaded", at);
		Assert.Equal(3, ManagerGame.instance.managerScore.countSet);
		// and the drawn bracket is saved
		Assert.Equal(0, run.Save.playerTeam);
		Assert.Equal(8, run.Save.stage);
		Assert.Equal(8, run.Save.plays.Count);
	}

	[Fact]
	public void AfterAWonMatchTheTournamentPageShowsTheNextPairingAndTheStagesRun8421()
	{
		// the first match won: back in the menu on the tournament page, the next pairing drawn
		Run a = first.Value;
		int next = Opponent(PlayersMatch(a.Save.plays, 4), 0);
		int at = After(a.Log, "match: STATE_POINT_MATCH \"United States wins the match\"", 0);
		at = After(a.Log, "scene \"Menu\" loaded", at);
		at = After(a.Log, "page TOURNAMENT_PAGE", at);
		at = After(a.Log, "\"NEXT MATCH\"", at);
		at = After(a.Log, "\"United States\"", at);
		After(a.Log, "\"" + a.Tournament.m_Squads[next].m_Name + "\"", at);
		Assert.True(a.Game.wonLastTournamentMatch);
		Assert.Equal(Menu.MenuPageId.TOURNAMENT_PAGE, a.Game.currentPage);
		Assert.Equal(next, a.Game.chooseTeamB);

		// NEXT MATCH plays each next pairing: arena and difficulty by stage
		Run b = rest.Value;
		List<ManagerTournament.TournamentPlays> plays = b.Save.plays;
		string[] levels = { "MEDIUM", "CubaAndroid", "MEDIUM", "EgyptAndroid", "HARD", "Mosca_NightAndroid_2" };
		at = 0;
		for (int stage = 4, i = 0; stage >= 1; stage /= 2, i += 2)
		{
			int opponent = Opponent(PlayersMatch(plays, stage), 0);
			at = After(b.Log, "page TOURNAMENT_PAGE", at);
			at = After(b.Log, "\"" + b.Tournament.m_Squads[opponent].m_Name + "\"", at);
			at = After(b.Log, "log: " + levels[i] + " 0 " + opponent + " True", at);
			at = After(b.Log, "scene \"" + levels[i + 1] + "\" loaded", at);
			at = After(b.Log, "match: STATE_POINT_MATCH \"United States wins the match\"", at);
		}

		// the bracket: 8, 4, 2 and 1 matches, each stage between the winners of the one before
		for (int stage = 8; stage > 1; stage /= 2)
		{
			List<ManagerTournament.TournamentPlays> round = plays.Where(p => p.m_Stage == stage).ToList();
			Assert.Equal(stage, round.Count);
			IEnumerable<int> winners = round.Select(p => p.m_Winner == PlayerTeam.TEAM_A ? p.m_SquadIdA : p.m_SquadIdB);
			Assert.Equal(winners.OrderBy(i => i), plays.Where(p => p.m_Stage == stage / 2).SelectMany(p => new[] { p.m_SquadIdA, p.m_SquadIdB }).OrderBy(i => i));
		}
		Assert.Single(plays, p => p.m_Stage == 1);
		Assert.Equal(15, plays.Count);
	}

	[Fact]
	public void WinningTheFinalOrLosingAMatchEndsTheTournamentAndContinueIsDisabled()
	{
		Run b = rest.Value;
		int at = After(b.Log, "scene \"Mosca_NightAndroid_2\" loaded", 0);
		at = After(b.Log, "match: STATE_POINT_MATCH \"United States wins the match\"", at);
		at = After(b.Log, "page TOURNAMENT_WIN", at);
		at = After(b.Log, "\"YOU WON THE TOURNAMENT\"", at);
		at = After(b.Log, "page NEW_OR_CONTINUE", at);
		After(b.Log, "Label \"CONTINUE TOURNAMENT\"", at);
		Assert.Equal(-1, b.Save.playerTeam);
		Assert.False(b.Save.isArcade);

		Run lost = Play("tournament_lose.txt", NewDir(), 400000);
		at = After(lost.Log, "scene \"JamaicaAndroid\" loaded", 0);
		at = After(lost.Log, "match: STATE_POINT_MATCH \"", at);
		Assert.False(lost.Log.Substring(at).StartsWith("United States"));
		at = After(lost.Log, "page TOURNAMENT_LOSE", at);
		at = After(lost.Log, "\"YOU LOST THE TOURNAMENT\"", at);
		at = After(lost.Log, "page NEW_OR_CONTINUE", at);
		After(lost.Log, "Label \"CONTINUE TOURNAMENT\"", at);
		Assert.False(lost.Game.wonLastTournamentMatch);
		Assert.Equal(-1, lost.Save.playerTeam);
	}

	[Fact]
	public void TheSavedTournamentContinuesInANewRunAtTheSavedMatch()
	{
		// the first run saved the bracket after the won match
		Run a = first.Value;
		Assert.Equal(0, a.Save.playerTeam);
		Assert.Equal(4, a.Save.stage);
		Assert.True(a.Save.isArcade);
		int next = Opponent(PlayersMatch(a.Save.plays, 4), 0);
		Assert.Equal(PlayerTeam.TEAM_NONE, PlayersMatch(a.Save.plays, 4).m_Winner);

		// a new run on the same folder: CONTINUE is enabled and leads to that match
		Run b = rest.Value;
		int at = After(b.Log, "page NEW_OR_CONTINUE", 0);
		at = After(b.Log, "Texture \"button\" + \"CONTINUE TOURNAMENT\"", at);
		at = After(b.Log, "page TOURNAMENT_PAGE", at);
		at = After(b.Log, "\"United States\"", at);
		at = After(b.Log, "\"" + b.Tournament.m_Squads[next].m_Name + "\"", at);
		at = After(b.Log, "page GAME_LOADING", at);
		At(b.Log, at, "log: MEDIUM 0 " + next + " True");
	}

	// the next log line (of the engine) after a position is the given one
	static void At(string log, int at, string text)
	{
		int i = log.IndexOf("log: ", at, StringComparison.Ordinal);
		Assert.True(i >= 0 && string.CompareOrdinal(log, i, text, 0, text.Length) == 0, log.Substring(at, Math.Min(2000, log.Length - at)));
	}
}
