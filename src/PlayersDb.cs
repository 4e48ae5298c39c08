using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

// The saved players: each player's record and the tournament in progress, kept as XML in
// players.xml under Application.persistentDataPath, with the name of the player last selected.
public class PlayersDb
{
	public string current;
	public List<PlayerData> players = new List<PlayerData>();

	static PlayersDb db = new PlayersDb();

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "players.xml"); }
	}

	// Reads the file again; the player selected in this run stays selected.
	public static void load()
	{
		string selected = db.current;
		db = new PlayersDb();
		if (File.Exists(FilePath))
		{
			using (FileStream stream = File.OpenRead(FilePath))
			{
				db = (PlayersDb)new XmlSerializer(typeof(PlayersDb)).Deserialize(stream);
			}
		}
		if (selected != null)
		{
			db.current = selected;
		}
	}

	public static void save()
	{
		using (FileStream stream = File.Create(FilePath))
		{
			new XmlSerializer(typeof(PlayersDb)).Serialize(stream, db);
		}
	}

	// Selects the player by name, making a new record for a name not seen before.
	public static void setPlayer(string name)
	{
		db.current = name;
		if (getCurPlayer() == null)
		{
			PlayerData player = new PlayerData();
			player.name = name;
			db.players.Add(player);
		}
	}

	public static PlayerData getCurPlayer()
	{
		return db.players.Find(p => p.name == db.current);
	}
}

// One player's record: the arcade progress and the tournament bracket to continue from.
public class PlayerData
{
	public string name;
	public int difficulty;
	public int arcadeLevel;
	public int score;
	public bool[] unlocked = new bool[5];	// one per arena
	public bool isArcade;
	public int playerTeam = -1;	// the player's squad; below 0 no tournament is in progress
	public int stage;
	public List<ManagerTournament.TournamentPlays> plays = new List<ManagerTournament.TournamentPlays>();

	// Copies the tournament in progress into the record.
	public void updateFromManager()
	{
		ManagerTournament tournament = ManagerTournament.singleton;
		playerTeam = tournament.m_PlayerTeam;
		stage = tournament.m_Stage;
		plays = new List<ManagerTournament.TournamentPlays>(tournament.m_Plays);
	}

	// Puts the recorded tournament back, so that its next match is the player's pending one.
	public void updateToManager()
	{
		ManagerTournament tournament = ManagerTournament.singleton;
		tournament.m_PlayerTeam = playerTeam;
		tournament.m_Stage = stage;
		tournament.m_Plays = new List<ManagerTournament.TournamentPlays>(plays);
		for (int i = 0; i < tournament.m_Squads.Count; i++)
		{
			tournament.m_Squads[i].m_PlayerTeam = (i == playerTeam);
		}
	}
}
