/*
 * Runs one beach-volley match as a two-field state machine. Callers set only stateNext. On the
 * next Update, ChangingState runs the entry work for that state, and the switch then applies its
 * timed logic. NotifyBallCollision turns net, floor and outside hits into ManagerScore.AddScore
 * results, which choose a point, set or match state and whether the court swaps. EZReplayManager
 * records each rally from the serve and can play it back after a point, following the ball with
 * the nearest replay camera. OnGUI draws state messages, the two PowerBar gauges and an in-game
 * pause menu. Other scripts reach this object through the static instance and paused fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DalteTor.Net.ExtremeMotion;
using UnityEngine;

//----------
public class ManagerGame : MonoBehaviour {
	/// <summary>
	/// Seconds before the serve when no intro camera was found; with one, the intro's own
	/// Finished() ends the intro instead.
	/// </summary>
	public const float INTRO_TIME = 6.0f;
	/// <summary>
	/// Seconds spent in STATE_POINT and STATE_POINT_SET; the GUI fade-out starts one second
	/// earlier, at 3.5.
	/// </summary>
	public const float POINT_WAIT_TIME = 4.5f;
	/// <summary>
	/// Seconds after the match ends before the Menu scene loads.
	/// </summary>
	public const float END_WAIT_TIME = 10.0f;
	/// <summary>
	/// Used twice: as the length of STATE_CHANGE_COURT, with the fade one second earlier, and as
	/// the wait in STATE_SERVE_READY_CAMERA before the serve goes.
	/// </summary>
	public const float CHANGE_COURT_WAIT_TIME = 3.0f;
	/// <summary>
	/// Copied into the ball every Update. Every animation speed set here is ballSpeed/6, so the
	/// default 1.0 plays animations at one sixth of normal speed.
	/// </summary>
	public float ballSpeed = 1.0f;
	/// <summary>
	/// trackDelay waits a third of this, 0.5 s, before the camera follows the ball after a serve.
	/// </summary>
	public const float SERVE_TIME = 1.5f;
	public const float SERVE_SALTO_TIME = 2.6f;
	public GUIStyle guiStyle;
	public GUIStyle menuStyle;
	public GUIStyle debugStyle;
	/// <summary>
	/// Index 0 or 1 into managerAI.teams, written only through SetServeTeam from the last point's
	/// winner.
	/// </summary>
	public int serveTeam;
	public enum GameState {
		STATE_NONE,
		STATE_INTRO,
		STATE_SERVE_READY,
		STATE_SERVE_READY_CAMERA,
		STATE_SERVE_GO,
		STATE_GAME,
		STATE_POINT,
		STATE_POINT_SET,
		STATE_POINT_MATCH,
		STATE_CHANGE_COURT,
		STATE_REPLAY,
	};
	/// <summary>
	/// stateCurrent lags stateNext by one Update. When ChangeState is called several times before
	/// that Update, only the last call takes effect.
	/// </summary>
	public GameState stateCurrent;
	public GameState stateNext;
	public enum GameplayDifficulty {
		EASY,
		MEDIUM,
		HARD,
	};
	public GameplayDifficulty levelDifficulty = GameplayDifficulty.EASY;
	public enum GameplayMode {
		GAMEPLAY_ARCADE,
		GAMEPLAY_QUICK_MATCH
	};
	public int squadIdTeamA;
	public int squadIdTeamB;
	public bool isMale;
	/// <summary>
	/// Overwritten by every NotifyBallCollision call and read once the point wait or replay ends,
	/// to choose a court change before the next serve.
	/// </summary>
	protected bool needToChangeCourt;
	public Ball ball;
	public GameObject ballShadow;
	public InteractiveCloth volleyNet;
	[HideInInspector]
	public int ballTouches;
	[HideInInspector]
	public int ballTouchesTotal;
	[HideInInspector]
	public PlayerAI ballTarget;
	public ManagerGameEvents managerEvents = new ManagerGameEvents();
	/// <summary>
	/// Winner of the latest point. It chooses the next server and which team plays the win or lose
	/// animation.
	/// </summary>
	protected PlayerTeam lastPointTeam = PlayerTeam.TEAM_NONE;
	[HideInInspector]
	public float timer;
	[HideInInspector]
	public float setTime;
	public PowerBar powerBarA;
	public PowerBar powerBarB;
	public VolleyAI managerAI;
	public ManagerScore managerScore;
	[HideInInspector]
	public ManagerGesture managerGesture;
	protected ManagerGUI managerGUI;
	protected ManagerTournament managerTournament;
	public GameObject playerMeshes;
	public Referee gameReferee;
	protected GameObject pallaServizio;
	protected GameObject pallaServizioSalto;
	public AudioClip musicWin;
	public AudioClip musicLose;
	[HideInInspector]
	public GameObject cameraMain;
	[HideInInspector]
	public GameObject ballReplay;
	[HideInInspector]
	public GameObject cameraReplay;
	[HideInInspector]
	public GameObject cameraReplayLast;
	public bool useReplayCameraInGame;
	protected ManagerCameraIntro cameraIntro;
	public bool debugMode;
	public bool verbose;
	public bool verboseCoverage;
	public bool doBlocks;
	public bool doReplay;
	private int fpsFrames;
	/// <summary>
	/// The first 10 frames of each measurement are ignored by UpdateReplayFrequency.
	/// </summary>
	private int fpsFramesSkip = 10;
	private float fpsAccum;
	private bool skipReplay;
	protected int court;
	/// <summary>
	/// -1 means no seed is stored; Reset fills it when debugMode is off.
	/// </summary>
	public int gameRandomSeed = -1;
	/// <summary>
	/// Assigned in Awake. The static Resume and ManagerScore.AddScore read through it, so they need
	/// this object alive.
	/// </summary>
	public static ManagerGame instance = null;
	private string gameSpeedString = "1.0";
	/// <summary>
	/// The requested pause, set by the in-game menu. Update compares it with the static paused and
	/// applies any difference through Pause.
	/// </summary>
	public bool gamePauseSet = false;
	public static bool paused = false;
	public Texture indicatorP1;
	public Texture indicatorP2;
	public Texture inMenuButtonMenu;
	public Texture inMenuBackground;
	protected bool inGameMenu;
	/// <summary>
	/// Rearmed on every Update outside playback, so each replay re-skins the recorded player copies
	/// once, on its first frame.
	/// </summary>
	private bool replayFirstFrame = true;
    public bool debugDisableGui;

    //-----------------------
    //---
	protected void ReplayFindBall() {
		// Looked up again when a replay starts and when it stops rather than cached, and the first
		// object found with the tag wins.
		ballReplay = GameObject.FindGameObjectWithTag("Ball");
	}
    //---
	protected void ReplayResetGameCamera() {
		// The replay camera is untagged before the main camera is re-tagged, so Camera.main, which
		// looks up the MainCamera tag, finds only the game camera afterward.
		if(cameraReplayLast != null) {
			cameraReplayLast.SetActive(false);
			cameraReplayLast.tag = "Untagged";
		}
		cameraMain.SetActive(true);
		cameraMain.tag = "MainCamera";
	}
    //---
	protected void ReplaySetBestCamera() {
		// Picks the child of Replay_Cameras nearest the ball. For example, with children 5 and 9
		// units away it picks the first. The previous camera is switched off first. If the same
		// one wins again it is simply reactivated, and ForceLook runs only when the camera
		// changes, so the view snaps only on a switch.
		if(ballReplay == null) {
			Debug.LogWarning("Can't find ball used for replay");
			return;
		}
		if(cameraReplay == null) {
			return;
		}
		// Starting from float.MaxValue lets the first child always become the candidate.
		float fBestCamDistance = float.MaxValue;
		Transform bestCameraTransform = null;
		if(cameraReplayLast != null) {
			cameraReplayLast.tag = "Untagged";
			cameraReplayLast.SetActive(false);	
		}
		Vector3 vBallPosition = ballReplay.transform.position;
		foreach(Transform cam in cameraReplay.transform) {  
       		float fDist = Vector3.Distance(vBallPosition,cam.position);
			if(fDist < fBestCamDistance) {
				fBestCamDistance = fDist;	
				bestCameraTransform = cam;
			}
		}
		cameraMain.SetActive(false);
		bool newCam = false;
		if(cameraReplayLast != bestCameraTransform.gameObject) {
			cameraReplayLast = bestCameraTransform.gameObject;
			cameraReplayLast.tag = "MainCamera";
			newCam = true;
		}
		cameraReplayLast.SetActive(true);
		// The tracked object is reassigned every frame, because ReplayFindBall may have found a
		// different object.
		cameraReplayLast.GetComponent<CameraTracker>().trackingObject = ballReplay;
		if(newCam) {
			cameraReplayLast.GetComponent<CameraTracker>().ForceLook();
		}
		cameraReplayLast.GetComponent<CameraTracker>().UpdateCamera();
	}
	/// <summary>
	/// The _serve flag asks for the close serve view. In MODE_VS the view belongs to the serving
	/// team, flipped when court is 1 because the teams have swapped ends: serveTeam 1 on court 1
	/// gives owner 0. Outside VS only a team-0 serve keeps the serve view; a team-1 serve falls
	/// back to the normal view. Without a serve, VS always uses owner 0.
	/// </summary>
	private void SetupCamera(bool _serve) {
		int cameraOwnerTeamId = 0;
		if(_serve) {
			if(managerGesture.m_Mode == ManagerGesture.GestureMode.MODE_VS) {
				cameraOwnerTeamId = serveTeam;
				if(court == 1) {
					cameraOwnerTeamId = 1 - cameraOwnerTeamId;
				}
			} else {
				if(serveTeam == 0) {
					// Manteniamo la serveTeam 0
					
				} else {
					_serve = false;
				}
			}
		}
		if(managerGesture.m_Mode == ManagerGesture.GestureMode.MODE_VS) {
			if(cameraOwnerTeamId == 0) {
				// The tracker target is the end-line position. The serve view then moves the
				// camera beside the court, yawed 90 degrees to look along +x. The lock and
				// tracking flags stay set until trackDelay releases them.
				Vector3 vCameraPosition = new Vector3(0.0f, 5.78f, -10.0f);
				Camera.main.GetComponent<CameraTracker>().SetTargetPosition(vCameraPosition);
				Camera.main.GetComponent<CameraTracker>().servePositionLock = _serve;
				Camera.main.GetComponent<CameraTracker>().tracking = !_serve;
				Camera.main.transform.parent.rotation = Quaternion.identity;
				if(_serve) {
					vCameraPosition = new Vector3(-12.0f, 2.0f, -3.0f);
					Camera.main.transform.rotation = Quaternion.Euler(new Vector3(12.0f, 90.0f, 0.0f));	
				} else {
					Camera.main.transform.rotation = Quaternion.Euler(new Vector3(12.0f, 0.0f, 0.0f));	
				}
				Camera.main.transform.position = vCameraPosition;
			}
			if(cameraOwnerTeamId == 1) {
				Vector3 vCameraPosition = new Vector3(0.0f, 5.78f, 10.0f);
				Camera.main.GetComponent<CameraTracker>().SetTargetPosition(vCameraPosition);
				Camera.main.GetComponent<CameraTracker>().servePositionLock = _serve;
				Camera.main.GetComponent<CameraTracker>().tracking = !_serve;
				Camera.main.transform.parent.rotation = Quaternion.identity;
				if(_serve) {
					vCameraPosition = new Vector3(12.0f, 2.0f, 3.0f);
					Camera.main.transform.rotation = Quaternion.Euler(new Vector3(12.0f, 270.0f, 0.0f));	
				} else {
					Camera.main.transform.rotation = Quaternion.Euler(new Vector3(12.0f, 180.0f, 0.0f));	
				}
				Camera.main.transform.position = vCameraPosition;
			}
		} else {
			// IN 1 vs AI BACK DRAW (DONE)
			if(court == 0) {
				Vector3 vCameraPosition = new Vector3(-15.0f, 5.78f, 0.0f);
				Camera.main.GetComponent<CameraTracker>().SetTargetPosition(vCameraPosition);
				Camera.main.GetComponent<CameraTracker>().servePositionLock = _serve;
				Camera.main.GetComponent<CameraTracker>().tracking = !_serve;
				if(_serve) {
					vCameraPosition = new Vector3(-12.0f, 2.0f, -3.0f);
				}
				Camera.main.transform.parent.rotation = Quaternion.identity;
				Camera.main.transform.rotation = Quaternion.Euler(new Vector3(12.0f, 90.0f, 0.0f));	
				Camera.main.transform.position = vCameraPosition;
			} 
			if(court == 1) {
				Vector3 vCameraPosition = new Vector3(15.0f, 5.78f, 0.0f);
				Camera.main.GetComponent<CameraTracker>().SetTargetPosition(vCameraPosition);
				Camera.main.GetComponent<CameraTracker>().servePositionLock = _serve;
				Camera.main.GetComponent<CameraTracker>().tracking = !_serve;
				if(_serve) {
					vCameraPosition = new Vector3(12.0f, 2.0f, 3.0f);
				}
				Camera.main.transform.parent.rotation = Quaternion.identity;
				Camera.main.transform.rotation = Quaternion.Euler(new Vector3(12.0f, 270.0f, 0.0f));	
				Camera.main.transform.position = vCameraPosition;
			}
		}
	}
    //---
	private void UpdateReplayFrequency() {
		// Time.deltaTime is already scaled, so timeScale/deltaTime is the real frame rate. For
		// example, 30 fps at timeScale 2 gives 2/(1/15) = 30.
		fpsFrames++;
		if(fpsFrames > fpsFramesSkip) {
			fpsAccum += Time.timeScale/Time.deltaTime;
		}
	}
    //---
	private void SetReplayFrequency() {
		// Averages the samples taken after the skipped frames into the recording interval. For
		// example, 40 frames at 30 fps leave 30 samples summing to 900, an average of 30 and an
		// interval of 0.033 s. The counters are cleared so each serve measures afresh.
		float fpsMoy = fpsAccum/(fpsFrames-fpsFramesSkip);
		EZReplayManager.setRecordingInterval(1.0f/fpsMoy);
		fpsFrames = 0;
		fpsAccum = 0;
	}
    //---
	public static void Pause(Animation anim) {
		// Freezes only the states that are playing, and only on active objects, by setting their
		// speed to 0.
		if(anim.gameObject.activeInHierarchy) {
			foreach (AnimationState state in anim) {
				if(anim.IsPlaying(state.clip.name)) {
					state.speed = 0.0f;
				}				
			}
		}
	}
    //---
	public static void Resume(Animation anim) {
		// Resumes at ballSpeed/6, the speed this class gives every player and serve animation,
		// rather than at any speed stored before the pause.
		if(anim.gameObject.activeInHierarchy) {
			float speed = instance.ballSpeed/6.0f;		
			foreach (AnimationState state in anim) {
				if(anim.IsPlaying(state.clip.name)) {
					state.speed = speed;
				}				
			}
		}
	}
    //---
	public void Pause(bool enable,bool wantPopup) {
		// Broadcasts OnPauseGame or OnResumeGame to every GameObject in the scene.
		// DontRequireReceiver lets objects without that method be skipped silently.
		paused = enable;
		UnityEngine.Object[] goa = FindObjectsOfType(typeof(GameObject));
		foreach(GameObject go in goa) {
			go.SendMessage(paused ? "OnPauseGame" : "OnResumeGame",SendMessageOptions.DontRequireReceiver);
		}		

	}
    //---
	public static string GetSkinName(int iTeam,int iIdx,bool _male) {
		// For example, male, team 3, idx 1 gives Textures/SquadMob/Male/Squad03_M_B. Callers pass
		// squad index + 1, and any idx other than 0 picks the B skin.
		return string.Format(
			"Textures/SquadMob/{0}/Squad{1:00}_{2}_{3}",
			_male ? "Male" : "Female",
			iTeam,
			_male ? "M" : "F",
			iIdx == 0 ? "A" : "B"
		);
	}
    //---
	private void PlayerCustomizeReplay(GameObject g,int i,string _type,string _szParams,bool _male) {
		// Re-skins a recorded player copy found by tag during a replay. The team comes from
		// managerAI.players[i], and i%2 picks the A or B skin, as in the live setup.
		int tid = 0;				
		if(managerAI.players[i].teamId == PlayerTeam.TEAM_A) tid = squadIdTeamA + 1;
		if(managerAI.players[i].teamId == PlayerTeam.TEAM_B) tid = squadIdTeamB + 1;
		string sname = ManagerGame.GetSkinName(tid,i%2,_male);
		Texture tex = (Texture)Resources.Load(sname);				
		PlayerCustomize pc = g.GetComponentInChildren<PlayerCustomize>();				
		if(pc != null) {					
			int j = 0;
			// Renderer.materials returns per-renderer instances whose names get " (Instance)"
			// appended, so the match is on the prefix. The found instance then replaces
			// m_BodyMaterial.
			for(j = 0; j < pc.m_Body.renderer.materials.Length; ++j) {
				if(pc.m_Body.renderer.materials[j].name.StartsWith(pc.m_BodyMaterial.name)) {
					pc.m_Body.renderer.materials[j].SetTexture("_MainTex",tex);
					pc.m_BodyMaterial = pc.m_Body.renderer.materials[j];
				}
			}
			pc.ConfigurePlayer(_szParams);
		}
	}
    //---
	private GameObject GetPlayerMesh() {		
		return UnityEngine.Object.Instantiate(playerMeshes) as GameObject;
	}
    //---
	private void PlayerCustomize(int i,string _type,string _szParams,bool _male) {
		// Builds player i's body. It clones playerMeshes under the player's first child and
		// registers the player for replay recording. All twelve mesh children are hidden, then
		// only the child named _type plus _Low_A (even i) or _Low_B (odd i) is shown. For example,
		// i=2 with Man_Black shows Man_Black_Low_A.
		GameObject g = GetPlayerMesh();
		g.transform.parent = managerAI.players[i].transform.GetChild(0);
		g.transform.localPosition = Vector3.zero;
		g.transform.localRotation = Quaternion.identity;
		EZReplayManager.mark4Recording(managerAI.players[i].gameObject);
		int m = (i%2);
		g.transform.GetChild(0).gameObject.SetActive(false);
		g.transform.GetChild(1).gameObject.SetActive(false);
		g.transform.GetChild(2).gameObject.SetActive(false);
		g.transform.GetChild(3).gameObject.SetActive(false);	
		g.transform.GetChild(4).gameObject.SetActive(false);
		g.transform.GetChild(5).gameObject.SetActive(false);
		g.transform.GetChild(6).gameObject.SetActive(false);
		g.transform.GetChild(7).gameObject.SetActive(false);
		g.transform.GetChild(8).gameObject.SetActive(false);
		g.transform.GetChild(9).gameObject.SetActive(false);
		g.transform.GetChild(10).gameObject.SetActive(false);
		g.transform.GetChild(11).gameObject.SetActive(false);
		if(m == 0) {
			_type += "_Low_A";
		}
		if(m == 1) {
			_type += "_Low_B";
		}
		g.transform.FindChild(_type).gameObject.SetActive(true);
		managerAI.players[i].SetMeshType(_type);
		managerAI.players[i].PlayerCreated(g.transform.FindChild(_type));
		int tid = 0;				
		if(managerAI.players[i].teamId == PlayerTeam.TEAM_A) tid = squadIdTeamA + 1;
		if(managerAI.players[i].teamId == PlayerTeam.TEAM_B) tid = squadIdTeamB + 1;
		string sname = ManagerGame.GetSkinName(tid,m,_male);
		Texture tex = (Texture)Resources.Load(sname);	
		// When a team has no B skin, the A skin of the same squad is loaded instead.
		if(tex == null) {
			sname = ManagerGame.GetSkinName(tid,0,_male);
			tex = (Texture)Resources.Load(sname);	
		}
		PlayerCustomize pc = g.GetComponentInChildren<PlayerCustomize>();				
		if(pc != null) {					
			int j = 0;
			for(j = 0; j < pc.m_Body.renderer.materials.Length; ++j) {
				if(pc.m_BodyMaterial != null) {
					if(pc.m_Body.renderer.materials[j].name.StartsWith(pc.m_BodyMaterial.name)) {
						pc.m_Body.renderer.materials[j].SetTexture("_MainTex",tex);
						pc.m_BodyMaterial = pc.m_Body.renderer.materials[j];
					}
				}
			}
			// When no material matched a stored body material, material 0 takes the skin and
			// becomes the body material.
			if(pc.m_BodyMaterial == null) {
				pc.m_Body.renderer.materials[0].SetTexture("_MainTex",tex);
				pc.m_BodyMaterial = pc.m_Body.renderer.materials[0];
			}
			pc.ConfigurePlayer(_szParams);
		}		
		// Player animations run at the same ballSpeed/6 that Resume restores.
		foreach (AnimationState state in g.transform.FindChild(_type).gameObject.animation) {
			state.speed = this.ballSpeed/6.0f;				
		}	
		BlobShadow bs = g.GetComponentInChildren<BlobShadow>();
		if(bs) {
			// The blob shadow follows the Volley_Spine bone of the chosen mesh.
			bs.track = PlayerAI.FindChildRecursive(g.transform.FindChild(_type),"Volley_Spine").gameObject;
		}
	}
    //---
	public static string GetMeshFromId(bool male,string id) {
		// Any id other than White, Black or Yellow falls back to the White mesh of that gender.
		if(male) {
			if(id == "White") return "Man_White";
			if(id == "Black") return "Man_Black";
			if(id == "Yellow") return "Man_China";
			return "Man_White";
		} else {
			if(id == "White") return "Girl_White";
			if(id == "Black") return "Girl_Black";
			if(id == "Yellow") return "Girl_China";
			return "Girl_White";
		}
	}
    //---
	private void PlayerCustomize() {
		// Players 0 and 1 come from team A's squad and 2 and 3 from team B's. Both genders use
		// mesh types 0 and 1; males take conf strings 0 and 1, females 2 and 3.
		bool bMale = isMale;
		if(bMale) {
			PlayerCustomize(0,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamA].m_MeshType0),ManagerTournament.singleton.m_Squads[squadIdTeamA].m_ConfString0,bMale);
			PlayerCustomize(1,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamA].m_MeshType1),ManagerTournament.singleton.m_Squads[squadIdTeamA].m_ConfString1,bMale);
			PlayerCustomize(2,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamB].m_MeshType0),ManagerTournament.singleton.m_Squads[squadIdTeamB].m_ConfString0,bMale);
			PlayerCustomize(3,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamB].m_MeshType1),ManagerTournament.singleton.m_Squads[squadIdTeamB].m_ConfString1,bMale);
		} else {
			PlayerCustomize(0,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamA].m_MeshType0),ManagerTournament.singleton.m_Squads[squadIdTeamA].m_ConfString2,bMale);
			PlayerCustomize(1,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamA].m_MeshType1),ManagerTournament.singleton.m_Squads[squadIdTeamA].m_ConfString3,bMale);
			PlayerCustomize(2,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamB].m_MeshType0),ManagerTournament.singleton.m_Squads[squadIdTeamB].m_ConfString2,bMale);
			PlayerCustomize(3,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamB].m_MeshType1),ManagerTournament.singleton.m_Squads[squadIdTeamB].m_ConfString3,bMale);
		}
	}
    //---
	private void PlayerShowAll(bool _bShow) {
		managerAI.players[0].Show(_bShow);
		managerAI.players[1].Show(_bShow);
		managerAI.players[2].Show(_bShow);
		managerAI.players[3].Show(_bShow);
	}
    //---
	private void Reset() {
		// In debugMode a stored seed is reused so a second game replays the first; otherwise the
		// current seed is recorded for that purpose. Setting stateCurrent to NONE and stateNext to
		// INTRO makes the next Update run the intro's entry work.
		if(debugMode) {
			// NOTE: On the second game we can restore the random seed to replay 
			// same game, this can be useful for debug
			if(gameRandomSeed != -1) {
                UnityEngine.Random.seed = gameRandomSeed;
			}		
		} else {
    	    gameRandomSeed = UnityEngine.Random.seed;
		}
		managerScore.Reset();
		// Stati
		stateCurrent = GameState.STATE_NONE;
		stateNext = GameState.STATE_INTRO;
		timer = 0;
		if(useReplayCameraInGame) {
			ReplayFindBall();		
		}
	}
    //---
	private void ChangeState(GameState _eState) {
		// Only records the request; ChangingState applies it at the start of the next Update.
		stateNext = _eState;	
		if(verbose) {
			Debug.Log("Change game state " + _eState);
		}
	}
    //---
	private void SetServeTeam(PlayerTeam _teamId) {
		// Any team other than TEAM_A, TEAM_NONE included, makes team 1 serve.
		if(_teamId == PlayerTeam.TEAM_A) serveTeam = 0; else serveTeam = 1;
	}
    //---
	public void ExitReplay() {
	  	PlayerShowAll(true);
	}
    //---
	public void SaveEvent(ManagerGameEvents.Events _event) {
		// Events are stamped with the rally clock, which GetMostInterestingTime later returns when
		// choosing a replay start.
		managerEvents.Save(_event,setTime);
	}
    //---
	private void SetupLights(string _szSideOld,string _szSideNew) {
		// Lights are found by tag: the old side's are all switched off and the new side's all
		// switched on.
		GameObject[] oldCourtLights = GameObject.FindGameObjectsWithTag(_szSideOld);
		foreach(GameObject light in oldCourtLights) {
			light.GetComponent<Light>().enabled = false;
		}
		GameObject[] newCourtLights = GameObject.FindGameObjectsWithTag(_szSideNew);
		foreach(GameObject light in newCourtLights) {
			light.GetComponent<Light>().enabled = true;
		}		
	}
	public void RefereeAudio(int id) {
		// The referee whistle source is a sibling named SfxFischio under this object's parent.
		this.gameObject.transform.parent.FindChild("SfxFischio").gameObject.GetComponent<AudioSource>().Play();
	}
    //---
	public void PublicAudio(int id) {
		this.gameObject.transform.parent.FindChild("SfxPublic0").gameObject.GetComponent<AudioSource>().Play();
	}
    //---
	private void Awake() {
        // Awake runs before Start, so the mode, teams and set count copied here are in place when
        // Start configures the players. A quick match plays one set, and any other mode plays
        // three. debugMode keeps the inspector values instead.
        instance = this;
		managerTournament = ManagerTournament.singleton;
		managerGesture = GetComponent<ManagerGesture>();
		managerGUI = GetComponent<ManagerGUI>();	
		if(!debugMode) {
			// Setup from tournament
			levelDifficulty = ManagerVolleyGame.instance().levelDifficulty;
			squadIdTeamA = ManagerVolleyGame.instance().chooseTeamA;
			squadIdTeamB = ManagerVolleyGame.instance().chooseTeamB;		
			managerGesture.m_Mode = ManagerVolleyGame.instance().playMode;
			isMale = ManagerVolleyGame.instance().isMale;
			if(ManagerVolleyGame.instance().levelMode == GameplayMode.GAMEPLAY_QUICK_MATCH) {
				managerScore.countSet = 1;
			} else {
				managerScore.countSet = 3;
			}
			Debug.Log(string.Empty + levelDifficulty + " " + squadIdTeamA + " " + squadIdTeamB + " " + isMale);	
		}
		GetComponent<ManagerGameDifficulty>().SetDifficulty(levelDifficulty);
	}
    //---
	private void CopyTransform(string a,string b) {
		// Moves object a to object b's pose; nothing happens if either name is missing.
		GameObject oldObj = GameObject.Find(a);
		GameObject newObj = GameObject.Find(b);
		if(oldObj != null && newObj != null) {
			oldObj.transform.position = newObj.transform.position;
			oldObj.transform.rotation = newObj.transform.rotation;
		}
	}
	//---
	private void Start() {
		// Replay flag
		doReplay = false;
		gameReferee = null;
		pallaServizio = this.gameObject.transform.parent.FindChild("palla_Servizio").gameObject;
		pallaServizioSalto = this.gameObject.transform.parent.FindChild("palla_Servizio_salto").gameObject;
		GameObject gameRefereeGO = GameObject.FindGameObjectWithTag("Referee");
		if(gameRefereeGO != null) { 
			gameReferee = gameRefereeGO.GetComponent<Referee>(); 
		}		
		cameraMain = GameObject.FindGameObjectWithTag("MainCamera");
		cameraReplay = GameObject.Find("Replay_Cameras");
		if(cameraReplay != null) {
			// Every replay camera starts switched off, so only the main camera renders during
			// play.
			foreach(Transform cam in cameraReplay.transform) {  
           		cam.gameObject.SetActive(false);
			}
		}
		GameObject cameraIntroGO = GameObject.FindGameObjectWithTag("IntroCamera");
		if(cameraIntroGO != null) cameraIntro = cameraIntroGO.GetComponent<ManagerCameraIntro>(); 
		// Team 0 is gesture-driven and team 1 AI, with one player needed. VS makes both teams
		// gesture-driven and needs two, COOP needs two, and AI mode drives both teams by AI and
		// needs none.
		int requiredPlayersNum = 1;
		// Set players
		managerAI.teams[0].useGestures = true;
		managerAI.teams[1].useGestures = false;
		if(managerGesture.m_Mode == ManagerGesture.GestureMode.MODE_VS) {
			managerAI.teams[1].useGestures = true;
			requiredPlayersNum = 2;
		}
		if(managerGesture.m_Mode == ManagerGesture.GestureMode.MODE_COOP) {	
			requiredPlayersNum = 2;
		}			
		if(managerGesture.m_Mode == ManagerGesture.GestureMode.MODE_AI) {	
			managerAI.teams[0].useGestures = false;
			requiredPlayersNum = 0;
		}
		// Set special orbital controller
		InputManager.SetRequiredPlayersNum(requiredPlayersNum);
		
		// Set court
		court = 0;
		SetupCamera(false);
		SetupLights("LightSideB","LightSideA");
		// Intro posizioni
		CopyTransform("BeachPlayerA0","IntroPlayerA0");
		CopyTransform("BeachPlayerA1","IntroPlayerA1");
		
		CopyTransform("BeachPlayerB0","IntroPlayerB0");
		CopyTransform("BeachPlayerB1","IntroPlayerB1");
		
		// Set up mesh
		PlayerCustomize();
		// Set up gui
		managerGUI.Configure();

		// Reset runs last so the state machine starts the intro only after cameras, lights, meshes
		// and GUI are set.
		Reset();
	}
    //---
	private void ChangeCourt() {
		// Flipping both teamSign values keeps NotifyBallCollision's floor test scoring the correct
		// team after the ends swap. Players stay hidden until the change-court wait ends.
		court = 1 - court;
		PlayerShowAll(false);
		managerAI.teams[0].teamSign = -managerAI.teams[0].teamSign;
		managerAI.teams[1].teamSign = -managerAI.teams[1].teamSign;

		managerAI.teams[0].players[0].ChangeCourt();
		managerAI.teams[0].players[1].ChangeCourt();
		managerAI.teams[1].players[0].ChangeCourt();
		managerAI.teams[1].players[1].ChangeCourt();
		
		if(court == 1) {
			SetupLights("LightSideA","LightSideB");
		} else {
			SetupLights("LightSideB","LightSideA");
		}
		SetupCamera(false);
	}
    //---
	private void ChangingState() {
		// Entry work runs once per state change. States without a block here, such as STATE_GAME,
		// only get the switch and the timer reset.
		if(stateNext == GameState.STATE_INTRO) {
			Camera.main.GetComponent<CameraTracker>().orbiting = true;		
			if(cameraIntro != null) {
				cameraIntro.StartIntro(cameraMain.camera);
			}
		}
		// The serve view is requested only when the serving team is gesture-driven, so an AI serve
		// keeps the normal view.
		if (stateNext == GameState.STATE_SERVE_READY_CAMERA) {
			// Show ball
			ball.renderer.enabled = true;
			if(ballShadow != null) ballShadow.renderer.enabled = true;
			Camera.main.GetComponent<CameraTracker>().orbiting = false;
			ball.SetServe();
			managerAI.teams[serveTeam].SetState(TeamAI.TeamState.SERVE_READY);
			managerAI.teams[1-serveTeam].SetState(TeamAI.TeamState.SERVE_WAIT);
			SetupCamera(managerAI.teams[serveTeam].useGestures);
			managerGUI.FadeIn();
		}
		if (stateNext == GameState.STATE_SERVE_GO) {
			this.RefereeAudio(0);
			managerAI.teams[serveTeam].SetState(TeamAI.TeamState.SERVE_GO);
			managerAI.teams[1-serveTeam].SetState(TeamAI.TeamState.SERVE_WAIT);
		}
		// Recording stops and playback starts from the beginning. If an interesting event was
		// found, playback seeks to it, and the ref call also moves setTime to that event's time.
		if (stateNext == GameState.STATE_REPLAY) {
			managerGUI.FadeIn();
			int recorderPosition = -1;
			bool result = managerEvents.GetMostInterestingTime(ref recorderPosition,ref setTime);
			EZReplayManager.stop();
			EZReplayManager.play(0,true,false,true);
			ReplayFindBall();
			if(result) {
				EZReplayManager.seek(recorderPosition);			
				if(verbose) {
					Debug.LogWarning("replay seek " + recorderPosition);
				}
			}
		}
		if (stateNext == GameState.STATE_CHANGE_COURT) {
			managerGUI.FadeIn();
			ChangeCourt();
		}
		// Any lastPointTeam other than TEAM_A plays as a team-B win.
		if (stateNext == GameState.STATE_POINT || stateNext == GameState.STATE_POINT_SET) {
			if(lastPointTeam == PlayerTeam.TEAM_A) {
				managerAI.teams[0].SetState(TeamAI.TeamState.POINT_WIN);
				managerAI.teams[1].SetState(TeamAI.TeamState.POINT_LOSE);
			} else {
				managerAI.teams[0].SetState(TeamAI.TeamState.POINT_LOSE);
				managerAI.teams[1].SetState(TeamAI.TeamState.POINT_WIN);
			}
		}
		if (stateNext == GameState.STATE_POINT_MATCH) {
			if(lastPointTeam == PlayerTeam.TEAM_A) {
				// The stored outcome picks the menu page that STATE_POINT_MATCH loads ten seconds
				// later.
				ManagerVolleyGame.instance().wonLastTournamentMatch = true;
				managerAI.teams[0].SetState(TeamAI.TeamState.MATCH_WIN);
				managerAI.teams[1].SetState(TeamAI.TeamState.MATCH_LOSE);
				audio.PlayOneShot(musicWin);
			} else {
				ManagerVolleyGame.instance().wonLastTournamentMatch = false;
				managerAI.teams[0].SetState(TeamAI.TeamState.MATCH_LOSE);
				managerAI.teams[1].SetState(TeamAI.TeamState.MATCH_WIN);
				audio.PlayOneShot(musicLose);
			}

		}
		
		stateCurrent = stateNext;
		timer = 0;
	}
	//---
	private void Update() {
		// Escape leaves to the main menu from any state but the intro; during the intro it only
		// skips the camera flight.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(stateCurrent != GameState.STATE_INTRO) {
				ManagerVolleyGame.instance().currentPage = Menu.MenuPageId.MAIN;
				Application.LoadLevel("Menu");
				return;
			} else {
				if(cameraIntro != null) {
					cameraIntro.SkipIntro();
				}
			}
		}
		ball.ballSpeed = ballSpeed;
		// Controllo pausa
		if(paused != gamePauseSet) {
			Pause(gamePauseSet,false);
		}
		if(paused) {
			return;
		}
		timer += Time.deltaTime;
		// During playback, the rest of Update, the state switch and managerAI.Update included, is
		// skipped; only the camera and setTime advance.
		if(EZReplayManager.getCurrentMode() == EZReplayManager.MODE_PLAYING) {
			if(replayFirstFrame) {
				GameObject g0 = GameObject.FindGameObjectWithTag("PlayerA0");
				GameObject g1 = GameObject.FindGameObjectWithTag("PlayerA1");
				GameObject g2 = GameObject.FindGameObjectWithTag("PlayerB0");
				GameObject g3 = GameObject.FindGameObjectWithTag("PlayerB1");
				bool bMale = isMale;
				if(bMale) {
					PlayerCustomizeReplay(g0,0,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamA].m_MeshType0),ManagerTournament.singleton.m_Squads[squadIdTeamA].m_ConfString0,bMale);
					PlayerCustomizeReplay(g1,1,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamA].m_MeshType1),ManagerTournament.singleton.m_Squads[squadIdTeamA].m_ConfString1,bMale);
					PlayerCustomizeReplay(g2,2,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamB].m_MeshType0),ManagerTournament.singleton.m_Squads[squadIdTeamB].m_ConfString0,bMale);
					PlayerCustomizeReplay(g3,3,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamB].m_MeshType1),ManagerTournament.singleton.m_Squads[squadIdTeamB].m_ConfString1,bMale);
				} else {
					PlayerCustomizeReplay(g0,0,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamA].m_MeshType0),ManagerTournament.singleton.m_Squads[squadIdTeamA].m_ConfString2,bMale);
					PlayerCustomizeReplay(g1,1,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamA].m_MeshType1),ManagerTournament.singleton.m_Squads[squadIdTeamA].m_ConfString3,bMale);
					PlayerCustomizeReplay(g2,2,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamB].m_MeshType0),ManagerTournament.singleton.m_Squads[squadIdTeamB].m_ConfString2,bMale);
					PlayerCustomizeReplay(g3,3,GetMeshFromId(bMale,ManagerTournament.singleton.m_Squads[squadIdTeamB].m_MeshType1),ManagerTournament.singleton.m_Squads[squadIdTeamB].m_ConfString3,bMale);			
				}
				replayFirstFrame = false;
			}
			ReplaySetBestCamera();
			setTime += Time.deltaTime;
			return;
		}
		replayFirstFrame = true;
		if(useReplayCameraInGame) {
			ReplaySetBestCamera();
		}
		// Cambiamento stato?
		if(stateCurrent != stateNext) {
			ChangingState();
		}
		// Operazioni stati
		switch(stateCurrent) {
			case GameState.STATE_INTRO: {
				GameObject[] goa = GameObject.FindGameObjectsWithTag("Pubblico");
				foreach(GameObject go in goa) { 
					go.SendMessage("Applause");
				}
				if(cameraIntro != null) {
					// The exact test holds only on the intro's entry frame, so the crowd audio
					// plays once.
					if(timer == 0) {
						ManagerGame.instance.PublicAudio(0);
					}
					if(cameraIntro.Finished()) {
						ChangeState(GameState.STATE_SERVE_READY);
					}
				} else {
					if(timer >= INTRO_TIME) {
						ChangeState(GameState.STATE_SERVE_READY);
					}
				}
				break;
			}
			case GameState.STATE_SERVE_READY: {
				// FadeOut is requested every frame until the fade reports it has ended.
				managerGUI.FadeOut();
				if(managerGUI.FadeOutEnded()) {
					ChangeState(GameState.STATE_SERVE_READY_CAMERA);
				}	
				break;
			}		
			case GameState.STATE_SERVE_READY_CAMERA: {
				// The frame rate is sampled during this 3-second wait, so SetReplayFrequency has
				// data when the rally starts.
				UpdateReplayFrequency();
				if(timer >= CHANGE_COURT_WAIT_TIME) {
					ChangeState(GameState.STATE_SERVE_GO);
				}
				break;
			}		
			case GameState.STATE_SERVE_GO: {
				// aspetta il reset 
				if(managerAI.teams[serveTeam].stateCurrent != TeamAI.TeamState.SERVE_GO) {
					if(doReplay) {
						// Ripulisce la lista dei filmati
						EZReplayManager.stop();
						SetReplayFrequency();
						EZReplayManager.record(true);
					}
					managerEvents.Reset();
					setTime = 0.0f;
					ballTouches = 1;
					ballTouchesTotal = 0;
					ChangeState(GameState.STATE_GAME);
				}
				break;
			}
			case GameState.STATE_GAME:                 {
				setTime += Time.deltaTime;
				break;
			}	
			case GameState.STATE_POINT: {
				// The fade starts at 3.5 s. At 4.5 s the order is: replay unless it is skipped,
				// then a court change if pending, otherwise the next serve by the point's winner.
				if(timer >= POINT_WAIT_TIME - 1.0f) {
					managerGUI.FadeOut();
				}
				if(timer >= POINT_WAIT_TIME) {
					if(doReplay && !skipReplay) {
						ChangeState(GameState.STATE_REPLAY);
					} else {
						if(needToChangeCourt) {
							ChangeState(GameState.STATE_CHANGE_COURT);									
						} else {
							SetServeTeam(lastPointTeam);
							ChangeState(GameState.STATE_SERVE_READY);									
						}
					}
				}
				break;
			}		
			case GameState.STATE_POINT_SET: {
				// Same timing and choice as STATE_POINT; only OnGUI differs, showing the set
				// winner.
				if(timer >= POINT_WAIT_TIME - 1.0f) {
					managerGUI.FadeOut();
				}
				if(timer >= POINT_WAIT_TIME) {
					if(doReplay && !skipReplay) {
						ChangeState(GameState.STATE_REPLAY);
					} else {
						if(needToChangeCourt) {
							ChangeState(GameState.STATE_CHANGE_COURT);									
						} else {
							SetServeTeam(lastPointTeam);
							ChangeState(GameState.STATE_SERVE_READY);									
						}
					}
				}
				break;
			}				
			case GameState.STATE_POINT_MATCH: {
				if(timer >= END_WAIT_TIME) {
					// A quick match returns to the main page. In a tournament a loss goes to the
					// lose page, and a win goes to the win page once the tournament is finished,
					// otherwise to the tournament page.
					if(ManagerVolleyGame.instance().levelMode == GameplayMode.GAMEPLAY_QUICK_MATCH) {
						ManagerVolleyGame.instance().currentPage = Menu.MenuPageId.MAIN;
					} else {
						if(!ManagerVolleyGame.instance().wonLastTournamentMatch) {
							ManagerVolleyGame.instance().currentPage = Menu.MenuPageId.TOURNAMENT_LOSE;
						} else {
							if(managerTournament.IsTournamentFinished()) {
								ManagerVolleyGame.instance().currentPage = Menu.MenuPageId.TOURNAMENT_WIN;
							} else {							
								ManagerVolleyGame.instance().currentPage = Menu.MenuPageId.TOURNAMENT_PAGE;
							}
						}
					}
					Application.LoadLevel("Menu");
				}
				break;
			}	
			case GameState.STATE_CHANGE_COURT: {
				if(timer >= CHANGE_COURT_WAIT_TIME - 1.0f) {
					managerGUI.FadeOut();
				}
				// Players hidden by ChangeCourt reappear at 3 s, and the last point's winner
				// serves.
				if(timer >= CHANGE_COURT_WAIT_TIME) {
					PlayerShowAll(true);
					SetServeTeam(lastPointTeam);
					ChangeState(GameState.STATE_SERVE_READY);
				}
				break;
			}	
			case GameState.STATE_REPLAY: {
				// Playback has ended when the replay manager reports stopped. Players and the game
				// camera are restored, then the same court-change or serve choice is made as in
				// the point states.
				if(EZReplayManager.getCurrentMode() == EZReplayManager.MODE_STOPPED) {
					ExitReplay();		
					ReplayResetGameCamera();
					if(useReplayCameraInGame) {
						ReplayFindBall();
					}				
					if(needToChangeCourt) {
						ChangeState(GameState.STATE_CHANGE_COURT);									
					} else {
						SetServeTeam(lastPointTeam);
						ChangeState(GameState.STATE_SERVE_READY);									
					}
				}
				break;
			}				
		}
		if(EZReplayManager.getCurrentMode() == EZReplayManager.MODE_STOPPED) {
			managerAI.Update();
		}
		
		if(debugMode) {
			// Debug keys: P puts any team-0 player in OVERHAND at the ball's wall position. C adds
			// one energy to both bars. V sets the current set to 20-0, one point from a 21-point
			// win.
			if(Input.GetKeyDown(KeyCode.P)) {
				if(managerAI.teams[0].players[0].playerStateCurrent == PlayerAI.PlayerState.OVERHAND) {			
					Vector3 v = ball.GetWallPosition();
					managerAI.teams[0].players[0].positionCurrent = new Vector3(v.x,0.0f,v.z);
					managerAI.teams[0].players[0].positionTarget = new Vector3(v.x,0.0f,v.z);
				}				
				if(managerAI.teams[0].players[1].playerStateCurrent == PlayerAI.PlayerState.OVERHAND) {			
					Vector3 v = ball.GetWallPosition();
					managerAI.teams[0].players[1].positionCurrent = new Vector3(v.x,0.0f,v.z);
					managerAI.teams[0].players[1].positionTarget = new Vector3(v.x,0.0f,v.z);
				}
			}				
			if(Input.GetKeyDown(KeyCode.Q)) {
				ball.SetIgnoreBall();
			}
			if(Input.GetKeyDown(KeyCode.C)) {
				powerBarA.AddEnergy();
				powerBarB.AddEnergy();
			}
			if(Input.GetKeyDown(KeyCode.V)) {
				managerScore.currentMatch.scoreTeamA = 20;
				managerScore.currentMatch.scoreTeamB = 0;
			}
		}
	}
	//---
	private void OnGUIReplay() {
	}
    //---
	private void DrawMessage(string _msg,float fY) {
		// Draws the text twice: a black copy shifted 4 px right and down as a shadow, then the
		// style's own colour, which is restored afterward. fY is a fraction of the screen height,
		// so 0.75 on 768 px draws at y 576.
		Color oldc = guiStyle.normal.textColor;
		guiStyle.normal.textColor = Color.black;
		GUI.Label  (new Rect (1 * 4,(Screen.height * fY) + (1 * 4), Screen.width, 50), _msg, guiStyle);	// This text is printed
		guiStyle.normal.textColor = oldc;
		GUI.Label  (new Rect (0, (Screen.height * fY), Screen.width, 50), _msg, guiStyle);	// This text is printed
	}
    //---
	private void DrawWinner(PlayerTeam _team) {
		// TEAM_NONE leaves i at 0, so squad 0's name is shown. The localized string takes the team
		// name at {0}.
		int i = 0;
		if(_team == PlayerTeam.TEAM_A) {
			i = ManagerVolleyGame.instance().chooseTeamA;
		}
		if(_team == PlayerTeam.TEAM_B) {
			i = ManagerVolleyGame.instance().chooseTeamB;
		}
		string teamName = ManagerLanguages.instance.L_Squad(i);
		string sBase = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_WIN_SET);
		string message = string.Format(sBase,teamName);
		DrawMessage(message,0.6f);
	}
    //---
	private void DrawWinnerGame(PlayerTeam _team) {
		int i = 0;
		if(_team == PlayerTeam.TEAM_A) {
			i = ManagerVolleyGame.instance().chooseTeamA;
		}
		if(_team == PlayerTeam.TEAM_B) {
			i = ManagerVolleyGame.instance().chooseTeamB;
		}
		string teamName = ManagerLanguages.instance.L_Squad(i);
		string sBase = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_WIN_GAME);
		string message = string.Format(sBase,teamName);
		DrawMessage(message,0.6f);
	}
    //---
	private void OnGUI() {
        if (debugDisableGui) {
            return;
        }
		bool execGui = true;
		// execGui false hides the player overlays and the in-game menu. It is cleared during
		// replay playback and in the intro, serve-ready, serve-camera and change-court states.
		GUI.depth = GuiLayerManager.MENU_BG;
		if(EZReplayManager.getCurrentMode() == EZReplayManager.MODE_PLAYING) {
			OnGUIReplay();
			execGui = false;
		}
			if(stateCurrent == GameState.STATE_INTRO) {
				execGui = false;
			} else {
				if(stateCurrent == GameState.STATE_SERVE_READY) {
					execGui = false;
				} else {
					if(stateCurrent == GameState.STATE_SERVE_READY_CAMERA) {
						execGui = false;
						DrawMessage(ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_READY),0.75f);
					} else if(stateCurrent == GameState.STATE_POINT_SET) {	
						PlayerTeam winner= managerScore.GetWinner();
						DrawWinner(winner);
					} else if(stateCurrent == GameState.STATE_POINT_MATCH) {	
						PlayerTeam winner= managerScore.GetWinner();
						DrawWinnerGame(winner);
					} else if(stateCurrent == GameState.STATE_CHANGE_COURT) {	
						execGui = false;
						DrawMessage(ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_CHANGE_COURT),0.5f);
					} else if(stateCurrent == GameState.STATE_INTRO) {	
						execGui = false;
					} else {
						managerGesture.OnDrawGui(guiStyle);
						powerBarA.OnDrawGui();
						if(managerGesture.m_Mode != ManagerGesture.GestureMode.MODE_AI) {
							powerBarB.OnDrawGui();
						}
						// In game menu
						string sMenuText = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_INGAME_MENU);
						string sResumeText = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_INGAME_RESUME);
						string sExitText = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_INGAME_EXIT);
						// The pause menu is left out while the GUI is fading and during replay
						// playback.
						if(!managerGUI.IsFading() && execGui) {
							GUI.depth = GuiLayerManager.MENU_IN_GAME;
							float fScale = 0.5f;
							// Half-size button centred on the top edge. A 400 px texture on a 1024
							// px screen gives width 200 at x 412.
							float fMenuButtonX = ((Screen.width-(inMenuButtonMenu.width*fScale))*0.5f);
							if(!inGameMenu) {
								GUI.DrawTexture(new Rect(fMenuButtonX,0.0f,inMenuButtonMenu.width*fScale,inMenuButtonMenu.height*fScale),inMenuButtonMenu);							
								GUI.Label(new Rect(fMenuButtonX,0.0f,inMenuButtonMenu.width*fScale,inMenuButtonMenu.height*fScale),sMenuText,menuStyle);
								// Clicks are taken from MouseDown events inside the rectangle. A
								// click only flips gamePauseSet; Update applies the pause on the
								// next frame.
								if(Event.current.type == EventType.MouseDown) {
									Rect rButton = new Rect(fMenuButtonX,0.0f,inMenuButtonMenu.width*fScale,inMenuButtonMenu.height*fScale);
									if(rButton.Contains(new Vector2(Event.current.mousePosition.x,Event.current.mousePosition.y))) {
										inGameMenu = !inGameMenu;
										gamePauseSet = inGameMenu;
									}
								}	
							} else {
								// The open menu draws its background at y 100, Resume at y 130 and
								// Exit at y 230, each label 210 by 49.5 px after halving.
								float fStringW = 420.0f;
								float fStringH = 99.0f;
								float fMenuY = 100.0f;
								GUI.DrawTexture(new Rect(((Screen.width-(inMenuBackground.width*fScale))*0.5f),fMenuY,inMenuBackground.width*fScale,inMenuBackground.height*fScale),inMenuBackground);
								fMenuY += 30.0f;							
								GUI.Label(new Rect(((Screen.width-(fStringW*fScale))*0.5f),fMenuY,fStringW*fScale,fStringH*fScale),sResumeText,menuStyle);
								if(Event.current.type == EventType.MouseDown) {
									Rect rBackResume = new Rect(((Screen.width-(fStringW*fScale))*0.5f),fMenuY,fStringW*fScale,fStringH*fScale);
									if(rBackResume.Contains(new Vector2(Event.current.mousePosition.x,Event.current.mousePosition.y))) {
										inGameMenu = !inGameMenu;
										gamePauseSet = inGameMenu;
									}
								}
								fMenuY += 100.0f;
								GUI.Label(new Rect(((Screen.width-(fStringW*fScale))*0.5f),fMenuY,fStringW*fScale,fStringH*fScale),sExitText,menuStyle);
								if(Event.current.type == EventType.MouseDown) {
									Rect rBackExit = new Rect(((Screen.width-(fStringW*fScale))*0.5f),fMenuY,fStringW*fScale,fStringH*fScale);
									if(rBackExit.Contains(new Vector2(Event.current.mousePosition.x,Event.current.mousePosition.y))) {
										ManagerVolleyGame.instance().currentPage = Menu.MenuPageId.MAIN;
										Application.LoadLevel("Menu");
									}
								}
							}
						}
					}
				}
			}
		if(execGui) {
			managerAI.players[0].OnGUIPlayer();
			managerAI.players[1].OnGUIPlayer();
			managerAI.players[2].OnGUIPlayer();
			managerAI.players[3].OnGUIPlayer();
		}	
		if(verbose) {
			float posY = Screen.height * 0.25f;
			managerAI.players[0].OnGUIDebug(debugStyle);
			managerAI.players[1].OnGUIDebug(debugStyle);
			managerAI.players[2].OnGUIDebug(debugStyle);
			managerAI.players[3].OnGUIDebug(debugStyle);
			if(ballTarget != null) {
				GUI.Label  (new Rect (0, posY, Screen.width, 50), "" + ballTouchesTotal + " " + stateCurrent + " " + managerAI.teams[0].stateCurrent + " " + managerAI.teams[1].stateCurrent + " tc " + ballTouches + " tg : " + ballTarget.name, debugStyle);
			} else {
				GUI.Label  (new Rect (0, posY, Screen.width, 50), "" + ballTouchesTotal + " " + stateCurrent + " " + managerAI.teams[0].stateCurrent + " " + managerAI.teams[1].stateCurrent + " tc " + ballTouches, debugStyle);
			}
			posY += 20.0f;
			ball.OnGUIDebug(posY,debugStyle);
			posY += 20.0f;
			if(debugMode) {
				GUI.Label  (new Rect (0, posY, Screen.width, 50), "debug keys on", debugStyle);
				posY += 40.0f;
				// Doubling runs 1, 2, 4 up to 32, and the step after 32 wraps back to 1.
				if(GUI.Button(new Rect(0,posY,200,32), "game speed x" + Time.timeScale)) {
					Time.timeScale *= 2.0f;
					if(Time.timeScale > 32.0f) {
						Time.timeScale = 1.0f;
					}				
				}
				posY += 40.0f;
				if(GUI.Button(new Rect(0,posY,200,32), "game speed /" + Time.timeScale)) {
					// Halving runs 1, 0.5, 0.25, 0.125, 0.0625; the next value, 0.03125, is below
					// 0.05 and resets to 1.
					Time.timeScale *= 0.5f;
					if(Time.timeScale < 0.05f) {
						Time.timeScale = 1.0f;
					}				
				}
				posY += 40.0f;
				// Scrivi il valore della velocita`
				gameSpeedString = GUI.TextField(new Rect(0,posY,200,32),gameSpeedString);
				if(GUI.Button(new Rect(0 + 210,posY,200,32), "set game speed")) {
					float fGameSpeed = 1.0f;
					// Text that does not parse as a number sets speed 1.
					if(!float.TryParse(gameSpeedString,out fGameSpeed)) fGameSpeed = 1.0f;
					Time.timeScale = fGameSpeed;
				}
				posY += 40.0f;
				
				if(GUI.Button(new Rect(0,posY,200,32), "exit to menu")) {
					ManagerVolleyGame inst = ManagerVolleyGame.instance();
					inst.currentPage = Menu.MenuPageId.MAIN;
					Application.LoadLevel("Menu");				
				}	
			}			
		}
		// The manager GUI is drawn in every state, after everything else, unless debugDisableGui
		// returned early.
		managerGUI.OnManagerGUI();
	}
    /// <summary>
    /// Pins the ball to the animated serve helper: type 0 for the standing serve, 1 for the jump
    /// serve.
    /// </summary>
    public void BallServiceUpdate(int _type) {
		if(_type == 0) {
			ball.transform.position = pallaServizio.transform.position;
		}
		if(_type == 1) {
			ball.transform.position = pallaServizioSalto.transform.position;
		}		
	}
	//---
	public void BallPlayService(PlayerAI _player,int _type) {
		// Restarts the helper's animation at ballSpeed/6 and parents the helper to the server, so
		// the toss follows that player.
		if(_type == 0) {
			string animName = "PallaServizio";	
			pallaServizio.animation.Stop();
			pallaServizio.animation.Rewind(animName);
			pallaServizio.animation.Play();
			pallaServizio.animation.CrossFade(animName);
			pallaServizio.animation[animName].speed = ballSpeed/6.0f;
			pallaServizio.transform.parent = _player.transform;		
		}
		if(_type == 1) {
			string animName = "PallaServizioSalto2";	
			pallaServizioSalto.animation.Stop();
			pallaServizioSalto.animation.Rewind(animName);
			pallaServizioSalto.animation.Play();
			pallaServizioSalto.animation.CrossFade(animName);
			pallaServizioSalto.animation[animName].speed = ballSpeed/6.0f;
			pallaServizioSalto.transform.parent = _player.transform;					
		}
	}	
    /// <summary>
    /// After 0.5 s the camera leaves the serve lock and starts tracking the ball.
    /// </summary>
    private IEnumerator trackDelay() {
        yield return new WaitForSeconds(SERVE_TIME/3.0f);	
		Camera.main.GetComponent<CameraTracker>().servePositionLock = false;
		Camera.main.GetComponent<CameraTracker>().tracking = true;
    }
	//---
	public void BallPlayedService(PlayerAI _player,int _type) {	
        // The ball takes over from the helper's final position, and the coroutine releases the
        // camera shortly after.
        StartCoroutine(trackDelay());
		if(_type == 0) {
			ball.SetServePosition(pallaServizio.transform.position,true);
		}
		if(_type == 1) {
			ball.SetServePosition(pallaServizioSalto.transform.position,true);
		}
	}
	//---
	public void BallToNet(PlayerAI _player,Vector3 _vTarget,Ball.BallHitMode _hitMode,bool _bReset) {
		// _bReset marks a side's first touch, setting the counter back to 1; any other hit counts
		// up. ballTouchesTotal counts every hit in the rally.
		if(_bReset) {
			ballTouches = 1;
		} else {
			ballTouches++;
		}
		ballTouchesTotal++;
		instance.ball.HitNet(_player,_vTarget,_hitMode);
	}
	//---
	public void BallToTarget(PlayerAI _player,Vector3 _vTarget,Ball.BallHitMode _hitMode,bool _bReset) {
		if(_bReset) {
			ballTouches = 1;
		} else {
			ballTouches++;
		}
		ballTouchesTotal++;
		instance.ball.HitTarget(_player,_vTarget,_hitMode);
	}
	//---
	public void BallToTargets(PlayerAI _player,Vector3 _vLowTarget,Vector3 _vHighTarget,Ball.BallHitMode _hitMode,bool _bReset) {
		if(_bReset) {
			ballTouches = 1;
		} else {
			ballTouches++;
		}
		ballTouchesTotal++;
		instance.ball.HitTargets(_player,_vLowTarget,_vHighTarget,_hitMode);
	}
	//---
	public static bool BallInsideField(Vector3 _vPosition) {
		// Half-extents 8 in x and 4 in z, edges excluded: a ball at x = 8.0 is out.
		float fX = Mathf.Abs(_vPosition.x);
		float fZ = Mathf.Abs(_vPosition.z);
		if(fX < 8.0f && fZ < 4.0f) {
			return true;
		}
		return false;
	}
	
	//---
	public void NotifyBallCollision(PlayerAI _lastHitter,Vector3 _vPosition,string _tag) {
		// A rally ended while ballTouchesTotal is 1, on the serve alone, is not replayed.
		skipReplay = false;
		bool bJustChangeCourt = false;
		ManagerScore.ScoredResult result = ManagerScore.ScoredResult.UNKNOWN;
		if(_tag == "Net") {
			if(ballTouchesTotal == 1) {
				skipReplay = true;
			}
			// Touching the net gives the point to the team opposite the last hitter.
			lastPointTeam = _lastHitter.team.other.teamId;
			result = managerScore.AddScore(lastPointTeam,"net",ref bJustChangeCourt);
			if(volleyNet != null) {
				volleyNet.AddForceAtPosition(-ball.GetSpeed()*32.0f,_vPosition,0.5f);
			}
			// Salvataggio evento
			SaveEvent(ManagerGameEvents.Events.NET);
			if(gameReferee != null) {
				gameReferee.ChangeState(Referee.RefereeState.NET);
			}
		} else if(_tag == "Floor") {
			if(ballTouchesTotal == 1) {
				skipReplay = true;
			}
			float fX = Mathf.Abs(_vPosition.x);
			float fZ = Mathf.Abs(_vPosition.z);
			if(fX < 8.0f && fZ < 4.0f) {
				// The side is decided by the sign of x against team 0's teamSign. For example,
				// with teamSign -1 a ball at x -3 lands on team 0's side and scores for team B.
				// Mathf.Sign returns 1 for 0, so a ball exactly at x 0 counts as the positive
				// side.
				if(Mathf.Sign(_vPosition.x) == managerAI.teams[0].teamSign) {
					lastPointTeam = PlayerTeam.TEAM_B;
				} else {
					lastPointTeam = PlayerTeam.TEAM_A;
				}
				result = managerScore.AddScore(lastPointTeam,"point",ref bJustChangeCourt);
				// Salvataggio evento
				if(lastPointTeam == PlayerTeam.TEAM_A) {
					SaveEvent(ManagerGameEvents.Events.POINT_TEAM_A);
				} else {
					SaveEvent(ManagerGameEvents.Events.POINT_TEAM_B);
				}
				if(gameReferee != null) {
					if(lastPointTeam == PlayerTeam.TEAM_A) {
						gameReferee.ChangeState(Referee.RefereeState.POINT_TEAM_A);
					}
					if(lastPointTeam == PlayerTeam.TEAM_B) {
						gameReferee.ChangeState(Referee.RefereeState.POINT_TEAM_B);
					}
				}
			} else {
				// A floor hit outside the court is charged to the ball's own last hitter, not to
				// the _lastHitter argument.
				lastPointTeam = ball.GetLastHitter().team.other.teamId;		
				result = managerScore.AddScore(lastPointTeam,"outside",ref bJustChangeCourt);
				if(gameReferee != null) {
					if(lastPointTeam == PlayerTeam.TEAM_A) {
						gameReferee.ChangeState(Referee.RefereeState.OUT_POINT_TEAM_A);
					}
					if(lastPointTeam == PlayerTeam.TEAM_B) {
						gameReferee.ChangeState(Referee.RefereeState.OUT_POINT_TEAM_B);
					}
				}
			}
		} else if(_tag == "Outside") {
			if(ballTouchesTotal == 1) {
				skipReplay = true;
			}
			lastPointTeam = _lastHitter.team.other.teamId;
			result = managerScore.AddScore(lastPointTeam,"outside",ref bJustChangeCourt);
		}
		// An unrecognized tag leaves the result UNKNOWN, so no state changes, though the court
		// flag and gesture reset below still apply.
		if(result == ManagerScore.ScoredResult.CONTINUE) {
			ChangeState(GameState.STATE_POINT);
		}		
		if(result == ManagerScore.ScoredResult.END_SET) {
			ChangeState(GameState.STATE_POINT_SET);
		}		
		if(result == ManagerScore.ScoredResult.END_MATCH) {
			ChangeState(GameState.STATE_POINT_MATCH);
		}
        // Written after the state choice and read only when the point wait ends, so it is in place
        // before it is needed.
        needToChangeCourt = bJustChangeCourt;
		if(verbose) {
			Debug.Log("NotifyBallCollision " + _lastHitter + " " + _tag + " " + ball.GetHitTime());
		}
		// Every reported collision disables all gestures until the next serve sets the teams up
		// again.
		managerGesture.DisableAll();
	}
	//---
}

/// <summary>
/// Energy gauge that fills one unit per AddEnergy call. IsFilled becomes true once percValue
/// reaches percMaxValue, and AddEnergy keeps counting past it.
/// </summary>
[System.Serializable]
public class PowerBar
{
	public Texture barFill1;
	public Texture barFill2;
	
	public float percValue = 0f;
	public float percMaxValue;
	
	public float x, y;
	public float scale;
	
	public void OnDrawGui()
	{
		// Draws only on Repaint events, so layout and input events cost nothing.
		if (Event.current.type.Equals(EventType.Repaint)) 
		{
			// The ratio is capped at 1 and mapped into 0.066 to 0.732 of the texture height, so an
			// empty bar still shows a sliver. For example, 3 of 6 gives 0.5, then 0.399.
			float perc = (percValue / percMaxValue);
			if(perc >= 1.0f)
			{
				perc = 1.0f;
			}
			perc = (perc * 0.666f) + 0.066f;
			
			// Size scales with screen width against a 1920 px reference; x and y are screen
			// fractions.
			float fScale = (((float) Screen.width) / 1920f) * scale;

			float fX = Screen.width * x;
			float fY = Screen.height * y;
	
			float fW = barFill1.width * fScale; 
			float fH = barFill1.height * fScale;
	
			GUI.DrawTexture(new Rect(fX, fY, fW, fH), barFill1);

			if(IsFilled())
			{
				// A full bar pulses its alpha between 0 and 1 about 1.6 times a second; the colour
				// is reset after the fill is drawn.
				GUI.color = new Color(1.0f,1.0f,1.0f,0.5f + 0.5f * Mathf.Sin(Time.realtimeSinceStartup * 10f));
			}
			// Fills from the bottom: the rectangle moves down by the empty part, and the texture
			// coordinates take the matching lower share of barFill2.
			GUI.DrawTextureWithTexCoords(new Rect(fX, fY + (1.0f - perc)*fH, fW, fH * perc), barFill2, new Rect(0f, 0f, 1f, perc));
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			
		}
	
	}
	
	public void AddEnergy()
	{
		percValue = percValue + 1;
	}
	
	public void Reset()
	{
		percValue = 0;
	}
	
	public bool IsFilled()
	{
		return percValue >= percMaxValue;
	}
}

[System.Serializable]
public class ManagerScore
{
	public enum ScoredResult
	{
		UNKNOWN,
		CONTINUE,
		END_SET,
		END_MATCH
	}
	
	[System.Serializable]
	public class Match
	{	
		public PlayerTeam winner;
		public int scoreTeamA;
		public int scoreTeamB;
		
		public Match(Match _copy)
		{
			winner = _copy.winner;
			scoreTeamA = _copy.scoreTeamA;
			scoreTeamB = _copy.scoreTeamB;
		}
		
		public Match()
		{
			Reset();
		}
		
		public void Reset()
		{
			winner = PlayerTeam.TEAM_NONE;
			scoreTeamA = 0;
			scoreTeamB = 0;
		}
		
		public override string ToString()
		{
			return "Score : " + scoreTeamA + " " + scoreTeamB;
		}
	}
	
	
	/// <summary>
	/// Finished sets, stored as copies so that resetting currentMatch does not change them.
	/// </summary>
	public List<Match> matches = new List<Match>();	
	public Match currentMatch = new Match();
	
	/// <summary>
	/// Score at which the scoring team triggers the next court change; it rises by a third of the
	/// set target each time.
	/// </summary>
	protected int switchCourtScore = 0;
	protected int setScoreTeamA = 0;
	protected int setScoreTeamB = 0;
	/// <summary>
	/// Overwritten by ManagerGame.Awake: 1 for a quick match, 3 otherwise.
	/// </summary>
	public int countSet = 3;
	public int scoreToWinSet = 21;
	public int scoreToWinLastSet = 15;

	/// <summary>
	/// Notifies the crowd, plays the whistle and crowd audio, then adds the point. The ref flag is
	/// set only when this point triggers a court change; it is cleared otherwise.
	/// </summary>
	public ManagerScore.ScoredResult AddScore(PlayerTeam _teamId, string _reason, ref bool _changeCourt)
	{
		int team = 0;
		if(_teamId == PlayerTeam.TEAM_B) team = 1;
		foreach(GameObject obj in GameObject.FindGameObjectsWithTag("Pubblico"))
		{
			obj.SendMessage("Point", team);
		}		

		ManagerGame.instance.RefereeAudio(0);
		ManagerGame.instance.PublicAudio(0);
		
		_changeCourt = false;
		
		int iScoreToWin = scoreToWinSet;
		// The last set plays to 15. With countSet 3 that is the third set, once two are stored;
		// with countSet 1 the only set already satisfies 0 >= 0.
		if(matches.Count >= countSet - 1) iScoreToWin = scoreToWinLastSet;
		
		if(_teamId == PlayerTeam.TEAM_A) 
		{
			currentMatch.scoreTeamA++;
			
			// Both teams compare against the same threshold. With a target of 21, A reaching 7
			// swaps the court and raises the threshold to 14, so B later reaching 7 does not swap.
			if(currentMatch.scoreTeamA == switchCourtScore)
			{
						
				switchCourtScore = switchCourtScore + (iScoreToWin / 3);
				_changeCourt = true;			
			}		
		}
		if(_teamId == PlayerTeam.TEAM_B) 
		{
			currentMatch.scoreTeamB++;
			
			if(currentMatch.scoreTeamB == switchCourtScore)
			{						
				switchCourtScore = switchCourtScore + (iScoreToWin / 3);
				_changeCourt = true;	
			}				
		}		
		
		if(ManagerGame.instance.verbose) 
		{
			Debug.Log("AddScore to team " + _teamId.ToString() + " " + _reason + " scoremax " + iScoreToWin);
			if(_changeCourt) Debug.LogWarning("Change court!");
		}		
		
		// A set needs the target and a two-point lead: 21-20 continues and 22-20 wins.
		if(currentMatch.scoreTeamA >= iScoreToWin || currentMatch.scoreTeamB >= iScoreToWin)
		{
			int diff = currentMatch.scoreTeamA - currentMatch.scoreTeamB;
			if(diff < 0) diff = -diff;
			
			if(diff  >= 2)
			{
				if(currentMatch.scoreTeamA > currentMatch.scoreTeamB)
				{
					currentMatch.winner = PlayerTeam.TEAM_A;
					setScoreTeamA++;
				}				
				else
				{
					currentMatch.winner = PlayerTeam.TEAM_B;
					setScoreTeamB++;
				}				
			
				ManagerScore.Match cPush = new ManagerScore.Match(currentMatch);
				matches.Add(cPush);
				currentMatch.Reset();
				
				// The match ends when every set is played or one team holds a majority:
				// countSet/2+1 is 2 of 3, or 1 of 1.
				if(matches.Count == countSet) return ManagerScore.ScoredResult.END_MATCH;
				if(setScoreTeamA >= (countSet / 2) + 1) return ManagerScore.ScoredResult.END_MATCH;
				if(setScoreTeamB >= (countSet / 2) + 1) return ManagerScore.ScoredResult.END_MATCH;
				
				// The next set's first court change comes at 15/3 = 5 for the last set and 21/3 =
				// 7 otherwise.
				if(matches.Count >= countSet - 1)
					switchCourtScore = scoreToWinLastSet / 3;
				else
					switchCourtScore = scoreToWinSet / 3;
				
				return ManagerScore.ScoredResult.END_SET;
			}
		}
		
		return ManagerScore.ScoredResult.CONTINUE;
	}
	
	/// <summary>
	/// One 200 px column per finished set, team A's score at y 0 and B's at y 50. Equal set counts
	/// name team B.
	/// </summary>
	public void OnDrawGuiEndMatch(GUIStyle _guiStyle)
	{
		float fX;
		fX	=	0;
		foreach(Match match in matches)
		{
			GUI.Label(new Rect(fX, 0, 200, 50), match.scoreTeamA.ToString(), _guiStyle);
			GUI.Label(new Rect(fX, 50, 200, 50), match.scoreTeamB.ToString(), _guiStyle);
			fX = fX + 200;
		}
		
		GUI.Label(new Rect(0, 100, Screen.width, 50), "Winner is team " + ((this.setScoreTeamA > setScoreTeamB) ? "A" : "B"), _guiStyle);
	}	
	
	/// <summary>
	/// Decided by sets won; equal counts return TEAM_NONE.
	/// </summary>
	public PlayerTeam GetWinner()
	{
		if(setScoreTeamA > setScoreTeamB) return PlayerTeam.TEAM_A;
		if(setScoreTeamB > setScoreTeamA) return PlayerTeam.TEAM_B;
		return PlayerTeam.TEAM_NONE;
	}	
	
	/// <summary>
	/// Forces a 1-0 set count so GetWinner returns that team.
	/// </summary>
	public void DebugSetWinner(PlayerTeam _team)
	{
		if(_team == PlayerTeam.TEAM_A)
		{
			setScoreTeamA = 1;
			setScoreTeamB = 0;
		}
		if(_team == PlayerTeam.TEAM_B)
		{
			setScoreTeamA = 0;
			setScoreTeamB = 1;
		}
	}
	
	public void Reset()
	{
		matches.Clear();
		setScoreTeamA = 0;
		setScoreTeamB = 0;
		currentMatch.Reset();	
		
		// The first threshold always comes from scoreToWinSet, 21/3 = 7, even in a one-set match
		// whose set plays to 15.
		switchCourtScore = scoreToWinSet/3;
	}
}
