/*
 * Runs a 16-squad knockout bracket. Awake builds m_Squads from the squad description text.
 * ResetTournament pairs all squads at random into stage-8 plays and marks the player's squad. Each
 * PrepareNextMatches call settles the unsettled plays of the current stage (an unsettled play with
 * the player's squad goes to that squad, the rest by coin flip), pairs their winners into the next
 * stage and halves m_Stage. GetNextMatchToBePlayed returns the first unsettled play involving the
 * player. The stage value equals the number of plays in that round: 8, 4, 2, then 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class ManagerTournament : MonoBehaviour 
{	
	// -------------------------------------------------------------------------
	// -------------------------------------------------------------------------
	[System.Serializable]
	public class TournamentSquad
	{
		public string m_Code;
		public string m_Name;
		
		public Texture2D m_Flag;
		public Texture2D m_FlagSelected;
		public Texture2D m_FlagDisabled;
		
		public string m_MeshType0;
		public string m_MeshType1;
		public string m_ConfString0;
		public string m_ConfString1;
		public string m_ConfString2;
		public string m_ConfString3;
		
		public bool m_PlayerTeam;
	}
	
	[System.Serializable]
	public class TournamentPlays
	{
		public int m_SquadIdA;
		public int m_SquadIdB;
		/// <summary>
		/// The round this play belongs to: 8 for the first round, then 4, 2 and 1.
		/// </summary>
		public int m_Stage;
		public PlayerTeam m_Winner;
		/// <summary>
		/// True when either squad is the player's squad; only such plays are returned by
		/// GetNextMatchToBePlayed.
		/// </summary>
		public bool m_PlayerTeam;
		
		public void Dispute()
		{
			// The integer Range excludes its upper bound, so coin is 0 or 1 with equal odds.
			int coin = UnityEngine.Random.Range(0, 2);
			if( coin == 0 )
			{
				m_Winner = PlayerTeam.TEAM_A;
			}
			else
			{
				m_Winner = PlayerTeam.TEAM_B;
			}
		}
	}
	
	public List<TournamentSquad> m_Squads = new List<TournamentSquad>();
	public List<TournamentPlays> m_Plays = new List<TournamentPlays>();
	
	/// <summary>
	/// Stays -1 until ResetTournament sets it.
	/// </summary>
	public int m_PlayerTeam = -1;
	
	// -------------------------------------------------------------------------
	// -------------------------------------------------------------------------
	public GUIStyle debugText = null;
	
	public TextAsset m_SquadDesc = null;
	public string m_FlagsPath = null;
	
	/// <summary>
	/// Reaches 1 after three PrepareNextMatches calls following a reset (8 to 4 to 2 to 1).
	/// </summary>
	public int m_Stage = 0;
	
	public bool m_Debug = false;
	public bool m_DebugDraw = false;
	
	public float m_DebugX = 0f;
	public float m_DebugDX = 0f;
	// -------------------------------------------------------------------------
	// -------------------------------------------------------------------------
	static ManagerTournament _singleton = null;
	public static ManagerTournament singleton
	{
		get
		{
			// Reuses an object named ManagerTournament in the scene, otherwise instantiates the
			// prefab from Resources, and caches the component.
			if( _singleton == null )
			{
				GameObject go = GameObject.Find("ManagerTournament");
				if( go == null )
				{
					go = (GameObject)Instantiate(Resources.Load("Prefabs/ManagerTournament"));
				}
				
				_singleton = go.GetComponent(typeof(ManagerTournament)) as ManagerTournament;			
			}
			
			return _singleton;
		}
	}
	
	bool CreateSquads()
	{
		string[] l = m_SquadDesc.text.Split('\n');
		// Needs exactly 16 lines; a trailing newline gives 17 and the squads are left unchanged.
		if( l.Length != 16 ) // because it must be 16
		{
			return false;
		}
		
		m_Squads.Clear();
		for(int i = 0; i < 16; ++i )
		{	
			// A squad's name comes from the contiguous team values, so squad i takes the i-th team
			// name regardless of what the line itself says.
			ManagerLanguages.eLocalizedStrings id =
				(ManagerLanguages.eLocalizedStrings.L_TEAM_UNITED_STATES + i);
			
			l[i] = l[i].Trim();
			string[] ls = l[i].Split(';');
			// Each line needs at least 42 semicolon fields, since index 41 is read. Field 5 is the
			// flag base name, and the suffixes _1, _2 and _3 load the normal, selected and
			// disabled flags.
			string flagPath = m_FlagsPath + ls[5];
			
			TournamentSquad squad = new TournamentSquad();
			
			squad.m_Code = ls[2];
			squad.m_Name = ManagerLanguages.instance.L(id);
			
			squad.m_Flag = (Texture2D)Resources.Load(flagPath+"_1");
			squad.m_FlagSelected = (Texture2D)Resources.Load(flagPath+"_2");
			squad.m_FlagDisabled = (Texture2D)Resources.Load(flagPath+"_3");
			
			squad.m_MeshType0 = ls[3];
			squad.m_MeshType1 = ls[4];
			
			// Fields 7, 11, 17, 21, 27, 31, 35 and 39 are skipped. The first two strings take
			// eight fields each and the last two take six.
			squad.m_ConfString0 = ls[6] + ";"+ ls[8] + ";"+ ls[9] + ";"+ ls[10] + ";"+ ls[12] + ";"+ ls[13] + ";"+ ls[14] + ";"+ ls[15];
			squad.m_ConfString1 = ls[16] + ";"+ ls[18] + ";"+ ls[19] + ";"+ ls[20] + ";"+ ls[22] + ";"+ ls[23] + ";"+ ls[24] + ";"+ ls[25];
	        squad.m_ConfString2 = ls[26] + ";"+ ls[28] + ";"+ ls[29] + ";"+ ls[30] + ";"+ ls[32] + ";"+ ls[33];
			squad.m_ConfString3 = ls[34] + ";"+ ls[36] + ";"+ ls[37] + ";"+ ls[38] + ";"+ ls[40] + ";"+ ls[41];
			
			m_Squads.Add(squad);
		}
		
		return true;
	}
	
	void Awake()
    {
		CreateSquads();
	}
	
	void Start()
	{
		DontDestroyOnLoad(gameObject);
		
		// Sets the first round; ResetTournament sets the same value.
		m_Stage = 8;
	}
	
	/// <summary>
	/// Refreshes squad names from the current language, for example after it changes; it indexes 16
	/// squads, so CreateSquads must have succeeded.
	/// </summary>
	public void Localize()
	{
		for(int i = 0; i < 16; ++i )
		{	
			ManagerLanguages.eLocalizedStrings id =
				(ManagerLanguages.eLocalizedStrings.L_TEAM_UNITED_STATES + i);
			
			string text = ManagerLanguages.instance.L(id);
			
			m_Squads[i].m_Name = text;
		}
	}
	
	public bool IsTournamentFinished()
	{
		return (m_Stage == 1);
	}
	
	public void ResetTournament(int _iPlayerTeam)
	{
		m_PlayerTeam = _iPlayerTeam;
		
		m_Plays.Clear();
		m_Stage = 8;
		
		List<int> squadIds = new List<int>();
		for(int i = 0; i < m_Squads.Count; ++i)
		{
			m_Squads[i].m_PlayerTeam = false;
			if( i == _iPlayerTeam )
			{
				m_Squads[i].m_PlayerTeam = true;
			}
			
			squadIds.Add(i);
		}
	
		// 16 squads make 8 plays.
		int nPlays = squadIds.Count/2;
		for(int i = 0; i < nPlays; ++i )
		{
			// Draws two distinct positions in the remaining list and retries until they differ.
			// Both squads are then removed, so each squad appears in exactly one play.
			int sqIndex0 =  UnityEngine.Random.Range(0, squadIds.Count);
			int sqIndex1 =  UnityEngine.Random.Range(0, squadIds.Count);
			
			while(sqIndex0 == sqIndex1)
			{
				sqIndex0 =  UnityEngine.Random.Range(0, squadIds.Count);
				sqIndex1 =  UnityEngine.Random.Range(0, squadIds.Count);
			}
		
			TournamentPlays tp = new TournamentPlays();
		
			tp.m_SquadIdA =  squadIds[sqIndex0];
			tp.m_SquadIdB =  squadIds[sqIndex1];
			
			tp.m_Winner = PlayerTeam.TEAM_NONE;
			tp.m_Stage = 8;
			
			tp.m_PlayerTeam = (m_Squads[tp.m_SquadIdA].m_PlayerTeam || m_Squads[tp.m_SquadIdB].m_PlayerTeam);
			m_Plays.Add(tp);
			
			// Removing the larger index first keeps the smaller one valid. For positions 3 and 9,
			// removing 3 first would shift the element at 9 to 8.
			if( sqIndex0 > sqIndex1 ) // suboptimal
			{
				squadIds.RemoveAt(sqIndex0);
				squadIds.RemoveAt(sqIndex1);
			}
			else
			{
				squadIds.RemoveAt(sqIndex1);
				squadIds.RemoveAt(sqIndex0);
			}
		}
	}
	
	public bool GetNextMatchToBePlayed(ref int _TeamA, ref int _TeamB)
	{
		foreach(TournamentPlays it in m_Plays )
		{
			// Takes the first unsettled play involving the player, in list order, across all
			// stages.
			if( it.m_Winner == PlayerTeam.TEAM_NONE
				 && it.m_PlayerTeam )
			{
				_TeamA = it.m_SquadIdA;
				_TeamB = it.m_SquadIdB;
				
				// The player's squad is always returned in _TeamA.
				if( _TeamB == m_PlayerTeam ) // needed
				{
					_TeamB = _TeamA; _TeamA = m_PlayerTeam;
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	public void PrepareNextMatches()
	{
		if(m_Plays.Count == 0)
		{
			return;
		}
		
		int teamA = -1;
		int teamB = -1;
		
		for(int i = 0; i < m_Plays.Count; ++i )
		{
			TournamentPlays it = m_Plays[i];
			// Plays from earlier stages stay in the list and are skipped here.
			if( it.m_Stage != m_Stage ) continue;
			
			// Winners pair up in list order: the first winner fills teamA and the next fills
			// teamB, and together they form a new play. Stage-8 plays 0 to 7 yield stage-4 plays
			// (w0,w1), (w2,w3), (w4,w5) and (w6,w7). Plays whose winner is already set contribute
			// no squad.
			if( teamA == -1 )
			{
				if( it.m_Winner == PlayerTeam.TEAM_NONE )
				{
					if( it.m_PlayerTeam )
					{
						if( m_Squads[it.m_SquadIdA].m_PlayerTeam ) { it.m_Winner = PlayerTeam.TEAM_A; }
						else { it.m_Winner = PlayerTeam.TEAM_B; }
					}
					else { it.Dispute(); }
					
					if( it.m_Winner == PlayerTeam.TEAM_A ) { teamA = it.m_SquadIdA; }
					else if( it.m_Winner == PlayerTeam.TEAM_B ) { teamA = it.m_SquadIdB; }
				}
			}
			else if( teamB == -1 )
			{
				if( it.m_Winner == PlayerTeam.TEAM_NONE )
				{
					if( it.m_PlayerTeam )
					{
						if( m_Squads[it.m_SquadIdA].m_PlayerTeam ) { it.m_Winner = PlayerTeam.TEAM_A; }
						else { it.m_Winner = PlayerTeam.TEAM_B; }
					}
					else { it.Dispute(); }
					
					if( it.m_Winner == PlayerTeam.TEAM_A ) { teamB = it.m_SquadIdA; }
					else if( it.m_Winner == PlayerTeam.TEAM_B ) { teamB = it.m_SquadIdB; }
				}
			}
			
			if( teamA != -1 && teamB != -1 )
			{
				TournamentPlays tp = new TournamentPlays();
		
				tp.m_SquadIdA =  teamA;
				tp.m_SquadIdB =  teamB;
				
				tp.m_Winner = PlayerTeam.TEAM_NONE;
				// Any new play carries half the current stage, which is the value m_Stage takes
				// after the loop.
				tp.m_Stage = m_Stage/2;
				
				tp.m_PlayerTeam = (m_Squads[tp.m_SquadIdA].m_PlayerTeam || m_Squads[tp.m_SquadIdB].m_PlayerTeam);
				m_Plays.Add(tp);
				
				teamA = -1;
				teamB = -1;
			}
		}
		
		// Halved only after the next round is built, so the loop above reads the round being
		// settled.
		m_Stage /= 2;
	}
	
	void Update()
	{
		// DEBUG INPUT ---------------------------------
		if( m_Debug )
		{
			// These debug keys act only while m_Debug is set.
			if(Input.GetKeyDown(KeyCode.R)) // RESET
			{
				ResetTournament(0);
			}
			if(Input.GetKeyDown(KeyCode.A)) // ADVANCE
			{
				PrepareNextMatches();
			}
			if(Input.GetKeyDown(KeyCode.D)) // DEBUG
			{
				DebugTournament();
			}
		}
		// ---------------------------------------------
	}
	
	public void DebugTournament()
	{
		Debug.Log(m_PlayerTeam);
		Debug.Log(m_Stage);
		
		int current_stage = 0;
		
		foreach( TournamentPlays it in m_Plays )
		{
			if( it.m_Stage != current_stage )
			{
				current_stage = it.m_Stage;
			}
			
			string toLog = m_Squads[it.m_SquadIdA].m_Name;
			toLog += " vs ";
			toLog += m_Squads[it.m_SquadIdB].m_Name;
			toLog += "\n"+it.m_Winner;
			if( it.m_PlayerTeam )
			{
				toLog += " *";
			}
			
			Debug.Log(toLog);
		}
	}
	
	void OnGUI()
	{
		if( !m_DebugDraw )
		{
			return;
		}
		
		float offY = 0f;
		foreach(TournamentSquad it in m_Squads)
		{
			GUI.Label( new Rect( 0f, offY, (float)Screen.width, 30f ), it.m_Name, debugText);
			offY += 30;
		}
		
		// teamAId is overwritten by GetNextMatchToBePlayed when a match is found.
		int teamAId = m_PlayerTeam;
		int teamBId = -1;
		if( GetNextMatchToBePlayed(ref teamAId, ref teamBId) )
		{
			GUI.Label( new Rect( 0f, offY, (float)Screen.width, 30f ), m_Squads[teamAId].m_Name, debugText);
			offY += 30;
			
			GUI.Label( new Rect( 0f, offY, (float)Screen.width, 30f ), m_Squads[teamBId].m_Name, debugText);
		}
		
		float tx = m_DebugX;
		
		int current_stage = 0;
		
		foreach( TournamentPlays it in m_Plays )
		{
			// Plays are stored round by round, so each new stage value starts a new column
			// m_DebugDX further left, drawn from the top.
			if( it.m_Stage != current_stage )
			{
				current_stage = it.m_Stage;
				tx -= m_DebugDX;
				
				offY = 0;
			}
			
			string toLog = m_Squads[it.m_SquadIdA].m_Name;
			toLog += " vs ";
			toLog += m_Squads[it.m_SquadIdB].m_Name;
			toLog += "\n"+it.m_Winner;
			if( it.m_PlayerTeam )
			{
				toLog += " *";
			}
			
			GUI.Label( new Rect( tx, offY, (float)Screen.width, 80f ), toLog, debugText);
			
			offY += 80;
		}
	}
}
