using System;
using System.Collections.Generic;
using System.IO;
using DalteTor.Net.Patterns;
using UnityEngine;
using Xunit;
using static LogAssert;
using L = ManagerLanguages.eLocalizedStrings;

// The camera path, each job driven through the start program: the input script picks CAMERA on the
// input page, the tracking stand-in plays a hand-made pose file (30 lines a second, frames paced to
// the wall clock), and the hands point at the menu (screen 1024x768, camView over the whole screen).
[Collection("Engine")]
public class ExampleXtrTests
{
	const string PickCamera = "wait 10\nclick 512 538\n";

	static string Data(string name)
	{
		for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
		{
			string p = Path.Combine(d.FullName, name);
			if (File.Exists(p))
			{
				return p;
			}
		}
		throw new FileNotFoundException(name);
	}

	static string Run(string pose, string script, string camera = null)
	{
		EngineHost.ResetAll();
		Environment.SetEnvironmentVariable("DALTETOR_CAMERA", camera);
		string dir = Path.Combine(Path.GetTempPath(), "example-xtr-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string path = Path.Combine(dir, "input.txt");
		File.WriteAllText(path, PickCamera + script);
		StringWriter log = new StringWriter();
		try
		{
			Assert.Equal(0, Example.Program.Run(new[] { path, "--pose", Data(pose), "--data", Path.Combine(dir, "data") }, log));
		}
		finally
		{
			// the program closes: OnApplicationQuit stops and shuts down the engine for the next run
			Application.Quit();
			EngineHost.Step();
			Environment.SetEnvironmentVariable("DALTETOR_CAMERA", null);
		}
		return log.ToString();
	}

	static string Text(L id)
	{
		return ManagerLanguages.instance.L(id);
	}

	[Theory]
	[InlineData(null, null)]
	[InlineData("absent", L.L_XTR_INIT_NOT_FOUND)]
	[InlineData("busy", L.L_XTR_INIT_BUSY)]
	public void EngineStartsOrThePopupTellsWhy(string camera, L? error)
	{
		string log = Run("tests/data/pose_calibrate.txt", "wait 80\nscreen\nwait 100\n", camera);

		int at = After(log, "scene \"Menu_Xtr\" loaded", 0);
		// InitOk is cleared again when the program quits: the log tells whether Start succeeded
		Assert.Equal(error == null, log.Contains("GeneratorSingleton.Instance.Start() completed"));
		if (error == null)
		{
			After(log, "page MAIN", at);
			Assert.Equal("Tracking State: Tracked", ((TrackingStateUpdate)UnityEngine.Object.FindObjectOfType(typeof(TrackingStateUpdate))).guiTextComponent.text);
			return;
		}
		// the popup: the text for the failure with the exception's message in brackets
		string popup = (Text(error.Value) + " (").ToUpper();
		at = After(log, "screen", at);
		at = After(log, "\"" + popup, at);
		Assert.StartsWith(Text(error.Value) + " (", DaltetorGeneratorStateManager.InitErrorString);
		Assert.DoesNotContain("page MAIN", log.Substring(at));
	}

	[Fact]
	public void CalibrationPageAsksForThePoseUntilTheUserIsTracked()
	{
		string log = Run("tests/data/pose_calibrate.txt", "wait 60\nscreen\nwait 100\n");

		int at = After(log, "page CALIBRATION", 0);
		at = After(log, "\"STAY IN THE PSI POSE FOR A FEW SECONDS TO CALIBRATE\"", at);
		at = After(log, "screen", at);
		// while calibrating: the state name and the frame's warning (the user at the left edge)
		at = After(log, "\"Calibrating\"", at);
		at = After(log, "\"[x] Too Left\"", at);
		at = After(log, "\"CALIBRATING\"", at);
		at = After(log, "page MAIN", at);
		at = After(log, "\"Tracked\"", at);
		After(log, "\"[ ] Too Left\"", at);
		Assert.DoesNotContain("STAY IN THE PSI POSE", log.Substring(at));
	}

	// one run for the next two jobs: calibration, a quick match set up by pointing, then the match by poses
	static readonly Lazy<string> quickMatch = new Lazy<string>(() =>
	{
		Action<string> watch = name =>
		{
			if (name == "JamaicaAndroid")
			{
				new GameObject("GestureWatch").AddComponent<GestureWatch>();
			}
		};
		EngineHost.SceneLoaded += watch;
		try
		{
			return Run("example/pose.txt", "wait 45s\n");
		}
		finally
		{
			EngineHost.SceneLoaded -= watch;
		}
	});

	// after each frame's update in the match: the pose ManagerGesture compares with each open window during play
	// (InputManager.GetCurrentPose for team A), and team A's windows a pose matched in time, with the action they wait for
	class GestureWatch : MonoBehaviour
	{
		public static readonly HashSet<InputManager.GestureAction> Read = new HashSet<InputManager.GestureAction>();
		public static readonly HashSet<string> Matched = new HashSet<string>();

		void LateUpdate()
		{
			ManagerGesture g = ManagerGame.instance.managerGesture;
			if (ManagerGame.instance.stateCurrent == ManagerGame.GameState.STATE_GAME)
			{
				Read.Add(InputManager.GetCurrentPose(0));
			}
			foreach (ManagerGesture.GestureActions a in new[] { g.m_Underarm, g.m_Overhand, g.m_Block, g.m_Attack, g.m_Serve, g.m_AttackSuper })
			{
				ManagerGesture.GestureActions.GestureActionsState s = a.actionState1;
				if (s.matched && s.matchedTimer > 0f && s.timer <= a.timerMax)
				{
					Matched.Add(a.action + " " + s.gestureType + (s.success ? " success" : " failed"));
				}
			}
		}
	}

	[Fact]
	public void HandPointsAndHoldsStillToSetUpAQuickMatch()
	{
		string log = quickMatch.Value;

		int at = After(log, "page MAIN", 0);
		at = After(log, "page DIFFICULTY", at);
		at = After(log, "page SELECT_TEAM", at);
		at = After(log, "page SELECT_GENDER", at);
		at = After(log, "page SELECT_LEVEL", at);
		at = After(log, "page GAME_LOADING", at);
		After(log, "scene \"JamaicaAndroid\" loaded", at);
		ManagerVolleyGame g = ManagerVolleyGame.instance();
		Assert.Equal(ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH, g.levelMode);
		Assert.Equal(ManagerGame.GameplayDifficulty.EASY, g.levelDifficulty);
		Assert.Equal(0, g.chooseTeamA);
		Assert.Equal(1, g.chooseTeamB);
		Assert.True(g.isMale);

		// the T pose held for clickDelay (3 s) fires the page's exit-gesture item, EXIT on the main menu
		log = Run("tests/data/pose_exit.txt", "wait 10s\n");
		at = After(log, "page MAIN", 0);
		After(log, "Application.Quit: the program ends", at);
	}

	[Fact]
	public void PosesPlayTheMatchWarningsPauseLostTrackingResets()
	{
		// no key and no click in the match: example/pose.txt holds underarm, block, attack and super attack in turn
		string log = quickMatch.Value;
		int at = After(log, "scene \"JamaicaAndroid\" loaded", 0);
		at = After(log, "match: STATE_GAME", at);
		// the serve window waits for ATTACK, the D key's action: the attack pose matched it early, which fills power bar A
		Assert.Contains("SERVE ATTACK success", GestureWatch.Matched);
		After(log, "power bars 1/", at);
		// in play ManagerGesture reads each pose as the action its key gives: underarm A, block S, attack D, super attack Z
		Assert.Superset(new HashSet<InputManager.GestureAction> { InputManager.GestureAction.UNDERARM, InputManager.GestureAction.BLOCK,
			InputManager.GestureAction.ATTACK, InputManager.GestureAction.ATTACK_SUPER }, GestureWatch.Read);

		log = Run("tests/data/pose_warning.txt", "wait 5s\nscreen\n");
		at = After(log, "page MAIN", 0);
		at = After(log, "screen", at);
		After(log, "\"" + Text(L.L_XTR_WARNING_2).ToUpper() + "\"", at);
		Assert.True(InputManager.IsPaused());

		// lost for half a second: the engine is reset and the pose file plays again from calibration
		log = Run("tests/data/pose_lost.txt", "wait 4s\nscreen\n");
		at = After(log, "page MAIN", 0);
		at = After(log, "screen", at);
		After(log, "\"STAY IN THE PSI POSE FOR A FEW SECONDS TO CALIBRATE\"", at);
	}

	[Fact]
	public void RadarShowsTheCameraPicture()
	{
		Run("tests/data/pose_calibrate.txt", "wait 4s\n");

		// tracked on the main menu: the picture fills camView, the whole screen
		Assert.Contains(EngineHost.LastFrameDraws, d => d.Kind == "Texture" && d.Rect.Equals(new Rect(0, 0, 1024, 768)));
		Radar radar = (Radar)UnityEngine.Object.FindObjectOfType(typeof(Radar));
		Texture2D picture = (Texture2D)typeof(Radar).GetField("buffer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(radar);
		Color32[] pixels = picture.GetPixels32();
		Assert.Contains(pixels, p => !p.Equals(pixels[0]));
	}
}
