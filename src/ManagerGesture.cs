/*
 * Runs timed gesture prompts for volleyball actions: each GestureActions holds a time limit, a
 * success table and two per-player states. Game code enables a state for a player, and
 * UpdateGestures ticks every state each frame. A state matches on an InputManager pose or an icon
 * click, rolls for success against the current difficulty, plays a sound and may grant energy. A
 * match starts a one-second lock, during which the icon blinks, and DeactivateAll clears the
 * team's other unmatched prompts. Start must run first because it wires the manager
 * back-references, player indexes and poses.
 */
using System.Collections.Generic;

using UnityEngine;

public class ManagerGesture : MonoBehaviour 
{
	[System.Serializable]
	public class GestureActions
	{
		[System.Serializable]
		public class GestureSuccess
		{
			/// <summary>
			/// Upper bound of elapsed time, as a percent of timerMax, for this row; rows are tried
			/// in list order.
			/// </summary>
			public float	timePercentage;
			/// <summary>
			/// Chance of success in percent: Update succeeds when a 0–100 roll is at least 100
			/// minus this, so 70 gives a 70% chance.
			/// </summary>
			public float	successPercentageEasy;
			public float	successPercentageMedium;
			public float	successPercentageHard;
		}
		
		[System.Serializable]
		public class GestureActionsState
		{
			/// <summary>
			/// Seconds since Enable; only advanced when timerMax is nonzero.
			/// </summary>
			public float 					timer 				= 0.0f;
			/// <summary>
			/// Nonzero while the post-match lock runs; set to 1 and counted down in seconds.
			/// </summary>
			public float 					matchedTimer		= 0.0f;
			
			public KeyCode 					testingKey;
			
			[HideInInspector]
			public InputManager.GestureAction gestureType		= InputManager.GestureAction.UNDERARM;
			[HideInInspector]
			public int						playerIndex		= 0;
			
			
			public bool		valid				= false;
			public bool		matched				= false;
			public bool		success				= false;
			public bool		successBest			= false;
			public bool		energyCheck			= false; // se ha preso gia' l'energa almeno per questo giro
			/// <summary>
			/// Set by OnDrawGui on a mouse-down over the icon and consumed by the next
			/// MatchedInput.
			/// </summary>
			public bool     clickedIcon         = false;
			
			/// <summary>
			/// Clears every flag and timer, including a running lock, so a new prompt starts fresh.
			/// </summary>
			public void Enable()
			{
				valid 			= true; 
				timer 			= 0f; 
				matchedTimer 	= 0f;
				matched			= false;
				success			= false;
				successBest		= false;
				energyCheck		= false;
				clickedIcon     = false;
			}
			
			public void Disable()
			{
				valid 			= false; 
				timer 			= 0f;
				matchedTimer 	= 0f;
				matched			= false;
				success			= false;	
				successBest		= false;
				energyCheck		= false;
				clickedIcon 	= false;
			}
			
			/// <summary>
			/// Leaves a state with a running lock alone so its blink and result survive; every
			/// other state is wiped by Disable.
			/// </summary>
			public void Deactivate()
			{
				if(matchedTimer == 0f)
				{
					Disable();
				}
			}
			
			/// <summary>
			/// Copies the click flag and then clears it, so one click counts for one check only and
			/// must not carry over to a later prompt.
			/// </summary>
			public bool MatchedInput(int playerIndex, InputManager.GestureAction gestureType)
			{
				bool clickedIcon = this.clickedIcon;
				this.clickedIcon = false;
				
				if(clickedIcon)
					return true;
				
				return InputManager.GetCurrentPose(playerIndex) == gestureType;
			}
			
			public void Update(PlayerTeam _teamId, GestureActions _gesture)
			{
				ManagerGame.GameplayDifficulty difficulty = _gesture.manager.GetDifficulty();

				// Lock phase ignores input. When it ends, valid drops but matched and success stay
				// set, so Matched and GetSuccess report the result until the next Enable.
				if(matchedTimer != 0)
				{
					matchedTimer -= Time.deltaTime;
					if(matchedTimer <= 0)
					{
						valid = false;	
						matchedTimer = 0f;
					}						
					
					return;
				}
				
				if(!valid)
				{
					return;
				}
				
				// A zero timerMax means no time limit: the state waits without a timer, and any
				// match succeeds but is never best, so it grants no energy.
				if(_gesture.timerMax == 0f)
				{
					if(MatchedInput(playerIndex, gestureType))
					{
						matched 	= true;
						success 	= true;
						successBest = false;
					}
				}
				else
				{
					timer += Time.deltaTime;
					// A timeout counts as a failed match, so it also plays the fail sound and
					// starts the lock.
					if(timer > _gesture.timerMax)
					{
						matched 		= true;
						success 		= false;
						
						if(ManagerGame.instance.verbose) Debug.LogWarning("fail gesture : time out");
					}
					else if(MatchedInput(playerIndex, gestureType))
					{
						// is matching; success if in the right time percentage
											
						float fPerc = timer / _gesture.timerMax;
						// Example: timer 0.6 s with timerMax 2 gives 30.
						fPerc *= 100;
						
						float fRandom = Random.Range(0.0f, 100.0f);
						
						matched 		= true;
						success 		= false;
						
						int counter = 0;
						// The same roll is reused for every row, and rows whose timePercentage is
						// below fPerc are skipped. Example on EASY with rows {25, 90} and {50, 60}
						// and fPerc 30: row 0 is skipped, and row 1 has threshold 40, so a roll of
						// 55 succeeds. Counter 1 still marks it best.
						foreach(GestureSuccess gestureTime in _gesture.successPercentages)
						{
							if(fPerc <= gestureTime.timePercentage)
							{
								float fSucessPerc = 0.0f;
								if(difficulty == ManagerGame.GameplayDifficulty.EASY) fSucessPerc = 100.0f - gestureTime.successPercentageEasy; 
								if(difficulty == ManagerGame.GameplayDifficulty.MEDIUM) fSucessPerc = 100.0f - gestureTime.successPercentageMedium; 
								if(difficulty == ManagerGame.GameplayDifficulty.HARD) fSucessPerc = 100.0f - gestureTime.successPercentageHard; 
																
								if(fRandom >= fSucessPerc)
								{
									success = true;
									if(counter <= 1) successBest = true;
									break;
								}
							}
							counter++;
						}
						
						if(ManagerGame.instance.verbose) Debug.Log( "matching " + _gesture.action + " at time " + fPerc + " " + fRandom + " " + success);
					}
				}
				
				// Sound code 0 is fail and 1 is success. Energy goes only for a best success, to
				// power bar A or B by playerIndex.
				if(matched)
				{
					if(!success) 
					{
						ManagerGame.instance.managerGesture.PlayAudio(_teamId, 0);						
						if(ManagerGame.instance.verbose) Debug.LogWarning("fail gesture : failed");
						
					}
					else
					{
						ManagerGame.instance.managerGesture.PlayAudio(_teamId, 1);
						if(successBest && !energyCheck)
						{
							if(playerIndex == 0) ManagerGame.instance.powerBarA.AddEnergy();
							if(playerIndex == 1) ManagerGame.instance.powerBarB.AddEnergy();
						}
					}
					
					// The lock must be set before DeactivateAll so Deactivate skips this state
					// while clearing the team's other prompts.
					matchedTimer = 1;
					ManagerGame.instance.managerGesture.DeactivateAll(_teamId);
				}
			}
			
			/// <summary>
			/// Same flow as Update, except it reads only the pose, ignoring icon clicks, and marks
			/// best only on the first table row.
			/// </summary>
			public void OldUpdate(PlayerTeam _teamId, GestureActions _gesture)
			{
				ManagerGame.GameplayDifficulty difficulty = _gesture.manager.GetDifficulty();

				if(matchedTimer != 0)
				{
					matchedTimer -= Time.deltaTime;
					if(matchedTimer <= 0)
					{
						valid = false;	
						matchedTimer = 0f;
					}						
					
					return;
				}
				
				if(!valid)
				{
					return;
				}
				
				if(_gesture.timerMax == 0f)
				{
					if(InputManager.GetCurrentPose(playerIndex) == gestureType)
					{
						matched 	= true;
						success 	= true;
						successBest = false;
					}
				}
				else
				{
					timer += Time.deltaTime;
					if(timer > _gesture.timerMax)
					{
						matched 		= true;
						success 		= false;
													
						
						if(ManagerGame.instance.verbose) Debug.LogWarning("fail gesture : time out");
					}
					else if(InputManager.GetCurrentPose(playerIndex) == gestureType)
					{
						// is matching; success if in the right time percentage
											
						float fPerc = timer / _gesture.timerMax;
						fPerc *= 100;
						
						float fRandom = Random.Range(0.0f, 100.0f);
						
						matched 		= true;
						success 		= false;
						
						int counter = 0;
						foreach(GestureSuccess gestureTime in _gesture.successPercentages)
						{
							if(fPerc <= gestureTime.timePercentage)
							{
								float fSucessPerc = 0.0f;
								if(difficulty == ManagerGame.GameplayDifficulty.EASY) fSucessPerc = 100.0f - gestureTime.successPercentageEasy; 
								if(difficulty == ManagerGame.GameplayDifficulty.MEDIUM) fSucessPerc = 100.0f - gestureTime.successPercentageMedium; 
								if(difficulty == ManagerGame.GameplayDifficulty.HARD) fSucessPerc = 100.0f - gestureTime.successPercentageHard; 
																
								if(fRandom >= fSucessPerc)
								{
									success = true;
									if(counter == 0) successBest = true;
									break;
								}
							}
							counter++;
						}
						
						if(ManagerGame.instance.verbose) Debug.Log( "matching " + _gesture.action + " at time " + fPerc + " " + fRandom + " " + success);
					}
				}
				
				if(matched)
				{
					if(!success) 
					{
						ManagerGame.instance.managerGesture.PlayAudio(_teamId, 0);						
						if(ManagerGame.instance.verbose) Debug.LogWarning("fail gesture : failed");
						
					}
					else
					{
						ManagerGame.instance.managerGesture.PlayAudio(_teamId, 1);
						if(successBest && !energyCheck)
						{
							if(playerIndex == 0) ManagerGame.instance.powerBarA.AddEnergy();
							if(playerIndex == 1) ManagerGame.instance.powerBarB.AddEnergy();
						}
					}
					
					matchedTimer = 1;
					ManagerGame.instance.managerGesture.DeactivateAll(_teamId);
				}
			}
			
			/// <summary>
			/// An invalid state draws nothing but can still advance fY by one slot, so icons keep
			/// fixed positions. Only fY moves; fX stays the column start.
			/// </summary>
			public void OnDrawGui(GestureActions _gesture, GUIStyle _guiStyle, ref float fX, ref float fY)
			{
				float fScale = _gesture.manager.m_IconScale * ManagerVolleyGame.GetScreenScale();
		
				if(!valid)
				{
					if(_gesture.manager.m_IconShowGap) fY = fY + (_gesture.manager.m_IconDX * fScale); 
					return;
				}
				
				Texture texIcon = (Texture)Resources.Load(_gesture.icon);
				Texture quad = _gesture.manager.m_guiP1Quad1;
				
				// The overlay quarter comes from elapsed percent: up to 25, 50, 75, then beyond.
				// With timerMax 0 the timer stays 0, so 0/0 gives NaN, every comparison fails, and
				// the fourth quarter is drawn.
				float perc = (timer / _gesture.timerMax);
				perc *= 100;
				
				if(playerIndex == 0)
				{					
					if(perc <= 25) quad = _gesture.manager.m_guiP1Quad1;
					else if(perc <= 50) quad = _gesture.manager.m_guiP1Quad2;
					else if(perc <= 75) quad = _gesture.manager.m_guiP1Quad3;
					else quad = _gesture.manager.m_guiP1Quad4;	
				}
				else
				{
					if(perc <= 25) quad = _gesture.manager.m_guiP2Quad1;
					else if(perc <= 50) quad = _gesture.manager.m_guiP2Quad2;
					else if(perc <= 75) quad = _gesture.manager.m_guiP2Quad3;
					else quad = _gesture.manager.m_guiP2Quad4;
				}
				
				float alpha = 1.0f;
				float iconSizeX = texIcon.width;
				float iconSizeY = texIcon.height;
				
				if(matchedTimer != 0)
				{
					// As matchedTimer falls from 1 to 0, alpha swings between 0 and 1 with a
					// period of about 0.26 s, giving roughly four blinks. The icon turns red on
					// failure.
					alpha = 0.5f + (0.5f * Mathf.Sin( matchedTimer * 24f ));
					if(success)
					{
						GUI.color = new Color(1.0f,1.0f,1.0f, alpha);
					}
					else
					{
						GUI.color = new Color(1.0f,0.0f,0.0f, alpha);
					}
				}
				else
				{
					GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);		
				}
				
				
				GUI.DrawTexture(new Rect(fX, fY, iconSizeX * fScale, iconSizeY * fScale), texIcon);
				// The overlay shares the blink alpha but never takes the red tint.
				GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);
				GUI.DrawTexture(new Rect(fX, fY, iconSizeX * fScale, iconSizeY * fScale), quad);				
								
				Rect r = new Rect(fX, fY, iconSizeX * fScale, iconSizeY * fScale);
				// A mouse-down inside the icon rect stands in for the pose on the next Update.
				if(Event.current.type == EventType.MouseDown)
				{
					if(r.Contains(new Vector2(Event.current.mousePosition.x, Event.current.mousePosition.y)))
					{
						clickedIcon = true;
					}
				}
				
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);	
				fY = fY + (_gesture.manager.m_IconDX * fScale); 
			}
		}
		
		/// <summary>
		/// timerMax is in seconds, since it is compared against summed Time.deltaTime; icon is a
		/// Resources path loaded on every draw.
		/// </summary>
		public GestureAction 				action;
		public List<GestureSuccess>			successPercentages;
		public float						timerMax;
		
		public string icon;		
		
		/// <summary>
		/// Slot 1 is player index 0 and slot 2 is player index 1, as set in Start.
		/// </summary>
		public GestureActionsState			actionState1;
		public GestureActionsState			actionState2;


		[HideInInspector]
		public ManagerGesture				manager;
		
		
		/// <summary>
		/// Picks the slot by mode: SINGLE always uses slot 1, COOP goes by teamMember 0 or 1, and
		/// VS goes by team A or B. It returns null for MODE_AI or any other member or team.
		/// </summary>
		GestureActionsState GetState(PlayerAI _player)
		{
			switch(manager.m_Mode)
			{
			case GestureMode.MODE_SINGLE:
					return actionState1;
			case GestureMode.MODE_COOP:
				if(_player.teamMember == 0) return actionState1; 
				if(_player.teamMember == 1) return actionState2; 
					break;
			case GestureMode.MODE_VS:
				if(_player.team.teamId == PlayerTeam.TEAM_A) return actionState1; 
				if(_player.team.teamId == PlayerTeam.TEAM_B) return actionState2; 
					break;
			}
						
			return null;
		}
		
		public bool Matched(PlayerAI _player)
		{
			GestureActionsState state = GetState(_player);
			return state.matched;
		}
		
		/// <summary>
		/// Slot 1 always reports TEAM_A and slot 2 TEAM_B, whatever the mode, which decides the
		/// audio source and the team passed to DeactivateAll.
		/// </summary>
		public void UpdateGesture()
		{
			actionState1.Update(PlayerTeam.TEAM_A, this);
			actionState2.Update(PlayerTeam.TEAM_B, this);
		}
		
		public bool GetSuccess(PlayerAI _player)
		{
			GestureActionsState state = GetState(_player);
			return state.success;
		}
		
		/// <summary>
		/// Does nothing when the player's team has gestures turned off.
		/// </summary>
		public void Enable(PlayerAI _player)
		{
			if(!_player.team.useGestures)
				return;
			
			GestureActionsState state = GetState(_player);
			state.Enable();
		}
		
		/// <summary>
		/// Clears only valid, timer and matched; matchedTimer and success stay, so a running lock
		/// still counts down.
		/// </summary>
		public void DisableAll()
		{
			actionState1.valid 		= false;
			actionState1.timer 		= 0f;
			actionState1.matched 	= false;	
			
			actionState2.valid 		= false;
			actionState2.timer 		= 0f;
			actionState2.matched 	= false;	
		}
	}
	

	public enum GestureAction
	{
		UNDERARM,
		OVERHAND,
		BLOCK,
		ATTACK,
		SERVE,
		ATTACK_SUPER
	}

	public enum GestureMode
	{
		MODE_SINGLE,
		MODE_COOP,
		MODE_VS,
		MODE_AI
	}

	/// <summary>
	/// Decides which slots GetState uses, which columns are drawn and what DeactivateAll clears.
	/// </summary>
	public GestureMode m_Mode = GestureMode.MODE_SINGLE;
	
	public GestureActions m_Underarm;
	
	public GestureActions m_Overhand;
	
	public GestureActions m_Block;
	
	public GestureActions m_Attack;
	
	public GestureActions m_Serve;

	public GestureActions m_AttackSuper;
	
	public bool 	m_IconShowGap	= true;
	/// <summary>
	/// Column x positions and the shared top y, as fractions of screen width and height.
	/// </summary>
	public float	m_BarTeamAX		= 0f;
	public float	m_BarTeamBX		= 0f;
	public float    m_BarY          = 0.0f;
	public float 	m_IconScale;
	public float	m_IconDX		= 0.0f;
	
	// audios
	public AudioSource 		m_sfxSourceTeamA;
	public AudioSource 		m_sfxSourceTeamB;
	public AudioClip		m_sfxGestureOk;
	public AudioClip		m_sfxGestureFail;
	
	public GUIStyle 		m_TextStyle;
	public GUIStyle 		m_StyleNone;
	
	public Texture			m_guiP1Quad1;
	public Texture			m_guiP1Quad2;
	public Texture			m_guiP1Quad3;
	public Texture			m_guiP1Quad4;
	
	public Texture			m_guiP2Quad1;
	public Texture			m_guiP2Quad2;
	public Texture			m_guiP2Quad3;
	public Texture			m_guiP2Quad4;
	
	/// <summary>
	/// Written by SetDifficulty and read by each state's Update when picking the success column.
	/// </summary>
	protected ManagerGame.GameplayDifficulty difficulty;
	
	// Use this for initialization
	void Start () 
	{
		// Nested states read icons, scale and difficulty through this back-reference, so it must
		// be set before any update or draw.
		m_Underarm.manager 		= this;
		m_Overhand.manager 		= this;
		m_Block.manager 			= this;
		m_Attack.manager 			= this;
		m_Serve.manager 			= this;
		m_AttackSuper.manager 	= this;
		
		m_Underarm.actionState1.playerIndex			= 0;
		m_Underarm.actionState2.playerIndex			= 1;
		m_Overhand.actionState1.playerIndex			= 0;
		m_Overhand.actionState2.playerIndex			= 1;
		m_Block.actionState1.playerIndex				= 0;
		m_Block.actionState2.playerIndex				= 1;		
		m_Attack.actionState1.playerIndex				= 0;
		m_Attack.actionState2.playerIndex				= 1;
		m_Serve.actionState1.playerIndex				= 0;
		m_Serve.actionState2.playerIndex				= 1;
		m_AttackSuper.actionState1.playerIndex		= 0;
		m_AttackSuper.actionState2.playerIndex		= 1;
		
		// Overhand shares the BLOCK pose and Serve shares the ATTACK pose.
		m_Underarm.actionState1.gestureType			= InputManager.GestureAction.UNDERARM;
		m_Underarm.actionState2.gestureType			= InputManager.GestureAction.UNDERARM;
		m_Overhand.actionState1.gestureType			= InputManager.GestureAction.BLOCK;
		m_Overhand.actionState2.gestureType			= InputManager.GestureAction.BLOCK;
		m_Block.actionState1.gestureType				= InputManager.GestureAction.BLOCK;
		m_Block.actionState2.gestureType				= InputManager.GestureAction.BLOCK;
		m_Attack.actionState1.gestureType				= InputManager.GestureAction.ATTACK;
		m_Attack.actionState2.gestureType				= InputManager.GestureAction.ATTACK;
		m_Serve.actionState1.gestureType				= InputManager.GestureAction.ATTACK;
		m_Serve.actionState2.gestureType				= InputManager.GestureAction.ATTACK;
		m_AttackSuper.actionState1.gestureType		= InputManager.GestureAction.ATTACK_SUPER;
		m_AttackSuper.actionState2.gestureType		= InputManager.GestureAction.ATTACK_SUPER;
		
		m_StyleNone = new GUIStyle();
		m_StyleNone.border.left 	= 0;
		m_StyleNone.border.right 	= 0;
		m_StyleNone.border.top 	= 0;
		m_StyleNone.border.bottom = 0;
	}
	
	public void SetDifficulty(ManagerGame.GameplayDifficulty _difficulty)
	{
		difficulty = _difficulty;
	}
	
	public ManagerGame.GameplayDifficulty GetDifficulty()
	{
		return difficulty;
	}

	/// <summary>
	/// Any team other than TEAM_A plays on the team B source; codes other than 0 and 1 play
	/// nothing.
	/// </summary>
	public void PlayAudio(PlayerTeam _team, int _iCode)
	{
		if(_iCode == 0)
		{
			if(_team == PlayerTeam.TEAM_A) m_sfxSourceTeamA.PlayOneShot(m_sfxGestureFail);
			else m_sfxSourceTeamB.PlayOneShot(m_sfxGestureFail);
		}
		else if(_iCode == 1)
		{
			if(_team == PlayerTeam.TEAM_A) m_sfxSourceTeamA.PlayOneShot(m_sfxGestureOk);
			else m_sfxSourceTeamB.PlayOneShot(m_sfxGestureOk);
		}
	}
	
	/// <summary>
	/// Slot 1 icons stack down from m_BarTeamAX, for example x 64 at width 1280 and 0.05. The slot
	/// 2 column is drawn only outside single mode.
	/// </summary>
	public void OnDrawGui(GUIStyle _guiStyle)
	{
		float fX 	= Screen.width * m_BarTeamAX;
		float fY 	= Screen.height * m_BarY;
				
		m_Underarm.actionState1.OnDrawGui(m_Underarm, m_TextStyle, ref fX, ref fY);
		m_Overhand.actionState1.OnDrawGui(m_Overhand, m_TextStyle, ref fX, ref fY);
		m_Block.actionState1.OnDrawGui(m_Block, m_TextStyle, ref fX, ref fY);
		m_Attack.actionState1.OnDrawGui(m_Attack, m_TextStyle, ref fX, ref fY);
		m_Serve.actionState1.OnDrawGui(m_Serve, m_TextStyle, ref fX, ref fY);
		m_AttackSuper.actionState1.OnDrawGui(m_AttackSuper, m_TextStyle, ref fX, ref fY);
		
		if(m_Mode != GestureMode.MODE_SINGLE)
		{
			fX 		= Screen.width * m_BarTeamBX;
			fY 		= Screen.height * m_BarY;
			
			m_Underarm.actionState2.OnDrawGui(m_Underarm, m_TextStyle, ref fX, ref fY);
			m_Overhand.actionState2.OnDrawGui(m_Overhand, m_TextStyle, ref fX, ref fY);
			m_Block.actionState2.OnDrawGui(m_Block, m_TextStyle, ref fX, ref fY);
			m_Attack.actionState2.OnDrawGui(m_Attack, m_TextStyle, ref fX, ref fY);
			m_Serve.actionState2.OnDrawGui(m_Serve, m_TextStyle, ref fX, ref fY);
			m_AttackSuper.actionState2.OnDrawGui(m_AttackSuper, m_TextStyle, ref fX, ref fY);
		}
	}
	
	/// <summary>
	/// Call once per frame, since the timers add Time.deltaTime.
	/// </summary>
	public void UpdateGestures()
	{
		m_Underarm.UpdateGesture();
		m_Overhand.UpdateGesture();
		m_Block.UpdateGesture();
		m_Attack.UpdateGesture();
		m_Serve.UpdateGesture();
		m_AttackSuper.UpdateGesture();
	}
	
	/// <summary>
	/// SINGLE clears slot 1, COOP clears both slots because the players share a team, and VS clears
	/// only the given team's slot. MODE_AI clears nothing.
	/// </summary>
	public void DeactivateAll(PlayerTeam _team)
	{
		if(m_Mode == GestureMode.MODE_SINGLE) // Solo
		{
			m_Underarm.actionState1.Deactivate();
			m_Overhand.actionState1.Deactivate();
			m_Block.actionState1.Deactivate();
			m_Attack.actionState1.Deactivate();
			m_Serve.actionState1.Deactivate();
			m_AttackSuper.actionState1.Deactivate();
			return;
		}
			  
		if(m_Mode == GestureMode.MODE_COOP) // coop
		{
			m_Underarm.actionState1.Deactivate();
			m_Overhand.actionState1.Deactivate();
			m_Block.actionState1.Deactivate();
			m_Attack.actionState1.Deactivate();
			m_Serve.actionState1.Deactivate();
			m_AttackSuper.actionState1.Deactivate();
			m_Underarm.actionState2.Deactivate();
			m_Overhand.actionState2.Deactivate();
			m_Block.actionState2.Deactivate();
			m_Attack.actionState2.Deactivate();
			m_Serve.actionState2.Deactivate();
			m_AttackSuper.actionState2.Deactivate();
			return;
		}
			  
		if(m_Mode == GestureMode.MODE_VS) // vs
		{
			if(_team == PlayerTeam.TEAM_A)
			{
				m_Underarm.actionState1.Deactivate();
				m_Overhand.actionState1.Deactivate();
				m_Block.actionState1.Deactivate();
				m_Attack.actionState1.Deactivate();
				m_Serve.actionState1.Deactivate();
				m_AttackSuper.actionState1.Deactivate();
			}
			if(_team == PlayerTeam.TEAM_B)
			{
				m_Underarm.actionState2.Deactivate();
				m_Overhand.actionState2.Deactivate();
				m_Block.actionState2.Deactivate();
				m_Attack.actionState2.Deactivate();
				m_Serve.actionState2.Deactivate();
				m_AttackSuper.actionState2.Deactivate();
			}
			return;
		}		
	}
	
	/// <summary>
	/// Drops every prompt for both slots, via each action's partial reset.
	/// </summary>
	public void DisableAll()
	{
		m_Underarm.DisableAll();
		m_Overhand.DisableAll();
		m_Block.DisableAll();
		m_Attack.DisableAll();
		m_Serve.DisableAll();
		m_AttackSuper.DisableAll();
	}
}
