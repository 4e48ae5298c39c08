/*
 * Exercises the match and tournament rules through the game's own classes, with EngineHost
 * supplying frames, scene objects and the data path. Every test begins after EngineHost.ResetAll,
 * builds the scene objects a class looks up by name, and then drives it with EngineHost.Step
 * frames or direct calls, using reflection for private fields and methods the class does not
 * expose. The score tests share NewScore and Points, and the tournament and save tests share
 * NewTournament. The last two tests first run the program's quick match through Arena, then act on
 * the live ManagerGame it leaves behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The rules the match and the tournament rest on, through the game's own classes on the engine stand-in.
[Collection("Engine")]
public class GameRulesTests
{
	/// <summary>
	/// xUnit creates a new instance for every test, so each test starts after a ResetAll instead of
	/// on objects a previous test made.
	/// </summary>
	public GameRulesTests()
	{
		EngineHost.ResetAll();
	}

	// AddScore whistles through the referee and crowd sounds beside the ManagerGame object.
	static ManagerScore NewScore(int countSet)
	{
		// Both sound objects get an AudioSource and share the Level parent with ManagerGame, which
		// is the layout AddScore expects to find.
		GameObject level = new GameObject("Level");
		foreach (string name in new[] { "SfxFischio", "SfxPublic0" })
		{
			GameObject sfx = new GameObject(name);
			sfx.AddComponent<AudioSource>();
			sfx.transform.parent = level.transform;
		}
		GameObject manager = new GameObject("ManagerGame");
		manager.transform.parent = level.transform;
		// The static instance is assigned by hand, and each NewScore call replaces the one from an
		// earlier score in the same test.
		ManagerGame.instance = manager.AddComponent<ManagerGame>();
		ManagerScore score = new ManagerScore();
		// countSet is assigned before Reset, which prepares currentMatch for the first set; the
		// tests use 3 for a best of three and 1 for a single set to 15.
		score.countSet = countSet;
		score.Reset();
		return score;
	}

	// Scores points for one team; returns the last result and the points after which the court changed.
	static ManagerScore.ScoredResult Points(ManagerScore score, PlayerTeam team, int n, List<int> changes = null)
	{
		// UNKNOWN is returned only when n is 0, because then the loop never runs.
		ManagerScore.ScoredResult result = ManagerScore.ScoredResult.UNKNOWN;
		for (int i = 0; i < n; i++)
		{
			bool change = false;
			// AddScore sets change through the ref when the teams swap courts; it is cleared for
			// each point so one swap is not counted again on the next.
			result = score.AddScore(team, "point", ref change);
			if (change && changes != null)
			{
				// The scoring team's own total after the point is recorded, not the sum of both
				// scores.
				changes.Add(team == PlayerTeam.TEAM_A ? score.currentMatch.scoreTeamA : score.currentMatch.scoreTeamB);
			}
		}
		return result;
	}

	[Fact]
	public void SetGoesTo21ByTwoAndTheCourtChangesEverySeventhPointOfATeam()
	{
		// The list is expected to hold 7 after A's first seven points and 14 after B's fourteen,
		// and to gain nothing more while A reaches 20 and B catches up to 20:20.
		ManagerScore score = NewScore(3);
		List<int> changes = new List<int>();
		Assert.Equal(ManagerScore.ScoredResult.CONTINUE, Points(score, PlayerTeam.TEAM_A, 7, changes));
		Assert.Equal(new[] { 7 }, changes);
		Assert.Equal(ManagerScore.ScoredResult.CONTINUE, Points(score, PlayerTeam.TEAM_B, 14, changes));
		Assert.Equal(new[] { 7, 14 }, changes);
		Points(score, PlayerTeam.TEAM_A, 13, changes);
		Assert.Equal(ManagerScore.ScoredResult.CONTINUE, Points(score, PlayerTeam.TEAM_B, 6, changes));
		Assert.Equal(new[] { 7, 14 }, changes);
		// 20:20, then 21:20 is not enough
		Assert.Equal(ManagerScore.ScoredResult.CONTINUE, Points(score, PlayerTeam.TEAM_A, 1));
		// From 21:20, B needs three points: 21:21 ties, 21:22 leads by one, and only 21:23 is two
		// clear and ends the set.
		Assert.Equal(ManagerScore.ScoredResult.CONTINUE, Points(score, PlayerTeam.TEAM_B, 1));
		Assert.Equal(ManagerScore.ScoredResult.CONTINUE, Points(score, PlayerTeam.TEAM_B, 1));
		Assert.Equal(ManagerScore.ScoredResult.END_SET, Points(score, PlayerTeam.TEAM_B, 1));
		Assert.Equal(PlayerTeam.TEAM_B, score.matches[0].winner);
		Assert.Equal(21, score.matches[0].scoreTeamA);
		Assert.Equal(23, score.matches[0].scoreTeamB);
		// After END_SET, currentMatch is a new set at 0:0 and the finished set stays in
		// matches[0].
		Assert.Equal(0, score.currentMatch.scoreTeamA + score.currentMatch.scoreTeamB);
	}

	[Fact]
	public void MatchOfThreeSetsEndsAt2To0OrInALastSetTo15()
	{
		// With three sets, 21 straight points give END_SET, and the next 21 give END_MATCH without
		// a third set.
		ManagerScore straight = NewScore(3);
		Assert.Equal(ManagerScore.ScoredResult.END_SET, Points(straight, PlayerTeam.TEAM_A, 21));
		Assert.Equal(ManagerScore.ScoredResult.END_MATCH, Points(straight, PlayerTeam.TEAM_A, 21));
		Assert.Equal(PlayerTeam.TEAM_A, straight.GetWinner());

		ManagerScore full = NewScore(3);
		Assert.Equal(ManagerScore.ScoredResult.END_SET, Points(full, PlayerTeam.TEAM_A, 21));
		Assert.Equal(ManagerScore.ScoredResult.END_SET, Points(full, PlayerTeam.TEAM_B, 21));
		// At one set each, the match is undecided, so GetWinner reports TEAM_NONE.
		Assert.Equal(PlayerTeam.TEAM_NONE, full.GetWinner());
		// the last set: court changes every fifth point, won at 15
		List<int> changes = new List<int>();
		Assert.Equal(ManagerScore.ScoredResult.CONTINUE, Points(full, PlayerTeam.TEAM_B, 14, changes));
		// B's fourteen points pass 5 and 10, its fifth and tenth points, and the fifteenth wins
		// the deciding set 15:0.
		Assert.Equal(new[] { 5, 10 }, changes);
		Assert.Equal(ManagerScore.ScoredResult.END_MATCH, Points(full, PlayerTeam.TEAM_B, 1));
		Assert.Equal(PlayerTeam.TEAM_B, full.GetWinner());
		// All three sets are kept in matches, including the deciding one.
		Assert.Equal(3, full.matches.Count);
	}

	[Fact]
	public void MatchOfOneSetEndsWithTheSetAt15()
	{
		// A one-set match is played like a deciding set: B's fifteenth point returns END_MATCH
		// directly, with no END_SET before it.
		ManagerScore score = NewScore(1);
		Assert.Equal(ManagerScore.ScoredResult.CONTINUE, Points(score, PlayerTeam.TEAM_B, 14));
		Assert.Equal(ManagerScore.ScoredResult.END_MATCH, Points(score, PlayerTeam.TEAM_B, 1));
		Assert.Equal(PlayerTeam.TEAM_B, score.GetWinner());
	}

	[Fact]
	public void AnInvalidBallIsOutOfTheGame()
	{
		Ball ball = new GameObject("Ball").AddComponent<Ball>();
		// SetServePosition puts the ball in play and SetInvalidBall takes it out again.
		ball.SetServePosition(Vector3.zero, false);
		Assert.True(ball.IsInGame());
		ball.SetInvalidBall();
		Assert.False(ball.IsInGame());
	}

	[Fact]
	public void PauseCountdownDigitsFadeWithoutVanishing()
	{
		GameObject go = new GameObject("Pause");
		// The four button children, each with a GUITexture, exist before GUI_Pause is added, so
		// they are already in place when the first Step runs.
		foreach (string name in new[] { "ExitOff", "ExitOn", "ResumeOff", "ResumeOn" })
		{
			GameObject child = new GameObject(name);
			child.AddComponent<GUITexture>();
			child.transform.parent = go.transform;
		}
		GUI_Pause pause = go.AddComponent<GUI_Pause>();
		pause.useImmediateClick = true;
		EngineHost.Step();
		// The first call pauses, and thirty frames give the pause screen time to settle before the
		// second call resumes.
		pause.updateStatus(true, false);
		for (int i = 0; i < 30; i++)
		{
			EngineHost.Step();
		}
		// resume: the buttons fade out, then 3, 2, 1
		pause.updateStatus(false, true);
		// status and style are private and are read by reflection; status is compared through
		// ToString, so the test does not need its type.
		FieldInfo status = typeof(GUI_Pause).GetField("status", BindingFlags.NonPublic | BindingFlags.Instance);
		FieldInfo style = typeof(GUI_Pause).GetField("style", BindingFlags.NonPublic | BindingFlags.Instance);
		int countdown = 0;
		for (int i = 0; i < 250; i++)
		{
			EngineHost.Step();
			if (status.GetValue(pause).ToString() == "COUNTDOWN")
			{
				countdown++;
				// On each countdown frame, the text alpha must stay between 0.2 and 1, so the
				// digits fade but never reach zero.
				Assert.InRange(((GUIStyle)style.GetValue(pause)).normal.textColor.a, 0.2f, 1f);
			}
		}
		// The countdown is expected to fill 145 to 155 of the 250 stepped frames, and restarted
		// must show that the resume finished.
		Assert.InRange(countdown, 145, 155);
		Assert.True(pause.restarted);
	}

	[Fact]
	public void EachSpectatorShowsOneOfItsGlassesWhateverItsHairCount()
	{
		List<Pubblico> crowd = new List<Pubblico>();
		for (int i = 0; i < 10; i++)
		{
			GameObject go = new GameObject("Pubblico" + i);
			go.AddComponent<Animation>();
			Pubblico p = go.AddComponent<Pubblico>();
			// Every public GameObject field gets its own object with a Renderer, so Start finds a
			// renderer on any part it touches; the three lists are set next.
			foreach (FieldInfo f in typeof(Pubblico).GetFields())
			{
				if (f.FieldType == typeof(GameObject))
				{
					f.SetValue(p, Renderable());
				}
			}
			// Three hair pieces against a single pair of glasses; the test expects glasses[0]
			// enabled, whichever hair Start shows.
			p.hair = new List<GameObject> { Renderable(), Renderable(), Renderable() };
			p.glasses = new List<GameObject> { Renderable() };
			p.skin = new List<Texture> { new Texture2D(1, 1) };
			// Start is non-public and is called by reflection instead of waiting for a frame to
			// run it.
			typeof(Pubblico).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p, null);
			Assert.True(p.glasses[0].renderer.enabled);
		}
	}

	/// <summary>
	/// Builds an object carrying a Renderer, whose enabled flag the crowd test reads.
	/// </summary>
	static GameObject Renderable()
	{
		GameObject go = new GameObject("Part");
		go.AddComponent<Renderer>();
		return go;
	}

	[Fact]
	public void TheSensorObjectTurnsItsChildrenOffAndOnWithTheInputType()
	{
		// The static exist flag is cleared before the component is added, because static fields
		// outlive the objects a previous test made.
		typeof(AutoKill).GetField("exist", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		GameObject go = new GameObject("Sensor");
		GameObject child = new GameObject("Context");
		child.transform.parent = go.transform;
		go.AddComponent<AutoKill>();
		// no input manager: mouse and keyboard
		EngineHost.Step();
		// With no input manager present, the Context child is switched off.
		Assert.False(child.activeInHierarchy);

		GameObject inputObject = new GameObject("InputManager");
		// The input object is inactive, so Unity runs none of its start-up methods; the input type
		// and the static instance are set by reflection instead.
		inputObject.SetActive(false);
		InputManager input = inputObject.AddComponent<InputManager>();
		typeof(InputManager).GetField("CurrentInput", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(input, InputManager.InputType.Primesense);
		FieldInfo instance = typeof(InputManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
		instance.SetValue(null, input);
		EngineHost.Step();
		// The static instance is cleared right after the step, so later tests see no input
		// manager, while the child stays on.
		instance.SetValue(null, null);
		Assert.True(child.activeInHierarchy);
	}

	[Fact]
	public void BallFliesThroughItsThreePointsAndLandsBeyondTheLast()
	{
		// from (1, 1, 1) over (4, 4, 5) to (7, 1, 9): 10 m along the direction (0.6, 0, 0.8)
		BallPhysic physic = new BallPhysic();
		physic.PassPoints(new Vector3(1f, 1f, 1f), new Vector3(4f, 4f, 5f), new Vector3(7f, 1f, 9f), 10f);
		// stepMidDistance is the horizontal distance to the middle point, 5 of the 10 metres.
		Assert.Equal(5f, physic.stepMidDistance, 3);
		Assert.Equal(10f, physic.stepDistance, 3);
		// y = 1 + 1.2 d - 0.12 d^2 meets the ground at d = 5 + sqrt(25 + 25/3)
		float land = 5f + Mathf.Sqrt(25f + 25f / 3f);
		// Continuing the parabola to y = 0 gives d of about 10.77 m, so the landing x is about
		// 7.46 and z about 9.62, beyond (7, 9).
		Assert.Equal(1f + 0.6f * land, physic.vHitGround.x, 2);
		Assert.Equal(1f + 0.8f * land, physic.vHitGround.z, 2);

		Vector3 v = Vector3.zero;
		float top = 0f;
		Vector3 atTop = Vector3.zero;
		int steps = 0;
		// Each Step moves v further along the arc, and the loop ends once GetStep reaches the full
		// stepDistance.
		while (physic.GetStep() < physic.stepDistance)
		{
			physic.Step(ref v);
			steps++;
			// every point lies on the line from the start along the direction
			Assert.Equal((v.x - 1f) * 0.8f, (v.z - 1f) * 0.6f, 3);
			if (v.y > top)
			{
				top = v.y;
				atTop = v;
			}
		}
		// The highest sample is at about y 4 and x 4, the middle point, and the last sample is
		// back at about y 1, the height of the end point.
		Assert.Equal(4f, top, 1);
		Assert.Equal(4f, atTop.x, 0);
		Assert.Equal(1f, v.y, 0);
		// More than ten steps are needed, and the ground time must not come before the hit time by
		// more than a millisecond.
		Assert.True(steps > 10 && physic.fhitGroundTime > physic.fhitTime - 0.001f);
	}

	/// <summary>
	/// The squads asset and flags path are assigned before the first Step, because that step reads
	/// them; the result must be the registered singleton.
	/// </summary>
	static ManagerTournament NewTournament()
	{
		ManagerTournament tournament = new GameObject("ManagerTournament").AddComponent<ManagerTournament>();
		tournament.m_SquadDesc = (TextAsset)Resources.Load("Tournament/squads", typeof(TextAsset));
		tournament.m_FlagsPath = "Flags/";
		EngineHost.Step();	// Awake reads the squads, Start sets the first stage
		Assert.Same(tournament, ManagerTournament.singleton);
		return tournament;
	}

	[Fact]
	public void TournamentRunsSixteenTeamsThroughStages8421WithThePlayersMatch()
	{
		ManagerTournament tournament = NewTournament();
		// The squads asset holds 16 teams, indexed from 0, with Italy at index 1.
		Assert.Equal(16, tournament.m_Squads.Count);
		Assert.Equal("Italy", tournament.m_Squads[1].m_Name);

		// ResetTournament(5) makes squad 5 the player's; stage 8 pairs all 16 squads in 8 plays,
		// and m_PlayerTeam marks only the play with squad 5.
		tournament.ResetTournament(5);
		Assert.Equal(8, tournament.m_Plays.Count);
		HashSet<int> teams = new HashSet<int>();
		foreach (ManagerTournament.TournamentPlays p in tournament.m_Plays)
		{
			Assert.Equal(8, p.m_Stage);
			teams.Add(p.m_SquadIdA);
			teams.Add(p.m_SquadIdB);
			Assert.Equal(p.m_SquadIdA == 5 || p.m_SquadIdB == 5, p.m_PlayerTeam);
		}
		Assert.Equal(16, teams.Count);

		// Each PrepareNextMatches call builds the next stage, 4, then 2, then 1; before each call,
		// the next match puts squad 5 on side a.
		int[] stages = { 4, 2, 1 };
		for (int s = 0; s < stages.Length; s++)
		{
			int a = -1, b = -1;
			Assert.False(tournament.IsTournamentFinished());
			Assert.True(tournament.GetNextMatchToBePlayed(ref a, ref b));
			Assert.Equal(5, a);
			Assert.NotEqual(5, b);
			tournament.PrepareNextMatches();
			Assert.Equal(stages[s], tournament.m_Stage);
			List<ManagerTournament.TournamentPlays> round = tournament.m_Plays.FindAll(p => p.m_Stage == stages[s]);
			Assert.Equal(stages[s], round.Count);
		}
		// the final holds the player, who won each earlier match
		Assert.True(tournament.IsTournamentFinished());
		// 8 + 4 + 2 + 1 = 15 plays: earlier stages stay in m_Plays when new ones are added.
		Assert.Equal(15, tournament.m_Plays.Count);
		int fa = -1, fb = -1;
		Assert.True(tournament.GetNextMatchToBePlayed(ref fa, ref fb));
		Assert.Equal(5, fa);
	}

	[Fact]
	public void LanguagesLookUpByIdAndFallBackToEnglish()
	{
		ManagerLanguages languages = ManagerLanguages.instance;
		Assert.Equal("TOURNAMENT", languages.L(ManagerLanguages.eLocalizedStrings.L_TOURNAMENT));
		// no Italian text on that line: the English one
		Assert.Equal("TOURNAMENT", languages.L(ManagerLanguages.eLocalizedStrings.L_TOURNAMENT, ManagerLanguages.eLocalizedLanguages.LANG_ITALIAN));
		// L_Squad maps a squad index to its name: 1 gives Italy, as in the squads asset, and 15
		// gives the same text as L_TEAM_AUSTRALIA.
		Assert.Equal("Italy", languages.L_Squad(1));
		Assert.Equal(languages.L(ManagerLanguages.eLocalizedStrings.L_TEAM_AUSTRALIA), languages.L_Squad(15));
	}

	[Fact]
	public void SaveGameKeepsRecordAndTournamentAcrossARestart()
	{
		// A directory with a GUID in its name gives this run its own players.xml, and it is
		// deleted at the end.
		string dir = Path.Combine(Path.GetTempPath(), "players-" + Guid.NewGuid().ToString("N"));
		EngineHost.PersistentDataPath = dir;
		ManagerTournament tournament = NewTournament();
		tournament.ResetTournament(3);
		// One PrepareNextMatches call moves the tournament to stage 4, so there is progress to
		// save.
		tournament.PrepareNextMatches();

		PlayersDb.load();
		// The new directory has no save yet, so no player is selected.
		Assert.Null(PlayersDb.getCurPlayer());
		PlayersDb.setPlayer("player");
		PlayerData saved = PlayersDb.getCurPlayer();
		saved.difficulty = 2;
		saved.arcadeLevel = 1;
		saved.score = 1234;
		saved.unlocked[1] = true;
		// updateFromManager copies the tournament into the player data before save writes
		// players.xml.
		saved.updateFromManager();
		PlayersDb.save();
		Assert.True(File.Exists(Path.Combine(dir, "players.xml")));

		// a later start: a new process with no player selected and a fresh tournament
		typeof(PlayersDb).GetField("db", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new PlayersDb());
		EngineHost.ResetAll();
		EngineHost.PersistentDataPath = dir;
		tournament = NewTournament();
		PlayersDb.load();
		PlayerData loaded = PlayersDb.getCurPlayer();
		Assert.NotNull(loaded);
		// playerTeam 3 comes from the saved tournament and was not set on the player directly.
		Assert.Equal(new object[] { 2, 1, 1234, true, 3 }, new object[] { loaded.difficulty, loaded.arcadeLevel, loaded.score, loaded.unlocked[1], loaded.playerTeam });
		// updateToManager restores the tournament: stage 4, 8 + 4 = 12 plays, squad 3 as the
		// player, and an unplayed stage-4 match for the player.
		loaded.updateToManager();
		Assert.Equal(4, tournament.m_Stage);
		Assert.Equal(12, tournament.m_Plays.Count);
		Assert.True(tournament.m_Squads[3].m_PlayerTeam);
		int a = -1, b = -1;
		Assert.True(tournament.GetNextMatchToBePlayed(ref a, ref b));
		Assert.Equal(3, a);
		Assert.Equal(4, tournament.m_Plays.Find(p => p.m_PlayerTeam && p.m_Winner == PlayerTeam.TEAM_NONE).m_Stage);
		Directory.Delete(dir, true);
	}

	[Fact]
	public void MostInterestingTimeIsTheThirdTouchBeforeThePointAfterTheLastNetOrPoint()
	{
		ManagerGameEvents events = new ManagerGameEvents();
		// Recording at the fixed time step starts before any event, so each Save can store a
		// recorder position.
		EZReplayManager.setRecordingInterval(Time.fixedDeltaTime);
		EZReplayManager.record(true);
		// A point at index 2 and a net at index 4; only the pass at 5 and the block at 6 come
		// after the net.
		ManagerGameEvents.Events[] rally = {
			ManagerGameEvents.Events.PLAYER_PASS, ManagerGameEvents.Events.PLAYER_ATTACK, ManagerGameEvents.Events.POINT_TEAM_B,
			ManagerGameEvents.Events.PLAYER_PASS, ManagerGameEvents.Events.NET, ManagerGameEvents.Events.PLAYER_PASS,
			ManagerGameEvents.Events.PLAYER_BLOCK };
		for (int i = 0; i < rally.Length; i++)
		{
			EngineHost.Step();
			events.Save(rally[i], i);
		}
		int position = -1;
		float time = -1f;
		// only two touches since the net
		Assert.False(events.GetMostInterestingTime(ref position, ref time));
		EngineHost.Step();
		// The attack at 7 and the point at 8 give three touches after the net, at 5, 6 and 7; the
		// third touch back from the point is the pass saved at time 5.
		events.Save(ManagerGameEvents.Events.PLAYER_ATTACK, 7f);
		EngineHost.Step();
		events.Save(ManagerGameEvents.Events.POINT_TEAM_A, 8f);
		Assert.True(events.GetMostInterestingTime(ref position, ref time));
		Assert.Equal(5f, time);
		// The position is the one stored with event 5, and it is later than the net's because a
		// Step ran between the two saves.
		Assert.Equal(events.m_Events[5].m_iRecorderPosition, position);
		Assert.True(position > events.m_Events[4].m_iRecorderPosition);
		// Recording is stopped so it does not go on into the next test.
		EZReplayManager.stop();
	}

	// The quick match of tests/data/match.txt stopped in its intro: the arena stays loaded.
	static void Arena([CallerFilePath] string source = "")
	{
		string path = Path.Combine(Path.GetDirectoryName(source), "data", "match.txt");
		string dir = Path.Combine(Path.GetTempPath(), "arena-" + Guid.NewGuid().ToString("N"));
		Assert.Equal(0, Example.Program.Run(new[] { path, "--frames", "900", "--data", dir }, new StringWriter()));
	}

	[Fact]
	public void APointThatEndsASetGivesTheTeamsTheirWinAndLose()
	{
		Arena();
		ManagerGame game = ManagerGame.instance;
		// lastPointTeam is private and is set so STATE_POINT_SET has a team to credit; after one
		// frame, teams[1] holds the win, so TEAM_B is teams[1].
		typeof(ManagerGame).GetField("lastPointTeam", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, PlayerTeam.TEAM_B);
		game.stateNext = ManagerGame.GameState.STATE_POINT_SET;
		EngineHost.Step();
		Assert.Equal(TeamAI.TeamState.POINT_LOSE, game.managerAI.teams[0].stateNext);
		Assert.Equal(TeamAI.TeamState.POINT_WIN, game.managerAI.teams[1].stateNext);
	}

	[Fact]
	public void AnIdleBreakEndsWithItsClip()
	{
		Arena();
		// the match stands still; one idle player starts a break (its clip lasts 3 s)
		ManagerGame.instance.enabled = false;
		PlayerAI player = ManagerGame.instance.managerAI.teams[1].players[0];
		player.SetState(PlayerAI.PlayerState.IDLE);
		EngineHost.Step();
		FieldInfo waitForLongIdle = typeof(PlayerAI).GetField("waitForLongIdle", BindingFlags.NonPublic | BindingFlags.Instance);
		// The break flag is forced on as the clip starts; it must survive 140 frames and be
		// cleared by 170, once the clip has ended.
		waitForLongIdle.SetValue(player, true);
		player.SetMovementState(PlayerAI.MovementState.IDLE_LONG_1);
		for (int i = 0; i < 140; i++)
		{
			EngineHost.Step();
		}
		Assert.True((bool)waitForLongIdle.GetValue(player));
		for (int i = 0; i < 30; i++)
		{
			EngineHost.Step();
		}
		Assert.False((bool)waitForLongIdle.GetValue(player));
	}
}
