/*
 * Holds localized text loaded from a semicolon-separated resource and picks the current language
 * from the system language. The lazily created instance makes a persistent "Locale" object, adds
 * this component (running Awake, which sets currentLanguage) and loads "Locale/locale". Each line
 * of that file becomes one entry keyed by its line index, and each column holds one language in
 * eLocalizedLanguages order. L returns the cell for the current or a given language and falls back
 * to the English column when that cell is empty.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class ManagerLanguages : MonoBehaviour 
{
	/// <summary>
	/// Each value must match its line index in the locale file, since line N is stored under value
	/// N. L_Squad and the tournament code rely on the team values being contiguous, starting at
	/// L_TEAM_UNITED_STATES.
	/// </summary>
	public enum eLocalizedStrings
	{
		L_NONE = 0,
		L_LANGUAGE,
		L_TOURNAMENT,
		L_QUICK_GAME,
		L_BACK,
		L_EASY,
		L_MEDIUM,
		L_HARD,
		L_TEAM_UNITED_STATES,
		L_TEAM_ITALY,
		L_TEAM_BRAZIL,
		L_TEAM_TAIWAN,
		L_TEAM_CHINA,
		L_TEAM_RUSSIA,
		L_TEAM_SOUTH_KOREA,
		L_TEAM_JAPAN,
		L_TEAM_POLAND,
		L_TEAM_NETHERLANDS,
		L_TEAM_CANADA,
		L_TEAM_GERMANY,
		L_TEAM_SPAIN,
		L_TEAM_SWEDEN,
		L_TEAM_GREECE,
		L_TEAM_AUSTRALIA,
		
		L_WIN_SET,
		L_WIN_GAME,
		L_CHANGE_COURT,
		L_READY,
		
		L_CREDITS,
		L_EXIT,
		
		L_TOURNAMENT_GAME_NEW,
		L_TOURNAMENT_GAME_LOAD,
		
		L_PLAY_MODE_1,
		L_PLAY_MODE_2_CPU,
		L_PLAY_MODE_2_VS,
		
		L_LEVEL_1,
		L_LEVEL_2,
		L_LEVEL_3,
		L_LEVEL_4,
		L_LEVEL_5,
		
		L_PLAYER_MALE,
		L_PLAYER_FEMALE,
		
		L_TITLE_SELECT_DIFFICULTY,
		L_TITLE_SELECT_TEAM,
		L_TITLE_SELECT_PLAY_MODE,
		L_TITLE_SELECT_LEVEL,
		L_TITLE_SELECT_CATEGORY,
		
		L_TITLE_SELECT_TEAM_OTHER,
		
		L_INGAME_MENU,
		L_INGAME_RESUME,
		L_INGAME_EXIT,
		
		L_HELP_BLOCK,
		L_HELP_PASS,
		L_HELP_BAGHER,
		L_HELP_ATTACK,
		L_HELP_HIT_1,
		L_HELP_HIT_2,
		L_HELP_HIT_3,
		L_HELP_HIT_4,

		L_TITLE_TOURNAMENT_PAGE,		
		L_TOURNAMENT_NEXT_MATCH,
		L_TOURNAMENT_CONTINUE,
		L_TOURNAMENT_WIN,
		L_TOURNAMENT_LOSE,
		
		L_TITLE_SELECT_INPUT,
		L_KEYBOARD_MODE,
		L_TOUCH_MODE,
		L_WEBCAM_MODE,
		
		L_TITLE_BUY,
		L_YES,
		L_NO,
		L_NEXT,		
		L_PREV,
		L_SELECT,
		
		L_XTR_INIT_OK,
		L_XTR_INIT_NOT_FOUND,
		L_XTR_INIT_BUSY,
		L_XTR_INIT_GENERIC_ERROR,
		// DALTETOR WARNINGS ----
		L_XTR_WARNING_0,
		L_XTR_WARNING_1,
		L_XTR_WARNING_2,
		L_XTR_WARNING_3,
		L_XTR_WARNING_4,
		L_XTR_WARNING_5,
		L_XTR_WARNING_6,
		//--------------------
		L_LOADER_INFO,
		L_LOADER_DOWNLOAD,
		L_LOADER_MEMORY,
			
		L_LOADING,
	};
	
    /// <summary>
    /// Each value is a column index into a line's strings; column 0 is LANG_NONE, so English text
    /// sits in column 1.
    /// </summary>
    public enum eLocalizedLanguages
	{
		LANG_NONE = 0,
		LANG_ENGLISH,
		LANG_ITALIAN,
		LANG_FRENCH,
		LANG_SPANISH,
		LANG_GERMAN,
		LANG_KOREAN,
		LANG_CHINESE,
		LANG_DUTCH,
		LANG_SWEDISH,
		LANG_RUSSIAN,
		LANG_JAPANESE,
		LANG_PORTUGUESE,
	};
	
	public eLocalizedLanguages currentLanguage = eLocalizedLanguages.LANG_ENGLISH;

	[System.Serializable]
	public class LocaleText
	{		
		public eLocalizedStrings m_id;
		public string[] m_strings;
	}

    /// <summary>
    /// Filled only by LoadFromFile. If the resource is missing it stays empty, and L then returns
    /// enum names.
    /// </summary>
    public Dictionary<eLocalizedStrings, LocaleText> strings =  new Dictionary<eLocalizedStrings,LocaleText>(); 

    static ManagerLanguages _instance = null;
	public static ManagerLanguages instance
    { 
        get
        {
            if (_instance == null)
            {
				GameObject l = new GameObject("Locale");
				DontDestroyOnLoad(l);
                _instance = l.AddComponent<ManagerLanguages>();
                l.GetComponent<ManagerLanguages>().LoadFromFile("Locale/locale");
            }
            return _instance;
        }
    }
	
	void Awake()
	{
        // Any system language not listed below falls through to English.
        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            currentLanguage = eLocalizedLanguages.LANG_CHINESE;
        }
        else if (Application.systemLanguage == SystemLanguage.Dutch)
        {
            currentLanguage = eLocalizedLanguages.LANG_DUTCH;
        }
        else if (Application.systemLanguage == SystemLanguage.English)
        {
			currentLanguage = eLocalizedLanguages.LANG_ENGLISH;
        }
        else if (Application.systemLanguage == SystemLanguage.French)
        {
            currentLanguage = eLocalizedLanguages.LANG_FRENCH;
        }
        else if (Application.systemLanguage == SystemLanguage.German)
        {
            currentLanguage = eLocalizedLanguages.LANG_GERMAN;
        }
        else if (Application.systemLanguage == SystemLanguage.Italian)
        {
			currentLanguage = eLocalizedLanguages.LANG_ITALIAN;
        }
        else if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            currentLanguage = eLocalizedLanguages.LANG_JAPANESE;
        }
        else if (Application.systemLanguage == SystemLanguage.Korean)
        {
            currentLanguage = eLocalizedLanguages.LANG_KOREAN;
        }
        else if (Application.systemLanguage == SystemLanguage.Portuguese)
        {
            currentLanguage = eLocalizedLanguages.LANG_PORTUGUESE;
        }
        else if (Application.systemLanguage == SystemLanguage.Russian)
        {
            currentLanguage = eLocalizedLanguages.LANG_RUSSIAN;
        }
        else if (Application.systemLanguage == SystemLanguage.Spanish)
        {
			currentLanguage = eLocalizedLanguages.LANG_SPANISH;
        }
        else if (Application.systemLanguage == SystemLanguage.Swedish)
        {
            currentLanguage = eLocalizedLanguages.LANG_SWEDISH;
        }
		else
		{
            currentLanguage = eLocalizedLanguages.LANG_ENGLISH;
		}
	}
	
	void LoadFromFile(string _szPath)
	{
        TextAsset text = (TextAsset)Resources.Load(_szPath, typeof(TextAsset));
        if (text == null)
        {
            return;
        }

		int index = 0;
		// Splitting on '\n' leaves a '\r' at the end of lines from CRLF files; the loop below
		// removes it. A trailing newline adds one more (empty) entry.
		string[] lines = text.text.Split('\n');
		foreach(string l in lines)
		{
			LocaleText l_ls = new LocaleText();
			// Lines beyond the last enum member still get stored, under values that have no name.
			l_ls.m_id = (eLocalizedStrings)index;
			l_ls.m_strings = l.Split(';');
			
			for (int i = 0; i < l_ls.m_strings.Length; i++ )
			{
				// A literal backslash-n in the file becomes a real line break in the text.
				l_ls.m_strings[i] = l_ls.m_strings[i].Replace("\\n", "\n");
				l_ls.m_strings[i] = l_ls.m_strings[i].Replace("\r", System.String.Empty);
			}
			
			// Add throws on a duplicate key. Index rises once per line, so keys are 0..Count-1
			// within a single load.
			strings.Add(l_ls.m_id, l_ls);			
			
			index++;
		}
	}
	
	public string L(eLocalizedStrings _id)
	{
		// Keys run from 0 to Count-1, so any id below Count is present. With a 50-line file,
		// L_LOADING is past the end and its enum name is returned instead.
		if( (int)_id >= strings.Count )
		{
			Debug.LogWarning("Strng "+_id+" not localized yet");
			return _id.ToString();
		}

        // The line must have a column at the language's index; a shorter line makes this indexing
        // throw.
        if (strings[_id].m_strings[(int)currentLanguage] == string.Empty)
        {
            return strings[_id].m_strings[(int)eLocalizedLanguages.LANG_ENGLISH];
        }
		return strings[_id].m_strings[(int)currentLanguage];
	}
	
	public string L_Squad(int _squadId)
	{
		// Offsets from the first team value, so squad 3 maps to L_TEAM_TAIWAN.
		return L(eLocalizedStrings.L_TEAM_UNITED_STATES + _squadId);
	}
	
	/// <summary>
	/// Same lookup and English fallback as L, for an explicit language instead of currentLanguage.
	/// </summary>
	public string L(eLocalizedStrings _id, eLocalizedLanguages _lang)
	{
		if( (int)_id >= strings.Count )
		{
			Debug.LogWarning("Strng "+_id+" not localized yet");
			return _id.ToString();
		}

        if (strings[_id].m_strings[(int)_lang] == string.Empty)
        {
            return strings[_id].m_strings[(int)eLocalizedLanguages.LANG_ENGLISH];
        }
		return strings[_id].m_strings[(int)_lang];
	}
}
