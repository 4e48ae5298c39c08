/*
 * The host's builder for the five arenas of the menu (one scene serves them all). It creates what
 * the match scripts look up: the match root with the serve-toss helpers and the whistle and crowd
 * sounds, the game object with its managers and inspector values, the ball, the four players and
 * their mesh template, the cameras, the referee, the crowd, the lights and the tagged colliders the
 * ball scores through. Art is a blank placeholder: textures are empty, clips carry a name and a length.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Register binds every arena name to the same Build, so all five arenas get identical objects;
	/// only the registered name differs.
	/// </summary>
	public static class ArenaScene
	{
		// ManagerMenu.LevelNames
		public static readonly string[] Names = { "JamaicaAndroid", "CubaAndroid", "EgyptAndroid", "SidneyAndroid", "Mosca_NightAndroid_2" };

		/// <summary>
		/// One child of the mesh template is built per entry, and all twelve share the same clip
		/// objects.
		/// </summary>
		static readonly string[] MeshVariants = {
			"Man_Black_Low_A", "Man_Black_Low_B", "Man_China_Low_A", "Man_China_Low_B", "Man_White_Low_A", "Man_White_Low_B",
			"Girl_Black_Low_A", "Girl_Black_Low_B", "Girl_China_Low_A", "Girl_China_Low_B", "Girl_White_Low_A", "Girl_White_Low_B"
		};

		public static void Register()
		{
			foreach(string name in Names) {
				EngineHost.RegisterScene(name, Build);
			}
		}

		/// <summary>
		/// PlayerClips runs once, so the four players and every mesh variant hold the same clip
		/// instances. Some steps depend on order. BuildBall creates BallShadow before
		/// managerGame.ballShadow looks it up by name with GameObject.Find. The players list is
		/// filled before Team reads it by index.
		/// </summary>
		static void Build()
		{
			Dictionary<string, AnimationClip> clips = PlayerClips();

			GameObject court = new GameObject("Court");
			Toss(court, "palla_Servizio", Clip("PallaServizio", 1.5f));
			Toss(court, "palla_Servizio_salto", Clip("PallaServizioSalto2", 2.6f));
			// Each sound is a child object named like its clip, holding an AudioSource whose clip
			// has that same name.
			Sound(court, "SfxFischio");
			Sound(court, "SfxPublic0");

			GameObject game = Child(court, "Game");
			// ManagerGUI starts before ManagerGame (Configure), ManagerGame before the players (intro positions)
			ManagerGUI managerGUI = game.AddComponent<ManagerGUI>();
			ManagerGame managerGame = game.AddComponent<ManagerGame>();
			ManagerGesture managerGesture = game.AddComponent<ManagerGesture>();
			game.AddComponent<ManagerGameDifficulty>();
			game.AddComponent<AudioSource>();
			Ball ball = BuildBall();
			// The dust object gets a Suicide with a 1 s lifeTime and is registered under
			// Arena/DustBig. The same object is passed to all four players.
			GameObject dust = new GameObject("DustBig");
			dust.AddComponent<Suicide>().lifeTime = 1f;
			Prefab("Arena/DustBig", dust);
			List<PlayerAI> players = new List<PlayerAI>();
			// Team A stands at negative x and team B at positive x, on either side of the net box
			// at x = 0. The teamSign passed to Team below matches: -1 for A, 1 for B.
			players.Add(Player("BeachPlayerA0", PlayerTeam.TEAM_A, 0, new Vector3(-2f, 0f, -2f), clips, dust));
			players.Add(Player("BeachPlayerA1", PlayerTeam.TEAM_A, 1, new Vector3(-6f, 0f, 2f), clips, dust));
			players.Add(Player("BeachPlayerB0", PlayerTeam.TEAM_B, 0, new Vector3(2f, 0f, 2f), clips, dust));
			players.Add(Player("BeachPlayerB1", PlayerTeam.TEAM_B, 1, new Vector3(6f, 0f, -2f), clips, dust));


			managerGame.ballSpeed = 6f;
			managerGame.doBlocks = true;
			managerGame.ball = ball;
			managerGame.ballShadow = GameObject.Find("BallShadow");
			managerGame.managerScore = new ManagerScore();
			// The two power bars differ only in x: 0.02 for team A and 0.92 for team B. Bar sets y
			// to 0.3 for both.
			managerGame.powerBarA = Bar(0.02f);
			managerGame.powerBarB = Bar(0.92f);
			managerGame.managerAI = new VolleyAI();
			// Team reads this list by index, so entries 0 and 1 must be team A and entries 2 and 3
			// team B, as the Add order above gives.
			managerGame.managerAI.players = players;
			managerGame.managerAI.teams = new List<TeamAI>();
			managerGame.managerAI.teams.Add(Team(PlayerTeam.TEAM_A, -1f, players[0], players[1]));
			managerGame.managerAI.teams.Add(Team(PlayerTeam.TEAM_B, 1f, players[2], players[3]));
			managerGame.playerMeshes = MeshTemplate(clips);
			managerGame.guiStyle = new GUIStyle();
			managerGame.menuStyle = new GUIStyle();
			managerGame.debugStyle = new GUIStyle();
			managerGame.inMenuButtonMenu = Tex("InGameMenuButton", 256, 96);
			managerGame.inMenuBackground = Tex("InGameMenuBackground", 512, 512);
			managerGame.indicatorP1 = Tex("IndicatorP1", 32, 32);
			managerGame.indicatorP2 = Tex("IndicatorP2", 32, 32);
			managerGame.musicWin = Audio("MusicWin");
			managerGame.musicLose = Audio("MusicLose");

			managerGUI.fade = Tex("Fade", 4, 4);
			managerGUI.scoreBackground = Tex("ScoreBackground", 256, 32);
			managerGUI.ballIcon = Tex("BallIcon", 32, 32);
			managerGUI.scoreFontSetWin = new GUIStyle();
			managerGUI.scoreFontSetCurrent = new GUIStyle();
			managerGUI.scoreFontToMatch = new GUIStyle();
			managerGUI.guiStyleVS = new GUIStyle();
			managerGUI.guiStyleVSSquad = new GUIStyle();
			managerGUI.scoresDeltaX = 100f;
			managerGUI.scoreDeltaX = 40f;
			managerGUI.flagOffsetX = 50f;
			managerGUI.flagScale = 1f;
			managerGUI.ballScale = 1f;

			// Serve alone gets a timerMax of 4; the other five gestures use 2.5. Every gesture
			// gets the same success table from Gesture.
			managerGesture.m_Underarm = Gesture(ManagerGesture.GestureAction.UNDERARM, 2.5f);
			managerGesture.m_Overhand = Gesture(ManagerGesture.GestureAction.OVERHAND, 2.5f);
			managerGesture.m_Block = Gesture(ManagerGesture.GestureAction.BLOCK, 2.5f);
			managerGesture.m_Attack = Gesture(ManagerGesture.GestureAction.ATTACK, 2.5f);
			managerGesture.m_Serve = Gesture(ManagerGesture.GestureAction.SERVE, 4f);
			managerGesture.m_AttackSuper = Gesture(ManagerGesture.GestureAction.ATTACK_SUPER, 2.5f);
			managerGesture.m_IconShowGap = false;
			managerGesture.m_IconScale = 1f;
			managerGesture.m_IconDX = 140f;
			managerGesture.m_BarTeamAX = 0.1f;
			managerGesture.m_BarTeamBX = 0.8f;
			managerGesture.m_BarY = 0.3f;
			// These two sources are separate child objects named SfxGestureA and SfxGestureB,
			// apart from the AudioSource added to the game object itself.
			managerGesture.m_sfxSourceTeamA = Sound(game, "SfxGestureA");
			managerGesture.m_sfxSourceTeamB = Sound(game, "SfxGestureB");
			managerGesture.m_sfxGestureOk = Audio("GestureOk");
			managerGesture.m_sfxGestureFail = Audio("GestureFail");
			managerGesture.m_TextStyle = new GUIStyle();
			managerGesture.m_guiP1Quad1 = Tex("P1Quad1", 128, 128);
			managerGesture.m_guiP1Quad2 = Tex("P1Quad2", 128, 128);
			managerGesture.m_guiP1Quad3 = Tex("P1Quad3", 128, 128);
			managerGesture.m_guiP1Quad4 = Tex("P1Quad4", 128, 128);
			managerGesture.m_guiP2Quad1 = Tex("P2Quad1", 128, 128);
			managerGesture.m_guiP2Quad2 = Tex("P2Quad2", 128, 128);
			managerGesture.m_guiP2Quad3 = Tex("P2Quad3", 128, 128);
			managerGesture.m_guiP2Quad4 = Tex("P2Quad4", 128, 128);

			Cameras();
			BuildReferee();
			Crowd();
			// The two lights stand symmetrically at x = -10 and x = 10, 12 up, each tagged for its
			// own side.
			Light("LightA", "LightSideA", new Vector3(-10f, 12f, 0f));
			Light("LightB", "LightSideB", new Vector3(10f, 12f, 0f));
			Colliders();
		}

		/// <summary>
		/// A null parent leaves the new object at the root of the scene.
		/// </summary>
		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			if(parent != null) {
				go.transform.parent = parent.transform;
			}
			return go;
		}

		static Texture2D Tex(string name, int width, int height)
		{
			Texture2D t = new Texture2D(width, height);
			t.name = name;
			return t;
		}

		static AudioClip Audio(string name)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			// Every audio clip reports a length of 1, whatever its name.
			c.length = 1f;
			return c;
		}

		static AnimationClip Clip(string name, float length)
		{
			AnimationClip c = new AnimationClip();
			c.name = name;
			c.length = length;
			return c;
		}

		/// <summary>
		/// Each clip is added under its own name. The first clip becomes the default clip, and an
		/// empty sequence leaves the clip null.
		/// </summary>
		static Animation Anim(GameObject go, IEnumerable<AnimationClip> clips)
		{
			Animation a = go.AddComponent<Animation>();
			foreach(AnimationClip c in clips) {
				if(a.clip == null) {
					a.clip = c;
				}
				a.AddClip(c, c.name);
			}
			return a;
		}

		static AudioSource Sound(GameObject parent, string name)
		{
			AudioSource s = Child(parent, name).AddComponent<AudioSource>();
			s.clip = Audio(name);
			return s;
		}

		/// <summary>
		/// Builds two clips named with the suffixes 1 and 2; for example, Sounds("BallWeak") gives
		/// BallWeak1 and BallWeak2.
		/// </summary>
		static RandomSound Sounds(string name)
		{
			RandomSound r = new RandomSound();
			r.soundsList = new List<AudioClip>();
			r.soundsList.Add(Audio(name + "1"));
			r.soundsList.Add(Audio(name + "2"));
			return r;
		}

		static GameObject Renderable(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<Renderer>();
			return go;
		}

		// The serve toss: in the arena the clip lifts the helper above the server it is parented to.
		static void Toss(GameObject court, string name, AnimationClip clip)
		{
			// The helper is created as a child of the court with its single clip; nothing here
			// parents it to a player.
			GameObject go = Child(court, name);
			Anim(go, new AnimationClip[] { clip });
			go.AddComponent<ServeToss>();
		}

		public class ServeToss : MonoBehaviour
		{
			/// <summary>
			/// Runs every frame. While the parent carries a PlayerAI, the helper is pinned at 2.5
			/// up and 0.4 forward in that player's local space. Under the court, or with no parent,
			/// it is left where it is.
			/// </summary>
			void Update()
			{
				if(transform.parent != null && transform.parent.GetComponent<PlayerAI>() != null) {
					transform.localPosition = new Vector3(0f, 2.5f, 0.4f);
				}
			}
		}

		static PowerBar Bar(float x)
		{
			PowerBar bar = new PowerBar();
			bar.barFill1 = Tex("BarFill1", 64, 256);
			bar.barFill2 = Tex("BarFill2", 64, 256);
			// Both bars share this percMaxValue of 3 and use the same two fill textures.
			bar.percMaxValue = 3f;
			bar.x = x;
			bar.y = 0.3f;
			bar.scale = 1f;
			return bar;
		}

		static TeamAI Team(PlayerTeam id, float sign, PlayerAI p0, PlayerAI p1)
		{
			// Each team holds exactly the two players given, in that order.
			TeamAI team = new TeamAI();
			team.teamId = id;
			team.teamSign = sign;
			team.players = new List<PlayerAI>();
			team.players.Add(p0);
			team.players.Add(p1);
			return team;
		}

		// A press in the first half of the gesture's time is a sure touch on easy (and fills the power bar), later ones fail more often.
		static ManagerGesture.GestureActions Gesture(ManagerGesture.GestureAction action, float timerMax)
		{
			ManagerGesture.GestureActions g = new ManagerGesture.GestureActions();
			g.action = action;
			g.timerMax = timerMax;
			// The icon path is the enum name after the prefix; for example, SERVE gives
			// Textures/Gestures/SERVE. A 128x128 texture named after the action is registered
			// under that path.
			g.icon = "Textures/Gestures/" + action;
			EngineHost.RegisterResource(g.icon, Tex(action.ToString(), 128, 128));
			g.successPercentages = new List<ManagerGesture.GestureActions.GestureSuccess>();
			// timePercentage rises from 25 to 100 across the four rows. The easy, medium and hard
			// chances fall from 100/100/95 in the first row to 75/55/40 in the last.
			g.successPercentages.Add(Success(25f, 100f, 100f, 95f));
			g.successPercentages.Add(Success(50f, 100f, 95f, 85f));
			g.successPercentages.Add(Success(75f, 90f, 75f, 60f));
			g.successPercentages.Add(Success(100f, 75f, 55f, 40f));
			// Each gesture gets two separate, fresh state objects.
			g.actionState1 = new ManagerGesture.GestureActions.GestureActionsState();
			g.actionState2 = new ManagerGesture.GestureActions.GestureActionsState();
			return g;
		}

		static ManagerGesture.GestureActions.GestureSuccess Success(float time, float easy, float medium, float hard)
		{
			ManagerGesture.GestureActions.GestureSuccess s = new ManagerGesture.GestureActions.GestureSuccess();
			s.timePercentage = time;
			s.successPercentageEasy = easy;
			s.successPercentageMedium = medium;
			s.successPercentageHard = hard;
			return s;
		}

		/// <summary>
		/// The ball starts at x = -8.1, on team A's side behind both of its players, with a
		/// collider radius of 0.125. Its shadow is a separate root object named BallShadow; this
		/// same object is the one Build finds by name.
		/// </summary>
		static Ball BuildBall()
		{
			GameObject go = new GameObject("Ball");
			go.tag = "Ball";
			go.transform.position = new Vector3(-8.1f, 1.1f, -3f);
			go.AddComponent<Renderer>();
			go.AddComponent<SphereCollider>().radius = 0.125f;
			go.AddComponent<AudioSource>();
			go.AddComponent<AudioReplay>().audioClips = new List<AudioClip>();
			Ball ball = go.AddComponent<Ball>();
			ball.bounciness = 0.5f;
			ball.ballSoundsWeak = Sounds("BallWeak");
			ball.ballSoundsStrong = Sounds("BallStrong");
			GameObject shadow = new GameObject("BallShadow");
			shadow.AddComponent<Renderer>();
			ball.ballShadow = shadow;
			return ball;
		}

		/// <summary>
		/// Each row holds a PlayerAI field name, a clip name and a length in seconds, written as
		/// text.
		/// </summary>
		static readonly string[,] ClipTable = {
			{ "animationIdle", "Idle", "2" }, { "animationIdleLong1", "IdleLong1", "3" }, { "animationIdleLong2", "IdleLong2", "3" },
			{ "animationIdleLong3", "IdleLong3", "3" }, { "animationForward", "Forward", "0.8" }, { "animationForwardRight", "ForwardRight", "0.8" },
			{ "animationRight", "Right", "0.8" }, { "animationBackwardRight", "BackwardRight", "0.8" }, { "animationBackward", "Backward", "0.8" },
			{ "animationBackwardLeft", "BackwardLeft", "0.8" }, { "animationLeft", "Left", "0.8" }, { "animationForwardLeft", "ForwardLeft", "0.8" },
			{ "animationStepLeft", "StepLeft", "0.6" }, { "animationStepRight", "StepRight", "0.6" }, { "animationService", "Service", "2" },
			{ "animationServiceSalto", "ServiceSalto", "3" }, { "animationServiceIdle", "ServiceIdle", "1" }, { "animationBagher", "Bagher", "1" },
			{ "animationBagherTake", "BagherTake", "1" }, { "animationAlzata", "Alzata", "1" }, { "animationAttacco", "Attacco", "1.2" },
			{ "animationTuffoFw", "TuffoFw", "1.5" }, { "animationTuffoSx", "TuffoSx", "1.5" }, { "animationTuffoDx", "TuffoDx", "1.5" },
			{ "animationMuro", "Muro", "1.2" }, { "animationSconfitta1", "Sconfitta1", "2" }, { "animationSconfitta2", "Sconfitta2", "2" },
			{ "animationVittoria1", "Vittoria1", "2" }, { "animationVittoria2", "Vittoria2", "2" }, { "animationSconfittaLoop1", "SconfittaLoop1", "2" },
			{ "animationSconfittaLoop2", "SconfittaLoop2", "2" }, { "animationVittoriaLoop1", "VittoriaLoop1", "2" }, { "animationVittoriaLoop2", "VittoriaLoop2", "2" }
		};

		static Dictionary<string, AnimationClip> PlayerClips()
		{
			Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
			for(int i = 0; i < ClipTable.GetLength(0); i++) {
				// Parsing with the invariant culture reads "0.8" as 0.8 under any locale. A
				// culture with a comma decimal separator would otherwise misread it.
				clips[ClipTable[i, 0]] = Clip(ClipTable[i, 1], float.Parse(ClipTable[i, 2], System.Globalization.CultureInfo.InvariantCulture));
			}
			return clips;
		}

		static PlayerAI Player(string name, PlayerTeam team, int member, Vector3 position, Dictionary<string, AnimationClip> clips, GameObject dust)
		{
			GameObject go = new GameObject(name);
			go.transform.position = position;
			// The Mesh child starts empty.
			Child(go, "Mesh");
			go.AddComponent<AudioSource>();
			go.AddComponent<AudioReplay>().audioClips = new List<AudioClip>();
			PlayerAI p = go.AddComponent<PlayerAI>();
			p.teamId = team;
			p.teamMember = member;
			p.debugInfo = false;
			foreach(KeyValuePair<string, AnimationClip> c in clips) {
				// GetField finds only public fields, and returns null for a name that has none, so
				// SetValue would then throw. Each name in the first column of ClipTable must
				// therefore be a public field of PlayerAI. All four players get the same clip
				// objects.
				typeof(PlayerAI).GetField(c.Key).SetValue(p, c.Value);
			}
			p.sfxHitBallManWeak = Sounds("ManWeak");
			p.sfxHitBallManStrong = Sounds("ManStrong");
			p.sfxHitBallFemaleWeak = Sounds("FemaleWeak");
			p.sfxHitBallFemaleStrong = Sounds("FemaleStrong");
			p.dustBig = dust;
			return p;
		}

		// The player mesh prefab: twelve variants, each with its clips and the bones the players look up.
		static GameObject MeshTemplate(Dictionary<string, AnimationClip> clips)
		{
			GameObject root = new GameObject("PlayerMeshes");
			foreach(string variant in MeshVariants) {
				GameObject v = Child(root, variant);
				Anim(v, clips.Values);
				GameObject hips = Child(v, "Volley_Hips");
				// The bones sit at fixed heights. Hips are 1 above the variant root, the spine
				// 1.3, and the neck 1.75. The hands are 0.9 up, 0.3 to each side and 0.3 forward.
				// The toe bases come to 1 - 1 = 0, at ground level.
				hips.transform.localPosition = new Vector3(0f, 1f, 0f);
				GameObject spine = Child(hips, "Volley_Spine");
				spine.transform.localPosition = new Vector3(0f, 0.3f, 0f);
				Child(spine, "Volley_Neck").transform.localPosition = new Vector3(0f, 0.45f, 0f);
				Child(spine, "Volley_LeftHand").transform.localPosition = new Vector3(-0.3f, -0.4f, 0.3f);
				Child(spine, "Volley_RightHand").transform.localPosition = new Vector3(0.3f, -0.4f, 0.3f);
				Child(hips, "Volley_LeftToeBase").transform.localPosition = new Vector3(-0.15f, -1f, 0.1f);
				Child(hips, "Volley_RightToeBase").transform.localPosition = new Vector3(0.15f, -1f, 0.1f);
				Renderable(v, "Body");
			}
			// The registered root is also the object ManagerGame receives as playerMeshes.
			return Prefab("Arena/PlayerMeshes", root);
		}

		// A prefab the scene's components instantiate: kept out of the scene.
		static GameObject Prefab(string path, GameObject go)
		{
			EngineHost.RegisterPrefab(path, go);
			return go;
		}

		static void Cameras()
		{
			GameObject rig = new GameObject("CameraRig");
			GameObject main = Child(rig, "MainCamera");
			main.tag = "MainCamera";
			// The main camera stands 15 behind the court on team A's side (x = -15) and 5.78 up.
			// The tracker keeps its field of view between 30 and 60.
			main.transform.localPosition = new Vector3(-15f, 5.78f, 0f);
			main.AddComponent<Camera>();
			CameraTracker tracker = main.AddComponent<CameraTracker>();
			tracker.smoothness = 2f;
			tracker.fovMin = 30f;
			tracker.fovMax = 60f;
			tracker.orbitingDelta = 10f;

			GameObject intro = new GameObject("IntroCameras");
			intro.tag = "IntroCamera";
			ManagerCameraIntro cameraIntro = intro.AddComponent<ManagerCameraIntro>();
			cameraIntro.cameras = new List<Camera>();
			// The camera list follows i, so IntroCamera0 comes first. Each intro camera has its
			// own 3.5 s clip.
			for(int i = 0; i < 2; i++) {
				GameObject cam = Child(intro, "IntroCamera" + i);
				cameraIntro.cameras.Add(cam.AddComponent<Camera>());
				Anim(cam, new AnimationClip[] { Clip("IntroCamera" + i, 3.5f) });
			}
		}

		static void BuildReferee()
		{
			GameObject go = new GameObject("Referee");
			go.tag = "Referee";
			// The referee stands on the net line (x = 0) at z = -5.5.
			go.transform.position = new Vector3(0f, 0f, -5.5f);
			Referee referee = go.AddComponent<Referee>();
			referee.idle = Clip("RefereeIdle", 2f);
			referee.pointTeamA = Clip("RefereePointTeamA", 1.5f);
			referee.pointTeamB = Clip("RefereePointTeamB", 1.5f);
			referee.net = Clip("RefereeNet", 1.5f);
			referee.pointOut = Clip("RefereePointOut", 1.5f);
			GameObject mesh = Child(go, "RefereeMesh");
			// The five clips are both referee fields and clips on the mesh's Animation. Idle comes
			// first, so it is the default clip.
			Anim(mesh, new AnimationClip[] { referee.idle, referee.pointTeamA, referee.pointTeamB, referee.net, referee.pointOut });
			// The neck sits two levels down, under RefereeMesh and then Spine.
			referee.neck = Child(Child(mesh, "Spine"), "Neck");
		}

		static void Crowd()
		{
			for(int i = 0; i < 3; i++) {
				GameObject go = new GameObject("Pubblico" + i);
				go.tag = "Pubblico";
				// The three figures stand at x = -4, 0 and 4, at z = 9.
				go.transform.position = new Vector3(-4f + i * 4f, 0f, 9f);
				Pubblico p = go.AddComponent<Pubblico>();
				// The stance is the enum value numbered i, so the three figures take values 0, 1
				// and 2.
				p.stance = (Pubblico.Stance)i;
				p.crossfadeTime = 0.3f;
				p.idle_base = Clip("idle_base", 2f);
				p.idle_base_to_esult = Clip("idle_base_to_esult", 1.5f);
				p.fianco_idle = Clip("fianco_idle", 2f);
				p.fianco_to_protesta1 = Clip("fianco_to_protesta1", 1.5f);
				p.fianco_to_protesta2 = Clip("fianco_to_protesta2", 1.5f);
				p.fianco_to_incrociate = Clip("fianco_to_incrociate", 1f);
				p.incrociate_to_fianco = Clip("incrociate_to_fianco", 1f);
				p.incrociate_idle = Clip("incrociate_idle", 2f);
				p.incrociate_to_applauso = Clip("incrociate_to_applauso", 1f);
				p.applauso_idle = Clip("applauso_idle", 2f);
				p.seduto_to_applauso = Clip("seduto_to_applauso", 1f);
				p.applauso_to_seduto = Clip("applauso_to_seduto", 1f);
				p.idle_seduto = Clip("idle_seduto", 2f);
				p.idle_seduto_panchina = Clip("idle_seduto_panchina", 2f);
				p.idle_mano_su = Clip("idle_mano_su", 2f);
				p.mano_su = Clip("mano_su", 1f);
				p.mano_giu = Clip("mano_giu", 1f);
				// idle_base is listed first, so it becomes each figure's default clip.
				Anim(go, new AnimationClip[] { p.idle_base, p.idle_base_to_esult, p.fianco_idle, p.fianco_to_protesta1, p.fianco_to_protesta2,
					p.fianco_to_incrociate, p.incrociate_to_fianco, p.incrociate_idle, p.incrociate_to_applauso, p.applauso_idle,
					p.seduto_to_applauso, p.applauso_to_seduto, p.idle_seduto, p.idle_seduto_panchina, p.idle_mano_su, p.mano_su, p.mano_giu });
				p.lowerBodySit1 = Renderable(go, "LowerBodySit1");
				p.lowerBodySit2 = Renderable(go, "LowerBodySit2");
				p.lowerBody1 = Renderable(go, "LowerBody1");
				p.lowerBody2 = Renderable(go, "LowerBody2");
				p.lowerBody3 = Renderable(go, "LowerBody3");
				p.upperBody1 = Renderable(go, "UpperBody1");
				p.upperBody2 = Renderable(go, "UpperBody2");
				p.hair = new List<GameObject> { Renderable(go, "Hair1"), Renderable(go, "Hair2") };
				p.glasses = new List<GameObject> { Renderable(go, "Glasses1"), Renderable(go, "Glasses2") };
				p.hat = Renderable(go, "Hat");
				p.facialHair1 = Renderable(go, "FacialHair1");
				p.facialHair2 = Renderable(go, "FacialHair2");
				p.skin = new List<Texture> { Tex("CrowdSkin1", 64, 64), Tex("CrowdSkin2", 64, 64) };
				NeckTracker neck = go.AddComponent<NeckTracker>();
				neck.neck = Child(Child(go, "Spine"), "Neck");
				// The neck tracker turns the figure's Spine/Neck child, with a yaw limit of 60.
				neck.limitYaw = 60f;
			}
			for(int i = 0; i < 2; i++) {
				GameObject go = new GameObject("PubblicoBillboard" + i);
				go.tag = "Pubblico";
				// The billboards stand at x = -6 and 6 on the opposite side (z = -9). They share
				// the Pubblico tag, so a lookup by that tag finds five objects.
				go.transform.position = new Vector3(-6f + i * 12f, 1f, -9f);
				go.AddComponent<Renderer>();
				go.AddComponent<PubblicoBillboard>();
			}
		}

		static void Light(string name, string tag, Vector3 position)
		{
			GameObject go = new GameObject(name);
			go.tag = tag;
			go.transform.position = position;
			go.AddComponent<Light>();
		}

		static void Box(string name, string tag, Vector3 center, Vector3 size)
		{
			GameObject go = new GameObject(name);
			go.tag = tag;
			go.transform.position = center;
			go.AddComponent<BoxCollider>().size = size;
		}

		// The sand (its top at y = 0), the net (top at 2.43 m) and the stands around the court.
		static void Colliders()
		{
			// The floor's top is at y = 0, and at 60 by 40 it reaches past every wall (x ±30, z
			// ±20).
			Box("Floor", "Floor", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 40f));
			// The net spans y 1.0 to 2.43 and z -4.5 to 4.5, and is 0.1 thick along x.
			Box("Net", "Net", new Vector3(0f, 1.715f, 0f), new Vector3(0.1f, 1.43f, 9f));
			// The north and south walls sit at z = ±12 and are 40 long and 3 high (y 0 to 3). The
			// east and west walls at x = ±16 cover z -12 to 12, closing the ring.
			Box("OutsideNorth", "Outside", new Vector3(0f, 1.5f, 12f), new Vector3(40f, 3f, 1f));
			Box("OutsideSouth", "Outside", new Vector3(0f, 1.5f, -12f), new Vector3(40f, 3f, 1f));
			Box("OutsideEast", "Outside", new Vector3(16f, 1.5f, 0f), new Vector3(1f, 3f, 24f));
			Box("OutsideWest", "Outside", new Vector3(-16f, 1.5f, 0f), new Vector3(1f, 3f, 24f));
		}
	}
}
