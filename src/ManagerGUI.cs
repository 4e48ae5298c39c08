/*
 * Draws the match HUD with immediate-mode GUI and owns a full-screen fade used by other code.
 * Update advances an intro or game timer depending on ManagerGame's state and steps the fade.
 * OnManagerGUI then draws one of two things: the intro, where both flags slide in, hold under a VS
 * label and slide out; or the scoreboard, which slides in from the left with up to three set
 * scores per team and a serve ball. Configure must run before drawing so flags and names are
 * cached.
 */
using UnityEngine;
using X3DEditor;

public class ManagerGUI : MonoBehaviour {
    public enum State {
        INTRO,
        GAME,
    }

	public float scaleFlag = 0.5f;
	public float introTimeIn = 2f;
	public float introTimeStay = 1.5f;
	
	public Texture scoreBackground;
	
	public Texture ballIcon;
	
	public GUIStyle scoreFontSetWin;
	public GUIStyle scoreFontSetCurrent;
	public GUIStyle scoreFontToMatch;

    public GUIStyle guiStyleVS;
    public GUIStyle guiStyleVSSquad;

    /// <summary>
    /// Seconds spent in the intro and game states; Configure restarts both, and they drive the
    /// slide animations.
    /// </summary>
    protected float introTimer = 0;
    protected float gameTimer = 0;

    public float scoresDeltaX;
    public float scoreDeltaX;
    public float flagOffsetX;
    public float flagOffsetY;
    public float ballOffsetY;
    public float offsetY;
    public float flagScale;
    public float ballScale;

	public Texture fade;
	/// <summary>
	/// Set scores refilled on each draw by GetScore; -1 marks a set not yet reached.
	/// </summary>
	protected int scoreA1;
	protected int scoreA2;
	protected int scoreA3;
	protected int scoreB1;
	protected int scoreB2;
	protected int scoreB3;
	protected ManagerGame managerGame;
	protected ManagerScore managerScore;
	
	/// <summary>
	/// fadeDir is -1 while fading in, 1 while fading out and 0 when idle; fadeValue is the overlay
	/// alpha, which UpdateFade keeps within 0..1.
	/// </summary>
	protected float fadeDir = 0f;
	protected float fadeValue = 0f;
	
	protected string szTeamA;
	protected string szTeamB;
	protected string szTeamNameA;
	protected string szTeamNameB;
	
	protected Texture flagTeamA;
	protected Texture flagTeamB;

    public void FadeIn()
	{
		fadeDir = -1f;
	}
	
	public void FadeOut()
	{
		fadeDir = 1f;
	}
	
	/// <summary>
	/// Exact comparison works because UpdateFade clamps fadeValue to exactly 1 when a fade-out
	/// passes it.
	/// </summary>
	public bool FadeOutEnded()
	{
		return fadeValue == 1f;
	}
	
	public bool IsFading()
	{
		return fadeValue != 0f;
	}
	
	/// <summary>
	/// Moves fadeValue two units per second, so a full fade takes half a second; at 60 fps a
	/// fade-out adds about 0.033 per frame and reaches 1 after about 30 frames, where the direction
	/// is cleared.
	/// </summary>
	public void UpdateFade()
	{
		if (fadeDir == 0) 
			return;
        fadeValue += fadeDir*Time.deltaTime*2;
		if (fadeDir < 0 && fadeValue < 0) {
			fadeDir = 0;
			fadeValue = 0;
		}
		if (fadeDir > 0 && fadeValue > 1) {
			fadeDir = 0;
			fadeValue = 1;
		}
	}

	// Use this for initialization
	void Start () {
		managerGame = gameObject.GetComponent<ManagerGame>();
		managerScore = gameObject.GetComponent<ManagerGame>().managerScore;
	}
	
	/// <summary>
	/// Caches both teams' codes, localized names and flags for the current squad ids and restarts
	/// both timers; drawing reads these cached values.
	/// </summary>
	public void Configure()
	{
		szTeamA = ManagerTournament.singleton.m_Squads[managerGame.squadIdTeamA].m_Code;
		szTeamB = ManagerTournament.singleton.m_Squads[managerGame.squadIdTeamB].m_Code;
		
		szTeamNameA = ManagerLanguages.instance.L_Squad(managerGame.squadIdTeamA);
		szTeamNameB = ManagerLanguages.instance.L_Squad(managerGame.squadIdTeamB);
		
		flagTeamA = ManagerTournament.singleton.m_Squads[managerGame.squadIdTeamA].m_Flag;
		flagTeamB = ManagerTournament.singleton.m_Squads[managerGame.squadIdTeamB].m_Flag;
		
		introTimer = 0;
		gameTimer = 0;
	}
	
	/// <summary>
	/// Maps a set index to scores. A finished set reads matches[_set] and its winner, the index
	/// equal to the finished count reads the live current match, and a later index yields -1. For
	/// example, with one finished set, index 0 is finished, 1 is live and 2 is -1. _winner is only
	/// written for finished sets.
	/// </summary>
	private void GetScore( int _set, ref int _scoreA, ref int _scoreB, ref PlayerTeam _winner)
	{
		int total = managerScore.matches.Count;
		if(_set > total) {
			_scoreA = -1;
			_scoreB = -1;
		}
		else if(_set == total) {
			_scoreA = managerScore.currentMatch.scoreTeamA;
			_scoreB = managerScore.currentMatch.scoreTeamB;
		}
		else {				
			_winner = managerScore.matches[_set].winner;
			_scoreA = managerScore.matches[_set].scoreTeamA;
			_scoreB = managerScore.matches[_set].scoreTeamB;
		}
	}
	
	/// <summary>
	/// A negative score is drawn as 0 in the to-match style; otherwise the win style marks a set
	/// this team won.
	/// </summary>
	private void DrawScore(float _x, float _y, float _w, float _h, int _score, bool _bWin)
	{
		if(_score < 0) {
			_score = 0;
			GUI.Label(new Rect(_x, _y, _w, _h), _score.ToString(), scoreFontToMatch);
		}
		else {
			GUI.Label(new Rect(_x, _y, _w, _h), _score.ToString(), _bWin ? scoreFontSetWin : scoreFontSetCurrent);
		}
	}

    // Update is called once per frame
    void Update()
    {
        // Only the timer of the active state advances, so the intro timer keeps its value once the
        // game begins.
        switch (ManagerGame.instance.stateCurrent) {
            case ManagerGame.GameState.STATE_INTRO: {
                    introTimer += Time.deltaTime;
                } break;

            case ManagerGame.GameState.STATE_GAME: {
                    gameTimer += Time.deltaTime;
                } break;

            default: break;
        }
		
		UpdateFade();
    }

    void OnGUIGame()
    {
        float dt = gameTimer;
        if(dt >= 1f) {
            dt = 1f;
        }

        PlayerTeam setWinner1 = PlayerTeam.TEAM_NONE;
        PlayerTeam setWinner2 = PlayerTeam.TEAM_NONE;
        PlayerTeam setWinner3 = PlayerTeam.TEAM_NONE;

        GetScore(0, ref scoreA1, ref scoreB1, ref setWinner1);
        GetScore(1, ref scoreA2, ref scoreB2, ref setWinner2);
        GetScore(2, ref scoreA3, ref scoreB3, ref setWinner3);

        // ........ Team A .....................
        float ox = dt * dt * 300f - 300;
        
		// ox eases in quadratically from -300 to 0 over the first second of play: at gameTimer 0.5
		// it is -225, and from 1 on it is 0.
		float px = ox;
        float py = 60;
        float w = 256;
        float h = 32;

        // With fewer than two sets only one score column is drawn, so the background shifts 90
        // pixels left to stay behind it.
        if (managerGame.managerScore.countSet >= 2)
            GUI.DrawTexture(new Rect(px, py, w, h), scoreBackground);
        else
            GUI.DrawTexture(new Rect(px-90, py, w, h), scoreBackground);

        GUI.Label(new Rect(px, py+offsetY, w, h), szTeamA, scoreFontSetCurrent);
        GUI.DrawTexture(new Rect(px + flagOffsetX, py + flagOffsetY, 52*flagScale, 34 * flagScale), flagTeamA);

        // The first set score always shows; the second and third columns only appear in multi-set
        // matches.
        px += scoresDeltaX;
        DrawScore(px, py + offsetY, w, h, scoreA1, setWinner1 == PlayerTeam.TEAM_A);
        
		px += scoreDeltaX;
        if(managerGame.managerScore.countSet >= 2) {
            DrawScore(px, py + offsetY, w, h, scoreA2, setWinner2 == PlayerTeam.TEAM_A);
            px += scoreDeltaX;
        }

        if(managerGame.managerScore.countSet >= 2) {
            DrawScore(px, py + offsetY, w, h, scoreA3, setWinner3 == PlayerTeam.TEAM_A);
            px += scoreDeltaX;
        }

        // The serve ball sits after the serving team's last score column; serveTeam 0 is team A,
        // and 1 is team B below.
        if (managerGame.serveTeam == 0) 
            GUI.DrawTexture(new Rect(px, py + ballOffsetY, ballIcon.width * ballScale, ballIcon.height*ballScale), ballIcon);

        // ........ Team B .....................
        px = ox;
        py += 50;

        w = 256;
        h = 32;

        if (managerGame.managerScore.countSet >= 2)
            GUI.DrawTexture(new Rect(px, py, w, h), scoreBackground);
        else
            GUI.DrawTexture(new Rect(px - 90, py, w, h), scoreBackground);

        GUI.Label(new Rect(px, py + offsetY, w, h), szTeamB, scoreFontSetCurrent);
        GUI.DrawTexture(new Rect(px + flagOffsetX, py + flagOffsetY, 52 * flagScale, 34 * flagScale), flagTeamB);

        px += scoresDeltaX;
        DrawScore(px, py + offsetY, w, h, scoreB1, setWinner1 == PlayerTeam.TEAM_B);
        
		px += scoreDeltaX;
        if(managerGame.managerScore.countSet >= 2) {
            DrawScore(px, py + offsetY, w, h, scoreB2, setWinner2 == PlayerTeam.TEAM_B);
            px += scoreDeltaX;
        }

        if(managerGame.managerScore.countSet >= 2) {
            DrawScore(px, py + offsetY, w, h, scoreB3, setWinner3 == PlayerTeam.TEAM_B);
            px += scoreDeltaX;
        }
		
        if(managerGame.serveTeam == 1) {
            GUI.DrawTexture(new Rect(px, py + ballOffsetY, ballIcon.width * ballScale, ballIcon.height * ballScale), ballIcon);
        }
    }

    /// <summary>
    /// Draws text with a drop shadow: a black copy offset 4 pixels right and down, then the text in
    /// the style's own color.
    /// </summary>
    void GUILabelShade(Rect _r, string _msg, GUIStyle guiStyle)
    {
        Rect rs = _r;
        rs.xMin += 4;
        rs.xMax += 4;
        rs.yMin += 4;
        rs.yMax += 4;

        // GUIStyle is a reference type, so its color is saved and restored to keep the black from
        // carrying into later labels.
        Color saveColor = guiStyle.normal.textColor;

        guiStyle.normal.textColor = new Color(0, 0, 0, 1);
        GUI.Label(rs, _msg, guiStyle);

        guiStyle.normal.textColor = saveColor;
        GUI.Label(_r, _msg, guiStyle);
    }

    public void OnManagerGUI()
    {
        switch(ManagerGame.instance.stateCurrent) {
            case ManagerGame.GameState.STATE_INTRO: {
                    float a = 0f;
                    float b = 0f;

                    // w2 and h2 are half the scaled flag size, so w2 * 2 and h2 * 2 are the full
                    // scaled width and height.
                    float w2 = flagTeamA.width * 0.5f * scaleFlag;
                    float h2 = flagTeamA.height * 0.5f * scaleFlag;

                    // The intro has four phases: slide in over introTimeIn, hold for
                    // introTimeStay, slide out with the flags crossing, then stay off screen. With
                    // the defaults of 2 and 1.5, the phases are 0-2 s, 2-3.5 s, 3.5-5.5 s and
                    // after. Flag A enters from 500 pixels left until its right edge meets the
                    // center, and flag B enters from 500 pixels right until its left edge is at
                    // the center.
                    if(introTimer <= introTimeIn) {
                        float dt = introTimer / introTimeIn;
                        if(dt > 1f) {
                            dt = 1f;
                        }
                        a = Mathf.Lerp(-500f, Screen.width * 0.5f - w2 * 2, dt);
                        b = Mathf.Lerp(Screen.width + 500f, Screen.width * 0.5f, dt);
                    }
                    else if(introTimer <= introTimeIn + introTimeStay) {
                        float dt = 1f;
                        a = Mathf.Lerp(-500f, Screen.width * 0.5f - w2 * 2, dt);
                        b = Mathf.Lerp(Screen.width + 500f, Screen.width * 0.5f, dt);
                    }
                    else if(introTimer <= introTimeIn + introTimeStay + introTimeIn) {
                        // dt restarts from 0 when the hold ends; at 4.5 s with the defaults it is
                        // 0.5, and each flag is halfway out.
                        float dt = introTimer - (introTimeIn + introTimeStay);
                        dt /= introTimeIn;
                        if(dt > 1f) {
                            dt = 1f;
                        }
                        a = Mathf.Lerp(Screen.width * 0.5f - w2 * 2, Screen.width + 500f, dt);
                        b = Mathf.Lerp(Screen.width * 0.5f, -500f, dt);
                    }
                    else {
                        float dt = 1f;
                        a = Mathf.Lerp(Screen.width * 0.5f - w2 * 2, Screen.width + 500f, dt);
                        b = Mathf.Lerp(Screen.width * 0.5f, -500f, dt);
                    }

                    GUI.DrawTexture(new Rect(a, Screen.height * 0.5f - h2 * 2, flagTeamA.width * scaleFlag, flagTeamA.height * scaleFlag), flagTeamA);                  
                    GUI.DrawTexture(new Rect(b, Screen.height * 0.5f, flagTeamB.width * scaleFlag, flagTeamB.height * scaleFlag), flagTeamB);

                    // Team A's name sits above its flag and team B's below, each offset by 0.6 of
                    // team A's flag height.
                    GUILabelShade(new Rect(a, Screen.height * 0.5f - h2 * 2 - flagTeamA.height * scaleFlag * 0.6f, flagTeamA.width * scaleFlag, flagTeamA.height * scaleFlag), szTeamNameA, guiStyleVSSquad);
                    GUILabelShade(new Rect(b, Screen.height * 0.5f + flagTeamA.height * scaleFlag * 0.6f, flagTeamA.width * scaleFlag, flagTeamA.height * scaleFlag), szTeamNameB, guiStyleVSSquad);

                    // VS shows from a quarter of the hold before the slide-in ends until a quarter
                    // after the hold ends, which is 1.625 s to 3.875 s with the defaults.
                    if (introTimer > introTimeIn - introTimeStay * 0.25f && introTimer < introTimeIn + introTimeStay + introTimeStay * 0.25f) {
                        GUILabelShade(new Rect(0, 0, Screen.width, Screen.height), "VS", guiStyleVS);
                    }
                } break;

            case ManagerGame.GameState.STATE_GAME: {
                    OnGUIGame();
                } break;

            default: break;
        }
		
		
        // The overlay is tinted black with fadeValue as alpha over the whole screen; GUI.color is
        // then reset so later GUI drawing is not tinted.
        if (fadeValue != 0) {
            GUI.color = new Color(0,0,0,fadeValue);
            GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),fade);
            GUI.color = Color.white;
        }
    }
}
