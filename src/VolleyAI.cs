/*
 * Drives two teams. On its first Update it links the two teams to each other and links each player
 * to its team and teammate. It also sets each player's control type from its team's gesture flag.
 * On every call it then updates both teams and, in verbose mode, draws their debug output. The
 * class is serializable and not a MonoBehaviour, so Unity never calls its Update and an owner must
 * call it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VolleyAI {
    public List<PlayerAI> players;
    public List<TeamAI> teams;

    /// <summary>
    /// Stays false until the first Update has done the one-time wiring, and is set back only by
    /// constructing a new instance.
    /// </summary>
    private bool startup;
    
    public VolleyAI()
    {
        startup = false;
    }

	public void Update () 
    {
        // Runs once, before either team's Update first runs, so links and types are already in
        // place. teams and each team's players list need at least two entries, or the list
        // indexing throws.
        if (!startup)
        {
            teams[0].other = teams[1];
            teams[0].players[0].team = teams[0];
            teams[0].players[0].other = teams[0].players[1];
            teams[0].players[1].team = teams[0];
            teams[0].players[1].other = teams[0].players[0];
            teams[1].other = teams[0];
            teams[1].players[0].team = teams[1];
            teams[1].players[0].other = teams[1].players[1];
            teams[1].players[1].team = teams[1];
            teams[1].players[1].other = teams[1].players[0];
            
            // A team with useGestures gets AI_GESTURE for both of its players; otherwise both get
            // AI.
            if (teams[0].useGestures)
            {
                teams[0].players[0].type = PlayerAI.PlayerType.AI_GESTURE;
                teams[0].players[1].type = PlayerAI.PlayerType.AI_GESTURE;
            }
            else
            {
                teams[0].players[0].type = PlayerAI.PlayerType.AI;
                teams[0].players[1].type = PlayerAI.PlayerType.AI;
            }
            if (teams[1].useGestures)
            {
                teams[1].players[0].type = PlayerAI.PlayerType.AI_GESTURE;
                teams[1].players[1].type = PlayerAI.PlayerType.AI_GESTURE;
            }
            else
            {
                teams[1].players[0].type = PlayerAI.PlayerType.AI;
                teams[1].players[1].type = PlayerAI.PlayerType.AI;
            }
            startup = true;
        }

        // Within one call, team 0 always updates before team 1.
        teams[0].Update();
        teams[1].Update();

        if (ManagerGame.instance.verbose)
        {
            teams[0].DrawDebug();
            teams[1].DrawDebug();
        }
	}
}
