/*
 * Runs a page-based menu with Unity's immediate-mode GUI. Start builds the squad flag items and
 * localizes item texts, then picks music and writes the save according to the page the scene was
 * entered on. Each Update reads the pointer, hit-tests the active buttons of the current page and
 * advances a black fade; DoAction turns a click into game-manager settings plus a request in
 * menuPageNext. UpdateMenu performs the switch, usually at the darkest point of the fade, after
 * PageChanged has prepared the incoming page. OnGUI draws background, items, loading progress and
 * overlay, and it also writes each item's hit rectangle, so Update always tests against the
 * rectangles drawn in the previous frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManagerMenu : MonoBehaviour
{
    //this value is from the reference game project.
    //Menus will be scaled according to screen resolution vs which resolution was used as reference
    private const float RefDimX = 1024.0f;
    private const float RefDimY = 768.0f;

    //localized name of the first squad, the others follow in order
    private const int SquadNameStringFirst = (int)ManagerLanguages.eLocalizedStrings.L_TEAM_UNITED_STATES;

    #region Public Variables
    /// <summary>
    /// Start replaces this with gameManager.currentPage unless testingMenu or forceMenuPage is set,
    /// so the inspector value only matters in those two cases.
    /// </summary>
    public Menu.MenuPageId menuPageCurr;
    /// <summary>
    /// Requested page; UpdateMenu switches only when it differs from menuPageCurr, and most
    /// DoAction branches set it and leave the switch to the fade.
    /// </summary>
    protected Menu.MenuPageId menuPageNext;
    /// <summary>
    /// Button hovered on the previous CheckButtons pass, compared each frame so the hover sound
    /// plays once when the pointer reaches a different button.
    /// </summary>
    protected MenuManagerItem lastHover;

    //other variables
    protected MenuManagerPage menuPageCurrent;
    /// <summary>
    /// Indexed by the arcade level count through GetLevelNameById, so valid indexes are 0 to 4.
    /// </summary>
    private static string[] LevelNames = new string[]
	{
		"JamaicaAndroid",

		"CubaAndroid",

		"EgyptAndroid",

		"SidneyAndroid",

		"Mosca_NightAndroid_2",
	};

    /// <summary>
    /// GetMouseButton reports a held button, so holding a mouse button counts as a skip on every
    /// frame, while anyKeyDown is true only on the frame a key goes down. UpdateMenu uses this to
    /// leave the game-over pages early.
    /// </summary>
    public static bool HasSkipped()
    {
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.anyKeyDown)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Truncates to whole minutes and seconds and pads seconds to two digits: 125.7 gives minutes
    /// 2, seconds 5, so "2:05"; minutes are not capped, so 3700 gives "61:40".
    /// </summary>
    public static string FormatTime(float time)
    {
        int minutes = (int)(time / 60);
        int seconds = (int)(time - (minutes * 60));


        String timeString = minutes.ToString();
        if (seconds < 10)
        {
            timeString += ":0" + seconds;
        }
        else
        {
            timeString += ":" + seconds;
        }

        return timeString;
    }
    #endregion

    #region Private Variables
    //other variables
    private float scrollRemain;
    /// <summary>
    /// While true and more than 3 pixels remain, Update skips CheckButtons, so buttons cannot be
    /// clicked mid-scroll.
    /// </summary>
    private bool scrolling;
    /// <summary>
    /// How many scroll steps the flag list is shifted left; the scroll buttons enable and disable
    /// each other so it stays between 0 and 3.
    /// </summary>
    private int scrollPos;
    /// <summary>
    /// -1 moves scrollable items left (the SX button), +1 moves them right (the DX button).
    /// </summary>
    private int scrollDir = 1;
    /// <summary>
    /// Pixel offset added to scrollable items whose alignment is CENTER or MIDDLE; PageChanged sets
    /// x back to 0 on entering SELECT_TEAM.
    /// </summary>
    private Vector2 scrollOffset = Vector2.zero;
    /// <summary>
    /// Multiplies the item scale that RenderButtons derives from a 1920-pixel-wide reference.
    /// </summary>
    public float AdjustScaleFactor = 1.0f;
    /// <summary>
    /// Divisor for the scroll easing: each step moves scrollRemain / scrollSmooth, so with 5 an
    /// 800-pixel scroll moves 160, then 128, then 102.4, and so on.
    /// </summary>
    public float scrollSmooth = 5.0f;
    /// <summary>
    /// A 1x1 white texture; GUI.color tints it black for the fade and the ending page.
    /// </summary>
    private Texture2D fadingTexture;
    #endregion

    #region Public Variables
    public Texture backgroundWin;
    public Texture backgroundLose;
    public Texture backgroundGameOverArcade;
    public Texture2D backgroundLogin;
    public Texture2D backgroundHelp;
    #endregion

    #region public GuiStyles
    public GUIStyle menuItem;
    public GUIStyle menuItemSelected;
    public GUIStyle menuItemDisabled;
    public GUIStyle menuItemShadow;
    public GUIStyle menuItemTitle;
    public GUIStyle menuTitleShadow;
    public GUIStyle menuItemLower;
    #endregion
    #region public Variables
    /// <summary>
    /// All menu pages and their items, set in the inspector; Start appends squad items, and every
    /// lookup scans in list order and returns the first match.
    /// </summary>
    public List<MenuManagerPage> pages;
    /// <summary>
    /// While true, Update runs the fade and calls UpdateMenu only at full black; fadeAlpha is the
    /// overlay opacity and moves by fadeDir per second, so a full fade-out or fade-in lasts one
    /// second.
    /// </summary>
    protected bool fade;
    protected float fadeAlpha;
    protected float fadeDir;

    /// <summary>
    /// Set by the new-game paths; on the next page switch, if no load is streaming yet, UpdateMenu
    /// reloads the menu scene starting on GAME_LOADING.
    /// </summary>
    protected bool changeLevelRequested;
    /// <summary>
    /// Set by LoadLevel; from then on Update stops after font scaling and UpdateMenu no longer
    /// reloads the menu scene.
    /// </summary>
    protected bool changeLevelStreaming;
    /// <summary>
    /// Load progress from 0 to 1, shown as a percentage on the loading page.
    /// </summary>
    protected float changeLevelProgress;

    /// <summary>
    /// Screen position read once per Update by FillInputData and used by every hit test.
    /// </summary>
    protected Vector2 pointer;
    /// <summary>
    /// Click state of the previous and current frame; a click fires only when it is false before
    /// and true now, so a held press triggers one action.
    /// </summary>
    protected bool clickOld; protected bool clickNew;
    #endregion

    #region public GameObject and Audio Variables
    public AudioClip audioMenuMusic;
    public AudioClip audioMenuMusicWin;
    public AudioClip audioMenuMusicLose;
    public AudioClip audioMenuMusicWinner;
    public AudioClip audioMenuMusicCredits;
    public GameObject soundClick;
    public GameObject soundOnHover;

    #endregion

    #region loading Tips, to be loaded during loading percentage percentage

    public List<string> loadingTips;
    #endregion

    #region testing attribute
    public bool forceMenuPage;
    /// <summary>
    /// Enables the F11/F12 placer keys in Update and the TESTING MODE label in OnGUI.
    /// </summary>
    public bool testingMenu;
    public bool testingPlacer; //a flag used to place manually items on menu
    public bool testingHits;
    /// <summary>
    /// Looked up with GetItemById, so the first item with this id on any page is the one moved.
    /// </summary>
    public Menu.ItemId placerPageItem; //a variable used to know which item is placed manually
    #endregion

    #region private xtras
    /// <summary>
    /// Seconds spent on the current page while input is not paused, reset on each switch; the
    /// timeouts in UpdateMenu read it.
    /// </summary>
    protected float menuTimer;

    protected int scoreStep;
    /// <summary>
    /// Accumulates frame time while the win page is shown; Start resets it.
    /// </summary>
    protected float scoreTime;

    //save some value font sizes, 
    //normal ans selected font style then need to be adjusted according to resolution
    protected int menuItemFontSize;
    /// <summary>
    /// Each base size is read once at the end of Start, and Update rewrites the style size as base
    /// times ratio every frame, so the scaling never compounds.
    /// </summary>
    protected int menuItemSelectedFontSize;
    protected int menuItemDisabledFontSize;
    protected int menuItemShadowFontSize;
    protected int menuItemTitleFontSize;
    protected int menuTitleShadowFontSize;
    protected int menuItemLowerFontSize;
    #endregion

    #region manager references

    /// <summary>
    /// Taken from ManagerVolleyGame.instance() in Start; holds the choices that outlive a scene
    /// load, such as currentPage, levelName, levelMode and the two team indexes.
    /// </summary>
    protected ManagerVolleyGame gameManager;
    protected ManagerTournament managerTournament;
    #endregion

    //team selection phase: 0 for the first team, 1 for the opponent
    private int curSelectPhase;

    /// <summary>
    /// Setting changeLevelStreaming first makes Update stop handling menu input from this frame on;
    /// the coroutine then copies progress each frame.
    /// </summary>
    public void LoadLevel(string name)
    {
        changeLevelStreaming = true;
        changeLevelProgress = 0.0f;
        AsyncOperation async = Application.LoadLevelAsync(name);

        StartCoroutine(LoadLevelAsync(async));
    }

    /// <summary>
    /// Only records the request; if no fade runs, UpdateMenu performs the switch on the next Update
    /// without a fade.
    /// </summary>
    public void SetNextPage(Menu.MenuPageId next)
    {
        menuPageNext = next;
    }

    private IEnumerator LoadLevelAsync(AsyncOperation async)
    {
        // Polls once per frame, so changeLevelProgress lags the load by at most one frame.
        while (!async.isDone)
        {
            changeLevelProgress = async.progress;
            yield return null;
        }
    }

    /**
     * 
     * Here after, we need some function point to get elements from collections
     * you can obtain a menu page info by passing the enum id of the page
     * you can obtain a button/item  info by passing the enum id of the item
     * */

    private MenuManagerPage GetPage(Menu.MenuPageId _id)
    {
        // Linear scan; the first page with the id wins and null is returned when none matches.
        foreach (MenuManagerPage page in pages)
        {
            if (page.menuPage == _id)
            {
                return page;
            }
        }
        return null;
    }
    /*
     * 
     *This function here after will add an element to menu pages
     */
    private void AddSquadButton(int id, Menu.MenuPageId page)
    {
        // Without the target page the squad is skipped silently.
        MenuManagerPage mp = GetPage(page);
        if (mp == null)
        {
            return;

        }
        //16 squadre max, per ora fisso
        float _x = (id % 8) * 0.40f + 0.30f; //8 colonne
        // Ids 0 to 7 sit on the row at y 0.3 and ids 8 to 15 on the row at y 0.7.
        float _y = (id / 8) * 0.40f + 0.30f; //2 righe

        MenuManagerItem i = new MenuManagerItem();
        // DoAction recovers the squad index by subtracting SQUAD_1, which needs SQUAD_1 to
        // SQUAD_16 to be consecutive.
        i.buttonId = (Menu.ItemId)((int)Menu.ItemId.SQUAD_1 + id);
        i.isButton = true;
        i.isButtonActive = true;
        i.textLocalized = (ManagerLanguages.eLocalizedStrings)(SquadNameStringFirst + id);
        // managerTournament.m_Squads needs an entry at this index for the flag textures.
        i.normalImage = managerTournament.m_Squads[id].m_Flag;
        i.selectImage = managerTournament.m_Squads[id].m_FlagSelected;
        i.disabledImage = managerTournament.m_Squads[id].m_FlagDisabled;
        i.xAlignement = XAlignementType.CENTER;
        i.yAlignement = YAlignementType.MIDDLE;
        i.virtualPosition.x = _x;
        i.virtualPosition.y = _y;
        // Lets RenderButtons add scrollOffset, so the flags move with the scroll buttons.
        i.scrollable = true;

        mp.buttons.Add(i);
    }

    private void AddSquadIcon(int id, int pos, Menu.MenuPageId page)
    {
        // Adds a non-clickable flag in slot pos, where 0 is the left slot at x 0.3 and 1 the right
        // slot at x 0.7.
        MenuManagerPage mp = GetPage(page);
        if (mp == null)
        {
            return;

        }
        //aggiungo un squadra non cliccabile al centro
        float _x = 0.30f + 0.40f * pos;
        float _y = 0.50f;
        MenuManagerItem i = new MenuManagerItem();
        // The id comes from the slot, not the team, so UpdateSquadIcon can find the slot again
        // after the teams change.
        i.buttonId = (Menu.ItemId)((int)Menu.ItemId.SQUAD_1 + pos);
        i.isButton = false;
        i.isButtonActive = true;
        i.textLocalized = (ManagerLanguages.eLocalizedStrings)(SquadNameStringFirst + id);
        i.normalImage = managerTournament.m_Squads[id].m_Flag;
        i.selectImage = managerTournament.m_Squads[id].m_FlagSelected;
        i.disabledImage = managerTournament.m_Squads[id].m_FlagDisabled;
        i.xAlignement = XAlignementType.CENTER;
        i.yAlignement = YAlignementType.MIDDLE;
        i.virtualPosition.x = _x;
        i.virtualPosition.y = _y;
        i.scrollable = true;

        mp.buttons.Add(i);


    }

    /// <summary>
    /// Searches the page in menuPageNext, so it only finds the icons while TOURNAMENT_PAGE is the
    /// incoming page, as in PageChanged. Only the texture fields and text id change; ChangeLanguage
    /// must run afterwards to refresh the shown text.
    /// </summary>
    private void UpdateSquadIcon(int id, int pos)
    {
        Menu.ItemId ii = (Menu.ItemId)((int)Menu.ItemId.SQUAD_1 + pos);
        MenuManagerItem i = GetNextItemById(ii);
        if (i != null)
        {
            i.textLocalized = (ManagerLanguages.eLocalizedStrings)(SquadNameStringFirst + id);
            i.normalImage = managerTournament.m_Squads[id].m_Flag;
            i.selectImage = managerTournament.m_Squads[id].m_FlagSelected;
            i.disabledImage = managerTournament.m_Squads[id].m_FlagDisabled;
        }
    }

    /// <summary>
    /// Re-resolves each localized text in the current language; items with L_NONE keep their
    /// inspector text.
    /// </summary>
    public void ChangeLanguage()
    {
        foreach (MenuManagerPage i in pages)
        {
            foreach (MenuManagerItem l in i.buttons)
            {
                // Hit tests and rendering skip items whose own menuPage differs from the current
                // page, so each item is stamped with the page that holds it.
                l.menuPage = i.menuPage;
                if (l.textLocalized != ManagerLanguages.eLocalizedStrings.L_NONE)
                {
                    l.text = ManagerLanguages.instance.L(l.textLocalized);
                }
            }
        }
    }

    /// <summary>
    /// Order matters here: squad items must be added before the localization loop so their names
    /// get text, and the font bases are captured after everything else.
    /// </summary>
    private void Start()
    {
        //create a blank texture for fading
        fadingTexture = new Texture2D(1, 1);
        fadingTexture.SetPixel(0, 0, Color.white);
        fadingTexture.Apply();

        managerTournament = ManagerTournament.singleton;

        //get the manager!
        gameManager = ManagerVolleyGame.instance();
        // Dumps the game manager's state at start-up.
        gameManager.Dump();

        if (!testingMenu && !forceMenuPage)
        {
            menuPageCurr = gameManager.currentPage;
        }
        // Making next equal current keeps UpdateMenu from treating the first frame as a page
        // change.
        menuPageNext = menuPageCurr;
        menuPageCurrent = GetPage(menuPageCurr);
        lastHover = null;

        changeLevelRequested = false;
        changeLevelStreaming = false;
        changeLevelProgress = 0.0f;

        menuTimer = 0.0f;
        scoreStep = -1;
        scoreTime = 0.0f;

        // The scene starts fully black and fades in over one second.
        fade = true;
        fadeAlpha = 1.0f;
        fadeDir = -1.0f;

        //aggiungo bandiere di squadre
        for (int i = 0; i < 16; i++)
        {
            AddSquadButton(i, Menu.MenuPageId.SELECT_TEAM);
        }

        //if from game and need to display squads
        if (menuPageCurr == Menu.MenuPageId.TOURNAMENT_PAGE)
        {
            PrepareNextTournamentGame();
        }
        // The icons are added whatever the start page; chooseTeamA and chooseTeamB index m_Squads.
        AddSquadIcon(gameManager.chooseTeamA, 0, Menu.MenuPageId.TOURNAMENT_PAGE);
        AddSquadIcon(gameManager.chooseTeamB, 1, Menu.MenuPageId.TOURNAMENT_PAGE);

        //carry languages version
        foreach (MenuManagerPage i in pages)
        {
            foreach (MenuManagerItem l in i.buttons)
            {
                l.menuPage = i.menuPage;
                if (l.textLocalized != ManagerLanguages.eLocalizedStrings.L_NONE)
                {
                    l.text = ManagerLanguages.instance.L(l.textLocalized);

                }

            }
        }



        //new page
        ResetNewPage(menuPageCurr);

        // The loading page appears at once without the fade-in, and its 2-second wait starts
        // immediately.
        if (menuPageCurr == Menu.MenuPageId.GAME_LOADING)
        {
            fade = false;
            fadeAlpha = 0.0f;
            fadeDir = 1.0f;

        }

        //and update the save file
        if (menuPageCurr == Menu.MenuPageId.GAME_OVER_WIN)
        {

            // After an arcade win the level count advances and picks the next name: count 1
            // becomes 2 and selects "EgyptAndroid", while count 4 becomes 5, which is out of range
            // and falls back to the default name.
            if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_ARCADE)
            {
                gameManager.levelArcadeCount++;
                gameManager.levelName = GetLevelNameById(gameManager.levelArcadeCount);
            }


            SaveStatus();
        }
        else if (menuPageCurr == Menu.MenuPageId.GAME_OVER_LOSE)
        {
            //lose, destroy the save!

            gameManager.ResetAll();
            gameManager.levelArcadeCount = 0;
            SaveStatus();
        }
        else if (menuPageCurr == Menu.MenuPageId.TOURNAMENT_LOSE)
        {
            // At the end of a tournament the player's team is cleared before saving.
            ManagerTournament.singleton.m_PlayerTeam = -1;
            SaveStatus();
        }
        else if (menuPageCurr == Menu.MenuPageId.TOURNAMENT_WIN)
        {
            ManagerTournament.singleton.m_PlayerTeam = -1;
            SaveStatus();
        }

        // NONE and ENDING_MOVIE play no music; audio is this object's AudioSource, the default
        // clip is menu music, and one of the page-specific checks below may replace it.
        if (menuPageCurr == Menu.MenuPageId.NONE || menuPageCurr == Menu.MenuPageId.ENDING_MOVIE)
        {
        }
        else if (audio != null)
        {
            audio.clip = audioMenuMusic;

            if (menuPageCurr == Menu.MenuPageId.GAME_OVER_WIN)
            {
                audio.clip = audioMenuMusicWin;
            }
            if (menuPageCurr == Menu.MenuPageId.GAME_OVER_LOSE)
            {
                audio.clip = audioMenuMusicLose;
            }

            if (menuPageCurr == Menu.MenuPageId.CREDITS)
            {
                audio.clip = audioMenuMusicCredits;
            }

            audio.Play();
        }

        // Captures the inspector font sizes as the base for the per-frame rescaling in Update.
        menuItemFontSize = menuItem.fontSize;
        menuItemSelectedFontSize = menuItemSelected.fontSize;
        menuItemDisabledFontSize = menuItemDisabled.fontSize;
        menuItemShadowFontSize = menuItemShadow.fontSize;
        menuItemTitleFontSize = menuItemTitle.fontSize;
        menuTitleShadowFontSize = menuTitleShadow.fontSize;
        menuItemLowerFontSize = menuItemLower.fontSize;
    }

    /// <summary>
    /// Starts a fade-out from the current alpha; Update switches the page at full black and then
    /// fades back in.
    /// </summary>
    private void Fade()
    {
        fade = true;
        fadeDir = +1.0f;
    }

    /// <summary>
    /// Runs before menuPageCurr is updated, so menuPageCurr is still the page being left and
    /// menuPageNext the page being entered.
    /// </summary>
    private void PageChanged()
    {
        //specific actions for leaving one page!
        if (menuPageCurr == Menu.MenuPageId.CREDITS)
        {
            Credits c = FindObjectOfType(typeof(Credits)) as Credits;
            if (c != null)
            {
                c.Close();
            }
        }
        else if (menuPageCurr == Menu.MenuPageId.GAME_OVER_ARCADE)
        {
            // Leaving the arcade game-over page brings the normal menu music back.
            audio.clip = audioMenuMusic;
            audio.Play();
        }

        //specific actions for entering a page
        if (menuPageNext == Menu.MenuPageId.CREDITS)
        {
            Credits c = FindObjectOfType(typeof(Credits)) as Credits;
            if (c != null)
            {
                c.Open();
            }
        }
        else if (menuPageNext == Menu.MenuPageId.GAME_OVER_ARCADE)
        {
            audio.clip = audioMenuMusicWinner;
            audio.Play();
        }
        else if (menuPageNext == Menu.MenuPageId.NEW_OR_CONTINUE)
        {
            // Continue is enabled only when ExistSave finds a saved player with a team;
            // GetItemById returns the first item with this id on any page.
            MenuManagerItem i = GetItemById(Menu.ItemId.BUTTON_CONTINUE);
            if (i != null)
            {
                i.isButtonActive = ExistSave();
            }
        }
        else if (menuPageNext == Menu.MenuPageId.SELECT_LEVEL)
        {
            PlayersDb.load();
            PlayerData u = PlayersDb.getCurPlayer();
        }
        else if (menuPageNext == Menu.MenuPageId.GAME_MODE)
        {
            // The versus button is enabled in quick-match mode and disabled otherwise.
            MenuManagerItem i = GetNextItemById(Menu.ItemId.BUTTON_2_PLAYERS_VS);
            if (i != null)
            {
                if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
                {
                    i.isButtonActive = true;
                }
                else
                {
                    i.isButtonActive = false; //tornei disabilitati
                }
            }
        }
        else if (menuPageNext == Menu.MenuPageId.TOURNAMENT_PAGE)
        {
            UpdateSquadIcon(gameManager.chooseTeamA, 0);
            UpdateSquadIcon(gameManager.chooseTeamB, 1);
            ChangeLanguage();
        }
        else if (menuPageNext == Menu.MenuPageId.SELECT_TEAM)
        {
            // The title shows the first-team or second-team prompt depending on the selection
            // phase.
            MenuManagerItem i = GetNextItemById(Menu.ItemId.TITLE);
            if (i != null)
            {
                if (curSelectPhase == 0)
                {
                    i.text = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_TITLE_SELECT_TEAM);
                }
                else
                {
                    i.text = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_TITLE_SELECT_TEAM_OTHER);
                }
            }
            // Every squad button is enabled again; in the second phase the button of team A is
            // disabled so the same team cannot be picked twice.
            MenuManagerPage mm = GetMenuPageNext();
            foreach (MenuManagerItem mi in mm.buttons)
            {
                if (mi.buttonId >= Menu.ItemId.SQUAD_1 && mi.buttonId <= Menu.ItemId.SQUAD_16 && mi.isButton)
                {
                    mi.isButtonActive = true;
                    if (curSelectPhase > 0)
                    {
                        //la squadra selezionata non puoi ri-sceglierla
                        if (mi.buttonId == Menu.ItemId.SQUAD_1 + gameManager.chooseTeamA)
                        {
                            mi.isButtonActive = false;
                        }
                    }
                    
                }
            }
            // The list goes back to its first columns; at scrollPos 0 only the SX button can
            // scroll, so DX is disabled and SX enabled.
            scrollPos = 0;
            scrollOffset.x = 0;
            i = GetItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_DX);
            if (i != null)
            {
                i.isButtonActive = false;
            }
            i = GetItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_SX);
            if (i != null)
            {
                i.isButtonActive = true;
            }

        }


        //new page
        ResetNewPage(menuPageNext);
    }

    /// <summary>
    /// Only items of the given page are touched. The input-back button and the trial logo are
    /// disabled on every pass, because they are checked before the button test. Buttons get their
    /// hover phase reset, and the quick and tournament logos are active only in their own mode,
    /// which makes RenderButtons pick their normal or disabled image.
    /// </summary>
    private void ResetNewPage(Menu.MenuPageId page)
    {
        foreach (MenuManagerPage i in pages)
        {
            if (i.menuPage != page)
            {
                continue;
            }
            foreach (MenuManagerItem ii in i.buttons)
            {
                if (ii.buttonId == Menu.ItemId.BUTTON_BACK_CHOOSE_INPUT)
                {
                    ii.isButtonActive = false;
                }
                if (ii.buttonId == Menu.ItemId.LOGO_TRIAL)
                {
                    ii.isButtonActive = false;
                }
                if (ii.isButton)
                {
                    ii.onHoverTime = 0.0f;
                    continue;
                }

                if (ii.buttonId == Menu.ItemId.LOGO_QUICK)
                {
                    ii.isButtonActive = (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH);
                    continue;
                }
                if (ii.buttonId == Menu.ItemId.LOGO_TOURNAMENT)
                {
                    ii.isButtonActive = (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_ARCADE);
                    continue;
                }
            } //next button
        }//next page
    }

    /// <summary>
    /// Always writes under the fixed player name "player". The playerTeam check runs after
    /// updateFromManager, so it sees whatever that call leaves in the record; a negative team marks
    /// the save as not arcade.
    /// </summary>
    private void SaveStatus()
    {
        //we should save only in tournament mode
        if (gameManager.levelMode != ManagerGame.GameplayMode.GAMEPLAY_ARCADE)
        {
            return;
        }

        //we use only "player" as default player
        PlayersDb.setPlayer("player");
        PlayerData u = PlayersDb.getCurPlayer();
        if (u != null)
        {
            u.difficulty = (int)gameManager.levelDifficulty;
            u.arcadeLevel = gameManager.levelArcadeCount;
            u.score = gameManager.score_total;

            //save mode and total score
            if (gameManager.levelArcadeCount >= 0)
            {
                // Marks the current level as unlocked; count 2 sets unlocked[2], and a negative
                // count skips this.
                u.unlocked[gameManager.levelArcadeCount] = true;
            }
            u.updateFromManager();

            if (u.playerTeam < 0)
            {
                //player not setup		
                u.isArcade = false;
            }
            else
            {
                u.isArcade = true;
            }

            PlayersDb.save();
        }
    }

    /// <summary>
    /// Reloads the database and reports a save only for a current player whose team index is 0 or
    /// more.
    /// </summary>
    private bool ExistSave()
    {
        PlayersDb.load();
        PlayerData u = PlayersDb.getCurPlayer();
        if (u != null)
        {
            return (u.playerTeam >= 0);
        }
        return false;
    }

    /// <summary>
    /// Restores arcade state from the save and sends the menu to the tournament page; if no player
    /// exists nothing changes, so the fade started by DoAction ends on the same page.
    /// </summary>
    private void ContinueGame()
    {
        PlayersDb.load();
        PlayerData u = PlayersDb.getCurPlayer();
        if (u != null)
        {
            gameManager.levelDifficulty = (ManagerGame.GameplayDifficulty)u.difficulty;
            gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_ARCADE;
            gameManager.levelArcadeCount = u.arcadeLevel;
            gameManager.playMode = ManagerGesture.GestureMode.MODE_SINGLE;
            gameManager.requiredPlayersNum = 1;
            gameManager.score_total = u.score;
            gameManager.loadedFromMenu = true;
            gameManager.levelName = GetLevelNameById(gameManager.levelArcadeCount);
            //populate manager
            u.updateToManager();

            //prepare the next match to be played
            managerTournament.GetNextMatchToBePlayed(ref gameManager.chooseTeamA, ref gameManager.chooseTeamB);
            //we go to tournament page instead
            menuPageNext = Menu.MenuPageId.TOURNAMENT_PAGE;
        }
    }

    /// <summary>
    /// Advances the tournament bracket, stores the player's next pairing in the two team fields,
    /// then saves.
    /// </summary>
    private void PrepareNextTournamentGame()
    {
        managerTournament.PrepareNextMatches();
        managerTournament.GetNextMatchToBePlayed(ref gameManager.chooseTeamA, ref gameManager.chooseTeamB);
        SaveStatus();
    }

    /// <summary>
    /// Maps the tournament stage to a level and difficulty: 8 gives level 0 on EASY, 4 gives 1 on
    /// MEDIUM, 2 gives 2 on MEDIUM, and 1 gives 4 on HARD, so stage 1 loads "Mosca_NightAndroid_2".
    /// Any other stage keeps level 0 and the previous difficulty.
    /// </summary>
    private void GoNextTournamentGame()
    {
        gameManager.levelArcadeCount = 0;
        //autobellezza
        if (managerTournament.m_Stage == 8)
        {
            gameManager.levelArcadeCount = 0; gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.EASY;
        }
        if (managerTournament.m_Stage == 4)
        {
            gameManager.levelArcadeCount = 1; gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.MEDIUM;
        }
        if (managerTournament.m_Stage == 2)
        {
            gameManager.levelArcadeCount = 2; gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.MEDIUM;
        }
        if (managerTournament.m_Stage == 1)
        {
            gameManager.levelArcadeCount = 4; gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.HARD;
        }
        //using level arcade count to load level
        gameManager.levelName = GetLevelNameById(gameManager.levelArcadeCount);
        menuPageNext = Menu.MenuPageId.GAME_LOADING;
    }



    /// <summary>
    /// Performs a pending page switch, then runs the timed actions of the current page.
    /// </summary>
    private void UpdateMenu()
    {
        //when the page has changed
        if (menuPageCurr != menuPageNext)
        {

            PageChanged();

            menuTimer = 0.0f;
            menuPageCurr = menuPageNext;
            menuPageCurrent = GetPage(menuPageCurr);

            // A new game does not load directly: the menu scene is reloaded with GAME_LOADING
            // stored in the manager, so the new Start opens on the loading page.
            if (changeLevelRequested)
            {

                if (!changeLevelStreaming)
                {
                    gameManager.currentPage = Menu.MenuPageId.GAME_LOADING;
                    Application.LoadLevel("Menu");
                }
            }
        }

        //specific ingame pages
        if (menuPageCurr == Menu.MenuPageId.GAME_OVER_ARCADE && menuTimer >= 1.5f)
        {
            if (HasSkipped() || menuTimer >= 42.0f)
            {
                audio.clip = audioMenuMusic;
                audio.Play();
                menuPageNext = Menu.MenuPageId.MAIN;
                return;
            }
        }
        else if (menuPageCurr == Menu.MenuPageId.GAME_OVER_LOSE && menuTimer >= 1.5f)
        {
            // The loss page waits for the length of the current clip, which Start set to the loss
            // music.
            if (HasSkipped() || menuTimer >= audio.clip.length)
            {
                audio.clip = audioMenuMusic;
                audio.Play();
                menuPageNext = Menu.MenuPageId.MAIN;
                return;
            }
        }
        else if (menuPageCurr == Menu.MenuPageId.GAME_OVER_WIN)
        {
            scoreTime += Time.deltaTime;
        }
        else if (menuPageCurr == Menu.MenuPageId.GAME_LOADING && menuTimer >= 2.0f && !changeLevelStreaming)
        {
            LoadLevel(gameManager.levelName);
        }
    }

    private void Update()
    {
        if (testingMenu)
        {
            // Moves the picked item to the mouse in screen fractions; y is flipped because
            // Input.mousePosition counts from the bottom while GUI counts from the top.
            if (testingPlacer)
            {
                MenuManagerItem i = GetItemById(placerPageItem);
                if (i != null)
                {
                    i.virtualPosition.x = Input.mousePosition.x / Screen.width;
                    i.virtualPosition.y = (Screen.height - Input.mousePosition.y) / Screen.height;
                }
            }

            // F11 picks any item under the pointer on the current page, non-buttons included, and
            // switches placing on.
            if (Input.GetKeyDown(KeyCode.F11))
            {
                MenuManagerItem i = GetAnyItemBelowPointer();
                if (i != null)
                {
                    placerPageItem = i.buttonId;
                }
                testingPlacer = true;
            }
            if (Input.GetKeyDown(KeyCode.F12))
            {
                testingPlacer = !testingPlacer;
            }

        }

        //update size fonts
        float ratio = Screen.width / RefDimX;

        menuItem.fontSize = (int)(menuItemFontSize * ratio);
        menuItemSelected.fontSize = (int)(menuItemSelectedFontSize * ratio);
        menuItemDisabled.fontSize = (int)(menuItemDisabledFontSize * ratio);
        menuItemShadow.fontSize = (int)(menuItemShadowFontSize * ratio);
        menuItemTitle.fontSize = (int)(menuItemTitleFontSize * ratio);
        menuTitleShadow.fontSize = (int)(menuTitleShadowFontSize * ratio);
        menuItemLower.fontSize = (int)(menuItemLowerFontSize * ratio);

        // Returns after the font update so the loading text in OnGUI still scales while the level
        // streams.
        if (changeLevelStreaming) //don't update this menu in change levels.
        {
            return;
        }

        //input algorithm only if not takeover
        if (!InputManager.IsPaused())
        {
            //update the input queue
            FillInputData();

            // Buttons are checked only when no scroll runs or at most 3 pixels of it remain.
            if (!scrolling || Mathf.Abs(scrollRemain) <= 3)
            {
                //when player is not scrolling!	
                CheckButtons();
            }
            menuTimer += Time.deltaTime;
        }

        // During a fade UpdateMenu runs only at the darkest point, so the page swaps while the
        // screen is black; the early return keeps it from running on other fade frames.
        if (fade)
        {
            fadeAlpha += fadeDir * Time.deltaTime;
            if (fadeDir < 0.0f)
            {
                if (fadeAlpha <= 0.0f)
                {
                    fade = false;
                    fadeAlpha = 0.0f;
                }
            }
            else
            {
                if (fadeAlpha >= 1.0f)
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

    private void FitBackground(Menu.MenuPageId page)
    {
        // Fits a 16:9 background to the screen height, centered horizontally; at 1024x768 it is
        // 768/9*16 = 1365.3 wide at x = -170.7, so both sides are cropped.
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        //fit in vertical
        float width = (screenHeight / 9.0f) * 16.0f;
        GUI.color = Color.white;

        if (page == Menu.MenuPageId.GAME_OVER_LOSE)
        {
            GUI.DrawTexture(new Rect((screenWidth - width) * 0.5f, 0, width, screenHeight), backgroundLose);
        }
        else if (page == Menu.MenuPageId.GAME_OVER_WIN)
        {
            GUI.DrawTexture(new Rect((screenWidth - width) * 0.5f, 0, width, screenHeight), backgroundWin);
        }
        else if (page == Menu.MenuPageId.GAME_OVER_ARCADE)
        {
            GUI.DrawTexture(new Rect((screenWidth - width) * 0.5f, 0, width, screenHeight), backgroundGameOverArcade);
        }
        else if (page == Menu.MenuPageId.LOGIN)
        {
            GUI.DrawTexture(new Rect((screenWidth - width) * 0.5f, 0, width, screenHeight), backgroundLogin);
        }
        else if (page == Menu.MenuPageId.HELP)
        {
            GUI.DrawTexture(new Rect((screenWidth - width) * 0.5f, 0, width, screenHeight), backgroundHelp);
        }
        else if (page == Menu.MenuPageId.ENDING_MOVIE)
        {
            // The ending page gets a plain black full-screen fill and nothing else.
            GUI.color = new Color(0, 0, 0);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadingTexture);
            GUI.color = Color.white;
            return; //don't need to do anything here
        }
        else
        {
            // Every other page draws its own background, if it has one.
            if (menuPageCurrent != null && menuPageCurrent.background != null)
            {
                GUI.DrawTexture(new Rect((screenWidth - width) * 0.5f, 0, width, screenHeight), menuPageCurrent.background);
            }
            GUI.color = Color.white;
        }
    }

    //one-frame handled flag. Must be called in update
    //actually, this is a sort of circual array, we don' need to pass any
    //value to other functions.
    public void FillInputData()
    {
        //this frame's pointer: MenuCursor's copy is set in OnGUI, a frame late and off-screen while the button is up
        pointer = InputManager.GetPointerScreenPos();
        // The old state is copied before the new one is read; calling this twice in one frame
        // would make both equal and lose the click edge.
        clickOld = clickNew;
        clickNew = InputManager.GetPointerClick();
    }

    #region Private Utility Functions
    /// <summary>
    /// Indexes outside 0 to 4, such as -1 or 5, return the fixed default name instead of throwing.
    /// </summary>
    private string GetLevelNameById(int i)
    {
        if (i < 0 || i >= LevelNames.Length)
        {
            return "Jamaica";
        }
        return LevelNames[i];
    }

    /// <summary>
    /// levelMode holds one value, so at most one of the two paths runs.
    /// </summary>
    private void NewGame()
    {
        if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_ARCADE)
        {
            //In tournament mode we use the team we have choosen,
            //level and default gender 
            NewGameTournament();
        }
        if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
        {
            //in single match mode, we use all choices
            NewGameQuick();
        }
    }
    /// <summary>
    /// Starts a fresh tournament for team A, then lets GetNextMatchToBePlayed overwrite both team
    /// fields with the first pairing. changeLevelRequested makes the coming page switch reload the
    /// menu scene on the loading page.
    /// </summary>
    private void NewGameTournament()
    {
        changeLevelRequested = true;
        gameManager.ResetAll();
        gameManager.levelArcadeCount = 0;
        gameManager.loadedFromMenu = true;
        gameManager.levelName = GetLevelNameById(gameManager.levelArcadeCount);
        // Matches what GoNextTournamentGame sets for stage 8.
        gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.EASY; // the first stage's difficulty, as GoNextTournamentGame sets it

        //prepare the next match to be played
        managerTournament.ResetTournament(gameManager.chooseTeamA);
        managerTournament.GetNextMatchToBePlayed(ref gameManager.chooseTeamA, ref gameManager.chooseTeamB);
        SaveStatus();
        menuPageNext = Menu.MenuPageId.GAME_LOADING;
    }

    /// <summary>
    /// Keeps the teams, level, difficulty and play mode already chosen on the earlier pages.
    /// </summary>
    private void NewGameQuick()
    {
        changeLevelRequested = true;
        gameManager.loadedFromMenu = true;

        menuPageNext = Menu.MenuPageId.GAME_LOADING;
    }

    /// <summary>
    /// Most branches only set menuPageNext; the click sound and the fade run after the chain. Exit
    /// returns before them, and the scroll buttons clear doFade so the page stays visible.
    /// </summary>
    private void DoAction(MenuManagerItem i)
    {
        //actions
        bool doFade = true;
        if (i.buttonId == Menu.ItemId.BUTTON_EXIT)
        {
            Application.Quit();
            return;
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_TOURNAMENT)
        {
            gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_ARCADE;
            menuPageNext = Menu.MenuPageId.NEW_OR_CONTINUE;
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_NEW_GAME)
        {
            // Both the tournament and new-game buttons select arcade mode.
            gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_ARCADE; //due to al the switch are done via equality, this is not needed to be destinguished
            menuPageNext = Menu.MenuPageId.SELECT_TEAM;
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_CONTINUE)
        {
            ContinueGame();
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_CONTINUE_TOURNAMENT)
        {
            GoNextTournamentGame();
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_QUICK_GAME)
        {
            gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH;
            menuPageNext = Menu.MenuPageId.DIFFICULTY;
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_BACK_MAIN)
        {
            menuPageNext = Menu.MenuPageId.MAIN;
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_EASY)
        {
            gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.EASY;
            menuPageNext = Menu.MenuPageId.SELECT_TEAM;
            curSelectPhase = 0;
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_MEDIUM)
        {
            gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.MEDIUM;
            menuPageNext = Menu.MenuPageId.SELECT_TEAM;
            curSelectPhase = 0;
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_HARD)
        {
            gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.HARD;
            menuPageNext = Menu.MenuPageId.SELECT_TEAM;
            curSelectPhase = 0;
        }


        else if (i.buttonId == Menu.ItemId.BUTTON_BACK_DIFFICULTY)
        {
            menuPageNext = Menu.MenuPageId.MAIN;
        }
        //squadre da 1 a 16: scegli squadra
        else if (i.buttonId >= Menu.ItemId.SQUAD_1 && i.buttonId <= Menu.ItemId.SQUAD_16)
        {
            if (curSelectPhase == 0)
            {
                gameManager.chooseTeamA = (int)i.buttonId - (int)Menu.ItemId.SQUAD_1;
                if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
                {
                    // The target page equals the current one, so UpdateMenu would see no change;
                    // PageChanged is called directly to retitle the page and disable team A's
                    // button.
                    curSelectPhase = 1;
                    //ricarica stessa pagina ma scegliendo la seconda squadra
                    menuPageNext = Menu.MenuPageId.SELECT_TEAM;
                    PageChanged();
                }
                else
                {
                    // Team B gets 0 here, and NewGameTournament replaces it through
                    // GetNextMatchToBePlayed.
                    gameManager.chooseTeamB = 0;
                    menuPageNext = Menu.MenuPageId.SELECT_GENDER;
                }
            }
            else
            {
                gameManager.chooseTeamB = (int)i.buttonId - (int)Menu.ItemId.SQUAD_1;
                menuPageNext = Menu.MenuPageId.SELECT_GENDER;
            }
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_SCROLL_TEAMS_SX)
        {
            // A left scroll always makes a right scroll possible, so DX is re-enabled first.
            MenuManagerItem ii = GetCurrentItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_DX);
            if (ii != null)
            {
                ii.isButtonActive = true;
            }

            // SX stays enabled for three steps: scrollPos goes 1, 2, 3, and at 3 the button is
            // disabled with the list shifted by 2.4 screen widths.
            if ((++scrollPos) >= 3)
            {
                ii = GetCurrentItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_SX);
                if (ii != null)
                {
                    ii.isButtonActive = false;
                }
            }
            //balla tutto a sx
            scrolling = true;
            scrollDir = -1; 
			// One step is 0.8 screen widths, two flag columns.
			scrollRemain = Screen.width * 0.80f;
            doFade = false;
        }
        else if(i.buttonId == Menu.ItemId.BUTTON_SCROLL_TEAMS_DX)
        {
            MenuManagerItem ii = GetCurrentItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_SX);
            if (ii != null)
            {
                ii.isButtonActive = true;
            }

            // DX is disabled once scrollPos is back to 0, the first columns.
            if ((--scrollPos) <= 0)
            {
                ii = GetCurrentItemById(Menu.ItemId.BUTTON_SCROLL_TEAMS_DX);
                if (ii != null)
                {
                    ii.isButtonActive = false;
                }
            }
            //balla tutto a dx
            scrolling = true;
            scrollDir = 1;
			scrollRemain = Screen.width * 0.80f;
            doFade = false;
        }
        //indietro
        else if (i.buttonId == Menu.ItemId.BUTTON_BACK_TEAM)
        {
            // Going back restarts the team choice and returns to the page that led here in the
            // current mode.
            curSelectPhase = 0;
            if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_ARCADE)
            {
                menuPageNext = Menu.MenuPageId.NEW_OR_CONTINUE;
            }
            else
            {
                menuPageNext = Menu.MenuPageId.DIFFICULTY;
            }

        }//fine sezione squadre

        else if (i.buttonId == Menu.ItemId.BUTTON_CREDITS)
        {
            menuPageNext = Menu.MenuPageId.CREDITS;
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_SINGLE_PLAYER)
        {
            // Each player-count button resets the total score and sets play mode and required
            // players before gender selection.
            gameManager.score_total = 0;
            gameManager.playMode = ManagerGesture.GestureMode.MODE_SINGLE;
            gameManager.requiredPlayersNum = 1;
            menuPageNext = Menu.MenuPageId.SELECT_GENDER;

        }
        else if (i.buttonId == Menu.ItemId.BUTTON_2_PLAYERS)
        {
            gameManager.score_total = 0;
            gameManager.playMode = ManagerGesture.GestureMode.MODE_COOP;
            gameManager.requiredPlayersNum = 2;
            menuPageNext = Menu.MenuPageId.SELECT_GENDER;

        }
        else if (i.buttonId == Menu.ItemId.BUTTON_2_PLAYERS_VS)
        {
            gameManager.score_total = 0;
            gameManager.playMode = ManagerGesture.GestureMode.MODE_VS;
            gameManager.requiredPlayersNum = 2;
            menuPageNext = Menu.MenuPageId.SELECT_GENDER;
        }

        else if (i.buttonId == Menu.ItemId.BUTTON_BACK_GAME_MODE)
        {
            menuPageNext = Menu.MenuPageId.SELECT_TEAM;
        }

        else if (i.buttonId == Menu.ItemId.BUTTON_LEVEL_1)
        {
            // Each level button picks its level index and starts the game in the current mode.
            gameManager.levelName = GetLevelNameById(0);
            NewGame();
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_LEVEL_2)
        {
            gameManager.levelName = GetLevelNameById(1);
            NewGame();
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_LEVEL_3)
        {
            gameManager.levelName = GetLevelNameById(2);
            NewGame();
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_LEVEL_4)
        {
            gameManager.levelName = GetLevelNameById(3);
            NewGame();
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_LEVEL_5)
        {
            gameManager.levelName = GetLevelNameById(4);
            NewGame();
        }

        else if (i.buttonId == Menu.ItemId.BUTTON_BACK_SELECT_LEVEL)
        {
            menuPageNext = Menu.MenuPageId.SELECT_GENDER;
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_MALE)
        {
            gameManager.isMale = true;
            // Quick matches still pick a level, while tournaments start straight away, since
            // NewGameTournament sets the level itself.
            if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
            {
                menuPageNext = Menu.MenuPageId.SELECT_LEVEL;
            }
            else
            {
                NewGame();
            }

        }
        else if (i.buttonId == Menu.ItemId.BUTTON_FEMALE)
        {
            gameManager.isMale = false;
            if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
            {
                menuPageNext = Menu.MenuPageId.SELECT_LEVEL;
            }
            else
            {
                NewGame();
            }

        }
        else if (i.buttonId == Menu.ItemId.BUTTON_BACK_GENDER)
        {
            menuPageNext = Menu.MenuPageId.SELECT_TEAM;
            curSelectPhase = 0;
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_WEBCAM)
        {
            // Each input button sets the input type and loads a scene right away.
            InputManager.SetInputType(InputManager.InputType.Daltetor);
            Application.LoadLevel("Menu_Xtr");
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_MOUSE)
        {
            InputManager.SetInputType(InputManager.InputType.MouseKeyboard);
            Application.LoadLevel("Menu");
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_TOUCH)
        {
            InputManager.SetInputType(InputManager.InputType.TouchScreen);
            Application.LoadLevel("Menu");
        }
        else if (i.buttonId == Menu.ItemId.BUTTON_BACK_CHOOSE_INPUT)
        {
            InputManager.SetInputType(InputManager.InputType.MouseKeyboard);
            Application.LoadLevel("InputSelect");
        }

        //make a sound only if click on button
        if (soundClick != null)
        {
            soundClick.audio.Play();
        }

        if (doFade)
        {
            Fade();
        }


    }

    /// <summary>
    /// Looks only at the current page's items; returns null when none matches.
    /// </summary>
    public MenuManagerItem GetCurrentItemById(Menu.ItemId id)
    {
        foreach (MenuManagerItem i in menuPageCurrent.buttons)
        {
            if (i.buttonId == id)
            {
                return i;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the page object for the requested page, or null.
    /// </summary>
    public MenuManagerPage GetMenuPageNext()
    {
        foreach (MenuManagerPage ii in pages)
        {
            if (ii.menuPage == menuPageNext)
            {
                return ii;
            }
        }
        return null;            
    }

    /// <summary>
    /// Searches only the incoming page, which lets PageChanged adjust items before the switch.
    /// </summary>
    public MenuManagerItem GetNextItemById(Menu.ItemId id)
    {
        foreach (MenuManagerPage i in pages)
        {
            if (i.menuPage != menuPageNext)
            {
                continue;
            }

            foreach (MenuManagerItem ii in i.buttons)
            {
                if (ii.buttonId == id)
                {
                    return ii;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Searches all pages in order, so an id used on several pages returns the first occurrence.
    /// </summary>
    public MenuManagerItem GetItemById(Menu.ItemId id)
    {
        foreach (MenuManagerPage i in pages)
        {
            foreach (MenuManagerItem ii in i.buttons)
            {
                if (ii.buttonId == id)
                {
                    return ii;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Applies the same filters as CheckButtons and returns the first active button whose
    /// last-drawn rectangle contains the pointer.
    /// </summary>
    private MenuManagerItem GetItemBelowPointer()
    {
        foreach (MenuManagerPage i in pages)
        {
            if (i.menuPage != menuPageCurr)
            {
                continue;
            }

            foreach (MenuManagerItem ii in i.buttons)
            {
                if (ii.menuPage != menuPageCurr)
                {
                    continue;
                }
                if (!ii.isButton)
                {
                    continue;
                }

                if (!ii.isButtonActive)
                {
                    continue;
                }

                if (ii.hitTesting.Contains(pointer))
                {
                    return ii;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Measures the squared distance from the point to each active button's rectangle, which is 0
    /// inside it. For x 100 to 200 and y 50 to 80, the point (250, 60) clamps to (200, 60), giving
    /// 2500. Because of &lt;=, the later item wins a tie; with no active buttons the result is
    /// null.
    /// </summary>
    private MenuManagerItem GetItemNearPointer(float px, float py)
    {
        MenuManagerItem closest = null;
        float d2 = 0.0f; //square distance
        foreach (MenuManagerItem i in this.menuPageCurrent.buttons)
        {
            if (!i.isButton)
                continue;

            if (!i.isButtonActive)
                continue;

            //pointer and button intersections
            float ix = Mathf.Max(Mathf.Min(px, i.hitTesting.xMax), i.hitTesting.xMin);
            float iy = Mathf.Max(Mathf.Min(py, i.hitTesting.yMax), i.hitTesting.yMin);
            //distanza fra clips e punto intersecato
            float dd = (px - ix) * (px - ix) + (py - iy) * (py - iy);
            if (closest == null)
                d2 = dd;

            if (dd <= d2)
            {
                closest = i;
                d2 = dd;
            }
        }
        return closest;
    }

    /// <summary>
    /// Returns the center of the nearest button, for example (150, 65) for the rectangle above, or
    /// (0, 0) when there is none.
    /// </summary>
    public Vector2 GetNearestSnapPos(Vector2 p)
    {
        MenuManagerItem closest = GetItemNearPointer(p.x, p.y);
        if (closest == null)
            return Vector2.zero;

        float cx = (closest.hitTesting.xMin + closest.hitTesting.xMax) / 2;
        float cy = (closest.hitTesting.yMin + closest.hitTesting.yMax) / 2;
        return new Vector2(cx, cy);
    }

    /// <summary>
    /// Unlike the button checks, this also returns non-buttons and inactive items; the F11 placer
    /// key uses it.
    /// </summary>
    private MenuManagerItem GetAnyItemBelowPointer()
    {
        foreach (MenuManagerItem ii in menuPageCurrent.buttons)
        {
            if (ii.menuPage != menuPageCurr)
            {
                continue;
            }

            if (ii.hitTesting.Contains(pointer))
            {
                return ii;
            }
        }

        return null;
    }

    /// <summary>
    /// Marks the hovered button, advances its hover phase, fires DoAction on a click edge, plays
    /// the hover sound on a new target and reports hover state to InputManager.
    /// </summary>
    private void CheckButtons()
    {
        MenuManagerItem mhover = null;

        foreach (MenuManagerPage i in pages)
        {
            if (i.menuPage != menuPageCurr)
            {
                continue;
            }

            foreach (MenuManagerItem ii in i.buttons)
            {
                if (ii.menuPage != menuPageCurr)
                {
                    continue;
                }
                if (!ii.isButton)
                {
                    continue;
                }

                if (!ii.isButtonActive)
                {
                    continue;
                }

                ii.onHover = false;

                if (ii.hitTesting.Contains(pointer))
                {
                    mhover = ii;
                    ii.onHover = true;
                    // The phase advances 4 radians per second and wraps at PI; RenderButtons turns
                    // it into a scale through |sin|.
                    ii.onHoverTime += Time.deltaTime * 4.0f;
                    if (ii.onHoverTime > Mathf.PI)
                    {
                        ii.onHoverTime -= Mathf.PI;
                    }

                    // Since DoAction runs inside the loop, a page switch it requests happens
                    // later, in UpdateMenu.
                    if (!clickOld && clickNew)
                    {
                        DoAction(ii);
                    }
                }
                else
                {
                    if (ii.onHoverTime > 0.0f)
                    {
                        //finish current "cycle" in two ways!

                        if (ii.onHoverTime > Mathf.PI / 2.0f)
                        {
                            ii.onHoverTime += Time.deltaTime * 4.0f;
                            if (ii.onHoverTime > Mathf.PI)
                            {
                                ii.onHoverTime = 0.0f;
                            }
                        }
                        else
                        {
                            ii.onHoverTime -= Time.deltaTime * 4.0f;
                            if (ii.onHoverTime < 0.0f)
                            {
                                ii.onHoverTime = 0.0f;
                            }
                        }
                    }
                }
            }
        }

        if (mhover != lastHover) //new button selected?
        {
            if (mhover != null)
            {
                if (soundOnHover != null)
                {
                    soundOnHover.audio.Play();
                }
            }

            lastHover = mhover;
        }

        // Reads the pointer again instead of using the stored one, and passes the center of the
        // nearest active button as a snap target.
        InputManager.SetMouseOver(mhover != null, GetNearestSnapPos(InputManager.GetPointerScreenPos()));
        
    }

    /// <summary>
    /// With AdjustScaleFactor 1, a 960-pixel-wide screen gives factor 0.5; an item scale of 2 then
    /// gives 1.0, and a scale of 0 leaves the factor unchanged.
    /// </summary>
    private void RenderButtons()
    {
        float currentFactor = AdjustScaleFactor * (float)Screen.width / 1920.0f;

        // OnGUI runs once per GUI event, so this easing can advance several times in one frame;
        // the last step adds what remains so the total equals the requested distance.
        if (scrolling && !InputManager.IsPaused())
        {
            //smooth the movement
			float scrollDelta = scrollRemain / scrollSmooth;
			scrollOffset.x += scrollDir * scrollDelta;
			scrollRemain -= scrollDelta;
			if (Mathf.Abs(scrollRemain) <= 0.1)
			{
				scrolling = false;
				scrollOffset.x += scrollDir * scrollRemain;
			}
        }

        foreach (MenuManagerPage i in pages)
        {
            if (i.menuPage != menuPageCurr)
            {
                continue;
            }

            foreach (MenuManagerItem ii in i.buttons)
            {
                if (ii.menuPage != menuPageCurr)
                {
                    continue;
                }

                float factor = currentFactor;
                if (ii.scale != 0)
                {
                    factor *= ii.scale;
                }

                // Virtual x and y are screen fractions, so 0.3 on a 1000-pixel width is x 300.
                ii.position.x = ii.virtualPosition.x * Screen.width;
                ii.position.y = ii.virtualPosition.y * Screen.height;
                ii.position.width = ii.virtualPosition.width * factor;
                ii.position.height = ii.virtualPosition.height * factor;


                // Image items take their size from the texture, and their rectangle is centered on
                // the origin so the GUI matrix can translate and scale it around pos.
                if (ii.normalImage != null)
                {
                    Vector2 pos = new Vector2(ii.position.x, ii.position.y);

                    ii.position.width = ii.normalImage.width * factor;
                    ii.position.height = ii.normalImage.height * factor;


                    ii.position.x = -ii.position.width / 2.0f;
                    ii.position.y = -ii.position.height / 2.0f;


                    // CENTER applies the scroll offset to scrollable items. LEFT_BORDER shifts
                    // right by half the image so its left edge sits at the virtual x, and
                    // RIGHT_BORDER counts from the right edge, so virtual x 0 puts the image flush
                    // right.
                    switch (ii.xAlignement)
                    {
                        case XAlignementType.CENTER:
                            {
                                if (ii.scrollable)
                                {
                                    pos.x += scrollOffset.x;
                                }
                            }
                            break;
                        case XAlignementType.LEFT_BORDER:
                            {
                                pos.x += (ii.normalImage.width * factor) / 2.0f;
                            } break;
                        //nota: non prende in considerazione l'offset applicabile, è una caratteristica ?
                        case XAlignementType.RIGHT_BORDER:
                            {
                                pos.x += Screen.width - (ii.normalImage.width * factor) / 2.0f;
                            } break;
                    }


                    switch (ii.yAlignement)
                    {
                        case YAlignementType.MIDDLE:
                            {
                                if (ii.scrollable)
                                {
                                    pos.y += scrollOffset.y;
                                }
                            }
                            break;
                        case YAlignementType.UPPER_BORDER:
                            {
                                pos.y += (ii.normalImage.height * factor) / 2.0f;
                            } break;
                        case YAlignementType.LOWER_BORDER:
                            {
                                pos.y += Screen.height - (ii.normalImage.height * factor) / 2.0f;
                            } break;
                    }


                    // The scale ranges from 1 to 1.2, peaking when the hover phase reaches PI/2.
                    float hoverScale = 1.0f + Mathf.Abs(Mathf.Sin(ii.onHoverTime)) * 0.2f;
                    // The rectangle is centered on the origin, so this matrix grows the item
                    // around its own center.
                    GUI.matrix = Matrix4x4.TRS(new Vector3(pos.x, pos.y, 0), Quaternion.Euler(new Vector3(0, 0, 0)), new Vector3(hoverScale, hoverScale, 1.0f));

                    //prima di testa il tasto disabilitato
                    if (!ii.isButtonActive)
                    {
                        if (ii.disabledImage != null)
                        {
                            GUI.DrawTexture(ii.position, ii.disabledImage, ScaleMode.ScaleToFit);
                        }
                    }
                    else
                    {
                        if (ii.onHover && ii.selectImage != null)
                        {
                            GUI.DrawTexture(ii.position, ii.selectImage, ScaleMode.ScaleToFit);
                        }
                        else
                        {
                            GUI.DrawTexture(ii.position, ii.normalImage, ScaleMode.ScaleToFit);
                        }
                    }

                    if (ii.text != string.Empty)
                    {

                        // Inactive exit and input-back buttons get no label at all.
                        bool printLabel = true;
                        GUIStyle style = menuItem;
                        if (ii.yAlignement == YAlignementType.LOWER_BORDER)
                        {
                            style = menuItemLower;
                        }
                        if (ii.isButtonActive)
                        {
                            if (ii.onHover)
                            {
                                style = menuItemSelected;
                            }
                        }
                        else
                        {
                            if (ii.buttonId == Menu.ItemId.BUTTON_EXIT || ii.buttonId == Menu.ItemId.BUTTON_BACK_CHOOSE_INPUT)
                            {
                                printLabel = false;
                            }
                            style = menuItemDisabled;
                        }

                        if (printLabel)
                        {
                            Rect r = new Rect(ii.position);
                            r.x += ii.textOffset.x * factor;
                            r.y += ii.textOffset.y * factor;

                            // The shadow copy is drawn first, offset 5 scaled pixels right and
                            // down.
                            Rect r2 = new Rect(r);
                            r2.x += 5 * factor;
                            r2.y += 5 * factor;

                            GUI.Label(r2, ii.text, menuItemShadow);
                            GUI.Label(r, ii.text, style);
                        }
                    }
                    // The hit rectangle is stored in screen space without the hover scale, so the
                    // growing image does not enlarge the clickable area.
                    GUI.matrix = Matrix4x4.identity;

                    ii.position.x = pos.x - ii.position.width / 2.0f;
                    ii.position.y = pos.y - ii.position.height / 2.0f;
                    ii.hitTesting = ii.position;

                }
                else //no image, line of text probably
                {

                    // Text-only items center their text on the virtual position and use
                    // virtualPosition width and height as a raw pixel offset: 200x40 text at (512,
                    // 100) with zero offsets lands at x 412, y 80.
                    if (ii.text != string.Empty)
                    {

                        Rect r = ii.position;
                        Vector2 size;
                        GUIStyle style = menuItem;

                        if (ii.isButtonActive)
                        {
                            if (ii.onHover)
                            {

                                style = menuItemSelected;
                            }
                        }
                        else
                        {
                            style = menuItemDisabled;
                        }
                        // The title style overrides the hover and disabled styles.
                        if (ii.buttonId == Menu.ItemId.TITLE)
                        {
                            style = menuItemTitle;
                        }


                        size = style.CalcSize(new GUIContent(ii.text));

                        r = ii.position;
                        r.x -= (size.x / 2);
                        r.y -= (size.y / 2);

                        r.x += ii.virtualPosition.width;
                        r.y += ii.virtualPosition.height;

                        r.width = size.x;
                        r.height = size.y;


                        Rect r2 = new Rect(r);
                        r2.x += 5 * factor;
                        r2.y += 5 * factor;
                        if (ii.buttonId == Menu.ItemId.TITLE)
                        {
                                GUI.Label(r2, ii.text, menuTitleShadow);
                        }
                        else
                        {
                                GUI.Label(r2, ii.text, menuItemShadow);
                        }
                        GUI.Label(r, ii.text, style);

                    }
                }
            }
        }
    }

    private void OnGUI_Score(float time, ManagerVolleyGame g)
    {
    }

    /// <summary>
    /// Draw order is background, items, loading text, fade overlay, then the testing label.
    /// </summary>
    private void OnGUI()
    {
        GUI.depth = GuiLayerManager.MENU_BG;
        this.FitBackground(this.menuPageCurr);
        GUI.depth = GuiLayerManager.MENU_BUTTONS;
        RenderButtons();

        if (menuPageCurr == Menu.MenuPageId.GAME_LOADING)
        {
            // The label width is measured with "100%", so its position stays fixed while the
            // number grows; progress 0.45 shows 45%.
            float currentFactor = AdjustScaleFactor * (float)Screen.width / 1920.0f;
            string tipToDisplay = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_LOADING);
            string loadingMsg = tipToDisplay + " 100%";
            Vector2 size = menuItem.CalcSize(new GUIContent(loadingMsg));
			loadingMsg = tipToDisplay + " " + (int)(changeLevelProgress * 100.0f) + "%";

            Rect r;
            r = new Rect((Screen.width - size.x) / 2.0f, Screen.height - 40, size.x, size.y);
            GUI.Label(r, loadingMsg, menuItemShadow);
            r.x -= 5 * currentFactor;
            r.y -= 5 * currentFactor;
            GUI.Label(r, loadingMsg, menuItem);
        }

        if (this.fade)
        {
            // The overlay is black with alpha fadeAlpha, fully opaque at 1.
            GUI.depth = GuiLayerManager.FADE;
            GUI.color = new Color(0, 0, 0, this.fadeAlpha);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadingTexture);
            GUI.color = Color.white;
        }

        if (testingMenu)
        {
            GUI.depth = GuiLayerManager.DEBUG;
            GUI.Label(new Rect(0, 0, Screen.width, 80), "TESTING MODE", menuItemSelected);
        }

        GUI.depth = GuiLayerManager.MENU_BG;
    }

    /// <summary>
    /// One menu entry, set up in the inspector or built by code; RenderButtons fills its screen
    /// rectangle and hit area each frame it is drawn.
    /// </summary>
    [Serializable]
    public class MenuManagerItem
    {
        //normal state attribute
        public Menu.ItemId buttonId; //which button Id has this item (combined)
        public Rect virtualPosition; //position inside zeroonezeroone space
        public XAlignementType xAlignement;
        public YAlignementType yAlignement;

        public Texture2D normalImage; //when button has a background image (optional)
        public Texture2D selectImage; //when button has a background image (optional)
        public Texture2D disabledImage; //when button has a background image (optional)

        /// <summary>
        /// Screen rectangle computed during rendering; image items keep their unscaled on-screen
        /// rectangle here.
        /// </summary>
        [HideInInspector]
        public Rect position; //real position on screen

        //Button logics
        public bool isButton; //if true, its hit is tested and a unique action is called
        /// <summary>
        /// For non-buttons, RenderButtons uses it to choose between the normal and disabled image.
        /// </summary>
        public bool isButtonActive; //if false, it appears disabled (when used)

        [HideInInspector]
        public bool onHover; //if true, its highlighted, no to be filled in inspector
        /// <summary>
        /// Hover animation phase, between 0 and PI, driven by CheckButtons.
        /// </summary>
        [HideInInspector]
        public float onHoverTime; //not to be filled in inspector, be sure to set to 0.0f as default

        /// <summary>
        /// A value of 0 is treated as 1 when rendering.
        /// </summary>
        public float scale = 1.0f;

        //Code inspector stuff
        public Texture resource; //resource background (optional)
        public Texture resourceBack; //(optional)
        public string text; //text string (inspector)
        public ManagerLanguages.eLocalizedStrings textLocalized; //text string localized
        public Vector2 textOffset;
        /// <summary>
        /// Start and ChangeLanguage overwrite this with the owning page.
        /// </summary>
        [HideInInspector]
        public Menu.MenuPageId menuPage; //not to be filled in inspector, it is overridden anyway
        /// <summary>
        /// Copied from position after drawing; it stays empty until the item has been drawn once.
        /// </summary>
        [HideInInspector]
        public Rect hitTesting;
        /// <summary>
        /// Set for squad items so the scroll offset applies to them.
        /// </summary>
        [HideInInspector]
        public bool scrollable;
    }

    /// <summary>
    /// One menu page: its id, optional background and the items drawn and hit-tested while it is
    /// current.
    /// </summary>
    [Serializable]
    public class MenuManagerPage
    {

        public Menu.MenuPageId menuPage;
        public Texture background;
        public List<MenuManagerItem> buttons;
    }

    /// <summary>
    /// How an image item's x anchor is read in RenderButtons; only CENTER follows the scroll.
    /// </summary>
    public enum XAlignementType
    {
        CENTER,
        LEFT_BORDER,
        RIGHT_BORDER,
    };
    /// <summary>
    /// How an image item's y anchor is read in RenderButtons; only MIDDLE follows the scroll.
    /// </summary>
    public enum YAlignementType
    {
        MIDDLE,
        UPPER_BORDER,
        LOWER_BORDER,
    };
    #endregion
}
