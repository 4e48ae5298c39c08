/*
 * Logs gameplay events while EZReplayManager is recording, each stamped with the recorder
 * position, then scans them backwards to pick a replay start point; Reset empties the log.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManagerGameEvents 
{

	public enum Events
	{
		PLAYER_PASS	= 0,
		PLAYER_ATTACK = 1,
		PLAYER_BLOCK = 2,
		NET = 3,
		POINT_TEAM_A = 4,
		POINT_TEAM_B = 5
	}
	
	public class GameEvent
	{
		public Events		m_Event;
		public float 		m_fEventTime;
		public int 			m_iRecorderPosition;
	}
	
	public List<GameEvent> m_Events 	= new List<GameEvent>();
	
	public void Reset() 
	{
		m_Events.Clear();
	}
		
	public void Save(Events _type, float _time)
	{
		EZReplayMode mode = EZReplayManager.getCurrentMode();
		if(mode == EZReplayMode.RECORDING)
		{
			GameEvent evt = new GameEvent();
			evt.m_Event = _type;
			evt.m_fEventTime = _time;
			evt.m_iRecorderPosition = EZReplayManager.getCurrentPosition();
			m_Events.Add(evt);
		}		
	}
	
	/// <summary>
	/// Scans newest to oldest: point and net events reset the count to 0, and each other event adds
	/// one. After a reset, the third event wins; without a reset, the fourth. Example [PASS, PASS,
	/// ATTACK, POINT]: 0, 1, 2, 3 gives index 0. On false, setTime is 0 and iRecorderPosition is
	/// unchanged.
	/// </summary>
	public bool GetMostInterestingTime(ref int iRecorderPosition, ref float setTime)
	{
		int frameSuccessives = -1;
		setTime = 0;
		for(int i=m_Events.Count - 1;i>=0;i--)
		{	
			if(m_Events[i].m_Event == Events.POINT_TEAM_A || m_Events[i].m_Event == Events.POINT_TEAM_B)
			{
				frameSuccessives = 0;
				continue;
			}
			if(m_Events[i].m_Event == Events.NET)
			{
				frameSuccessives = 0;
				continue;				
			}
			
			frameSuccessives++;
			if(frameSuccessives >= 3)
			{
				iRecorderPosition = m_Events[i].m_iRecorderPosition;
				setTime = m_Events[i].m_fEventTime;
				return true;
			}
		}
		
		return false;
	}
}
