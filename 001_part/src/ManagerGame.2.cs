using UnityEngine;
using System.Collections.Generic;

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
		if (Event.current.type.Equals(EventType.Repaint)) 
		{
			float perc = (percValue / percMaxValue);
			if(perc >= 1.0f)
			{
				perc = 1.0f;
			}
			perc = (perc * 0.666f) + 0.066f;
			
			float fScale = (((float) Screen.width) / 1920f) * scale;

			float fX = Screen.width * x;
			float fY = Screen.height * y;
	
			float fW = barFill1.width * fScale; 
			float fH = barFill1.height * fScale;
	
			GUI.DrawTexture(new Rect(fX, fY, fW, fH), barFill1);

			if(IsFilled())
			{
				GUI.color = new Color(1.0f,1.0f,1.0f,0.5f + 0.5f * Mathf.Sin(Time.realtimeSinceStartup * 10f));
			}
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
	
	
	public List<Match> matches = new List<Match>();	
	public Match currentMatch = new Match();
	
	protected int switchCourtScore = 0;
	protected int setScoreTeamA = 0;
	protected int setScoreTeamB = 0;
	public int countSet = 3;
	public int scoreToWinSet = 21;
	public int scoreToWinLastSet = 15;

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
		if(matches.Count >= countSet - 1) iScoreToWin = scoreToWinLastSet;
		
		if(_teamId == PlayerTeam.TEAM_A) 
		{
			currentMatch.scoreTeamA++;
			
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
				
				if(matches.Count == countSet) return ManagerScore.ScoredResult.END_MATCH;
				if(setScoreTeamA >= (countSet / 2) + 1) return ManagerScore.ScoredResult.END_MATCH;
				if(setScoreTeamB >= (countSet / 2) + 1) return ManagerScore.ScoredResult.END_MATCH;
				
				if(matches.Count >= countSet - 1)
					switchCourtScore = scoreToWinLastSet / 3;
				else
					switchCourtScore = scoreToWinSet / 3;
				
				return ManagerScore.ScoredResult.END_SET;
			}
		}
		
		return ManagerScore.ScoredResult.CONTINUE;
	}
	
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
	
	public PlayerTeam GetWinner()
	{
		if(setScoreTeamA > setScoreTeamB) return PlayerTeam.TEAM_A;
		if(setScoreTeamB > setScoreTeamA) return PlayerTeam.TEAM_B;
		return PlayerTeam.TEAM_NONE;
	}	
	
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
		
		switchCourtScore = scoreToWinSet/3;
	}
}
