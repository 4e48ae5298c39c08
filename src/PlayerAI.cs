/*
 * Runs one volleyball player, driven either by the computer or by matched gestures, through three
 * layered state machines. The player state is the role in the rally (serve, dig, pass, set,
 * attack, block, celebrate) and is set by the team and by the partner through SetState. The
 * movement state picks and times animation clips and moves the body, and the rotation state turns
 * it. Each frame, Update measures distances to the ball, the target and the partner, and then
 * UpdateState applies any queued player-state change, runs the handler for that state, and calls
 * UpdatePosition. UpdatePosition promotes the queued movement and rotation states and writes
 * positionCurrent back to the transform. Hits go out through ManagerGame and notify the opposing
 * team, and LateUpdate then bends the neck toward the ball after the animation has been applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerAI : MonoBehaviour 
{
	/// <summary>
	/// Each value selects a clip in UpdatePosition. While changeAnimTime is still positive,
	/// BAGHER_TAKE, BAGHER_PASS, OVERHAND and DIG hold off any queued change until their clip time
	/// has run out.
	/// </summary>
	public enum MovementState
	{
		IDLE,
		IDLE_LONG_1,
		IDLE_LONG_2,
		IDLE_LONG_3,
		ALIGN_LEFT,
		ALIGN_RIGHT,
		FORWARD,
		BACKWARD,
		TURN_TO_TARGET,
		FORWARD_TO_TARGET,
		RUN_TO_TARGET,
		SERVICE,
		SERVICE_IDLE,
		BAGHER_TAKE,
		BAGHER_PASS,
		OVERHAND,
		ATTACK,
		MURO,
		DIG_PREPARE,
		DIG_WAIT,
		DIG,
		POINT_WIN,
		POINT_LOSE,
		POINT_WIN_LOOP,
		POINT_LOSE_LOOP,
	}
	
	/// <summary>
	/// The player's role in the rally. UpdateState runs one handler per value, and a change takes
	/// effect on the frame after SetState queues it.
	/// </summary>
	public enum PlayerState
	{
		NONE,
		INTRO,
		IDLE,
		SERVE_READY,
		SERVE_GO,
		SERVE_WAIT,
		DIG,
		UNDERARM_TAKE,
		UNDERARM_PASS,
		OVERHAND,
		ATTACK,
		BLOCK,
		ANIMATION_END_WAIT,
		POINT_WIN,
		POINT_LOSE,
	}
	
	/// <summary>
	/// AI decides its own hits and rolls random errors from the difficulty. AI_GESTURE waits until
	/// ManagerGesture reports a matched gesture for this player.
	/// </summary>
	public enum PlayerType
	{
		AI,
		AI_GESTURE,
	}
	
	/// <summary>
	/// Sets what UpdatePosition turns the body toward. This is only evaluated while the current
	/// movement state allows rotation.
	/// </summary>
	public enum RotationState
	{
		NONE,
		TO_OTHER_SIDE,
		TO_OTHER_PLAYER,
		TO_TARGET,
		TRACK_BALL
	}
	
	/// <summary>
	/// Distance from the align or run target at which ALIGN_* switches to FORWARD/BACKWARD and
	/// RUN_TO_TARGET returns to IDLE.
	/// </summary>
	const float ALIGN_DIST_TO_FORWARD = 0.3f;
	/// <summary>
	/// Arrival tolerance for FORWARD_TO_TARGET. It is tighter than the 0.1 used by the default
	/// movement branch.
	/// </summary>
	const float TO_TARGET_DIST = 0.05f;
	/// <summary>
	/// Degrees per second passed to Quaternion.RotateTowards.
	/// </summary>
	const float ROTATION_SPEED = 200f;
	/// <summary>
	/// World units per second passed to Vector3.MoveTowards in UpdateMove.
	/// </summary>
	const float MOVEMENT_SPEED = 6.2f;
	
	const float CROSSFADE_TIME = 0.2f;
	
	/// <summary>
	/// Reach distances compared with distanceToBall, which Update measures with the ball flattened
	/// to the player's height. DIG_DIST is only used by the gesture dig, against the hand position.
	/// </summary>
	const float DIG_DIST = 0.9f;
	const float BAGHER_DIST = 0.6f;
	const float OVERHAND_DIST = 0.3f;
	const float ATTACK_DIST = 0.3f;
	const float BLOCK_DIST = 0.4f;
	
	/// <summary>
	/// Values written into the y of pass targets before they are handed to ManagerGame. The low
	/// target uses BAGHER_HAND_HEIGHT and the high one uses OVER_ARM_HEIGHT or ATTACK_HAND_HEIGHT.
	/// </summary>
	const float OVER_ARM_HEIGHT = 2f;
	const float BAGHER_HAND_HEIGHT = 0.5f;
	const float ATTACK_HAND_HEIGHT = 2.8f;
	
	/// <summary>
	/// Time thresholds in seconds for SyncAnimation. The matching clip only starts once the ball's
	/// predicted time drops below the value, for example below 1.2 s to ground for an underarm
	/// pass.
	/// </summary>
	public float AnimSyncBagher = 1.2f;
	public float AnimSyncOverhand = 2.4f;
	public float AnimSyncMuro = 2.4f;
	public float AnimSyncAttack = 5f;
	
	/// <summary>
	/// Partner distance above which a pass is sent with blend 1, the passer picks a side attack
	/// spot, and the overhand setter marks the partner for a high attack.
	/// </summary>
	const float MIN_ATTACK_DISTANCE = 5f;
	
	public const float BLOCKING_DIST = 1f;
	
	/// <summary>
	/// Dig bookkeeping. digDirection is -1 for left, 0 for forward and 1 for right, is chosen in
	/// SetTargetPosition, and picks both the hand measured in UpdateDig and the dive clip.
	/// </summary>
	protected bool dig = false;
	protected bool digMove = false;
	protected int digDirection = 0;
	
	/// <summary>
	/// Clip name chosen by the eight-sector lookup in SetTargetPosition and played when
	/// RUN_TO_TARGET starts.
	/// </summary>
	public string runToAnim;
	
	public TeamAI team;
	public PlayerAI other;
	
	public PlayerTeam teamId;
	public PlayerType type;
	
	/// <summary>
	/// Each current/next pair works the same way: setters write next, and the update methods copy
	/// it into current when allowed.
	/// </summary>
	public PlayerState playerStateCurrent;
	public PlayerState playerStateNext;
	
	public MovementState moveStateCurrent;
	public MovementState moveStateNext;
	
	public RotationState rotationStateCurrent;
	public RotationState rotationStateNext;
	
	/// <summary>
	/// Home spot used by Teleport and by regrouping in IDLE and SERVE_WAIT. It is rewritten on
	/// SERVE_READY.
	/// </summary>
	public float preferredPlayLineX;
	public float preferredPlayLineZ;
	
	public int teamMember;
	
	/// <summary>
	/// Degrees left between the body and the desired heading, refreshed whenever rotation runs.
	/// TURN_TO_TARGET waits for it to reach 2 or less.
	/// </summary>
	protected float angleToTarget;
	
	protected Animation animatedObject;
	public AnimationClip animationIdle;
	public AnimationClip animationIdleLong1;
	public AnimationClip animationIdleLong2;
	public AnimationClip animationIdleLong3;
	public AnimationClip animationForward;
	public AnimationClip animationForwardRight;
	public AnimationClip animationRight;
	public AnimationClip animationBackwardRight;
	public AnimationClip animationBackward;
	public AnimationClip animationBackwardLeft;
	public AnimationClip animationLeft;
	public AnimationClip animationForwardLeft;
	public AnimationClip animationStepLeft;
	public AnimationClip animationStepRight;
	public AnimationClip animationService;
	public AnimationClip animationServiceSalto;
	public AnimationClip animationServiceIdle;
	public AnimationClip animationBagher;
	public AnimationClip animationBagherTake;
	public AnimationClip animationAlzata;
	public AnimationClip animationAttacco;
	public AnimationClip animationTuffoFw;
	public AnimationClip animationTuffoSx;
	public AnimationClip animationTuffoDx;
	public AnimationClip animationMuro;
	public AnimationClip animationSconfitta1;
	public AnimationClip animationSconfitta2;
	public AnimationClip animationVittoria1;
	public AnimationClip animationVittoria2;
	public AnimationClip animationSconfittaLoop1;
	public AnimationClip animationSconfittaLoop2;
	public AnimationClip animationVittoriaLoop1;
	public AnimationClip animationVittoriaLoop2;
	
	/// <summary>
	/// Seconds left in a clip that blocks movement changes or drives a timed follow-up. It counts
	/// down in UpdatePosition and is reset to 0 when it expires.
	/// </summary>
	protected float changeAnimTime = 0f;
	
	public Transform neck;
	protected Transform handLeft;
	protected Transform handRight;
	protected Transform footLeft;
	protected Transform footRight;
	
	/// <summary>
	/// Helper objects parented to the neck in PlayerCreated. BallTracking always looks at the ball,
	/// and NeckIK holds the rotation that LateUpdate applies to the neck.
	/// </summary>
	protected GameObject NeckIK;
	protected GameObject BallTracking;
	
	public GameObject footTrackL;
	public GameObject footTrackR;
	
	/// <summary>
	/// Foot heights from the previous frame, kept so a footprint is dropped only on the frame a
	/// foot crosses below footDY.
	/// </summary>
	float footLeftOldY;
	float footRightOldY;
	
	public RandomSound sfxHitBallManWeak;
	public RandomSound sfxHitBallManStrong;
	public RandomSound sfxHitBallFemaleWeak;
	public RandomSound sfxHitBallFemaleStrong;
	
	public float footDY = 0.05f;
	
	/// <summary>
	/// Rolling window of the last two positions, used to switch the foot-dust particles on while
	/// running.
	/// </summary>
	private List<Vector3> positions = new List<Vector3>();
	
	private GameObject particleFoot;
	public GameObject dustSmall;
	public GameObject dustBig;
	
	protected GameObject feet;
	ParticleSystem particleSystemFoot;
	
	/// <summary>
	/// The authoritative position. Movement code only changes this vector, and UpdatePosition
	/// copies it into transform.position at the end of every call.
	/// </summary>
	public Vector3 positionCurrent;
	public Vector3 positionTarget;
	/// <summary>
	/// positionAlignTarget is only read by the ALIGN_* states. positionAttack is the spot computed
	/// after a pass, where the player moves before attacking (pendingAction 1).
	/// </summary>
	protected Vector3 positionAlignTarget;
	protected Vector3 positionAttack;
	
	protected float angleTarget;
	
	/// <summary>
	/// Seconds since the last player-state change. UpdateState resets it, and it is read by the AI
	/// serve and by DIG_WAIT.
	/// </summary>
	protected float timer;
	
	/// <summary>
	/// True while a long idle clip plays, which also suppresses regrouping. timerLongIdle counts
	/// down to the next long-idle roll.
	/// </summary>
	protected bool waitForLongIdle = false;
	protected float timerLongIdle = 0f;
	
	bool debugShowStates = true;
	bool debugShowActions = true;
	
	public bool debugInfo = true;
	
	protected float distanceToOtherPlayer;
	protected float distanceToTarget;
	protected float distanceToBall;
	
	protected string meshString;
	
	/// <summary>
	/// Set by the partner's overhand. When true, UpdateAttack spikes; when false, it plays an
	/// underarm over the net.
	/// </summary>
	protected bool attackHigh;
	
	/// <summary>
	/// Set by Block so UpdateBlock stops after one block. It is cleared when the BLOCK state is
	/// entered again.
	/// </summary>
	protected bool blocked;
	
	/// <summary>
	/// Requests a walk back to the preferred play line. It is consumed once in IDLE or SERVE_WAIT.
	/// </summary>
	[HideInInspector]
	public bool needRegroup;
	
	/// <summary>
	/// Action carried out once the current clip returns to IDLE in ANIMATION_END_WAIT: 1 walks to
	/// positionAttack and becomes ATTACK, 2 returns to IDLE and turns toward the target.
	/// </summary>
	protected int pendingAction;
	/// <summary>
	/// -1 means the gesture serve has not been triggered yet. Otherwise it holds the seconds since
	/// the serve gesture matched.
	/// </summary>
	protected float serveTimer = -1;
	
	/// <summary>
	/// 0 selects animationService with ManagerGame.SERVE_TIME, and 1 selects animationServiceSalto
	/// with SERVE_SALTO_TIME.
	/// </summary>
	[HideInInspector]
	public int serveType;
	/// <summary>
	/// Gesture success captured when the serve gesture matches, used once the serve timer expires.
	/// </summary>
	protected bool serveSuccessful;
	
	/// <summary>
	/// Clears the dig flags so the next dig starts without a direction or step movement.
	/// </summary>
	public void ResetDig()
	{
		dig = false;
		digMove = false;
		digDirection = 0;
	}
	
	/// <summary>
	/// Stops all clips before cross-fading, so the fade starts from a stopped pose, and uses
	/// Animation's default fade length.
	/// </summary>
	public void PlayAnimation(string _szName)
	{
		animatedObject.animation.Stop();
		animatedObject.CrossFade(_szName);
	}
	
	protected bool nextMoveSuccess = true;
	
	/// <summary>
	/// Plays a hit voice sound on roughly 29 frames in 100: Random.Range(0,100) returns 0..99, and
	/// only 71..99 pass. Both attack modes use the strong set and every other mode uses the weak
	/// set. The chosen clip is also handed to AudioReplay.
	/// </summary>
	void PlayAudio(Ball.BallHitMode _mode)
	{
		if (UnityEngine.Random.Range(0, 100) > 70)
		{
			if (ManagerGame.instance.isMale)
			{
				if (_mode == Ball.BallHitMode.ATTACK_SUPER)
					audio.clip = sfxHitBallManStrong.GetRandomSound();
				else if (_mode == Ball.BallHitMode.ATTACK)
					audio.clip = sfxHitBallManStrong.GetRandomSound();
				else
					audio.clip = sfxHitBallManWeak.GetRandomSound();
			}
			else
			{
				if (_mode == Ball.BallHitMode.ATTACK_SUPER)
					audio.clip = sfxHitBallFemaleStrong.GetRandomSound();
				else if (_mode == Ball.BallHitMode.ATTACK)
					audio.clip = sfxHitBallFemaleStrong.GetRandomSound();
				else
					audio.clip = sfxHitBallFemaleWeak.GetRandomSound();
			}
			
			audio.Play();
			gameObject.GetComponent<AudioReplay>().SaveAudio(audio.clip);
		}
	}
	
	/// <summary>
	/// Spawns the big dust prefab at the player's position once the delay has elapsed, so the dust
	/// lines up with the landing in the attack or block clip.
	/// </summary>
	System.Collections.IEnumerator _doBigDust(float delay)
	{
		yield return new WaitForSeconds(delay);
		Instantiate(dustBig,transform.position,Quaternion.identity);
	}
	
	void DoBigDust(float delay)
	{
		StartCoroutine(_doBigDust(delay));
	}
	
	/// <summary>
	/// Runs per-frame feet effects: footprints when a toe bone comes down through footDY, and foot
	/// dust while the body is moving faster than a threshold.
	/// </summary>
	void UpdateSfx()
	{
		if (footLeft != null)
		{
			if (footLeftOldY > footDY)
			{
				// A footprint is placed only on the frame the height goes from above footDY to
				// below it, so a foot resting on the ground does not leave a trail of prints.
				if (footLeft.transform.position.y < footDY && footTrackL != null)
				{
					// The print is flattened to 0.02 height and turned 180 degrees from the foot's
					// yaw, then parented under the scene's "Feet" object found in Start.
					GameObject instance = (GameObject)Instantiate(footTrackL,
					                              new Vector3(footLeft.transform.position.x, 0.02f, footLeft.transform.position.z),
					                              Quaternion.Euler(new Vector3(0,footLeft.transform.rotation.eulerAngles.y+180,0)));
					instance.transform.parent = feet.transform;
				}
			}
			footLeftOldY = footLeft.transform.position.y;
		}
		
		if (footRight != null)
		{
			if (footRightOldY > footDY)
			{
				if (footRight.transform.position.y < footDY && footTrackR != null)
				{
					GameObject instance = (GameObject)Instantiate(footTrackR,
					                              new Vector3(footRight.transform.position.x, 0.02f, footRight.transform.position.z),
					                              Quaternion.Euler(new Vector3(0,footRight.transform.rotation.eulerAngles.y+180,0)));
					instance.transform.parent = feet.transform;
				}
			}
			footRightOldY = footRight.transform.position.y;
		}
		
		// The particle system is looked up lazily because particleFoot only exists once Start has
		// instantiated dustSmall.
		if (particleSystemFoot == null && particleFoot != null)
		{
			particleSystemFoot = particleFoot.GetComponentInChildren<ParticleSystem>();
		}
		
		// The first two frames only fill the window. After that, each frame measures the two older
		// samples and then slides the window forward by one.
		if (positions.Count < 2)
		{
			positions.Add(transform.position);
			return;
		}
		if (particleSystemFoot == null)
			return;
		
		float distance = 0;
		distance += Vector3.Distance(positions[0], positions[1]);
		positions.RemoveAt(0);
		positions.Add(transform.position);
		// 0.12 units between consecutive frames, about 7.2 units/s at 60 fps, switches emission
		// on. The value used lags one frame behind the current position.
		if (distance > 0.12f)
			particleSystemFoot.enableEmission = true;
		else
			particleSystemFoot.enableEmission = false;
	}
	
	/// <summary>
	/// Logs a state or action change tagged with team and member, only when both debug flags are
	/// on.
	/// </summary>
	void Dump( string action )
	{
		if (debugShowActions && debugInfo)
		{
			Debug.Log(teamId.ToString() + " " + teamMember.ToString() + " " + action);
		}
	}
	
	/// <summary>
	/// Draws a player indicator 2.5 units above the head, only when the team uses gestures and both
	/// indicator textures are set.
	/// </summary>
	public void OnGUIPlayer()
	{
		if (team.useGestures == false)
			return;
		
		if (Camera.main == null)
			return;
		
		if (ManagerGame.instance.indicatorP1 == null)
			return;
		if (ManagerGame.instance.indicatorP2 == null)
			return;
		
		float GUI_SCALE = 1f;
		
		if (ManagerGame.instance.managerGesture.m_Mode == ManagerGesture.GestureMode.MODE_COOP)
		{
			Vector3 pos = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y + 2.5f, transform.position.z));
			// WorldToScreenPoint measures y from the bottom, but GUI measures from the top, so y
			// is flipped before the rect is built.
			pos.y = Screen.height - pos.y;
			
			// All three modes size the rect from indicatorP1, even when indicatorP2 is drawn.
			float w = ManagerGame.instance.indicatorP1.width * GUI_SCALE;
			float h = ManagerGame.instance.indicatorP1.height * GUI_SCALE;
			
			// In co-op mode the texture follows the team member index. In versus mode it follows
			// the team, and single mode always uses P1.
			if (teamMember == 0)
				GUI.DrawTexture(new Rect(pos.x - w * 0.5f, pos.y - h * 0.5f, w, h), ManagerGame.instance.indicatorP1);
			else
				GUI.DrawTexture(new Rect(pos.x - w * 0.5f, pos.y - h * 0.5f, w, h), ManagerGame.instance.indicatorP2);
		}
		else if (ManagerGame.instance.managerGesture.m_Mode == ManagerGesture.GestureMode.MODE_VS)
		{
			Vector3 pos = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y + 2.5f, transform.position.z));
			pos.y = Screen.height - pos.y;
			
			float w = ManagerGame.instance.indicatorP1.width * GUI_SCALE;
			float h = ManagerGame.instance.indicatorP1.height * GUI_SCALE;
			
			if (team.teamId == PlayerTeam.TEAM_A)
				GUI.DrawTexture(new Rect(pos.x - w * 0.5f, pos.y - h * 0.5f, w, h), ManagerGame.instance.indicatorP1);
			else
				GUI.DrawTexture(new Rect(pos.x - w * 0.5f, pos.y - h * 0.5f, w, h), ManagerGame.instance.indicatorP2);
		}
		else if (ManagerGame.instance.managerGesture.m_Mode == ManagerGesture.GestureMode.MODE_SINGLE)
		{
			Vector3 pos = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y + 2.5f, transform.position.z));
			pos.y = Screen.height - pos.y;
			
			float w = ManagerGame.instance.indicatorP1.width * GUI_SCALE;
			float h = ManagerGame.instance.indicatorP1.height * GUI_SCALE;
			
			GUI.DrawTexture(new Rect(pos.x - w * 0.5f, pos.y - h * 0.5f, w, h), ManagerGame.instance.indicatorP1);
		}
	}
	
	/// <summary>
	/// Draws a debug label beside the player with team, member, type, states and the three
	/// distances measured in Update. Note that it shows the queued rotation state, not the current
	/// one.
	/// </summary>
	public void OnGUIDebug(GUIStyle _s)
	{
		if (debugInfo == false)
			return;
		
		if (Camera.main == null)
			return;
		
		Vector3 pos = Camera.main.WorldToScreenPoint(this.transform.position);
		
		string str = team.teamId.ToString() + " " + teamMember.ToString(); 
		str += "\n" + type.ToString() + " " + playerStateCurrent.ToString();
		str += "\n" + moveStateCurrent.ToString();
		str += "\n" + rotationStateNext.ToString();
		str += "\n" + distanceToBall.ToString();
		str += "\n" + distanceToTarget.ToString();
		str += "\n" + distanceToOtherPlayer.ToString();
		GUI.Label(new Rect(pos.x + 15, Screen.height - pos.y - 30, Screen.width, Screen.height), str, _s);
	}
	
	/// <summary>
	/// Editor gizmos: magenta for the move target, blue for the align target and for the hand and
	/// foot bones when found.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawSphere(positionTarget, 0.2f);

		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(positionAlignTarget, 0.1f);
		
		if (handLeft != null)
			Gizmos.DrawSphere(handLeft.transform.position, 0.1f);
		if (handRight != null)
			Gizmos.DrawSphere(handRight.transform.position, 0.1f);
		
		if (footLeft != null)
			Gizmos.DrawSphere(footLeft.transform.position, 0.1f);
		if (footRight != null)
			Gizmos.DrawSphere(footRight.transform.position, 0.1f);
	}
	
	/// <summary>
	/// Depth-first search below p that tests each child before descending into it, and returns the
	/// first match or null. p itself is never compared.
	/// </summary>
	public static Transform FindChildRecursive(Transform p, string _name)
	{
		foreach(Transform t in p.transform) 
		{
			if (t.name == _name)
				return t;
			Transform res = FindChildRecursive(t, _name);
			if (res != null)
				return res;
		}
		return null;
	}
	
	/// <summary>
	/// Shows or hides the "Mesh" child. When showing, it keeps only the body variant whose name
	/// equals meshString, so SetMeshType must be called first.
	/// </summary>
	public void Show(bool _bShow)
	{
		Transform mesh = FindChildRecursive(transform, "Mesh");
		mesh.gameObject.SetActive(_bShow);
		
		if (_bShow)
		{
			// Each of these lookups must find its object, because the loop below reads m[i].name
			// without a null check.
			Transform[] m = new Transform[12];

			m[0] = FindChildRecursive(transform, "Man_Black_Low_A");
			m[1] = FindChildRecursive(transform, "Man_Black_Low_B");
			m[2] = FindChildRecursive(transform, "Man_China_Low_A");
			m[3] = FindChildRecursive(transform, "Man_China_Low_B");
			m[4] = FindChildRecursive(transform, "Man_White_Low_A");
			m[5] = FindChildRecursive(transform, "Man_White_Low_B");

			m[6] = FindChildRecursive(transform, "Girl_Black_Low_A");
			m[7] = FindChildRecursive(transform, "Girl_Black_Low_B");
			m[8] = FindChildRecursive(transform, "Girl_China_Low_A");
			m[9] = FindChildRecursive(transform, "Girl_China_Low_B");
			m[10] = FindChildRecursive(transform, "Girl_White_Low_A");
			m[11] = FindChildRecursive(transform, "Girl_White_Low_B");

			// Every listed variant whose name differs from meshString is deactivated. Variants are
			// never reactivated here.
			for(int i=0;i<m.Length;i++)
			{
				if (meshString != m[i].name)
				{
					m[i].gameObject.SetActive(false);
				}
			}

			PlayerCustomize player = GetComponentInChildren<PlayerCustomize>();
			if (player != null)
			{
				player.Show(_bShow);
			}

		}
	}
	
	public Vector3 GetPositionCurrent()
	{
		return positionCurrent;
	}
	
	/// <summary>
	/// Places both current and target at the spawn point so the default movement branch does not
	/// walk anywhere on the first frame.
	/// </summary>
	void Start () 
	{
		timer = 0;
		positionCurrent = transform.position;
		positionTarget = transform.position;
		moveStateCurrent = PlayerAI.MovementState.IDLE;
		moveStateNext = PlayerAI.MovementState.IDLE;
		
		// Footprints are parented under this scene object. UpdateSfx relies on it existing when a
		// print is dropped.
		feet = GameObject.Find("Feet");
		
		// The small dust emitter is attached at the player's origin so it follows the player.
		// UpdateSfx toggles its emission.
		if (dustSmall != null)
		{
			GameObject instance = (GameObject)Instantiate(dustSmall, transform.position, Quaternion.identity);
			instance.transform.parent = this.transform;
			instance.transform.localPosition = Vector3.zero;
			particleFoot = instance;
		}
	}

	public void SetMeshType(string _szString)
	{
		meshString = _szString;
	}

	/// <summary>
	/// Binds the rig after the model is spawned under _root. Update, LateUpdate and the dig and
	/// pass checks depend on the neck, hand and foot bones found here, so this must run before play
	/// starts.
	/// </summary>
	public void PlayerCreated(Transform _root)
	{
		animatedObject = GetComponentInChildren<Animation>();
		if (animatedObject != null)
		{
			animatedObject.animation.Stop();
			animatedObject.animation.Play(animationIdle.name);
		}
		
		// The long idle clips play once, so IsPlaying turns false when they end. The IDLE_LONG_*
		// branches of UpdatePosition use that to end the long idle.
		animatedObject.animation[animationIdleLong1.name].wrapMode = WrapMode.Once;
		animatedObject.animation[animationIdleLong2.name].wrapMode = WrapMode.Once;
		animatedObject.animation[animationIdleLong3.name].wrapMode = WrapMode.Once;
		
		neck = FindChildRecursive(_root , "Volley_Neck");
		
		// The tracker sits at the neck so that LookAt gives the rotation the neck would need to
		// face the ball.
		BallTracking = new GameObject("Tracker");
		BallTracking.transform.parent = neck.transform;
		BallTracking.transform.position = neck.transform.position;
		
		NeckIK = new GameObject("NeckIK");
		NeckIK.transform.parent = neck.transform;
		NeckIK.transform.position = neck.transform.position;
		NeckIK.transform.rotation = neck.transform.rotation;
		
		handLeft = FindChildRecursive(_root , "Volley_LeftHand");
		handRight = FindChildRecursive(_root , "Volley_RightHand");
		
		if (handLeft == null)
			Debug.LogError("Can't find left hand");
		
		if (handRight == null)
			Debug.LogError("Can't find right hand");
		
		footLeft = FindChildRecursive(_root , "Volley_LeftToeBase");
		footRight = FindChildRecursive(_root , "Volley_RightToeBase");
		
		if (footLeft == null)
			Debug.LogError("Can't find left foot");
		
		if (footRight == null)
			Debug.LogError("Can't find right foot");
	}
	
	/// <summary>
	/// Mirrors the player across x = 0 for a court swap and resets positions, movement, pending
	/// action and rotation so no move continues across the swap.
	/// </summary>
	public void ChangeCourt()
	{
		transform.position = new Vector3(-transform.position.x, transform.position.y, transform.position.z);
		
		positionCurrent = transform.position;
		positionTarget = transform.position;
		moveStateCurrent = PlayerAI.MovementState.IDLE;
		moveStateNext = PlayerAI.MovementState.IDLE;
		
		positionAttack = positionCurrent;
		positionAlignTarget = positionCurrent;
		
		pendingAction = 0;
		
		needRegroup = false;
		rotationStateCurrent = PlayerAI.RotationState.TO_OTHER_SIDE;
		rotationStateNext = PlayerAI.RotationState.TO_OTHER_SIDE;
		
		// An angle of -90 * teamSign faces along -x for teamSign 1 and along +x for teamSign -1.
		// The same heading is used by TO_OTHER_SIDE and Teleport.
		angleTarget = -90f * team.teamSign;
		transform.rotation = Quaternion.AngleAxis(angleTarget, Vector3.up);
	}
	
	/// <summary>
	/// Returns true once the ball's predicted time for the given move falls below its AnimSync
	/// threshold, so the clip starts just early enough to meet the ball. For example, OVERHAND
	/// starts when GetTimeToGroundH is under 2.4 s. Any other state returns false.
	/// </summary>
	bool SyncAnimation(MovementState _m)
	{
		float timeGround = ManagerGame.instance.ball.GetTimeToGround();
		float timeGroundH = ManagerGame.instance.ball.GetTimeToGroundH();
		float timeMidPoint = ManagerGame.instance.ball.GetTimeToMidpoint();
		
		if (_m == MovementState.BAGHER_TAKE)
			return timeGround < AnimSyncBagher;
		else if (_m == MovementState.BAGHER_PASS)
			return timeGround < AnimSyncBagher;
		else if (_m == MovementState.OVERHAND)
			return timeGroundH < AnimSyncOverhand;
		else if (_m == MovementState.MURO)
			return timeMidPoint < AnimSyncMuro;
		else if (_m == MovementState.ATTACK)
			return timeGroundH < AnimSyncAttack;

		return false;
	}
	
	/// <summary>
	/// Only queues the change. UpdateState applies it on its next run, so repeated calls with the
	/// same state are ignored and logged once.
	/// </summary>
	public void SetState( PlayerState _state)
	{
		if (playerStateNext == _state)
			return;
		
		playerStateNext = _state;
		
		if (debugShowStates)
		{
			Dump("player state " + _state.ToString());
		}
	}
	
	public void SetRotationState( RotationState _r )
	{
		if (rotationStateNext == _r)
			return;
		
		rotationStateNext = _r;
		
		if (debugShowStates)
		{
			Dump("rotation state " + _r.ToString());
		}
	}
	
	public void SetMovementState( MovementState _m )
	{
		if (moveStateNext == _m)
			return;
		
		moveStateNext = _m;
		
		if (debugShowStates)
		{
			Dump("move state " + _m.ToString());
		}
	}
	
	/// <summary>
	/// The forced variants overwrite both current and next immediately, skipping the queue and the
	/// clip-lock checks in UpdatePosition. The bool value is not consulted.
	/// </summary>
	public void SetRotationState( RotationState _r, bool _bForce )
	{
		rotationStateCurrent = _r;
		rotationStateNext = _r;
		
		if (debugShowStates)
		{
			Dump("rotation state reset " + _r.ToString());
		}
	}
	
	public void SetMovementState( MovementState _m, bool _bForce )
	{
		moveStateCurrent = _m;
		moveStateNext = _m;
		
		if (debugShowStates)
		{
			Dump("move state reset " + _m.ToString());
		}
	}
	
	/// <summary>
	/// Serve error roll: with chance in 0..99, the error rates are 25% on EASY, 10% on MEDIUM and
	/// 5% on HARD. Any other difficulty never errs.
	/// </summary>
	bool ErrorServe()
	{
		int chance = UnityEngine.Random.Range(0, 100);
		
		int required = 0;
		
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.EASY)
			required = 25;
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.MEDIUM)
			required = 10;
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.HARD)
			required = 5;
		
		return (chance < required);
	}

	/// <summary>
	/// Rolled once per player-state change to fill nextMoveSuccess: 20%, 15% and 10% error rates by
	/// difficulty.
	/// </summary>
	bool ErrorCPU()
	{
		int chance = UnityEngine.Random.Range(0, 100);
		
		int required = 0;
		
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.EASY)
			required = 20;
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.MEDIUM)
			required = 15;
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.HARD)
			required = 10;
		
		return (chance < required);
	}
	
	/// <summary>
	/// Attack error roll at 25%, 15% and 10% by difficulty, used for AI spikes and underarm plays
	/// over the net.
	/// </summary>
	bool ErrorAttack()
	{
		int chance = UnityEngine.Random.Range(0, 100);
		
		int required = 0;
		
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.EASY)
			required = 25;
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.MEDIUM)
			required = 15;
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.HARD)
			required = 10;
		
		return (chance < required);
	}

	void UpdateServeIdle()
	{
	}

	/// <summary>
	/// Handles the SERVE_GO state. The AI serves once timer passes the serve time for its
	/// serveType. A gesture player starts its own serve timer when the serve gesture matches and
	/// serves when that timer passes the same limit. Until then the ball is kept updated in the
	/// server's hand.
	/// </summary>
	void UpdateServe()
	{
		bool success = false;
		bool serveAction = false;
		if (type == PlayerType.AI)
		{
			SetMovementState(MovementState.SERVICE);
	        
			// timer was reset to 0 when SERVE_GO was entered, so the AI contact happens a fixed
			// serve time after the state begins.
			if (serveType == 0 && timer > ManagerGame.SERVE_TIME )
			{
				serveAction = true;
				success = !ErrorServe();
			}
			if (serveType == 1 && timer > ManagerGame.SERVE_SALTO_TIME)
			{
				serveAction = true;
				success = !ErrorServe();
			}
		}
		else if (type == PlayerType.AI_GESTURE )
		{
			// The serve gesture is only sampled once; after it matches, serveTimer >= 0 and its
			// success is frozen in serveSuccessful.
			if (serveTimer == -1)
			{
				ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Serve;
				if (e.Matched(this))
				{
					serveSuccessful = e.GetSuccess(this);
					serveTimer = 0;
					// Gesture servers trigger the ball toss here. For AI servers, the toss is
					// triggered when UpdatePosition enters the SERVICE clip.
					ManagerGame.instance.BallPlayService(this, serveType);
				}
			}
			
			if (serveTimer >= 0)
			{
				serveTimer += Time.deltaTime;

				SetMovementState(MovementState.SERVICE);

				if (serveType == 0 && serveTimer > ManagerGame.SERVE_TIME )
				{
					serveAction = true;
					success = serveSuccessful;
				}
				if (serveType == 1 && serveTimer > ManagerGame.SERVE_SALTO_TIME)
				{
					serveAction = true;
					success = serveSuccessful;
				}
			}
		}
		
		// The serve has been hit: the ball is sent, this team returns to IDLE, and the receiving
		// team is told where the ball is expected to land.
		if (serveAction == true)
		{
			ManagerGame.instance.BallPlayedService(this, serveType);
			Vector3 pos = Serve(this, success);
			team.stateNext = TeamAI.TeamState.IDLE;
			
			team.other.NotifyAttack(pos);
			
			SetState(PlayerState.IDLE);
		}
		else
		{
			// Each frame before contact, the ball is kept in the service position for this
			// serveType.
			ManagerGame.instance.BallServiceUpdate(serveType);
		}
	}
	
	/// <summary>
	/// Handles the DIG state: once the ball reaches the diving hand, it makes an underarm pass to
	/// the partner and queues the move to an attack spot.
	/// </summary>
	void UpdateDig()
	{
		if (type == PlayerType.AI)
		{
			float dist = 0;
			// A left dive (-1) measures from the left hand; forward (0) and right (1) dives
			// measure from the right hand.
			if (digDirection == -1 )
				dist = Vector3.Distance(ManagerGame.instance.ball.transform.position, handLeft.transform.position);
			if ( digDirection >= 0)
				dist = Vector3.Distance(ManagerGame.instance.ball.transform.position, handRight.transform.position);
	       
			if (dist <= BAGHER_DIST && nextMoveSuccess)
			{
				// The partner is sent sideways to x = 2 * teamSign, keeping its own z, and turns
				// to track the ball.
				Vector3 t = other.positionCurrent;
				t.x = 2 * team.teamSign;
				other.SetTargetPosition(t, true, false, false);
				other.SetRotationState(RotationState.TRACK_BALL);
				
				t.y = BAGHER_HAND_HEIGHT;
				Pass(this, t, t, Ball.BallHitMode.UNDERARM);
				ManagerGame.instance.ballTarget = other;
				// Blend 0 goes with the low-only target used for a dig pass. UnderArmPass in
				// DEFENCE_3 uses blend 1 with a separate high target.
				ManagerGame.instance.ball.SetBlendPercentage(0);
				
				// With the partner more than 4 away, the attack spot lies toward (3 * teamSign, z
				// ± 2 clamped to ±5), at most 2.5 away. For example, at teamSign 1, current
				// (5,0,1) and partner z 0: the spot is (3,0,3), the offset is (-2,0,2) with length
				// 2.83, clamped to 2.5, giving positionAttack (3.23,0,2.77).
				if (distanceToOtherPlayer > 4f)
				{
					Vector3 sidemovement = new Vector3(team.teamSign * 3, 0, positionCurrent.z);
					
					if (other.positionCurrent.z < positionCurrent.z)
					{
						sidemovement.z += 2;
						if (sidemovement.z >= 5)
							sidemovement.z = 5;
					}
					else
					{
						sidemovement.z -= 2;
						if (sidemovement.z <= -5)
							sidemovement.z = -5;
					}
					
					sidemovement -= positionCurrent;
					float attackMag = sidemovement.magnitude;
					
					if (attackMag >= 2.5f)
						attackMag = 2.5f;
					
					sidemovement.Normalize();
					positionAttack = positionCurrent + attackMag * sidemovement;
				}
				else
					positionAttack = positionCurrent;
				// The attack move is deferred until the dig clip returns to IDLE;
				// ANIMATION_END_WAIT carries it out.
				pendingAction = 1;
				SetState(PlayerState.ANIMATION_END_WAIT);
			}
		}
		else if (type == PlayerType.AI_GESTURE)
		{
			// The gesture dig must both match and succeed, and then uses the larger DIG_DIST
			// reach.
			ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Underarm;
			
			if (e.Matched(this))
			{
				if (e.GetSuccess(this))
				{
		        	float dist = 0;
		        	if (digDirection == -1 )
		        		dist = Vector3.Distance(ManagerGame.instance.ball.transform.position, handLeft.transform.position);
		        	if ( digDirection >= 0)
		        		dist = Vector3.Distance(ManagerGame.instance.ball.transform.position, handRight.transform.position);
	          
		        	if (dist <= DIG_DIST)
		        	{
						// Arms the partner's underarm gesture so the partner can make the next
						// touch.
						ManagerGesture.GestureActions next = ManagerGame.instance.managerGesture.m_Underarm;
						next.Enable(other);
					
					
	  					Vector3 t = other.positionCurrent;
	  					t.x = 2 * team.teamSign;
	  					other.SetTargetPosition(t, true, false, false);
	  					other.SetRotationState(RotationState.TRACK_BALL);
						
	  					t.y = BAGHER_HAND_HEIGHT;
	  					Pass(this, t, t, Ball.BallHitMode.UNDERARM);
	  					ManagerGame.instance.ballTarget = other;
						ManagerGame.instance.ball.SetBlendPercentage(0);
						
						if (distanceToOtherPlayer > 4f)
						{
							Vector3 sidemovement = new Vector3(team.teamSign * 3, 0, positionCurrent.z);
							
							if (other.positionCurrent.z < positionCurrent.z)
							{
								sidemovement.z += 2;
								if (sidemovement.z >= 5)
									sidemovement.z = 5;
							}
							else
							{
								sidemovement.z -= 2;
								if (sidemovement.z <= -5)
									sidemovement.z = -5;
							}
							
							sidemovement -= positionCurrent;
							float attackMag = sidemovement.magnitude;
							
							if (attackMag >= 2.5f)
								attackMag = 2.5f;
							
							sidemovement.Normalize();
							positionAttack = positionCurrent + attackMag * sidemovement;
						}
						else
							positionAttack = positionCurrent;
						pendingAction = 1;
						SetState(PlayerState.ANIMATION_END_WAIT);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Handles UNDERARM_PASS while this player is the ball target. In DEFENCE_3 it sends a
	/// two-height pass so the partner can set. In DEFENCE_2 it sends a low pass so the partner can
	/// play the ball over.
	/// </summary>
	void UpdateUnderArmPass()
	{
		if (ManagerGame.instance.ballTarget != this)
			return;
		
		bool nextSuccess = true;
		
		// Gesture players need a matched, successful underarm gesture in the current frame. AI
		// players use the error roll made on entering the state.
		if (type == PlayerType.AI_GESTURE)
		{
			nextSuccess = false;
			ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Underarm;
			if (e.Matched(this))
			{
				if (e.GetSuccess(this))
				{
					nextSuccess = true;
				}
			}
		}
		else
		{
			nextSuccess = nextMoveSuccess;
		}
		
		// The clip is queued as soon as the timing allows, even if the contact itself happens on a
		// later frame.
		if (SyncAnimation(MovementState.BAGHER_PASS))
			SetMovementState(MovementState.BAGHER_PASS);
		
		if (team.stateCurrent == TeamAI.TeamState.DEFENCE_3)
		{
			if (distanceToBall <= BAGHER_DIST && nextSuccess)
			{
				ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Underarm;
				e.Enable(other);
				
				e = ManagerGame.instance.managerGesture.m_Overhand;
				e.Enable(other);
				
				// The low target keeps the partner at hand height, and the high target is raised
				// to OVER_ARM_HEIGHT for the set that follows.
				Vector3 t = other.positionCurrent;
				t.x = 2 * team.teamSign;
				other.SetTargetPosition(t, true, false, false);
				other.SetRotationState(RotationState.TRACK_BALL);

				Vector3 pass = t;
				pass.y = OVER_ARM_HEIGHT;
				t.y = BAGHER_HAND_HEIGHT;
				Pass(this, t, pass, Ball.BallHitMode.UNDERARM);
				ManagerGame.instance.ballTarget = other;
				ManagerGame.instance.ball.SetBlendPercentage(1);
				
				if (distanceToOtherPlayer > MIN_ATTACK_DISTANCE)
				{
					Vector3 sidemovement = new Vector3(team.teamSign * 3, 0, positionCurrent.z);
					
					if (other.positionCurrent.z < positionCurrent.z)
					{
						sidemovement.z += 2;
						if (sidemovement.z >= 5)
							sidemovement.z = 5;
					}
					else
					{
						sidemovement.z -= 2;
						if (sidemovement.z <= -5)
							sidemovement.z = -5;
					}
					
					sidemovement -= positionCurrent;
					float attackMag = sidemovement.magnitude;
					
					if (attackMag >= 2.5f)
						attackMag = 2.5f;
					
					sidemovement.Normalize();
					positionAttack = positionCurrent + attackMag * sidemovement;
				}
				else
					positionAttack = positionCurrent;
				pendingAction = 1;
				SetState(PlayerState.ANIMATION_END_WAIT);
			}
		}
		else if (team.stateCurrent == TeamAI.TeamState.DEFENCE_2)
		{
			if (distanceToBall <= BAGHER_DIST && nextSuccess)
			{
				ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Underarm;
				e.Enable(other);
				
				Vector3 t = other.positionCurrent;
				t.x = 2 * team.teamSign;
				// The last argument is true, so SetTargetPosition shifts the partner's target back
				// by (0.58, 0, 0.15) * teamSign before the run.
				other.SetTargetPosition(t, true, false, true);
				other.SetRotationState(RotationState.TRACK_BALL);
				
				t.y = BAGHER_HAND_HEIGHT;
				Pass(this, t, t, Ball.BallHitMode.UNDERARM);
				ManagerGame.instance.ballTarget = other;
				ManagerGame.instance.ball.SetBlendPercentage(0);
				
				if (distanceToOtherPlayer > MIN_ATTACK_DISTANCE)
				{
					Vector3 sidemovement = new Vector3(team.teamSign * 3, 0, positionCurrent.z);
					
					if (other.positionCurrent.z < positionCurrent.z)
					{
						sidemovement.z += 2;
						if (sidemovement.z >= 5)
							sidemovement.z = 5;
					}
					else
					{
						sidemovement.z -= 2;
						if (sidemovement.z <= -5)
							sidemovement.z = -5;
					}
					
					sidemovement -= positionCurrent;
					float attackMag = sidemovement.magnitude;
					
					if (attackMag >= 2.5f)
						attackMag = 2.5f;
					
					sidemovement.Normalize();
					positionAttack = positionCurrent + attackMag * sidemovement;
				}
				else
					positionAttack = positionCurrent;
				pendingAction = 1;
				SetState(PlayerState.ANIMATION_END_WAIT);
			}
		}
	}
	
	/// <summary>
	/// Same flow as UpdateUnderArmPass, but it plays the BAGHER_TAKE clip instead of BAGHER_PASS.
	/// </summary>
	void UpdateUnderArmTake()
	{
		if (ManagerGame.instance.ballTarget != this)
			return;
		
		bool nextSuccess = true;
		
		if (type == PlayerType.AI_GESTURE)
		{
			nextSuccess = false;
			ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Underarm;
			if (e.Matched(this))
			{
				if (e.GetSuccess(this))
				{
					nextSuccess = true;
				}
			}
		}
		else
		{
			nextSuccess = nextMoveSuccess;
		}
		
		if (SyncAnimation(MovementState.BAGHER_TAKE))
			SetMovementState(MovementState.BAGHER_TAKE);
		
		if (team.stateCurrent == TeamAI.TeamState.DEFENCE_3)
		{
			if (distanceToBall <= BAGHER_DIST && nextSuccess)
			{
				ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Underarm;
				e.Enable(other);
				
				e = ManagerGame.instance.managerGesture.m_Overhand;
				e.Enable(other);
				
				Vector3 t = other.positionCurrent;
				t.x = 2 * team.teamSign;
				other.SetTargetPosition(t, true, false, false);
				other.SetRotationState(RotationState.TRACK_BALL);
				
				Vector3 pass = t;
				pass.y = OVER_ARM_HEIGHT;
				t.y = BAGHER_HAND_HEIGHT;
				Pass(this, t, pass, Ball.BallHitMode.UNDERARM);
				ManagerGame.instance.ballTarget = other;
				ManagerGame.instance.ball.SetBlendPercentage(1);
				
				if (distanceToOtherPlayer > MIN_ATTACK_DISTANCE)
				{
					Vector3 sidemovement = new Vector3(team.teamSign * 3, 0, positionCurrent.z);
					
					if (other.positionCurrent.z < positionCurrent.z)
					{
						sidemovement.z += 2;
						if (sidemovement.z >= 5)
							sidemovement.z = 5;
					}
					else
					{
						sidemovement.z -= 2;
						if (sidemovement.z <= -5)
							sidemovement.z = -5;
					}
					
					sidemovement -= positionCurrent;
					float attackMag = sidemovement.magnitude;
					
					if (attackMag >= 2.5f)
						attackMag = 2.5f;
					
					sidemovement.Normalize();
					positionAttack = positionCurrent + attackMag * sidemovement;
				}
				else
					positionAttack = positionCurrent;
				pendingAction = 1;
				SetState(PlayerState.ANIMATION_END_WAIT);
			}
		}
		else if (team.stateCurrent == TeamAI.TeamState.DEFENCE_2)
		{
			if (distanceToBall <= BAGHER_DIST && nextSuccess)
			{
				ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Underarm;
				e.Enable(other);
				
				Vector3 t = other.positionCurrent;
				t.x = 2 * team.teamSign;
				other.SetTargetPosition(t, true, false, true);
				other.SetRotationState(RotationState.TRACK_BALL);
				
				t.y = BAGHER_HAND_HEIGHT;
				Pass(this, t, t, Ball.BallHitMode.UNDERARM);
				ManagerGame.instance.ballTarget = other;
				ManagerGame.instance.ball.SetBlendPercentage(0);
				
				if (distanceToOtherPlayer > MIN_ATTACK_DISTANCE)
				{
					Vector3 sidemovement = new Vector3(team.teamSign * 3, 0, positionCurrent.z);
					
					if (other.positionCurrent.z < positionCurrent.z)
					{
						sidemovement.z += 2;
						if (sidemovement.z >= 5)
							sidemovement.z = 5;
					}
					else
					{
						sidemovement.z -= 2;
						if (sidemovement.z <= -5)
							sidemovement.z = -5;
					}
					
					sidemovement -= positionCurrent;
					float attackMag = sidemovement.magnitude;
					
					if (attackMag >= 2.5f)
						attackMag = 2.5f;
					
					sidemovement.Normalize();
					positionAttack = positionCurrent + attackMag * sidemovement;
				}
				else
					positionAttack = positionCurrent;
				pendingAction = 1;
				SetState(PlayerState.ANIMATION_END_WAIT);
			}
		}
	}
	
	/// <summary>
	/// Handles OVERHAND while this player is the ball target. In DEFENCE_3 it sets to the partner's
	/// positionAttack and chooses a high or low attack. In DEFENCE_2 it plays the ball over with an
	/// underarm.
	/// </summary>
	void UpdateOverHand()
	{
		if (ManagerGame.instance.ballTarget != this)
			return;
		
		if (type == PlayerType.AI)
		{
			if (team.stateCurrent == TeamAI.TeamState.DEFENCE_3)
			{
				if (SyncAnimation(MovementState.OVERHAND))
					SetMovementState(MovementState.OVERHAND);
				
				if (distanceToBall <= OVERHAND_DIST)
				{
					// The set aims at the attack spot the partner computed when passing: low
					// target at hand height, high target at ATTACK_HAND_HEIGHT.
					Vector3 pass = other.positionAttack;
					Vector3 target = pass;
					target.y = ATTACK_HAND_HEIGHT;
					pass.y = BAGHER_HAND_HEIGHT;
					Pass(this, pass , target, Ball.BallHitMode.OVERHAND);
					ManagerGame.instance.ballTarget = other;
					
					// A partner at least MIN_ATTACK_DISTANCE away is marked for a high attack with
					// blend 1. A closer partner gets blend 0 and will attack underarm.
					if (distanceToOtherPlayer >= MIN_ATTACK_DISTANCE)
					{
						other.attackHigh = true;
						ManagerGame.instance.ball.SetBlendPercentage(1);
					}
					else
					{
						other.attackHigh = false;
						ManagerGame.instance.ball.SetBlendPercentage(0);
					}
					SetState(PlayerState.IDLE);
				}
			}
			else if (team.stateCurrent == TeamAI.TeamState.DEFENCE_2)
			{
				if (SyncAnimation(MovementState.BAGHER_PASS))
					SetMovementState(MovementState.BAGHER_PASS);
				
				if (distanceToBall <= BAGHER_DIST)
				{
					AttackUnderarm(this, !ErrorAttack());
					other.SetState(PlayerState.IDLE);
					SetState(PlayerState.IDLE);
				}
			}
		}
		else if (type == PlayerType.AI_GESTURE)
		{
			// A gesture setter can answer with either an overhand or an underarm gesture. Both are
			// checked in the same frame, each with its own reach.
			ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Overhand;
			
			if (e.Matched(this))
			{
				if (e.GetSuccess(this))
				{
					ManagerGame.instance.ball.SetBlendPercentage(1);
					if (SyncAnimation(MovementState.OVERHAND))
						SetMovementState(MovementState.OVERHAND);
					
					if (distanceToBall <= OVERHAND_DIST)
					{
						Vector3 pass = other.positionAttack;
						Vector3 target = pass;
						target.y = ATTACK_HAND_HEIGHT;
						pass.y = BAGHER_HAND_HEIGHT;
						Pass(this, pass , target, Ball.BallHitMode.OVERHAND);
						ManagerGame.instance.ballTarget = other;
						
						// Only a high attack arms the spike gesture. A filled power bar for the
						// partner's member index also arms the super attack.
						other.attackHigh = distanceToOtherPlayer >= MIN_ATTACK_DISTANCE;
						
						e = ManagerGame.instance.managerGesture.m_Underarm;
						e.Enable(other);
						
						if (other.attackHigh)
						{
							e = ManagerGame.instance.managerGesture.m_Attack;
							e.Enable(other);
							
							ManagerGame.instance.ball.SetBlendPercentage(1);
							
							if (other.teamMember == 0)
							{
								if (ManagerGame.instance.powerBarA.IsFilled())
								{
									e = ManagerGame.instance.managerGesture.m_AttackSuper;
									e.Enable(other);
								}
							}
							else if (ManagerGame.instance.powerBarB.IsFilled())
							{
								e = ManagerGame.instance.managerGesture.m_AttackSuper;
								e.Enable(other);
							}
						}
						else
						{
							ManagerGame.instance.ball.SetBlendPercentage(0);
						}
						
						SetState(PlayerState.IDLE);
					}
				}
			}
			
			// An underarm gesture here plays the ball over directly and always succeeds once
			// matched.
			if (ManagerGame.instance.managerGesture.m_Underarm.Matched(this))
			{
				if (ManagerGame.instance.managerGesture.m_Underarm.GetSuccess(this))
				{
					ManagerGame.instance.ball.SetBlendPercentage(0);
					
					if (SyncAnimation(MovementState.BAGHER_PASS))
						SetMovementState(MovementState.BAGHER_PASS);
					
					if (distanceToBall <= BAGHER_DIST)
					{
						AttackUnderarm(this, true);
						other.SetState(PlayerState.IDLE);
						SetState(PlayerState.IDLE);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Handles ATTACK: a high spike or an underarm play over the net. AI players roll ErrorAttack,
	/// while gesture players choose underarm, spike or super spike by which gesture succeeds.
	/// </summary>
	void UpdateAttack()
	{
		// The body keeps tracking the ball even before the ball is assigned to this player.
		SetRotationState(RotationState.TRACK_BALL);
		
		if (ManagerGame.instance.ballTarget != this)
			return;

		if (type == PlayerType.AI)
		{
			if (attackHigh)
			{
				if (SyncAnimation(MovementState.ATTACK))
					SetMovementState(MovementState.ATTACK);

				if (distanceToBall <= ATTACK_DIST)
				{
					Attack(this, !ErrorAttack());
					// pendingAction 2 makes ANIMATION_END_WAIT return the attacker to IDLE once
					// the clip ends.
					pendingAction = 2;
					SetState(PlayerState.ANIMATION_END_WAIT);
				}
			}
			else
			{
				if (SyncAnimation(MovementState.BAGHER_PASS))
					SetMovementState(MovementState.BAGHER_PASS);
				
				if (distanceToBall <= BAGHER_DIST)
				{
					AttackUnderarm(this, !ErrorAttack());
					pendingAction = 2;
					SetState(PlayerState.ANIMATION_END_WAIT);
				}
			}
		}
		else if (type == PlayerType.AI_GESTURE)
		{	
			ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Underarm;
			
			if (e.Matched(this))
			{
				if (e.GetSuccess(this))
				{
					ManagerGame.instance.ball.SetBlendPercentage(0);
					if (SyncAnimation(MovementState.BAGHER_PASS))
						SetMovementState(MovementState.BAGHER_PASS);
					
					if (distanceToBall <= BAGHER_DIST)
					{
						AttackUnderarm(this, true);
						pendingAction = 2;
						SetState(PlayerState.ANIMATION_END_WAIT);
					}
				}
			}
			
			e = ManagerGame.instance.managerGesture.m_Attack;
			
			if (e.Matched(this))
			{
				if (e.GetSuccess(this))
				{
					ManagerGame.instance.ball.SetBlendPercentage(1);
					if (SyncAnimation(MovementState.ATTACK))
						SetMovementState(MovementState.ATTACK);
					
					if (distanceToBall <= ATTACK_DIST)
					{
						Attack(this, true);
						pendingAction = 2;
						SetState(PlayerState.ANIMATION_END_WAIT);
					}
				}
			}
			
			e = ManagerGame.instance.managerGesture.m_AttackSuper;
			
			if (e.Matched(this))
			{
				if (e.GetSuccess(this))
				{
					ManagerGame.instance.ball.SetBlendPercentage(1);
					if (SyncAnimation(MovementState.ATTACK))
						SetMovementState(MovementState.ATTACK);
					
					if (distanceToBall <= ATTACK_DIST)
					{
						AttackSuper(this);
						pendingAction = 2;
						SetState(PlayerState.ANIMATION_END_WAIT);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Handles BLOCK: it times the block clip and, once the ball is within BLOCK_DIST, deflects it
	/// and releases the partner to IDLE. After a block, `blocked` stops further checks.
	/// </summary>
	void UpdateBlock()
	{
		if (blocked)
			return;
		
		if (type == PlayerType.AI)
		{
			if (SyncAnimation(MovementState.MURO))
				SetMovementState(MovementState.MURO);
			
			if (distanceToBall < BLOCK_DIST)
			{
				Block(this);
				other.SetState(PlayerState.IDLE);
			}
		}
		else if (type == PlayerType.AI_GESTURE)
		{
			ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Block;
			
			if (e.Matched(this))
			{
				if (SyncAnimation(MovementState.MURO))
					SetMovementState(MovementState.MURO);
				
				if (e.GetSuccess(this))
				{
					if (distanceToBall < BLOCK_DIST)
					{
						Block(this);
						other.SetState(PlayerState.IDLE);
					}
				}
			}
			
			// For gesture players, the block is abandoned for an overhand whenever the ball's |z|
			// is beyond the player's |z|.
			Vector3 ballPosition = ManagerGame.instance.ball.transform.position;
			if (Mathf.Abs(ballPosition.z) > Mathf.Abs(positionCurrent.z))
			{
				SetState(PlayerState.OVERHAND);
				Debug.LogWarning("Abort block");
			}
		}
	}
	
	/// <summary>
	/// Advances the player state machine. It applies a queued state and its entry actions, resets
	/// timer, then runs the handler for the current state and finally UpdatePosition. While the
	/// ball is out of play, only movement and animation run.
	/// </summary>
	void UpdateState()
	{
		timer += Time.deltaTime;
		
		if (playerStateCurrent != playerStateNext)
		{
			// The CPU error roll happens once per state change, so an AI pass succeeds or fails
			// for the whole state, not frame by frame.
			nextMoveSuccess = !ErrorCPU();

			if (playerStateNext == PlayerState.SERVE_READY)
			{
				// The serve spot is at the back corner of this team's half. For teamSign -1 it is
				// (-8.5, 0, -3). Teleport snaps there instantly.
				preferredPlayLineX = team.teamSign * 8.5f;
				preferredPlayLineZ = team.teamSign * 3;
				Teleport();
				SetMovementState(MovementState.SERVICE_IDLE);
				SetRotationState(RotationState.TO_OTHER_SIDE);
			}
			
			if (playerStateNext == PlayerState.SERVE_GO)
			{
				// Resets the gesture-serve sentinel and arms the serve gesture for this player
				// before UpdateServe runs.
				serveTimer = -1;
				
				{
					ManagerGesture.GestureActions e = ManagerGame.instance.managerGesture.m_Serve;
					e.Enable(this);
				}
			}
			
			if (playerStateNext == PlayerState.BLOCK)
			{
				blocked = false;
			}
			
			if (playerStateNext == PlayerState.INTRO)
			{
				SetMovementState(MovementState.POINT_WIN);
				SetRotationState(RotationState.NONE);
			}
			
			if (playerStateNext == PlayerState.IDLE)
			{
				waitForLongIdle = false;
			}
			
			if (playerStateNext == PlayerState.POINT_WIN)
			{
				SetMovementState(MovementState.POINT_WIN);
				SetRotationState(RotationState.NONE);
			}

			if (playerStateNext == PlayerState.POINT_LOSE)
			{
				SetMovementState(MovementState.POINT_LOSE);
				SetRotationState(RotationState.NONE);
			}
			
			// Commit comes after the entry actions so that they can compare against the old state.
			// Resetting timer starts the per-state clock.
			playerStateCurrent = playerStateNext;
			timer = 0;
		}
		// While the ball is not in play, state handlers are skipped, so no hit can trigger, but
		// queued moves and clips still progress.
		if (ManagerGame.instance.ball.IsInGame() == false)
		{
			UpdatePosition();
			return;
		}
		
		switch(playerStateCurrent)
		{
		case PlayerState.INTRO:
			{
			}
			break;
		case PlayerState.IDLE:
			{
				// When the countdown expires, a long idle starts 60% of the time: 9% clip 3, 20%
				// clip 2, 31% clip 1. Otherwise the countdown restarts at 1 to 3 seconds.
				timerLongIdle -= Time.deltaTime;
				if (timerLongIdle < 0f)
				{
					if (waitForLongIdle == false)
					{
						int chance = UnityEngine.Random.Range(0, 100);
						if (chance >= 40)
						{
							waitForLongIdle = true;
							
							if (chance > 90)
								SetMovementState(MovementState.IDLE_LONG_3);
							else if (chance > 70)
								SetMovementState(MovementState.IDLE_LONG_2);
							else
								SetMovementState(MovementState.IDLE_LONG_1);
						}
						else
						{
							timerLongIdle = UnityEngine.Random.Range(1f, 3f);
						}
					}
				}
				
				// Regrouping waits for any long idle clip to finish so that the walk does not cut
				// it off.
				if (needRegroup && waitForLongIdle == false)
				{
					Vector3 target = new Vector3(preferredPlayLineX, 0, preferredPlayLineZ);
					SetTargetPosition(target, false, false, false);
					needRegroup = false;
					if (debugShowStates)
					{
						Dump("regroup");
					}
				}
			}
			break;
		case PlayerState.SERVE_READY:
			{
				UpdateServeIdle();
			}
			break;
		case PlayerState.SERVE_GO:
			{
				UpdateServe();
			}
			break;
		case PlayerState.SERVE_WAIT:
			{
				if (needRegroup)
				{
					Vector3 target = new Vector3(preferredPlayLineX, 0, preferredPlayLineZ);
					SetTargetPosition(target, false, false, false);
					needRegroup = false;
					if (debugShowStates)
					{
						Dump("regroup");
					}
				}
			}
			break;
		case PlayerState.DIG:
			{
				UpdateDig();
			}
			break;
		case PlayerState.UNDERARM_TAKE:
			{
				UpdateUnderArmTake();
			}
			break;
		case PlayerState.UNDERARM_PASS:
			{
				UpdateUnderArmPass();
			}
			break;
		// Waits for the hit or dig clip to release the movement state back to IDLE before carrying
		// out pendingAction. This works because BAGHER_*, OVERHAND, ATTACK, MURO and DIG all
		// return to IDLE when changeAnimTime runs out.
		case PlayerState.ANIMATION_END_WAIT:
			{
				if (moveStateCurrent == MovementState.IDLE)
				{
					if (pendingAction == 1)
					{
						SetTargetPosition(positionAttack, false, false, false);
						SetState(PlayerState.ATTACK);
					}
					else if (pendingAction == 2)
					{
						SetState(PlayerState.IDLE);
						SetMovementState(MovementState.TURN_TO_TARGET);
						SetRotationState(RotationState.TO_TARGET);
					}
				}
			}
			break;
		case PlayerState.OVERHAND:
			{
				UpdateOverHand();
			}
			break;
		case PlayerState.ATTACK:
			{
				UpdateAttack();
			}
			break;
		case PlayerState.BLOCK:
			{
				UpdateBlock();
			}
			break;
		}
		
		UpdatePosition();
	}
	
	/// <summary>
	/// Pause and resume hand this player's Animation component to ManagerGame so clips freeze and
	/// continue with the game.
	/// </summary>
	public void OnPauseGame()
	{
		ManagerGame.Pause(animatedObject.animation);
	}
	
	public void OnResumeGame()
	{
		ManagerGame.Resume(animatedObject.animation);
	}
	
	/// <summary>
	/// Per-frame entry point. It skips everything while paused, updates the feet effects, and
	/// refreshes the three distances that the state handlers compare against reach constants.
	/// </summary>
	void Update () 
	{
		if (ManagerGame.paused)
			return;
		
		UpdateSfx();
		
		Vector3 ballPosition = ManagerGame.instance.ball.transform.position;
		// The ball is flattened to the player's height, so distanceToBall is a ground-plane
		// distance; the ball's height is handled by SyncAnimation timing instead.
		ballPosition.y = positionCurrent.y;
		
		if (other != null)
		{
			distanceToOtherPlayer = Vector3.Distance(transform.position, other.transform.position);
		}
		
		distanceToTarget = Vector3.Distance(positionCurrent, positionTarget);
		distanceToBall = Vector3.Distance(positionCurrent, ballPosition);
		
		Debug.DrawLine(positionCurrent, positionTarget, Color.blue);
		Debug.DrawLine(positionCurrent, ballPosition, Color.red);
		UpdateState();
	}
	
	/// <summary>
	/// Overrides the animated neck rotation after animation has been applied, turning the head
	/// toward the ball while idle or passing underarm.
	/// </summary>
	void LateUpdate()
	{
		if (neck != null)
		{
			bool enableIK = false;
			
			if (moveStateCurrent == MovementState.IDLE)
				enableIK = true;
			
			if (moveStateCurrent == MovementState.BAGHER_TAKE)
				enableIK = true;
			if (moveStateCurrent == MovementState.BAGHER_PASS)
				enableIK = true;
			
			NeckIK.transform.position = neck.transform.position;
			
			BallTracking.transform.position = neck.transform.position;
			BallTracking.transform.LookAt(ManagerGame.instance.ball.transform.position);
			
			// The angle between the animated neck and a look-at-ball rotation decides how much
			// head turn is blended in. The value is also written into the helper's name for
			// inspection in the hierarchy.
			float a = Quaternion.Angle(BallTracking.transform.rotation, neck.transform.rotation);
			NeckIK.name = "NeckIK : " + a.ToString();
			
			if (enableIK && a <= 50f)
			{
				if (a < 10)
				{
					NeckIK.transform.LookAt(ManagerGame.instance.ball.transform.position);
				}
				else
				{
					// Between 10 and 50 degrees the head turn fades out linearly. For example, a =
					// 30 gives t = 1 - 20/40 = 0.5, halfway between the animated pose and looking
					// at the ball, and a = 50 gives t = 0.
					float t = (a - 10) / 40f;
					t = 1 - t;
					
					Quaternion q = Quaternion.Slerp(neck.transform.rotation, BallTracking.transform.rotation, t);
					NeckIK.transform.rotation = q;
				}
			}
			else
			{
				// Outside the allowed states or angle, the held rotation eases back toward the
				// animated neck at a rate of 5 × deltaTime per frame instead of snapping.
				Quaternion q = Quaternion.Slerp(NeckIK.transform.rotation, neck.transform.rotation, Time.deltaTime * 5f);
				NeckIK.transform.rotation = q;
			}
			
			// Writing the held rotation back every frame is what makes the head turn visible,
			// since animation sets the neck again on each frame.
			neck.transform.rotation = NeckIK.transform.rotation;
		}
	}
	
	/// <summary>
	/// Start-up hold on movement, drawn from 0 to 0.3 seconds by SetDelay and consumed by
	/// UpdateMove before the player starts moving.
	/// </summary>
	private float delay = 0f;
	
	public void SetDelay()
	{
		delay = UnityEngine.Random.Range(0f, 0.3f);
	}
	
	/// <summary>
	/// Moves positionCurrent toward the target at MOVEMENT_SPEED without overshooting. While delay
	/// is positive, it only counts the delay down.
	/// </summary>
	void UpdateMove(Vector3 _vTarget)
	{
		if (delay > 0)
		{
			delay -= Time.deltaTime;
			return;
		}
		
		positionCurrent = Vector3.MoveTowards(positionCurrent, _vTarget, Time.deltaTime * MOVEMENT_SPEED);
	}
	
	/// <summary>
	/// Promotes the queued movement state, unless a hit clip is still locking it, and starts the
	/// matching clip. Then it runs the per-state movement or timing, turns the body when allowed,
	/// and writes positionCurrent to the transform.
	/// </summary>
	void UpdatePosition()
	{
		bool updateRotation = true;
		
		if (moveStateCurrent != moveStateNext)
		{
			bool changeAnim = true;
			
			// OVERHAND, BAGHER_PASS, BAGHER_TAKE and DIG keep their clip until changeAnimTime has
			// run out. The queued state stays in moveStateNext and is applied on the first frame
			// after that.
			if (moveStateCurrent == MovementState.OVERHAND)
			{
				if (changeAnimTime > 0)
					changeAnim = false;
			}
			
			if (moveStateCurrent == MovementState.BAGHER_PASS)
			{
				if (changeAnimTime > 0)
					changeAnim = false;
			}
			
			if (moveStateCurrent == MovementState.BAGHER_TAKE)
			{
				if (changeAnimTime > 0)
					changeAnim = false;
			}
			
			if (moveStateCurrent == MovementState.DIG)
			{
				if (changeAnimTime > 0)
					changeAnim = false;
			}
			
			if (changeAnim)
			{
				moveStateCurrent = moveStateNext;
				
				switch(moveStateCurrent)
				{
				case MovementState.IDLE:
					{
						animatedObject.CrossFade(animationIdle.name, CROSSFADE_TIME);
					}
					break;
				case MovementState.IDLE_LONG_1:
					{
						animatedObject.CrossFade(animationIdleLong1.name, CROSSFADE_TIME);
					}
					break;
				case MovementState.IDLE_LONG_2:
					{
						animatedObject.CrossFade(animationIdleLong2.name, CROSSFADE_TIME);
					}
					break;
				case MovementState.IDLE_LONG_3:
					{
						animatedObject.CrossFade(animationIdleLong3.name, CROSSFADE_TIME);
					}
					break;
				case MovementState.ALIGN_LEFT:
					{
						animatedObject.CrossFade(animationLeft.name, CROSSFADE_TIME);
					}
					break;
				case MovementState.ALIGN_RIGHT:
					{
						animatedObject.CrossFade(animationRight.name, CROSSFADE_TIME);
					}
					break;
				case MovementState.FORWARD:
					{
						animatedObject.CrossFade(animationForward.name, CROSSFADE_TIME);
					}
					break;
				case MovementState.BACKWARD:
					{
						animatedObject.CrossFade(animationBackward.name, CROSSFADE_TIME);
					}
					break;
				case MovementState.FORWARD_TO_TARGET:
					{
						animatedObject.CrossFade(animationForward.name, CROSSFADE_TIME);
					}
					break;
				case MovementState.RUN_TO_TARGET:
					{
						// The directional run clip chosen by SetTargetPosition's eight-sector
						// lookup.
						animatedObject.CrossFade(runToAnim, CROSSFADE_TIME);
					}
					break;
				case MovementState.SERVICE:
					{
						// For AI servers, the ball toss starts when the serve clip starts. Gesture
						// servers start it themselves in UpdateServe.
						if (type == PlayerType.AI )
						{
							ManagerGame.instance.BallPlayService(this, serveType);
						}
						
						if (serveType == 0)
							animatedObject.CrossFade(animationService.name, CROSSFADE_TIME);
						else
							animatedObject.CrossFade(animationServiceSalto.name, CROSSFADE_TIME);
					}
					break;
				case MovementState.SERVICE_IDLE:
					{
						animatedObject.CrossFade(animationServiceIdle.name, CROSSFADE_TIME);
					}
					break;
				case MovementState.BAGHER_TAKE:
					{
						animatedObject.CrossFade(animationBagherTake.name, CROSSFADE_TIME);
						// Clips that hold or time the state store their full length. The matching
						// branch below counts it down and then returns to IDLE or a loop clip.
						changeAnimTime = animationBagherTake.length;
					}
					break;
				case MovementState.BAGHER_PASS:
					{
						animatedObject.CrossFade(animationBagher.name, CROSSFADE_TIME);
						changeAnimTime = animationBagher.length;
					}
					break;
				case MovementState.OVERHAND:
					{
						animatedObject.CrossFade(animationAlzata.name, CROSSFADE_TIME);
						changeAnimTime = animationAlzata.length;
					}
					break;
				case MovementState.ATTACK:
					{
						animatedObject.CrossFade(animationAttacco.name, CROSSFADE_TIME);
						changeAnimTime = animationAttacco.length;
						
						// The big dust is delayed into the clip (1.2 s for the attack, 1.16 s for
						// the block) to match the landing.
						DoBigDust(1.2f);
					}
					break;
				case MovementState.MURO:
					{
						animatedObject.CrossFade(animationMuro.name, CROSSFADE_TIME);
						changeAnimTime = animationMuro.length;
						
						DoBigDust(1.16f);
					}
					break;
				case MovementState.DIG_PREPARE:
					{
						// DIG_PREPARE plays a step clip for a moving dig and idle for a standing
						// one. digMove comes from the previous frame's DIG_PREPARE branch.
						dig = true;
						
						if (digMove)
						{
							if (digDirection == -1)
							{
								animatedObject.CrossFade(animationStepLeft.name, CROSSFADE_TIME);
							}
							else if (digDirection == 0)
							{
								animatedObject.CrossFade(animationForward.name, CROSSFADE_TIME);
							}
							else if (digDirection == 1)
							{
								animatedObject.CrossFade(animationStepRight.name, CROSSFADE_TIME);
							}
						}
						else
						{
							animatedObject.CrossFade(animationIdle.name, CROSSFADE_TIME);
						}
					}
					break;
				case MovementState.DIG_WAIT:
					{
						// The dive clip and its length follow digDirection. DIG then counts this
						// length down.
						if (digDirection == -1)
						{
							animatedObject.CrossFade(animationTuffoSx.name, CROSSFADE_TIME);
							changeAnimTime = animationTuffoSx.length;
						}
						else if (digDirection == 0)
						{
							animatedObject.CrossFade(animationTuffoFw.name, CROSSFADE_TIME);
							changeAnimTime = animationTuffoFw.length;
						}
						else if (digDirection == 1)
						{
							animatedObject.CrossFade(animationTuffoDx.name, CROSSFADE_TIME);
							changeAnimTime = animationTuffoDx.length;
						}
					}
					break;
				case MovementState.DIG:
					{
					}
					break;
				case MovementState.POINT_WIN:
					{
						if (teamMember == 0)
						{
							animatedObject.CrossFade(animationVittoria1.name, CROSSFADE_TIME);
							changeAnimTime = animationVittoria1.length;
						}
						else
						{
							animatedObject.CrossFade(animationVittoria2.name, CROSSFADE_TIME);
							changeAnimTime = animationVittoria2.length;
						}
					}
					break;
				case MovementState.POINT_LOSE:
					{
						if (teamMember == 0)
						{
							animatedObject.CrossFade(animationSconfitta1.name, CROSSFADE_TIME);
							changeAnimTime = animationSconfitta1.length;
						}
						else
						{
							animatedObject.CrossFade(animationSconfitta2.name, CROSSFADE_TIME);
							changeAnimTime = animationSconfitta2.length;
						}
					}
					break;
				case MovementState.POINT_WIN_LOOP:
					{
						if (teamMember == 0)
						{
							animatedObject.CrossFade(animationVittoriaLoop1.name, CROSSFADE_TIME);
						}
						else
						{
							animatedObject.CrossFade(animationVittoriaLoop2.name, CROSSFADE_TIME);
						}
					}
					break;
				case MovementState.POINT_LOSE_LOOP:
					{
						if (teamMember == 0)
						{
							animatedObject.CrossFade(animationSconfittaLoop1.name, CROSSFADE_TIME);
						}
						else
						{
							animatedObject.CrossFade(animationSconfittaLoop2.name, CROSSFADE_TIME);
						}
					}
					break;
				}
				
			}
		}
		
		// The ALIGN states move to the align point first, then switch to FORWARD or BACKWARD
		// depending on whether the final target lies ahead of the body (positive dot product with
		// forward).
		if (moveStateCurrent == MovementState.ALIGN_LEFT)
		{
			UpdateMove(positionAlignTarget);
			
			float contact = Vector3.Distance(positionCurrent, positionAlignTarget);
			if (contact <= ALIGN_DIST_TO_FORWARD)
			{
				Vector3 dir = positionTarget - positionCurrent;
				dir.Normalize();
				
				float angleDir = Vector3.Dot(dir, transform.forward);
				
				if (angleDir > 0)
				{
					SetMovementState(MovementState.FORWARD);
				}
				else
				{
					SetMovementState(MovementState.BACKWARD);
				}
			}
		}
		else if (moveStateCurrent == MovementState.ALIGN_RIGHT)
		{
			UpdateMove(positionAlignTarget);
			
			float contact = Vector3.Distance(positionCurrent, positionAlignTarget);
			if (contact <= ALIGN_DIST_TO_FORWARD)
			{
				Vector3 dir = positionTarget - positionCurrent;
				dir.Normalize();
				
				float angleDir = Vector3.Dot(dir, transform.forward);
				
				if (angleDir > 0)
				{
					SetMovementState(MovementState.FORWARD);
				}
				else
				{
					SetMovementState(MovementState.BACKWARD);
				}
			}
		}
		else if (moveStateCurrent == MovementState.TURN_TO_TARGET)
		{
			// This writes the queue directly, without SetRotationState's log, so the turn tracks
			// the ball while this state lasts.
			rotationStateNext = RotationState.TRACK_BALL;
			
			// Once the body is within 2 degrees of its heading, the walk to the target begins.
			if (angleToTarget <= 2)
			{
				SetMovementState(MovementState.FORWARD_TO_TARGET);
			}
		}
		else if (moveStateCurrent == MovementState.FORWARD_TO_TARGET)
		{
			UpdateMove(positionTarget);
			
			float contact = Vector3.Distance(positionCurrent, positionTarget);
			// On arrival, the player goes idle and turns back to face the other side.
			if (contact <= TO_TARGET_DIST)
			{
				SetMovementState(MovementState.IDLE);
				rotationStateNext = RotationState.TO_OTHER_SIDE;
			}
		}
		else if (moveStateCurrent == MovementState.RUN_TO_TARGET)
		{
			UpdateMove(positionTarget);
			
			float contact = Vector3.Distance(positionCurrent, positionTarget);
			if (contact <= ALIGN_DIST_TO_FORWARD)
			{
				SetMovementState(MovementState.IDLE);
			}
		}
		else if (moveStateCurrent == MovementState.POINT_WIN)
		{
			// The win and lose clips play once for their length, then switch to the matching loop
			// clip.
			changeAnimTime -= Time.deltaTime;
			if (changeAnimTime < 0)
			{
				SetMovementState(MovementState.POINT_WIN_LOOP);
				changeAnimTime = 0;
			}
		}
		else if (moveStateCurrent == MovementState.POINT_LOSE)
		{
			changeAnimTime -= Time.deltaTime;
			if (changeAnimTime < 0)
			{
				SetMovementState(MovementState.POINT_LOSE_LOOP);
				changeAnimTime = 0;
			}
		}
		else if (moveStateCurrent == MovementState.POINT_WIN_LOOP)
		{
		}
		else if (moveStateCurrent == MovementState.POINT_LOSE_LOOP)
		{
		}
		else if (moveStateCurrent == MovementState.BAGHER_PASS || moveStateCurrent == MovementState.BAGHER_TAKE)
		{
			// Rotation is frozen during hit clips so the body keeps the facing it had at contact.
			updateRotation = false;
			
			changeAnimTime -= Time.deltaTime;
			if (changeAnimTime < 0)
			{
				SetMovementState(MovementState.IDLE);
				changeAnimTime = 0;
			}
		}
		else if (moveStateCurrent == MovementState.OVERHAND)
		{
			updateRotation = false;
			
			changeAnimTime -= Time.deltaTime;
			if (changeAnimTime < 0)
			{
				SetMovementState(MovementState.IDLE);
				changeAnimTime = 0;
			}
		}
		else if (moveStateCurrent == MovementState.ATTACK)
		{
			updateRotation = false;
			
			changeAnimTime -= Time.deltaTime;
			if (changeAnimTime < 0)
			{
				SetMovementState(MovementState.IDLE);
				changeAnimTime = 0;
			}
		}
		else if (moveStateCurrent == MovementState.MURO)
		{
			updateRotation = false;
			
			changeAnimTime -= Time.deltaTime;
			if (changeAnimTime < 0)
			{
				SetMovementState(MovementState.IDLE);
				changeAnimTime = 0;
			}
		}
		else if (moveStateCurrent == MovementState.DIG_PREPARE)
		{
			// A dig starts moving when the ball has 1.0 s or less until the hit, and starts the
			// dive at 0.8 s or less.
			float time = ManagerGame.instance.ball.GetHitTimeLeft();
			digMove = false;
			updateRotation = false;
			
			if (time <= 1.0f)
			{
				UpdateMove(positionTarget);
				digMove = true;
			}
			if (time <= 0.8f)
			{
				SetMovementState(MovementState.DIG_WAIT);
			}
		}
		else if (moveStateCurrent == MovementState.DIG_WAIT)
		{
			updateRotation = false;
			
			// The dive waits until the player-state timer reaches BLOCK_DIST (0.4) before
			// switching to DIG.
			if (timer >= BLOCK_DIST)
				SetMovementState(MovementState.DIG);
		}
		else if (moveStateCurrent == MovementState.DIG)
		{
			updateRotation = false;
			
			// The body keeps sliding toward the dig target during the dive, until the dive clip's
			// time runs out.
			UpdateMove(positionTarget);
			
			changeAnimTime -= Time.deltaTime;
			if (changeAnimTime < 0)
			{
				SetMovementState(MovementState.IDLE);
				changeAnimTime = 0;
			}
		}
		else if (moveStateCurrent == MovementState.IDLE_LONG_1)
		{
			// The long idle ends when its play-once clip stops playing. A new 1 to 3 second
			// countdown to the next roll then starts in IDLE.
			if (animatedObject.animation.IsPlaying(animationIdleLong1.name) == false)
			{
				waitForLongIdle = false;
				timerLongIdle = UnityEngine.Random.Range(1f, 3f);
			}
		}
		else if (moveStateCurrent == MovementState.IDLE_LONG_2)
		{
			if (animatedObject.animation.IsPlaying(animationIdleLong2.name) == false)
			{
				waitForLongIdle = false;
				timerLongIdle = UnityEngine.Random.Range(1f, 3f);
			}
		}
		else if (moveStateCurrent == MovementState.IDLE_LONG_3)
		{
			if (animatedObject.animation.IsPlaying(animationIdleLong3.name) == false)
			{
				waitForLongIdle = false;
				timerLongIdle = UnityEngine.Random.Range(1f, 3f);
			}
		}
		else if (moveStateCurrent == MovementState.SERVICE_IDLE)
		{

		}
		else
		{
			// FORWARD, BACKWARD and IDLE walk straight to positionTarget. They switch to IDLE
			// within 0.1, which keeps IDLE itself pinned to the target.
			UpdateMove(positionTarget);
			
			float contact = Vector3.Distance(positionCurrent, positionTarget);
			if (contact <= 0.1f)
			{
				SetMovementState(MovementState.IDLE);
			}
		}
		
		// Rotation is only evaluated when there is a partner; without `other`, the body never
		// turns here.
		if (updateRotation)
		{
			if (rotationStateCurrent != rotationStateNext)
			{
				rotationStateCurrent = rotationStateNext;
			}
			
			if (other != null)
			{
				switch(rotationStateCurrent)
				{
				case RotationState.TO_OTHER_PLAYER:
					{
						Vector3 dir = other.transform.position - transform.position;
						// Atan2(x, z) gives a yaw around the up axis that is 0 along +z and
						// positive toward +x, matching Quaternion.AngleAxis with Vector3.up.
						angleTarget = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
					}
					break;
				case RotationState.TO_OTHER_SIDE:
					{
						angleTarget = -90f * team.teamSign;
					}
					break;
				case RotationState.TO_TARGET:
					{
						Vector3 dir = positionTarget - transform.position;
						angleTarget = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
					}
					break;
				case RotationState.TRACK_BALL:
					{
						Vector3 dir = ManagerGame.instance.ball.transform.position - transform.position;
						angleTarget = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
					}
					break;
				case RotationState.NONE:
					{
						// NONE reads the body's current yaw back, so the target equals the present
						// facing and no turn happens.
						angleTarget = Mathf.Atan2(transform.forward.x, transform.forward.z) * Mathf.Rad2Deg;
					}
					break;
				
				}
				
				Quaternion direction = Quaternion.AngleAxis(angleTarget, Vector3.up);
				// The remaining angle is kept in angleToTarget for TURN_TO_TARGET. RotateTowards
				// then turns at most ROTATION_SPEED × deltaTime degrees this frame.
				angleToTarget = Quaternion.Angle(transform.rotation, direction);
				if (Mathf.Abs(angleToTarget) > Mathf.Epsilon)
				{
					transform.rotation = Quaternion.RotateTowards(transform.rotation, direction, Time.deltaTime * ROTATION_SPEED);
				}

				Debug.DrawLine(transform.position, positionTarget, Color.magenta);
			}
		}
		
		// positionCurrent is the only source of the transform position, so any direct change to
		// transform.position is overwritten here.
		transform.position = positionCurrent;
	}
	
	/// <summary>
	/// Returns to - from wrapped into [-π, π] radians by adding or removing full turns. For
	/// example, from 3π/2 to -π/2 gives -2π, which wraps to 0.
	/// </summary>
	private float angleDiff(float from, float to)
	{
		float r = to - from;
		for (; r < -Mathf.PI; r += Mathf.PI * 2)
		{}
		for (; r >  Mathf.PI; r -= Mathf.PI * 2)
		{}
		return r;
	}
	
	/// <summary>
	/// Snaps to the preferred play line facing the other side. All target points are reset so no
	/// movement or attack spot carries over.
	/// </summary>
	public void Teleport()
	{
		positionCurrent = new Vector3( preferredPlayLineX,
		                               0,
		                               preferredPlayLineZ);
		
		positionTarget = positionCurrent;
		positionAttack = positionCurrent;
		positionAlignTarget = positionCurrent;
		
		angleTarget = -90f * team.teamSign;
		transform.rotation = Quaternion.AngleAxis(angleTarget, Vector3.up);
	}
	
	/// <summary>
	/// Sets a new move target and chooses how to get there. A dig offsets the target by dive
	/// direction and enters DIG_PREPARE. A side move picks one of eight directional run clips.
	/// Anything else turns first and then walks forward.
	/// </summary>
	public void SetTargetPosition( Vector3 _vPos, bool _bSidemove, bool _bDig, bool _bBagher )
	{
		if (debugShowStates)
		{
			Dump("move to " + _vPos.ToString() );
		}
		
		positionTarget = _vPos;
		
		if (_bDig == true)
		{
			// The unit direction to the target is split into a forward component (for the dive
			// cone) and a right component (for left or right).
			Vector3 ballPositionTarget = positionTarget - positionCurrent;
			
			float mag = Vector3.Magnitude(ballPositionTarget);
			ballPositionTarget /= mag;
			
			float dot = Vector3.Dot(ballPositionTarget, transform.right);
			float angleDir = Vector3.Dot(ballPositionTarget, transform.forward);
			float a = Mathf.Acos(angleDir);
			
			// Within 30 degrees of forward, the dive is forward. Otherwise the sign of the right
			// component picks a left or right dive. Each direction shifts the target by a fixed
			// offset, mirrored by teamSign, so the hands rather than the body reach the ball.
			if (a < (30.0f * Mathf.Deg2Rad))
			{
				digDirection = 0;
				positionTarget -= new Vector3(0.32f*team.teamSign, 0, 0.91f*team.teamSign);
			}
			else if (dot < 0)
			{
				digDirection = -1;
				positionTarget -= new Vector3(0.54f*team.teamSign, 0, -1.11f*team.teamSign);
			}
			else
			{
				digDirection = 1;
				positionTarget -= new Vector3(0.6f*team.teamSign, 0, 1.04f*team.teamSign);
			}
			
			SetMovementState(MovementState.DIG_PREPARE);
			SetRotationState(RotationState.TO_OTHER_SIDE);
		}
		else if (_bSidemove)
		{
			// The underarm variant pulls the target back by (0.58, 0, 0.15) × teamSign before
			// choosing the run direction.
			if (_bBagher)
				positionTarget -= new Vector3(0.58f*team.teamSign, 0, 0.15f*team.teamSign);
			
			// The target is taken into body space, so the chosen clip is relative to where the
			// player faces, not to the court.
			Vector3 positionTargetLocal = transform.InverseTransformPoint(positionTarget);
			float angle = Mathf.Atan2(positionTargetLocal.x, positionTargetLocal.z);

			float minDiffAngle = 0;
			int minIndex = 0;
			
			float offsetAngle = 0;
			// The loop finds the nearest of eight 45-degree sectors, starting at 0 for forward and
			// increasing clockwise. For example, a local target at (1,0,1) has angle π/4 and gives
			// index 1 (forward-right), and (-1,0,0) has angle -π/2, which wraps to sector 6
			// (left).
			for(int i=0;i<8;i++)
			{
				if (i == 0)
				{
					minDiffAngle = Mathf.Abs(angleDiff(offsetAngle, angle));
					minIndex = 0;
				}
				else
				{
					float diff = Mathf.Abs(angleDiff(offsetAngle, angle));
					if (diff < minDiffAngle)
					{
						minIndex = i;
						minDiffAngle = diff;
					}
				}
				
				offsetAngle += Mathf.PI*2/8f;
			}
			
			if (minIndex == 0)
				runToAnim = animationForward.name;
			if (minIndex == 1)
				runToAnim = animationForwardRight.name;
			if (minIndex == 2)
				runToAnim = animationRight.name;
			if (minIndex == 3)
				runToAnim = animationBackwardRight.name;
			if (minIndex == 4)
				runToAnim = animationBackward.name;
			if (minIndex == 5)
				runToAnim = animationBackwardLeft.name;
			if (minIndex == 6)
				runToAnim = animationLeft.name;
			if (minIndex == 7)
				runToAnim = animationForwardLeft.name;

			SetMovementState(MovementState.RUN_TO_TARGET);
			SetRotationState(RotationState.TRACK_BALL);
		}
		else
		{
			// The default path turns in place first (TURN_TO_TARGET), then walks forward once the
			// heading is within 2 degrees.
			SetMovementState(MovementState.TURN_TO_TARGET);
		}
	}
	
	/// <summary>
	/// Picks a landing point in the opponent's half: x = -teamSign × 4..8 and z in -4..4. For
	/// teamSign 1, x is between -8 and -4. The ball is sent and the point is returned for the
	/// receivers.
	/// </summary>
	public Vector3 Serve(PlayerAI _hitter, bool success)
	{
		float x = -team.teamSign * UnityEngine.Random.Range(4f,8f);
		float z = UnityEngine.Random.Range(-4f,4f);
		
		bool net = false;
		
		// A failed serve lands long, at 8.5..10 on the opponent side, 80% of the time, and goes
		// into the net otherwise.
		if (!success)
		{
			if (UnityEngine.Random.Range(0, 100) < 80)
				x = -team.teamSign * UnityEngine.Random.Range(8.5f,10f);
			else net = true;
		}
		
		Vector3 pos = new Vector3(x, 0, z);
		
		if (net)
			ManagerGame.instance.BallToNet(_hitter, pos, Ball.BallHitMode.SERVE, true);
		else
			ManagerGame.instance.BallToTarget(_hitter,  pos, Ball.BallHitMode.SERVE, true);
		
		PlayAudio(Ball.BallHitMode.SERVE);
		
		return pos;
	}
	
	/// <summary>
	/// Records the block, deflects the ball off this player, tells the opposing team where the ball
	/// will land, and puts this team into IDLE.
	/// </summary>
	public void Block(PlayerAI _hitter)
	{
		ManagerGame.instance.SaveEvent(ManagerGameEvents.Events.PLAYER_BLOCK);
		
		ManagerGame.instance.ball.Block(_hitter);
		team.other.NotifyAttack(ManagerGame.instance.ball.GetEstimatedGround());
		team.SetState(TeamAI.TeamState.IDLE);
		blocked = true;
	}
	
	/// <summary>
	/// Records a pass and sends the ball with separate low and high targets, which ManagerGame
	/// interpolates between using the blend set by the caller.
	/// </summary>
	public void Pass(PlayerAI _hitter, Vector3 _vLowTarget, Vector3 _vHighTarget, Ball.BallHitMode _hitMode)
	{
		ManagerGame.instance.SaveEvent(ManagerGameEvents.Events.PLAYER_PASS);
		ManagerGame.instance.BallToTargets(_hitter, _vLowTarget, _vHighTarget, _hitMode, false);
		PlayAudio(_hitMode);
	}
	
	/// <summary>
	/// Random attack landing point in the half opposite _hitter: |x| from 4 to 8 and z from -4 to
	/// 4.
	/// </summary>
	public Vector3 GetAttackPos(PlayerAI _hitter)
	{
		float x = -_hitter.team.teamSign * UnityEngine.Random.Range(4f,8f);
		
		return new Vector3(x, 0, UnityEngine.Random.Range(-4f,4f));
	}
	
	/// <summary>
	/// The power bar for the hitter's member index is emptied before the hit, so the super attack
	/// is re-armed only after it fills again. The super attack never rolls an error.
	/// </summary>
	public Vector3 AttackSuper(PlayerAI _hitter)
	{
		if (_hitter.teamMember == 0)
		{
			ManagerGame.instance.powerBarA.Reset();
		}
		if (_hitter.teamMember == 1)
		{
			ManagerGame.instance.powerBarB.Reset();
		}
		
		
		ManagerGame.instance.SaveEvent(ManagerGameEvents.Events.PLAYER_ATTACK);
		
		Vector3 pos = GetAttackPos(_hitter);
		
		ManagerGame.instance.BallToTarget(_hitter, pos, Ball.BallHitMode.ATTACK_SUPER, true);
		PlayAudio(Ball.BallHitMode.ATTACK_SUPER);
		Debug.DrawLine(transform.position, pos, Color.red, 1f);
		team.other.NotifyAttack(pos);
		team.SetState(TeamAI.TeamState.IDLE);
		
		return pos;
	}
	
	/// <summary>
	/// Sends a spike to a random point in the opponent's half. On failure, it sends the spike long
	/// 80% of the time (keeping the side, with |x| pushed to 8.5..10) and into the net otherwise.
	/// The opposing team is notified of the point either way.
	/// </summary>
	public Vector3 Attack(PlayerAI _hitter, bool success)
	{
		ManagerGame.instance.SaveEvent(ManagerGameEvents.Events.PLAYER_ATTACK);
		
		Vector3 pos = GetAttackPos(_hitter);
		
		if (success)
		{
			ManagerGame.instance.BallToTarget(_hitter, pos, Ball.BallHitMode.ATTACK, true);
		}
		else
		{
			if (UnityEngine.Random.Range(0, 100) < 80)
			{
				pos.x = Mathf.Sign(pos.x) * UnityEngine.Random.Range(8.5f,10f);
				ManagerGame.instance.BallToTarget(_hitter, pos, Ball.BallHitMode.ATTACK, true);
			}
			else
			{
				pos.y = 0;
				ManagerGame.instance.BallToNet(_hitter, pos, Ball.BallHitMode.ATTACK, true);
			}
		}
		PlayAudio(Ball.BallHitMode.ATTACK);
		Debug.DrawLine(transform.position, pos, Color.red, 1f);
		team.other.NotifyAttack(pos);
		team.SetState(TeamAI.TeamState.IDLE);
		
		return pos;
	}
	
	/// <summary>
	/// Same outcome rules as Attack, but uses the UNDERARM hit mode and its sounds, for balls
	/// played over the net with an underarm pass.
	/// </summary>
	public Vector3 AttackUnderarm(PlayerAI _hitter, bool success)
	{
		ManagerGame.instance.SaveEvent(ManagerGameEvents.Events.PLAYER_ATTACK);
		
		Vector3 pos = GetAttackPos(_hitter);
		
		if (success)
		{
			ManagerGame.instance.BallToTarget(_hitter, pos, Ball.BallHitMode.UNDERARM, true);
		}
		else
		{
			if (UnityEngine.Random.Range(0, 100) < 80)
			{
				pos.x = Mathf.Sign(pos.x) * UnityEngine.Random.Range(8.5f,10f);
				ManagerGame.instance.BallToTarget(_hitter, pos, Ball.BallHitMode.UNDERARM, true);
			}
			else
			{
				pos.y = 0;
				ManagerGame.instance.BallToNet(_hitter, pos, Ball.BallHitMode.UNDERARM, true);
			}
		}
		PlayAudio(Ball.BallHitMode.UNDERARM);
		Debug.DrawLine(transform.position, pos, Color.red, 1f);
		
		team.other.NotifyAttack(pos);

		team.SetState(TeamAI.TeamState.IDLE);
		
		return pos;
	}
}
