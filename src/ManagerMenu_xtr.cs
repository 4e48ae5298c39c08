/*
 * Runs the menu as a state machine over page ids. DoAction and timed rules write menuPageNext, and
 * UpdateMenu then calls PageChanged to prepare the incoming page before menuPageCurr is switched;
 * UpdateMenu runs directly from Update, or at the peak of a black fade. Pointer input comes either
 * from the mouse or from tracked hands snapped to the nearest active button, and CheckButtons
 * turns a rising click edge or a completed exit-gesture charge into DoAction. OnGUI draws
 * everything; RenderButtons also writes each button's hitTesting rectangle, which the next frame's
 * hit tests and hand snapping read. Choices go into the shared game and tournament managers and,
 * in tournament mode, are saved through PlayersDb.
 */
using UnityEngine;
using System;
using DalteTor.Net.ExtremeMotion;
using DalteTor.Net;
using WeWantToKnow;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class ManagerMenu_xtr : MonoBehaviour
{
	/// <summary>
	/// Seconds the loading coroutine waits before it starts copying async progress into
	/// changeLevelProgress.
	/// </summary>
	public float LoadingDelay = 0.1f;
	/// <summary>
	/// Multiplies the 1920-wide reference scale used for button images and text offsets.
	/// </summary>
	public float AdjustScaleFactor = 1.0f;
	/// <summary>
	/// Reference screen size in pixels. Font sizes scale by Screen.width/RefDimX, and camView is
	/// expressed in this 1024x768 space.
	/// </summary>
	private const float RefDimX = 1024;
	private const float RefDimY = 768;
	
	/// <summary>
	/// Page being shown. Together with menuPageNext it forms the pending transition: any difference
	/// triggers PageChanged in UpdateMenu.
	/// </summary>
	public Menu.MenuPageId menuPageCurr;
	protected Menu.MenuPageId menuPageNext;
	
	protected MenuManagerItem lastHover = null;
	protected MenuManagerPage menuPageCurrent = null;
	public Rect camView;
	
	/// <summary>
	/// 1x1 white texture tinted black with fadeAlpha in OnGUI to draw the full-screen fade.
	/// </summary>
	private Texture2D fadingTexture = null;
	
	public GUIStyle menuItem;
	public GUIStyle menuItemSelected;
	public GUIStyle menuItemDisabled;
	public GUIStyle menuItemShadow;
	public GUIStyle menuItemTitle;
	public GUIStyle menuTitleShadow;
	public GUIStyle menuItemLower;
	
	public List<MenuManagerPage> pages;
	
	/// <summary>
	/// Divisor for the scroll easing. Each OnGUI call moves the remaining distance divided by this
	/// value.
	/// </summary>
	public float scrollSmooth = 5.0f;
	protected bool fade;
	protected float fadeAlpha = 0.0f;
	protected float fadeDir;
	/// <summary>
	/// Pixels still to scroll; scrollDir gives the sign applied to scrollOffset.x. scrollPos is the
	/// index of the focused team or level.
	/// </summary>
	private float scrollRemain = 0.0f;
	private bool scrolling = false;
	private int scrollDir = 1;
	private int scrollPos = 0;
	private Vector2 scrollOffset = Vector2.zero;
	
	protected bool changeLevelRequested = false;	// user requests a new level
	protected bool changeLevelStreaming = false;	// level is loading
	protected float changeLevelProgress = 0;		// level loading progress
	
	/// <summary>
	/// Seconds the exit pose (or the T key) must be held for exitCharge to go from 0 to 1.
	/// </summary>
	public float clickDelay = 3.0f;
	protected Vector2 pointer = new Vector2();
	/// <summary>
	/// Click state of the previous and current frame. Only a false-to-true edge fires DoAction, so
	/// holding a click does not repeat it.
	/// </summary>
	protected bool clickOld = false;
	protected bool clickNew = false;
	/// <summary>
	/// Progress of the exit gesture from 0 to 1. exitClick becomes true only on the frame the
	/// charge reaches 1.
	/// </summary>
	private float exitCharge = 0.0f;
	private bool exitClick = false;
	
	public AudioClip audioMenuMusic;
	public AudioClip audioMenuMusicWin;
	public AudioClip audioMenuMusicLose;
	public AudioClip audioMenuMusicWinner;
	public AudioClip audioMenuMusicCredits;
	
	public GameObject soundClick;
	public GameObject soundOnHover;
	
	public bool forceMenuPage = false;
	public bool testingMenu = false;
	public bool testingPlacer = false;
	public bool testingHits = false;
	public Menu.ItemId placerPageItem;
	protected float menuTimer = 0;
	protected int scoreStep;
	protected float scoreTime = 0;
	
	/// <summary>
	/// Font sizes captured from the styles in Start. Update overwrites each style's fontSize every
	/// frame, so these copies keep the unscaled base values.
	/// </summary>
	protected int menuItemFontSize;
	protected int menuItemSelectedFontSize;
	protected int menuItemDisabledFontSize;
	protected int menuItemShadowFontSize;
	protected int menuItemTitleFontSize;
	protected int menuTitleShadowFontSize;
	protected int menuItemLowerFontSize;
	
	protected ManagerVolleyGame gameManager;
	/// <summary>
	/// Scene names indexed by levelArcadeCount or the selected level slot. GetLevelNameById guards
	/// the index.
	/// </summary>
	private static string[] LevelNames = { "JamaicaAndroid", "CubaAndroid", "EgyptAndroid", "SidneyAndroid", "Mosca_NightAndroid_2" };
	
	protected ManagerTournament managerTournament;
	/// <summary>
	/// 0 while choosing the player's team, 1 while choosing the opponent in a quick match.
	/// </summary>
	private int curSelectPhase;
	private MenuCursor cursor;
	private Radar radar;
	
	/// <summary>
	/// True while either mouse button is held or when any key went down this frame. The game-over
	/// pages use it to skip early.
	/// </summary>
	public static bool HasSkipped()
	{
		if(Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.anyKeyDown) return true;
		return false;
	}	
	
	/// <summary>
	/// Sets changeLevelStreaming first, which makes Update return early, so no further input or
	/// page logic runs during the load. Because UpdateMenu stops running, the GAME_LOADING check
	/// cannot start a second load.
	/// </summary>
	public void LoadLevel(string name)
	{
		if(radar != null) radar.SetRefreshRate(2);
		changeLevelStreaming = true;
		changeLevelProgress = 0.0f;
		
		AsyncOperation async = Application.LoadLevelAsync(name);		
		StartCoroutine(LoadLevelAsync(async));
	}
	
	public void SetNextPage(Menu.MenuPageId next)
	{
		menuPageNext = next;
	}
	
	/// <summary>
	/// After LoadingDelay, copies async.progress into changeLevelProgress each frame until the load
	/// is done; OnGUI shows it as a percentage.
	/// </summary>
	private IEnumerator LoadLevelAsync(AsyncOperation async)
	{
		yield return new WaitForSeconds(LoadingDelay);
		while(!async.isDone)
		{
			changeLevelProgress = async.progress;
			yield return null;
		}
	}
	
	
	/// <summary>
	/// Linear search of pages. The first page with a matching id wins, and null is returned when
	/// none matches.
	/// </summary>
	private MenuManagerPage GetPage(Menu.MenuPageId _id)
	{
		foreach (MenuManagerPage menuPage in pages)
		{
			if (menuPage.menuPage == _id) return menuPage;
		}
		return null;
	}
	
	/// <summary>
	/// Creates one flag item for team id on the given page. Each flag sits 0.2 screen widths apart,
	/// starting at 0.5, with scrollIdx equal to id. Example: id 3 gets x 1.1, and after three
	/// scroll steps scrollOffset.x is -0.6 widths, so it is drawn at the centre 0.5.
	/// </summary>
	private void AddSquadButton(int id, Menu.MenuPageId page)
	{
		MenuManagerPage page_ref = GetPage(page);
		if(page_ref == null) return;
		
		// The 0.2 spacing matches the Screen.width*0.2 scroll distance in DoAction, so scrollPos n
		// always lands flag n at the screen centre.
		float px = (float)id*0.2f+0.5f;
		float py = 0.6f;
		
        
		MenuManagerItem squadButton = new MenuManagerItem();
            squadButton.buttonId = Menu.ItemId.BUTTON_BG_MAIN+ id;
			squadButton.isButton = false;
			squadButton.isButtonActive = true;
			squadButton.textLocalized = ManagerLanguages.eLocalizedStrings.L_TEAM_UNITED_STATES+id;
			squadButton.normalImage = managerTournament.m_Squads[id].m_Flag;
			squadButton.selectImage = managerTournament.m_Squads[id].m_FlagSelected;
			squadButton.disabledImage = managerTournament.m_Squads[id].m_FlagDisabled;
			squadButton.xAlignement = XAlignementType.CENTER;
			squadButton.yAlignement = YAlignementType.MIDDLE;
			squadButton.virtualPosition.x = px;
			squadButton.virtualPosition.y = py;
			squadButton.scale = 0.7f;
			squadButton.scrollable = true;
			squadButton.scrollIdx = id;
			page_ref.buttons.Add(squadButton);
	}
	
	/// <summary>
	/// Adds a flag for team id at slot pos on the given page: pos 0 goes to x 0.3 and pos 1 goes to
	/// x 0.7. Its item id is BUTTON_BG_MAIN+pos, so UpdateSquadIcon can find the slot again by
	/// position rather than by team.
	/// </summary>
	private void AddSquadIcon(int id, int pos, Menu.MenuPageId page)
	{
		MenuManagerPage page_ref = GetPage(page);
		if(page_ref == null) return;
		
		float px = 0.3f+0.4f*pos;
		float py = 0.5f;
		
        
		MenuManagerItem squadButton = new MenuManagerItem();
			squadButton.buttonId = Menu.ItemId.BUTTON_BG_MAIN+pos;
			squadButton.isButton = false;
			squadButton.isButtonActive = true;
			squadButton.textLocalized = ManagerLanguages.eLocalizedStrings.L_TEAM_UNITED_STATES+id;
			squadButton.normalImage = managerTournament.m_Squads[id].m_Flag;
			squadButton.selectImage = managerTournament.m_Squads[id].m_FlagSelected;
			squadButton.disabledImage = managerTournament.m_Squads[id].m_FlagDisabled;
			squadButton.xAlignement = XAlignementType.CENTER;
			squadButton.yAlignement = YAlignementType.MIDDLE;
			squadButton.virtualPosition.x = px;
			squadButton.virtualPosition.y = py;
			squadButton.scrollable = true;
			page_ref.buttons.Add(squadButton);
	}
	
	/// <summary>
	/// Swaps the flag images and localized name of slot pos to team id. It searches only the page
	/// named by menuPageNext, so it is called from PageChanged while TOURNAMENT_PAGE is the
	/// incoming page. The item's text is refreshed later by ChangeLanguage.
	/// </summary>
	private void UpdateSquadIcon(int id, int pos)
	{
			Menu.ItemId button =Menu.ItemId.BUTTON_BG_MAIN+pos;
			MenuManagerItem squadButton = GetNextItemById(button);
			if(squadButton!=null)
			{
				squadButton.textLocalized = ManagerLanguages.eLocalizedStrings.L_TEAM_UNITED_STATES+id;
				squadButton.normalImage = managerTournament.m_Squads[id].m_Flag;
				squadButton.selectImage = managerTournament.m_Squads[id].m_FlagSelected;
				squadButton.disabledImage = managerTournament.m_Squads[id].m_FlagDisabled;
			}
	}
	
	/// <summary>
	/// Rewrites the text of every item that has a localized string id. It also reassigns each
	/// item's menuPage, which the hit-test and render loops compare against menuPageCurr.
	/// </summary>
	public void ChangeLanguage()
	{
		foreach (MenuManagerPage menuPage in pages)
		{
			foreach (MenuManagerItem pageItem in menuPage.buttons)
			{
				pageItem.menuPage = menuPage.menuPage;
				// refresh localized strings
				if(pageItem.textLocalized != ManagerLanguages.eLocalizedStrings.L_NONE)
					pageItem.text = ManagerLanguages.instance.L(pageItem.textLocalized);
			}
		}
	}
	
	/// <summary>
	/// Finds the shared cursor and, for hand input, the radar, whose refresh rate LoadLevel later
	/// lowers.
	/// </summary>
	private void Start () 
	{
		cursor = (MenuCursor)FindObjectOfType(typeof(MenuCursor));

		// Radar stays null for every other input type, and FillInputData and FitBackground use
		// that null to choose the mouse path and the black camera placeholder.
		if(InputManager.GetInputType()==InputManager.InputType.Daltetor)
			radar = (Radar)FindObjectOfType(typeof(Radar));
		else radar = null;
		if(radar!=null) radar.SetRefreshRate(15f);

		// generate fading texture
		fadingTexture = new Texture2D(1, 1);
		fadingTexture.SetPixel(0, 0, Color.white);
		fadingTexture.Apply();
		
		managerTournament = ManagerTournament.singleton;
		gameManager = ManagerVolleyGame.instance();
		
		// reset game manager to defaults
		gameManager.Dump();
		
		// recover current page from game manager	
		if(!testingMenu && !forceMenuPage) menuPageCurr = gameManager.currentPage;
		
		// With hand tracking, a return to MAIN goes through CALIBRATION first; UpdateMenu leaves
		// that page once tracking is active.
		if(menuPageCurr == Menu.MenuPageId.MAIN && InputManager.GetInputType() == InputManager.InputType.Daltetor)
		{
			menuPageCurr = Menu.MenuPageId.CALIBRATION;
		}
		
		// Making next equal to current prevents UpdateMenu from running PageChanged for the
		// starting page.
		menuPageNext = menuPageCurr;
		
		// setting up manager for initial menu system
		menuPageCurrent = GetPage(menuPageCurr);

		lastHover = null;
		changeLevelRequested = false;
		changeLevelStreaming = false;
		changeLevelProgress = 0.0f;
		menuTimer = 0;
		scoreStep = -1;
		scoreTime = 0;
		fade = true;
		fadeAlpha = 1f;
		fadeDir = -1f;
		
		// fill buttons for next page (fill squad icons)
		int j=0;
		for(j=0;j< 16;j++)
		{
			AddSquadButton(j, Menu.MenuPageId.SELECT_TEAM);
		}
		
		// Runs before the icons are added, so the two icons show the teams that
		// GetNextMatchToBePlayed just wrote into chooseTeamA and chooseTeamB.
		if(menuPageCurr == Menu.MenuPageId.TOURNAMENT_PAGE) PrepareNextTournamentGame();
		
		AddSquadIcon(gameManager.chooseTeamA,0, Menu.MenuPageId.TOURNAMENT_PAGE);
		AddSquadIcon(gameManager.chooseTeamB,1, Menu.MenuPageId.TOURNAMENT_PAGE);
		
		// reset old button hover states
		foreach (MenuManagerPage menuPage in pages)
		{
			foreach (MenuManagerItem menuItem in menuPage.buttons)
			{
				menuItem.menuPage = menuPage.menuPage;
				menuItem.isButtonActive = true;
				// setup localized strings
				if(menuItem.textLocalized != ManagerLanguages.eLocalizedStrings.L_NONE)
					menuItem.text = ManagerLanguages.instance.L(menuItem.textLocalized);
			}
		}
		// new page 
		ResetNewPage(menuPageCurr);
        
		// The loading page starts without a fade, and fadeDir is already +1 so a later Fade keeps
		// the same direction.
		if(menuPageCurr == Menu.MenuPageId.GAME_LOADING)
		{
			fade = false;
			fadeAlpha = 0;
			fadeDir = +1;
		}
		
		// Arriving after a won arcade match advances to the next arena before saving. Example:
		// count 1 becomes 2 and levelName becomes LevelNames[2].
		if(menuPageCurr == Menu.MenuPageId.GAME_OVER_WIN)
		{
		    if(gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_ARCADE)
			{
				gameManager.levelArcadeCount++;
				gameManager.levelName = GetLevelNameById(gameManager.levelArcadeCount);
			}
			SaveStatus();
		}
		else
		if(menuPageCurr == Menu.MenuPageId.GAME_OVER_LOSE)
		{
			gameManager.ResetAll();
			gameManager.levelArcadeCount = 0;
			SaveStatus();
		}
		else
		if(menuPageCurr == Menu.MenuPageId.TOURNAMENT_LOSE)
		{
			ManagerTournament.singleton.m_PlayerTeam = -1;
			SaveStatus();
		}
		else
		if(menuPageCurr == Menu.MenuPageId.TOURNAMENT_WIN)
		{
			ManagerTournament.singleton.m_PlayerTeam = -1;
			SaveStatus();
		}
		
		// The default page id and the ending movie start no menu music; every other page plays the
		// standard track or its win, lose or credits clip.
		if(menuPageCurr == Menu.MenuPageId.NONE || menuPageCurr == Menu.MenuPageId.ENDING_MOVIE)
		{
		}
		else
		{
			if(audio!=null)
			{
			    audio.clip = audioMenuMusic;
				if(menuPageCurr == Menu.MenuPageId.GAME_OVER_WIN) audio.clip = audioMenuMusicWin;
				if(menuPageCurr == Menu.MenuPageId.GAME_OVER_LOSE) audio.clip = audioMenuMusicLose;
				if(menuPageCurr == Menu.MenuPageId.CREDITS) audio.clip = audioMenuMusicCredits;
				audio.Play();
			}
		}

		// Captured after the inspector values are set and before the first Update scales them.
		menuItemFontSize = menuItem.fontSize;
		menuItemSelectedFontSize = menuItemSelected.fontSize;
		menuItemDisabledFontSize = menuItemDisabled.fontSize;
		menuItemShadowFontSize = menuItemShadow.fontSize;
		menuItemTitleFontSize = menuItemTitle.fontSize;
		menuTitleShadowFontSize = menuTitleShadow.fontSize;
		menuItemLowerFontSize = menuItemLower.fontSize;
	}
	
	/// <summary>
	/// Starts a fade to black. When fadeAlpha reaches 1, Update runs UpdateMenu and reverses the
	/// direction, so the page switch happens under full black.
	/// </summary>
	private void Fade()
	{
		fade = true;
		fadeDir = 1.0f;
	}
	
	/// <summary>
	/// Runs while menuPageCurr is still the old page and menuPageNext is the new one. It first
	/// closes state belonging to the old page, then resets shared scroll and exit state, then
	/// prepares items on the new page through GetNextItemById. It ends with ResetNewPage.
	/// </summary>
	private void PageChanged()
	{
		if(menuPageCurr == Menu.MenuPageId.CREDITS)
		{
			// close credits manager
			Credits credits = (Credits)FindObjectOfType(typeof(Credits));
			if(credits != null) credits.Close();
		}
		else
		if(menuPageCurr == Menu.MenuPageId.GAME_OVER_ARCADE)
		{
			audio.clip = audioMenuMusic;
			audio.Play();
		}

		// Scroll position and offset are shared by the team and level carousels, so each page
		// change starts back at index 0.
		scrollPos = 0;
		scrollOffset.x = 0;
		// reset exit slider
		exitCharge = 0.0f;

		InputManager.ResetMouseClick();
		if(menuPageNext == Menu.MenuPageId.CREDITS)
		{
			// start credits rolling...
			Credits credits = (Credits)FindObjectOfType(typeof(Credits));
			if(credits != null) credits.Open();
		}
		else
		if(menuPageNext == Menu.MenuPageId.GAME_OVER_ARCADE)
		{
			audio.clip = audioMenuMusicWinner;
			audio.Play();
		}
		else 
		if(menuPageNext == Menu.MenuPageId.NEW_OR_CONTINUE)
		{
			// GetItemById searches all pages, so this finds the continue button wherever it is
			// placed. It is enabled only when a save with a team exists.
			MenuManagerItem i = GetItemById(Menu.ItemId.BUTTON_CONTINUE);
			if(i!=null)
				i.isButtonActive = ExistSave();
		}
		else
		if(menuPageNext == Menu.MenuPageId.SELECT_LEVEL)
		{
			PlayersDb.load();
			PlayerData player = PlayersDb.getCurPlayer();
			scrollPos = 0;
			scrollOffset.x = 0;
			// The level carousel starts at index 0, so previous is disabled and next is enabled.
			MenuManagerItem i = GetNextItemById(Menu.ItemId.BUTTON_PREV_LEVEL);
			if(i!=null) i.isButtonActive = false;
			i = GetNextItemById(Menu.ItemId.BUTTON_NEXT_LEVEL);
			if(i!=null) i.isButtonActive = true;			
		}
		else
		if(menuPageNext == Menu.MenuPageId.GAME_MODE)
		{
			MenuManagerItem i = GetNextItemById(Menu.ItemId.BUTTON_2_PLAYERS_VS);
			if(i!=null)
			{
				if(gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
					i.isButtonActive = true;
				else i.isButtonActive = false;
			}
		}
		else
		if(menuPageNext==Menu.MenuPageId.TOURNAMENT_PAGE)
		{
				UpdateSquadIcon(gameManager.chooseTeamA,0);
				UpdateSquadIcon(gameManager.chooseTeamB,1);
				// Needed because UpdateSquadIcon changed textLocalized but not the displayed text.
				ChangeLanguage();
		}
		else
		if(menuPageNext==Menu.MenuPageId.SELECT_TEAM)
		{
			MenuManagerItem i = GetNextItemById(Menu.ItemId.TITLE);
			if(i!=null)
			{
				// Phase 0 asks for the player's team and phase 1 for the opponent.
				if(curSelectPhase == 0)
					i.text = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_TITLE_SELECT_TEAM);
				else i.text = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_TITLE_SELECT_TEAM_OTHER);
			}
			
			MenuManagerPage page = GetMenuPageNext();
			for (int k= 0;k< page.buttons.Count;k++)
			{
				MenuManagerItem menuItem = page.buttons[k];
				// Re-enables all 16 flags, then in phase 1 disables the flag of the team already
				// picked as A so it cannot also be chosen as B.
				if(menuItem.buttonId >= Menu.ItemId.BUTTON_BG_MAIN && menuItem.buttonId <= Menu.ItemId.BUTTON_BG_MAIN+15)
				{
					menuItem.isButtonActive = true;
					if(curSelectPhase > 0 && menuItem.buttonId == Menu.ItemId.BUTTON_BG_MAIN+gameManager.chooseTeamA)
						menuItem.isButtonActive = false;
				}
			}
			scrollPos = 0;
			scrollOffset.x = 0;
			// disable decrease item
			i = GetNextItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_DX);
			if(i!=null) i.isButtonActive = false;
			i = GetNextItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_SX);
			if(i!=null) i.isButtonActive = true;
			
			i = GetNextItemById(Menu.ItemId.BUTTON_TEAM_SELECT);
			if(i!=null)
			{
				if(curSelectPhase == 0) i.isButtonActive = true;
				else
				{
					print("scrl="+scrollPos+" choA="+gameManager.chooseTeamA);
					// Since scrollPos was just reset to 0, the select button is disabled in phase
					// 1 only when team 0 is chooseTeamA.
					i.isButtonActive = scrollPos != gameManager.chooseTeamA;
				}
			}
		}

		// reset target page
		ResetNewPage(menuPageNext);
	}
	
	/// <summary>
	/// Applies per-page rules to the items of the given page only. It resets the hover phase of
	/// buttons, and it shows the quick and tournament logos according to the current game mode. The
	/// back-to-input-choice button and the trial logo are always disabled here.
	/// </summary>
	private void ResetNewPage(Menu.MenuPageId page)
	{
		foreach (MenuManagerPage menuPage in pages)
		{
			if (menuPage.menuPage != page) continue;
			
			foreach (MenuManagerItem menuItem in menuPage.buttons)
			{
				// disable back button in login page
				if(menuItem.buttonId == Menu.ItemId.BUTTON_BACK_CHOOSE_INPUT) menuItem.isButtonActive = false;
				// disable fake buttons
				if(menuItem.buttonId == Menu.ItemId.LOGO_TRIAL) menuItem.isButtonActive = false;
				// reset hover value
				if(menuItem.isButton) menuItem.onHoverTime = 0;
				else
				if(menuItem.buttonId == Menu.ItemId.LOGO_QUICK) menuItem.isButtonActive = (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH);
				else
				if(menuItem.buttonId == Menu.ItemId.LOGO_TOURNAMENT) menuItem.isButtonActive = (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_ARCADE);
			}
		}
	}
	
	/// <summary>
	/// Only tournament mode writes a save. It stores difficulty, arena index and total score, and
	/// marks the current arena index as unlocked. isArcade follows the stored player's playerTeam,
	/// and a negative playerTeam means no tournament is in progress.
	/// </summary>
	void SaveStatus()
	{
	    if(gameManager.levelMode != ManagerGame.GameplayMode.GAMEPLAY_ARCADE) return;
		
		PlayersDb.setPlayer("player");
		PlayerData player = PlayersDb.getCurPlayer();
		if(player!=null)
		{
			player.difficulty = (int)gameManager.levelDifficulty;
			player.arcadeLevel = gameManager.levelArcadeCount;
			player.score = gameManager.score_total;
			
			// The index is used directly in unlocked, so levelArcadeCount must stay within that
			// array's length.
			if(gameManager.levelArcadeCount >= 0) player.unlocked[gameManager.levelArcadeCount] = true;
			
			player.updateFromManager();
			
			if(player.playerTeam<0)
				player.isArcade = false;
			else
				player.isArcade = true;

			PlayersDb.save();
		}
	}
	
	/// <summary>
	/// Reloads the database and reports a save only when a current player exists with a playerTeam
	/// of 0 or more.
	/// </summary>
	bool ExistSave()
	{
		PlayersDb.load();
		PlayerData player = PlayersDb.getCurPlayer();
		if(player!=null)
		{
			if(player.playerTeam<0)
				return false;
			else
				return true;
		}
		else 
		{
			return false;
		}
	}
	
	/// <summary>
	/// Rebuilds tournament mode from the saved player as a single-player game. It then asks the
	/// tournament for the next fixture and shows TOURNAMENT_PAGE. If no player is stored, nothing
	/// changes, although DoAction still plays its click and fade.
	/// </summary>
	void ContinueGame()
	{
		PlayersDb.load();
		PlayerData player = PlayersDb.getCurPlayer();
		if(player!=null)
		{
			gameManager.levelDifficulty = (ManagerGame.GameplayDifficulty)player.difficulty;
			gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_ARCADE;
			gameManager.levelArcadeCount = player.arcadeLevel;
			gameManager.playMode = ManagerGesture.GestureMode.MODE_SINGLE;
			gameManager.requiredPlayersNum = 1;
			gameManager.score_total = player.score;
			gameManager.loadedFromMenu = true;
			gameManager.levelName = GetLevelNameById(gameManager.levelArcadeCount);
			player.updateToManager();
			managerTournament.GetNextMatchToBePlayed(ref gameManager.chooseTeamA, ref gameManager.chooseTeamB);
			menuPageNext = Menu.MenuPageId.TOURNAMENT_PAGE;
		}
	}
	
	/// <summary>
	/// Advances the bracket, loads the next pairing into chooseTeamA and chooseTeamB, and saves, in
	/// that order.
	/// </summary>
	void PrepareNextTournamentGame()
	{

		managerTournament.PrepareNextMatches();
		managerTournament.GetNextMatchToBePlayed(ref gameManager.chooseTeamA, ref gameManager.chooseTeamB);
		SaveStatus();
		
	}
	
	/// <summary>
	/// Maps the tournament stage to an arena and difficulty: 8 gives arena 0 EASY, 4 gives arena 1
	/// MEDIUM, 2 gives arena 2 MEDIUM, and 1 gives arena 4 HARD. Any other stage keeps arena 0 and
	/// leaves the difficulty unchanged. Example: stage 2 loads LevelNames[2] at MEDIUM.
	/// </summary>
	void GoNextTournamentGame()
	{
	    gameManager.levelArcadeCount = 0;
		
		if(managerTournament.m_Stage == 8) 
		{
			gameManager.levelArcadeCount = 0;
			gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.EASY;
		}
		if(managerTournament.m_Stage == 4) 
		{
			gameManager.levelArcadeCount = 1;
			gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.MEDIUM;
		}
		if(managerTournament.m_Stage == 2) 
		{
			gameManager.levelArcadeCount = 2;
			gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.MEDIUM;
		}
		if(managerTournament.m_Stage == 1) 
		{
			gameManager.levelArcadeCount = 4;
			gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.HARD;
		}
		
		gameManager.levelName = GetLevelNameById(gameManager.levelArcadeCount);
		
		menuPageNext = Menu.MenuPageId.GAME_LOADING;
		
	}
	    
	/// <summary>
	/// Applies a pending page change and then the time-based rules of the current page. menuTimer
	/// restarts at 0 on every change, so each page's delays count from its arrival.
	/// </summary>
	private void UpdateMenu()
	{	
            
		// change page?
		if(menuPageCurr != menuPageNext)
		{
			PageChanged();
			menuTimer = 0;
			menuPageCurr = menuPageNext;
			menuPageCurrent = GetPage(menuPageCurr);
		}
		
		// start high score animation...
		if(menuPageCurr == Menu.MenuPageId.GAME_OVER_ARCADE)
		{
			// After 1.5 seconds the high-score page returns to MAIN when skipped, or by itself
			// after 42 seconds.
			if(menuTimer >= 1.5f)
			{
				if(HasSkipped() || menuTimer >= 42)
				{
					audio.clip = audioMenuMusic;
					audio.Play();
					menuPageNext = Menu.MenuPageId.MAIN;
				}
			}
		}		
		
		if(menuPageCurr == Menu.MenuPageId.GAME_OVER_LOSE)
		{
			if(menuTimer >= 1.5f)
			{
				// The lose page waits for the length of the clip Start chose for it, unless
				// skipped after 1.5 seconds.
				if(HasSkipped() || menuTimer >= audio.clip.length)
				{
					audio.clip = audioMenuMusic;
					audio.Play();
					menuPageNext = Menu.MenuPageId.MAIN;
				}
			}
		}
		
		if(menuPageCurr == Menu.MenuPageId.GAME_OVER_WIN)
		{
			scoreTime+= Time.deltaTime;
		}
		
		// wait for level change...
		if(menuPageCurr == Menu.MenuPageId.GAME_LOADING)
		{
			// After a 2-second hold the load starts. The changeLevelStreaming test guards against
			// a second LoadLevel call.
			if(menuTimer >= 2f)
			{
				if(!changeLevelStreaming)
				{
					LoadLevel(gameManager.levelName);
				}
			}
		}

		// daltetor menu
		if(menuPageCurr == Menu.MenuPageId.CALIBRATION)
		{
			if(InputManager.GetInputType() != InputManager.InputType.Daltetor)
			{
				menuPageNext = Menu.MenuPageId.MAIN;
			}
			else 
				if(XtrGameInput.IsActive() && !changeLevelRequested)
			{
				menuPageNext = Menu.MenuPageId.MAIN;
			}
		}
	}
			
	/// <summary>
	/// Scales fonts, then reads input and checks buttons unless paused, then advances the fade.
	/// While fading, UpdateMenu runs only at the moment the screen is fully black.
	/// </summary>
	private void Update()
	{
		// update font size
		float f = (float)Screen.width/RefDimX;
		menuItem.fontSize = (int)(menuItemFontSize*f);
		menuItemSelected.fontSize = (int)(menuItemSelectedFontSize*f);
		menuItemDisabled.fontSize = (int)(menuItemDisabledFontSize*f);
		menuItemShadow.fontSize = (int)(menuItemShadowFontSize*f);
		menuItemTitle.fontSize = (int)(menuItemTitleFontSize*f);
		menuTitleShadow.fontSize = (int)(menuTitleShadowFontSize*f);
		menuItemLower.fontSize = (int)(menuItemLowerFontSize*f);
		// stop update if changing level		
		if(changeLevelStreaming) return;
		
		// handle pause / unpause game
		if(!InputManager.IsPaused())
		{
			FillInputData();
			
			// Buttons are ignored during a carousel scroll until fewer than 3 pixels remain, so a
			// click cannot land on an item still moving.
			if(!scrolling || Mathf.Abs(scrollRemain) <= 3) CheckButtons();
			
			// update menu_start counter
			menuTimer += Time.deltaTime;
		}

		// fade in / fade out system
		if(fade)
		{
			// fadeDir is ±1, so each half of the fade takes about one second.
			fadeAlpha += fadeDir * Time.deltaTime;
			if(fadeDir < 0.0f)
			{
				if(fadeAlpha <= 0)
				{
					fade = false;
					fadeAlpha = 0.0f;
				}
			}
			else
			{
				if(fadeAlpha >= 1)
				{
					UpdateMenu();
					fadeDir = -1.0f;
					fadeAlpha = 1.0f;
				}
			}
			return;
		}

		UpdateMenu();
	}
        
	/// <summary>
	/// Draws the current page's background over the whole screen. If the page shows the camera
	/// view, it also draws camView, converted from the 1024x768 reference to screen pixels. The
	/// radar image is used when present, otherwise a black-tinted rectangle.
	/// </summary>
	private void FitBackground(Menu.MenuPageId page)
	{
		// fit background
		float backW = Screen.width;
		float backH = Screen.height;
		if(menuPageCurrent != null && menuPageCurrent.background != null)
			GUI.DrawTexture(new Rect(0,0, backW, backH), menuPageCurrent.background);
		if(menuPageCurrent != null && menuPageCurrent.showCamView)
		{
			float dimScaleX = Screen.width/RefDimX;
			float dimScaleY = Screen.height/RefDimY;
			if(radar != null)
			{
				radar.DrawImage(new Rect(camView.x*dimScaleX,camView.y*dimScaleY,
				                       camView.width*dimScaleX, camView.height*dimScaleY));
			}
			else
			{	
				GUI.color = Color.black;
				GUI.DrawTexture(new Rect(camView.x*dimScaleX, camView.y*dimScaleY,
				                       camView.width*dimScaleX, camView.height*dimScaleY), menuPageCurrent.background);
				GUI.color = Color.white;
			}
		}
	}
	
	/// <summary>
	/// Produces this frame's pointer, click and exit charge. Mouse input is used directly. For hand
	/// input the pointer is the centre of the nearest active button when a hand is close enough,
	/// and otherwise it stays off screen. The cursor supplies the click.
	/// </summary>
	public void FillInputData()
	{
		float oldExit = exitCharge;
		clickOld = clickNew;
		if(radar != null)
		{
			// Start off screen each frame, so with no snap target the pointer hits nothing.
			pointer.x = -1000;
			pointer.y = -1;
			clickNew = false;
			// With tracking lost, the pointer is hidden and the exit charge is cleared, and the
			// method returns before the exitClick check.
			if(!XtrGameInput.IsActive())
			{
				MenuCursor.SetPos(pointer);
				clickNew = false;
				exitCharge = 0.0f;
				return;		
			}
			
			// Holding the exit pose, or having requested a level, freezes the pointer off screen
			// so only the exit gesture can act.
			if(InputManager.GetCurrentPose(0) != InputManager.GestureAction.EXIT && !changeLevelRequested)
			{ // left and right hand
				float right_hand_x = XtrGameInput.RightAbsHand.x;
				float right_hand_y = XtrGameInput.RightAbsHand.y;
				float left_hand_x = XtrGameInput.LeftAbsHand.x;
				float left_hand_y = XtrGameInput.LeftAbsHand.y;
				
				// Maps a hand coordinate into screen pixels through camView, the on-screen camera
				// rectangle in 1024x768 units. The y value is flipped because GUI coordinates grow
				// downward.
				right_hand_x = (right_hand_x*camView.width/RefDimX + camView.x/RefDimX)*Screen.width;
				right_hand_y = (1-(right_hand_y*camView.height/RefDimY + 0.5f*camView.y/RefDimY))*Screen.height;
				
				left_hand_x = (left_hand_x*camView.width/RefDimX + camView.x/RefDimX)*Screen.width;
				left_hand_y = (1-(left_hand_y*camView.height/RefDimY + 0.5f*camView.y/RefDimY))*Screen.height;

				// Snap tolerance is one sixth of the camera rectangle's on-screen size on each
				// axis.
				float snap_c_x = (camView.width*Screen.width/RefDimX)/6;
				float snap_c_y = (camView.height*Screen.height/RefDimY)/6;
				
				Vector2 nearestRight = GetNearestSnapPos(right_hand_x,right_hand_y);
				// Manhattan distance from each hand to its nearest button centre; the closer hand
				// wins, and on a tie the right hand is used.
				float minDistRight = Mathf.Abs(right_hand_x-nearestRight.x)+Mathf.Abs(right_hand_y-nearestRight.y);
				
				Vector2 nearestLeft = GetNearestSnapPos(left_hand_x,left_hand_y);
				float minDistLeft = Mathf.Abs(left_hand_x-nearestLeft.x)+Mathf.Abs(left_hand_y-nearestLeft.y);
				
				if(minDistLeft < minDistRight)
				{
					if( Mathf.Abs(left_hand_x-nearestLeft.x) < snap_c_x &&
						Mathf.Abs(left_hand_y-nearestLeft.y) < snap_c_y)
						pointer = nearestLeft;
				}
				else
				{
					if( Mathf.Abs(right_hand_x-nearestRight.x) < snap_c_x &&
						Mathf.Abs(right_hand_y-nearestRight.y) < snap_c_y)
						pointer = nearestRight;
				}				
			}
			MenuCursor.SetPos(pointer);
			// The click comes from the cursor object even though the pointer position is set here.
			clickNew = cursor.GetClick();
			if(InputManager.GetCurrentPose(0) == InputManager.GestureAction.EXIT)
			{
				// Example: with clickDelay 3, holding the pose for 1.5 seconds gives a charge of
				// 0.5. Any other pose resets the charge to 0.
				exitCharge += Time.deltaTime / clickDelay;
			}
			else
			{
				exitCharge = 0.0f;
			}
		}
		else
		{
			// Input.mousePosition counts y from the bottom, while GUI rectangles count from the
			// top, hence the flip.
			pointer.x = Input.mousePosition.x;
			pointer.y = Screen.height - Input.mousePosition.y;
			clickNew = Input.GetMouseButton(0);
			// The T key stands in for the exit pose with the mouse.
			if(Input.GetKey(KeyCode.T))
			{
				exitCharge += Time.deltaTime / clickDelay;
			}
			else
			{
				exitCharge = 0.0f;
			}
		}
		
		// check exit slider completed ?
		if(exitCharge > 1) exitCharge = 1;
		// The charge is clamped at 1. exitClick fires only on the crossing frame, so a held pose
		// does not repeat the action; the pose must be released to reset the charge.
		if(oldExit < 1 && exitCharge >= 1) exitClick = true;
	} 
	
	
	/// <summary>
	/// Out-of-range indices, including negatives, return the fixed fallback name instead of
	/// throwing.
	/// </summary>
	private string GetLevelNameById(int i)
	{
		if(i < 0 || i >= LevelNames.Length) 
			return "Jamaica";
		return LevelNames[i];
	}
	
	/// <summary>
	/// Starts a tournament or a quick match from the current mode; any other mode does nothing.
	/// </summary>
	void NewGame()
	{
		if(gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_ARCADE)
			NewGameTournament();
		if(gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
			NewGameQuick();
	}
	
	/// <summary>
	/// Sets changeLevelRequested, which blocks the hand pointer and calibration, and resets the
	/// game to arena 0. The bracket is rebuilt around chooseTeamA, and GetNextMatchToBePlayed then
	/// overwrites both team choices with the first fixture before the save.
	/// </summary>
	void NewGameTournament()
	{
		changeLevelRequested = true;
		gameManager.ResetAll();
		gameManager.levelArcadeCount = 0;
		gameManager.loadedFromMenu = true;
		gameManager.levelName = GetLevelNameById(gameManager.levelArcadeCount);
		gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.EASY; // the first stage's difficulty, as GoNextTournamentGame sets it
		managerTournament.ResetTournament(gameManager.chooseTeamA);
		managerTournament.GetNextMatchToBePlayed(ref gameManager.chooseTeamA, ref gameManager.chooseTeamB);
		SaveStatus();
		// select first session...
		menuPageNext = Menu.MenuPageId.GAME_LOADING;	
	}
	
	/// <summary>
	/// Keeps the teams, gender and levelName already chosen and goes straight to the loading page.
	/// </summary>
	void NewGameQuick()
	{
		changeLevelRequested = true;
		gameManager.loadedFromMenu = true;
		
		menuPageNext = Menu.MenuPageId.GAME_LOADING;
	}
	
	/// <summary>
	/// Performs the action of one button id, usually by setting menuPageNext. Afterwards it plays
	/// the click sound and starts a fade. Carousel buttons clear the animation flag so their scroll
	/// is not covered by a fade. Exit quits and returns before both.
	/// </summary>
	private void DoAction(MenuManagerItem i)
	{
	    bool animation = true;

		if(i.buttonId == Menu.ItemId.BUTTON_EXIT)
		{
			Application.Quit();
			return;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_TOURNAMENT)
		{
			gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_ARCADE;
			menuPageNext = Menu.MenuPageId.NEW_OR_CONTINUE;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_NEW_GAME)
		{
			gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_ARCADE;
			menuPageNext = Menu.MenuPageId.SELECT_TEAM;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_CONTINUE )
		{
			ContinueGame();
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_CONTINUE_TOURNAMENT )
		{
			GoNextTournamentGame();
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_QUICK_GAME)
		{
			gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH;
			menuPageNext = Menu.MenuPageId.DIFFICULTY;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_BACK_MAIN )
		{
			menuPageNext = Menu.MenuPageId.MAIN;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_EASY )
		{
			gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.EASY;
			menuPageNext = Menu.MenuPageId.SELECT_TEAM;
			curSelectPhase = 0;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_MEDIUM )
		{
			gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.MEDIUM;
			menuPageNext = Menu.MenuPageId.SELECT_TEAM;
			curSelectPhase = 0;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_HARD )
		{
			gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.HARD;
			menuPageNext = Menu.MenuPageId.SELECT_TEAM;
			curSelectPhase = 0;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_BACK_DIFFICULTY )
		{
			menuPageNext = Menu.MenuPageId.MAIN;
		}
		else if(i.buttonId >= Menu.ItemId.BUTTON_BG_MAIN  && i.buttonId <= Menu.ItemId.BUTTON_BG_MAIN+15)
		{
			if(curSelectPhase == 0)
			{
				gameManager.chooseTeamA = (int)i.buttonId-(int)Menu.ItemId.BUTTON_BG_MAIN;
				// go to 2nd phase of selection...
				if(gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
				{
					curSelectPhase = 1;
					menuPageNext = Menu.MenuPageId.SELECT_TEAM;
					PageChanged();
				}
				else
				{
					
					// Tournament mode does not pick an opponent here; NewGameTournament replaces
					// both teams with the first fixture.
					gameManager.chooseTeamB = 0;
					menuPageNext = Menu.MenuPageId.SELECT_GENDER;
				}
			}
			else
			{
				gameManager.chooseTeamB = (int)i.buttonId-(int)Menu.ItemId.BUTTON_BG_MAIN;
				menuPageNext = Menu.MenuPageId.SELECT_GENDER;
			}
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_TEAM_SELECT)
		{
			if(curSelectPhase == 0)
			{
				// The select button picks the flag currently centred by the carousel.
				gameManager.chooseTeamA = scrollPos;
				// go to 2nd phase of selection...
				if(gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
				{
					curSelectPhase = 1;
					menuPageNext = Menu.MenuPageId.SELECT_TEAM;
					MenuManagerItem item = GetCurrentItemById(Menu.ItemId.BUTTON_TEAM_SELECT);
					if(item!=null)
					{
						if(curSelectPhase == 0) item.isButtonActive = true;
						else
						{
							item.isButtonActive = scrollPos != gameManager.chooseTeamA;
						}
					}
					PageChanged();
				}
				else
				{
					gameManager.chooseTeamB = 0;
					menuPageNext = Menu.MenuPageId.SELECT_GENDER;
				}
			}
			else
			{
				gameManager.chooseTeamB = scrollPos;
				menuPageNext = Menu.MenuPageId.SELECT_GENDER;
			}
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_SCROLL_TEAMS_SX)
		{
			MenuManagerItem next = GetCurrentItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_DX);
			if(next!=null) next.isButtonActive = true;
			// SX moves focus right (scrollPos+1) while the content slides left (scrollDir -1).
			// Index 15 is the last of the 16 teams, so SX is disabled there.
			scrollPos+=1;
			if(scrollPos >= 15)
			{
				next = GetCurrentItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_SX);
				if(next!=null) next.isButtonActive = false;
			}
			scrolling = true;
			scrollDir = -1;
			// One step is 0.2 screen widths, the same spacing AddSquadButton uses between flags.
			scrollRemain = Screen.width*0.2f;
			animation = false;	// disable main screen animation
			// Clears the pending click so the same press is not read again on the next frame.
			InputManager.ResetMouseClick();
			
			next = GetCurrentItemById(Menu.ItemId.BUTTON_TEAM_SELECT);
			if(next!=null)
			{
				if(curSelectPhase == 0) next.isButtonActive = true;
				else
				{
					next.isButtonActive = scrollPos != gameManager.chooseTeamA;
				}
			}
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_SCROLL_TEAMS_DX)
		{
			MenuManagerItem next = GetCurrentItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_SX);
			if(next!=null) next.isButtonActive = true;
			// DX moves focus left and slides the content right, and it disables itself at index 0.
			scrollPos-=1;
			if(scrollPos <= 0)
			{
				next = GetCurrentItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_DX);
				if(next!=null) next.isButtonActive = false;
			}
			scrolling = true;
			scrollDir = 1;
			scrollRemain = Screen.width*0.2f;
			animation = false;	// disable main screen animation
			InputManager.ResetMouseClick();
			
			next = GetCurrentItemById(Menu.ItemId.BUTTON_TEAM_SELECT);
			if(next!=null) 
			{
				if(curSelectPhase == 0) next.isButtonActive = true;
				else
				{
					next.isButtonActive = scrollPos != gameManager.chooseTeamA;
				}
			}

		}
		else if(i.buttonId == Menu.ItemId.BUTTON_BACK_TEAM )
		{
			// go back to 1st phase of selection...
			curSelectPhase = 0;
			if(gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_ARCADE)
				menuPageNext = Menu.MenuPageId.NEW_OR_CONTINUE;
			else
				menuPageNext = Menu.MenuPageId.DIFFICULTY;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_LEVEL_SELECT )
		{
			// The level carousel's scrollPos is the level index, 0 to 4.
			gameManager.levelName = GetLevelNameById(scrollPos);
			NewGame();
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_NEXT_LEVEL )
		{
			MenuManagerItem next = GetCurrentItemById(Menu.ItemId.BUTTON_PREV_LEVEL);
			if(next!=null) next.isButtonActive = true;
			scrollPos+=1;
			// Five levels means index 4 is the last, so next is disabled there.
			if(scrollPos >= 4)
			{
				next = GetCurrentItemById(Menu.ItemId.BUTTON_NEXT_LEVEL);
				if(next!=null) next.isButtonActive = false;
			}
			scrolling = true;
			scrollDir = -1;
			scrollRemain = Screen.width*0.2f;
			animation = false;	// disable main screen animation
			InputManager.ResetMouseClick();
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_PREV_LEVEL )
		{
			MenuManagerItem next = GetCurrentItemById(Menu.ItemId.BUTTON_NEXT_LEVEL);
			if(next!=null) next.isButtonActive = true;
			scrollPos-=1;
			if(scrollPos <= 0)
			{
				next = GetCurrentItemById(Menu.ItemId.BUTTON_PREV_LEVEL);
				if(next!=null) next.isButtonActive = false;
			}
			scrolling = true;
			scrollDir = 1;
			scrollRemain = Screen.width*0.2f;
			animation = false;	// disable main screen animation
			InputManager.ResetMouseClick();
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_CREDITS )
		{
			menuPageNext = Menu.MenuPageId.CREDITS;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_SINGLE_PLAYER )
		{
			gameManager.score_total = 0;
			gameManager.playMode = ManagerGesture.GestureMode.MODE_SINGLE;
			gameManager.requiredPlayersNum = 1;
			menuPageNext = Menu.MenuPageId.SELECT_GENDER;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_2_PLAYERS )
		{
			gameManager.score_total = 0;
			gameManager.playMode = ManagerGesture.GestureMode.MODE_COOP;
			gameManager.requiredPlayersNum = 2;
			menuPageNext = Menu.MenuPageId.SELECT_GENDER;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_2_PLAYERS_VS )
		{
			gameManager.score_total = 0;
			gameManager.playMode = ManagerGesture.GestureMode.MODE_VS;
			gameManager.requiredPlayersNum = 2;
			menuPageNext = Menu.MenuPageId.SELECT_GENDER;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_BACK_GAME_MODE )
		{
			menuPageNext = Menu.MenuPageId.SELECT_TEAM;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_LEVEL_1 )
		{
			gameManager.levelName = GetLevelNameById(0);
			NewGame();
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_LEVEL_2 )
		{
			gameManager.levelName = GetLevelNameById(1);
			NewGame();
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_LEVEL_3 )
		{
			gameManager.levelName = GetLevelNameById(2);
			NewGame();
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_LEVEL_4 )
		{
			gameManager.levelName = GetLevelNameById(3);
			NewGame();
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_LEVEL_5 )
		{
			gameManager.levelName = GetLevelNameById(4);
			NewGame();
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_BACK_SELECT_LEVEL )
		{
			menuPageNext = Menu.MenuPageId.SELECT_GENDER;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_MALE)
		{
			// Quick match still has to pick an arena, while tournament mode starts at once because
			// its arena comes from the bracket.
			gameManager.isMale = true;
			if(gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
				menuPageNext = Menu.MenuPageId.SELECT_LEVEL;
			else
				NewGame();
		}
		
		else if(i.buttonId == Menu.ItemId.BUTTON_FEMALE)
		{
			gameManager.isMale = false;
			if(gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
				menuPageNext = Menu.MenuPageId.SELECT_LEVEL;
			else
				NewGame();
		}
		
		else if(i.buttonId == Menu.ItemId.BUTTON_BACK_GENDER )
		{
			menuPageNext = Menu.MenuPageId.SELECT_TEAM;
			curSelectPhase = 0;
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_WEBCAM )
		{
			// Input changes reload a whole menu scene synchronously.
			InputManager.SetInputType(InputManager.InputType.Daltetor);
			Application.LoadLevel("Menu_Xtr");
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_MOUSE )
		{
			InputManager.SetInputType(InputManager.InputType.MouseKeyboard);
			Application.LoadLevel("Menu");
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_TOUCH )
		{
			InputManager.SetInputType(InputManager.InputType.TouchScreen);
			Application.LoadLevel("Menu");
		}
		else if(i.buttonId == Menu.ItemId.BUTTON_BACK_CHOOSE_INPUT )
		{
			InputManager.SetInputType(InputManager.InputType.MouseKeyboard);
			Application.LoadLevel("InputSelect");
		}
		if(soundClick != null) soundClick.audio.Play();
		if(animation) Fade();
	}
	
	/// <summary>
	/// Searches only the page being shown. It throws if menuPageCurrent is null, which happens when
	/// no page matches menuPageCurr.
	/// </summary>
	public MenuManagerItem GetCurrentItemById(Menu.ItemId id)
	{
		foreach (MenuManagerItem menuItem in menuPageCurrent.buttons)
		{
			if (menuItem.buttonId == id) return menuItem;
		}
		return null;
	}
	/// <summary>
	/// Returns the page named by menuPageNext, or null.
	/// </summary>
	public MenuManagerPage GetMenuPageNext()
	{
		foreach (MenuManagerPage menuPage in pages)
		{
			if (menuPage.menuPage == menuPageNext) return menuPage;
		}
		
		return null;
	}
	
	/// <summary>
	/// Searches only the page named by menuPageNext. PageChanged uses it to configure the incoming
	/// page before it becomes current.
	/// </summary>
	public MenuManagerItem GetNextItemById(Menu.ItemId id)
	{
		foreach (MenuManagerPage menuPage in pages)
		{
			if (menuPage.menuPage != menuPageNext) continue;
			
			foreach (MenuManagerItem menuItem in menuPage.buttons)
			{
				if (menuItem.buttonId == id) return menuItem;
			}
		}
		return null;
	}

	/// <summary>
	/// Searches every page and returns the first item with the id, whichever page it belongs to.
	/// </summary>
	public MenuManagerItem GetItemById(Menu.ItemId id)
	{
		foreach (MenuManagerPage menuPage in pages)
		{
			foreach (MenuManagerItem menuItem in menuPage.buttons)
			{
				if (menuItem.buttonId == id) return menuItem;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first active button on the current page whose last rendered hitTesting rectangle
	/// contains the pointer.
	/// </summary>
	private MenuManagerItem GetItemBelowPointer()
	{
		foreach (MenuManagerPage menuPage in pages)
		{
			if (menuPage.menuPage !=  menuPageCurr) continue;
			
			foreach (MenuManagerItem menuItem in menuPage.buttons)
			{
				if (menuItem.menuPage !=  menuPageCurr) continue;
				
				if (!menuItem.isButton) continue;
				if (!menuItem.isButtonActive) continue;
				
				if (menuItem.hitTesting.Contains(pointer))
				{
					// pointer below item...
					return menuItem;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Finds the active button whose hitTesting centre is closest to (px, py) by squared distance.
	/// Because the test is &lt;=, a later item wins a tie. The rectangles come from the last
	/// RenderButtons call. Example: centres at (100,100) and (300,100) with the point at (180,100)
	/// give 6400 and 14400, so the first wins.
	/// </summary>
	private MenuManagerItem GetItemNearPointer(float px, float py)
	{
		MenuManagerItem nearItem = null;
		float minDist=0;
		foreach (MenuManagerItem menuItem in menuPageCurrent.buttons)
		{		
			if (!menuItem.isButton) continue;
			if (!menuItem.isButtonActive) continue;
			float cx = (menuItem.hitTesting.xMin+menuItem.hitTesting.xMax)/2;
			float cy = (menuItem.hitTesting.yMin+menuItem.hitTesting.yMax)/2;
			
			float distance = (px-cx)*(px-cx)+(py-cy)*(py-cy);
			
			if(nearItem == null) minDist = distance;
			if(distance <= minDist)
			{
				nearItem = menuItem;
				minDist = distance;
			}
		}
		return nearItem;
	}
	
	/// <summary>
	/// Returns the centre of the nearest active button, or (0,0) when the current page has none.
	/// </summary>
	public Vector2 GetNearestSnapPos(float px, float py)
	{
		MenuManagerItem item = GetItemNearPointer(px,py);
		if(item == null) return Vector2.zero;
		float cx = (item.hitTesting.xMin+item.hitTesting.xMax)/2;
		float cy = (item.hitTesting.yMin+item.hitTesting.yMax)/2;
		return new Vector2(cx, cy);
	}
	
	/// <summary>
	/// Like GetItemBelowPointer but includes non-button and inactive items.
	/// </summary>
	private MenuManagerItem GetAnyItemBelowPointer()
	{
		foreach (MenuManagerItem menuItem in menuPageCurrent.buttons)
		{
			if (menuItem.menuPage !=  menuPageCurr) continue;
			
			if (menuItem.hitTesting.Contains(pointer))
			{
				// pointer below item...
				return menuItem;
			}
		}
		return null;
	}
	
	/// <summary>
	/// With any exit charge, only exit-gesture items are considered; the first active one fires
	/// once exitClick is set. Otherwise it updates each active button's hover state and fires
	/// DoAction on a click edge. Finally it plays the hover sound when the hovered button changes
	/// and reports the hover to InputManager.
	/// </summary>
	private void CheckButtons()
	{
		MenuManagerItem lastBtn = null;
		
		if(exitCharge > 0)
		{
			foreach (MenuManagerPage menuPage in pages)
			{
				if (menuPage.menuPage != menuPageCurr) continue;
				
				foreach (MenuManagerItem menuItem in menuPage.buttons)
				{
					if (menuItem.menuPage !=  menuPageCurr) continue;
					if (!menuItem.useExitGesture) continue;
					if (!menuItem.isButtonActive) continue;
					
					if (exitClick)
					{
						exitClick = false;
						DoAction(menuItem);
					}
				}
			}
		}
		else
		
		{
			foreach (MenuManagerPage menuPage in pages)
			{
				if (menuPage.menuPage != menuPageCurr) continue;
				
				foreach (MenuManagerItem menuItem in menuPage.buttons)
				{
					if (menuItem.menuPage !=  menuPageCurr) continue;
					
					if (!menuItem.isButton) continue;
					if (!menuItem.isButtonActive) continue;
					
					menuItem.onHover = false;
					if (menuItem.hitTesting.Contains(pointer))
					{
						lastBtn = menuItem;
						// pointer below item...
						menuItem.onHover = true;
						// onHoverTime is a phase in radians advancing 4 per second and wrapping at
						// π. RenderButtons turns it into a pulse of |sin| × 20% extra size.
						menuItem.onHoverTime += Time.deltaTime*4f;
						if(menuItem.onHoverTime > 180*Mathf.Deg2Rad)
							menuItem.onHoverTime -= 180*Mathf.Deg2Rad;
						if (!clickOld && clickNew)
						{
							DoAction(menuItem);
						}
					}
					else
					{
						// When the pointer leaves, the pulse finishes smoothly. Past π/2 the phase
						// runs on to π; below it the phase runs back to 0. Example: after 0.5
						// seconds of hover the phase is 2.0 > 1.571, so it rises and hits π about
						// 0.29 seconds later, then resets to 0.
						if(menuItem.onHoverTime > 0)
						{
							if(menuItem.onHoverTime > 90*Mathf.Deg2Rad)
							{// increase towards 180
								menuItem.onHoverTime += Time.deltaTime*4f;
								if(menuItem.onHoverTime > 180*Mathf.Deg2Rad)
									menuItem.onHoverTime = 0;
							}
							else
							{// decrease towards 0
								menuItem.onHoverTime -= Time.deltaTime*4f;
								if(menuItem.onHoverTime < 0)
									menuItem.onHoverTime = 0;
							}
						}
					}
				}
			}
		}
		
		// lastBtn is the last hovered button found in list order, and the hover sound plays only
		// when it changes to a non-null button.
		if(lastBtn != lastHover)
		{
			if(lastBtn != null && soundOnHover != null) soundOnHover.audio.Play();
			lastHover = lastBtn;
		}
		
		// update input manager
		if(lastBtn != null)
			InputManager.SetMouseOver(true, lastBtn.hitTesting.center);
		else
			InputManager.SetMouseOver(false, Vector2.zero);
	}
	
	/// <summary>
	/// Advances the carousel scroll, then draws every item of the current page. Image buttons are
	/// drawn about their centre through GUI.matrix, and their final screen rectangle becomes
	/// hitTesting. Text items are centred on their position. Exit-gesture items crossfade to their
	/// select image as exitCharge rises.
	/// </summary>
	private void RenderButtons()
	{
		// normal resolution is 1920x1080
		float scale = AdjustScaleFactor*Screen.width/1920f;
		
		if(scrolling && !InputManager.IsPaused())
		{
			// Easing runs once per OnGUI call, which Unity can make several times a frame.
			// Example: 200 pixels with scrollSmooth 5 moves 40, then 32, then 25.6 and so on. Once
			// under 0.1 pixel remains, that remainder is added and scrolling stops.
			float step = scrollRemain/scrollSmooth;
			scrollOffset.x += scrollDir*step;
			scrollRemain -= step;
			if(Mathf.Abs(scrollRemain) <= 0.1)
			{
				scrolling = false;
				scrollOffset.x += scrollDir*scrollRemain;
			}
		}
		
		foreach (MenuManagerPage menuPage in pages)
		{
			if (menuPage.menuPage != menuPageCurr) continue;
			
			foreach (MenuManagerItem menuItem in menuPage.buttons)
			{
				if (menuItem.menuPage !=  menuPageCurr) continue;
				
				
				// finalizing values & recalculating...
				float myScale = scale;
				// A scale of 0 is treated as no per-item scale rather than zero size.
				if(menuItem.scale != 0) myScale *= menuItem.scale;
				
				float unfocus_scale = 1.0f;
				// Carousel items other than the focused one are drawn at 70% size.
				if(menuItem.scrollable && menuItem.scrollIdx != scrollPos)
				{
					unfocus_scale *= 0.7f;
				}
				
				// position first holds the anchor in screen pixels and is copied into delta, the
				// centre of the draw. It then becomes a rectangle centred on the origin for
				// drawing under the translated matrix.
				menuItem.position.x = menuItem.virtualPosition.x*Screen.width;
				menuItem.position.y = menuItem.virtualPosition.y*Screen.height;
				
				if(menuItem.useExitGesture)
				{
					Vector2 delta = new Vector2(menuItem.position.x, menuItem.position.y);
					
					menuItem.position.width = menuItem.normalImage.width*myScale;
					menuItem.position.height = menuItem.normalImage.height*myScale;
							
					menuItem.position.x = -menuItem.position.width/2;
					menuItem.position.y = -menuItem.position.height/2;
				
					// CENTER keeps the anchor, shifted by the scroll offset for carousel items.
					// LEFT_BORDER and RIGHT_BORDER move the centre half an image inward from the
					// screen edge, so an x of 0 makes the image touch that edge. Example: a
					// 200-pixel image on the right of a 1920 screen is centred at 1820.
					switch(menuItem.xAlignement)
					{
						case XAlignementType.CENTER:
							if(menuItem.scrollable) delta.x += scrollOffset.x;
							break;
						case XAlignementType.LEFT_BORDER:
							delta.x += menuItem.normalImage.width*myScale/2;
							break;
						case XAlignementType.RIGHT_BORDER:
							delta.x += Screen.width-menuItem.normalImage.width*myScale/2;
							break;
					}
					switch(menuItem.yAlignement)
					{
						case YAlignementType.MIDDLE:
							if(menuItem.scrollable) delta.y += scrollOffset.y;
							break;
						case YAlignementType.UPPER_BORDER:
							delta.y += menuItem.normalImage.height*myScale/2;
							break;
						case YAlignementType.LOWER_BORDER:
							delta.y += Screen.height-menuItem.normalImage.height*myScale/2;
							break;
					}
					
					GUI.matrix = Matrix4x4.TRS(
						new Vector3(delta.x, delta.y, 0), 
						Quaternion.Euler(new Vector3(0, 0, 0)), 
						Vector3.one); 
					if(menuItem.isButtonActive)
					{
						GUI.DrawTexture(menuItem.position, menuItem.normalImage, ScaleMode.ScaleToFit);
						// The select image's alpha equals exitCharge, so it fades in while the
						// exit pose is held; at charge 0.5 it is half visible.
						GUI.color = new Color(1,1,1,exitCharge);
						GUI.DrawTexture(menuItem.position, menuItem.selectImage, ScaleMode.ScaleToFit);
						GUI.color = Color.white;
					}
					if(menuItem.text != string.Empty)
					{
						bool doText = true;
						GUIStyle style = this.menuItem;
						if(menuItem.yAlignement == YAlignementType.LOWER_BORDER) style = menuItemLower;
						if(menuItem.isButtonActive) 
						{
							if(menuItem.onHover) style = menuItemSelected;
						}
						else 
						{
							doText = false;
						}
						if(doText)
						{
							// The text is offset in image pixels scaled like the image. The shadow
							// is drawn 5 scaled pixels further down and right, behind the label.
							Rect point = new Rect(menuItem.position);
							// offset is in pixel...
							point.x += menuItem.textOffset.x*myScale;
							point.y += menuItem.textOffset.y*myScale;
							
							Rect shadow = new Rect(point);
							shadow.x += 5*myScale;
							shadow.y += 5*myScale;
							GUI.Label(shadow, menuItem.text, menuItemShadow);
							GUI.Label(point, menuItem.text, style);
						}
					}
					// Restores the identity matrix so later GUI calls are not translated. This
					// branch leaves hitTesting as it was.
					GUI.matrix = Matrix4x4.identity;
				}
				else
				if(menuItem.normalImage != null)
				{	
					Vector2 delta = new Vector2(menuItem.position.x, menuItem.position.y);
					
					menuItem.position.width = menuItem.normalImage.width*myScale;
					menuItem.position.height = menuItem.normalImage.height*myScale;
							
					menuItem.position.x = -menuItem.position.width/2;
					menuItem.position.y = -menuItem.position.height/2;
				
					switch(menuItem.xAlignement)
					{
						case XAlignementType.CENTER:
							if(menuItem.scrollable) delta.x += scrollOffset.x;
							break;
						case XAlignementType.LEFT_BORDER:
							delta.x += menuItem.normalImage.width*myScale/2;
							break;
						case XAlignementType.RIGHT_BORDER:
							delta.x += Screen.width-menuItem.normalImage.width*myScale/2;
							break;
					}
					switch(menuItem.yAlignement)
					{
						case YAlignementType.MIDDLE:
							if(menuItem.scrollable) delta.y += scrollOffset.y;
							break;
						case YAlignementType.UPPER_BORDER:
							delta.y += menuItem.normalImage.height*myScale/2;
							break;
						case YAlignementType.LOWER_BORDER:
							delta.y += Screen.height-menuItem.normalImage.height*myScale/2;
							break;
					}
					
					
						
					// Combines the 70% unfocused size with the hover pulse. Example: at phase π/2
					// a focused button is drawn at 1.2 times, an unfocused one at 0.84 times.
					float radScale = unfocus_scale*(1+Mathf.Abs(Mathf.Sin(menuItem.onHoverTime))*0.2f);
					GUI.matrix = Matrix4x4.TRS( new Vector3(delta.x, delta.y, 0), 
				                                   Quaternion.Euler(new Vector3(0, 0, 0)), 
					                               new Vector3(radScale,radScale,1)); // unfocus 0.7
					if(!menuItem.isButtonActive)
					{
						if(menuItem.disabledImage != null)
						GUI.DrawTexture(menuItem.position, menuItem.disabledImage, ScaleMode.ScaleToFit);
					}
	                else
					if(menuItem.onHover && menuItem.selectImage != null)
						GUI.DrawTexture(menuItem.position, menuItem.selectImage, ScaleMode.ScaleToFit);
					else
						GUI.DrawTexture(menuItem.position, menuItem.normalImage, ScaleMode.ScaleToFit);
					if(menuItem.text != string.Empty)
					{
						bool doText = true;
						GUIStyle style = this.menuItem;
						if(menuItem.yAlignement == YAlignementType.LOWER_BORDER) style = menuItemLower;
						if(menuItem.isButtonActive) 
						{
							if(menuItem.onHover) style = menuItemSelected;
						}
						else 
						{
							// A disabled item with no disabled image also hides its text; with
							// one, the text uses the disabled style.
							if(menuItem.disabledImage == null) doText = false;
							style = menuItemDisabled;
						}
						if(doText)
						{
							Rect point = new Rect(menuItem.position);
							// offset is in pixel...
							point.x += menuItem.textOffset.x*myScale;
							point.y += menuItem.textOffset.y*myScale;
							
							
							Rect shadow = new Rect(point);
							shadow.x += 5*myScale;
							shadow.y += 5*myScale;
							GUI.Label(shadow, menuItem.text, menuItemShadow);
							GUI.Label(point, menuItem.text, style);
						}
					}
					GUI.matrix = Matrix4x4.identity;
					
					// restore original coord...
					menuItem.position.x = delta.x-menuItem.position.width/2;
					menuItem.position.y = delta.y-menuItem.position.height/2;
					
					menuItem.hitTesting = menuItem.position;
				}
				else if(menuItem.text != string.Empty)
				{
					Rect point = menuItem.position;
					Vector2 textDimensions;
					
					GUIStyle style = this.menuItem;
					if(menuItem.isButtonActive) 
					{
						if(menuItem.onHover) style = menuItemSelected;
					}
					else style = menuItemDisabled;
					if(menuItem.buttonId == Menu.ItemId.TITLE)
						style = menuItemTitle;
					
					// Text items are centred on their anchor using the measured label size, then
					// shifted by virtualPosition's width and height, used here as a pixel offset.
					textDimensions = style.CalcSize(new GUIContent(menuItem.text));
					
					point = menuItem.position;
					point.x -=  textDimensions.x/2;
					point.y -=  textDimensions.y/2;
					
					point.x += menuItem.virtualPosition.width;
					point.y += menuItem.virtualPosition.height;
					
					point.width = textDimensions.x;
					point.height = textDimensions.y;
					
					Rect shadow = new Rect(point);
					shadow.x += 5*myScale;
					shadow.y += 5*myScale;
					// The title item has its own text and shadow styles.
					if(menuItem.buttonId == Menu.ItemId.TITLE)
					{
						GUI.Label(shadow, menuItem.text, menuTitleShadow);
					}
					else 
					{
						GUI.Label(shadow, menuItem.text, menuItemShadow);
					}
					GUI.Label(point, menuItem.text, style);
				}
			}
		}
	}
	
	/// <summary>
	/// Draws the background layer first, then the buttons, the loading label on the loading page,
	/// and the fade overlay above everything.
	/// </summary>
	void OnGUI()
	{
		GUI.depth = GuiLayerManager.MENU_BG;
		FitBackground(menuPageCurr);
		GUI.depth = GuiLayerManager.MENU_BUTTONS;
		RenderButtons();
		// loading status
		if(menuPageCurr == Menu.MenuPageId.GAME_LOADING)
		{
			float scale = AdjustScaleFactor*Screen.width/1920f;
			string status = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_LOADING);
			
			// The label's width is measured with 100% so the box stays the same while the
			// percentage changes. Example: a progress of 0.456 shows 45%.
			string message = status+" 100%";
			Vector2 len = menuItem.CalcSize(new GUIContent(message));
			message = status+" "+((int)(changeLevelProgress*100))+"%";
			Rect r = new Rect((Screen.width-len.x)/2, Screen.height-40, len.x, len.y);
			GUI.Label(r, message, menuItemShadow);
			// offset in pixel...
			r.x -= 5*scale;
			r.y -= 5*scale; 
			GUI.Label(r, message, menuItem); 
		}
		
		// fading layer
		if(fade)
		{
			GUI.depth = GuiLayerManager.FADE;
			// Black at fadeAlpha, so 1 fully hides the menu during a page switch.
			GUI.color = new Color(0, 0, 0, fadeAlpha);
			GUI.DrawTexture(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), fadingTexture);
			GUI.color = Color.white;
		}
		GUI.depth = GuiLayerManager.MENU_BG;
	}
	

	
	/// <summary>
	/// One menu element as set up in the inspector. The hidden fields are runtime state: position
	/// is rebuilt on every render, hitTesting is the rectangle from the last render, and
	/// onHoverTime is the hover pulse phase in radians. menuPage ties the item to its page for the
	/// current-page filters. Only items with isButton and isButtonActive can be hovered or clicked,
	/// and useExitGesture items are triggered by the exit charge instead.
	/// </summary>
	[Serializable]
	public class MenuManagerItem
	{
		public Menu.ItemId buttonId;
		public Rect virtualPosition;
		public XAlignementType xAlignement;
		public YAlignementType yAlignement;
		public Texture2D normalImage;
		public Texture2D selectImage;
		public Texture2D disabledImage;
		
		[HideInInspector] public Rect position;
		public bool isButton;
		public bool useExitGesture;
		[HideInInspector] public bool onHover;
		[HideInInspector] public float onHoverTime;
	
		public string text;
		public ManagerLanguages.eLocalizedStrings textLocalized;
		public Vector2 textOffset;
			
		[HideInInspector] public Menu.MenuPageId menuPage;
		[HideInInspector] public bool isButtonActive = true;
		
		[HideInInspector] public Rect hitTesting;
		public bool scrollable;
		public int scrollIdx;
		
		public float scale = 1.0f;
	}
	
	/// <summary>
	/// Vertical anchor: MIDDLE uses the anchor as the centre, and the borders keep the image half
	/// its height inside the top or bottom edge.
	/// </summary>
	public enum YAlignementType
	{
		MIDDLE,
		UPPER_BORDER,
		LOWER_BORDER
	}
	
	/// <summary>
	/// Horizontal anchor: CENTER uses the anchor as the centre, and the borders keep the image half
	/// its width inside the left or right edge.
	/// </summary>
	public enum XAlignementType
	{
		CENTER,
		LEFT_BORDER,
		RIGHT_BORDER
	}
	
	/// <summary>
	/// One menu page: its id, a full-screen background, whether the camera view is drawn, and its
	/// items. Lookups by id take the first page that matches.
	/// </summary>
	[Serializable]
	public class MenuManagerPage
	{
		public Menu.MenuPageId menuPage;
		public Texture background;
		public bool showCamView;
		public List<MenuManagerItem> buttons;
		
	}
}
