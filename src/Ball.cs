/*
 * Moves a ball along a scripted curve after each hit, then switches to simple gravity-and-bounce
 * physics once it touches anything. HitTarget, HitTargets, HitNet and Block record the hitter and
 * pick a speed multiplier and mid-point height from the hit mode. They then have a BallPhysic fit
 * a curve from the current position, through a mid point, to the target. FixedUpdate steps that
 * curve while validBall holds. The first collision reflects the velocity, reports it to
 * ManagerGame and clears validBall, after which UpdatePhysic integrates gravity until the speed
 * drops below 0.4.
 */
using UnityEngine;

public class Ball : MonoBehaviour {
	/// <summary>
	/// Only SERVE, ATTACK, ATTACK_SUPER and BLOCK change behaviour in this class: the sound, the
	/// speed multiplier, the mid-point height and the blocked path.
	/// </summary>
	public enum BallHitMode {
		SERVE,
		UNDERARM,
		OVERHAND,
		ATTACK,
		ATTACK_SUPER,		
		BLOCK,
		COLLISION,
		COLLISION_NET
	};

	/// <summary>
	/// Scales the reflected velocity on every collision contact, so values below 1 lose speed with
	/// each bounce.
	/// </summary>
	public float				bounciness;
	public RandomSound			 ballSoundsWeak;
	public RandomSound			 ballSoundsStrong;
	/// <summary>
	/// ballSpeed is BallPhysic's horizontal advance per second along the curve, and it also divides
	/// the per-tick displacement used for the rolling spin.
	/// </summary>
	[HideInInspector]
	public float 				ballSpeed = 1f;
	/// <summary>
	/// Reset to 1, 2 or 3 by each hit: 3 for ATTACK_SUPER and 2 for ATTACK. It is multiplied into
	/// ballSpeed for every curve except blocked ones.
	/// </summary>
	[HideInInspector]
	public float 				ballSpeedMul = 1f;

	// Helpers
	protected Vector3			speed;
	/// <summary>
	/// position is written to the transform every FixedUpdate. positionOld holds the previous tick,
	/// so velocity can be recovered as their difference over fixedDeltaTime; speed is only
	/// maintained by free physics and collisions.
	/// </summary>
	protected Vector3			position;
	protected Vector3			positionOld;
	protected Quaternion		currentRotation;
	protected Vector3			gravity = new Vector3(0f, -9.8f, 0f);
	protected GameObject		ballTrailIstance;

	// External Components
	public GameObject			ballTrail;
	public GameObject			ballShadow;

	// State
	protected bool				stopPhysics;
	/// <summary>
	/// ignoreBall makes IsInGame false. validBall selects the scripted curve while true and free
	/// physics once a collision clears it.
	/// </summary>
	protected bool				ignoreBall;
	protected bool				validBall;
	protected bool				lastBlocked;
	protected PlayerAI			lastHitter;

	// Return Target
	Vector3    vEstimatedGround;
	Vector3    vEstimatedWall;

	// Pad Physics
	private float debugRayTime = 0.2f;
	/// <summary>
	/// ballPhysicL drives single-target hits and every estimate; ballPhysicH is only stepped while
	/// iNTargets is 2, which only HitTargets sets.
	/// </summary>
	private BallPhysic	ballPhysicL = new BallPhysic();
	private BallPhysic	ballPhysicH = new BallPhysic();
	private int			iNTargets = 1;
	/// <summary>
	/// Weight of the H curve in the blended position (0 follows L, 1 follows H), eased 10% per tick
	/// toward fTargetsPercFinal.
	/// </summary>
	private float		fTargetsPerc;	// Blending between L & H
	private float		fTargetsPercFinal;

	public void OnGUIDebug(float fY, GUIStyle debugStyle)
	{
		GUI.Label(new Rect(0, fY, Screen.width, 50), "ball time "+ballPhysicL.GetStep()+" esE "+ballPhysicL.stepDistance+" esM "+ballPhysicL.stepMidDistance+" dt "+(ballPhysicL.stepDistance-ballPhysicL.GetStep())+" crashTime "+ballPhysicL.fhitGroundTime, debugStyle); 
	}

	public float GetHitTime()
	{
		return ballPhysicL.fhitTime;
	}

	/// <summary>
	/// Seconds left on the L curve: the ground time precomputed by PassPoints minus the ticks
	/// stepped since then.
	/// </summary>
	public float GetHitTimeLeft()
	{
		return ballPhysicL.fhitGroundTime - ballPhysicL.fhitTime;
	}

	// Use this for initialization
	private void Start () {
		ballTrailIstance = null;
		// stopPhysics starts true, so the ball stays put until a hit method clears it.
		stopPhysics = true;
		ignoreBall = false;
		validBall = true;
		lastBlocked = false;
		lastHitter = null;

		// Falls back to a scene object named BallShadow; FixedUpdate keeps it under the ball at
		// height 0.1.
		if(!ballShadow) ballShadow = GameObject.Find("BallShadow");
	}

	public PlayerAI GetLastHitter()
	{
		return lastHitter;
	}

	public Vector3 GetSpeed()
	{
		return speed;
	}

	/// <summary>
	/// Range error for a launch at _fAngle radians and speed _fSpeed from height _fY. The reach is
	/// (vx/g)(vy + sqrt(vy² + 2g·y)), and _fRange is subtracted from it, so zero means landing
	/// exactly at _fRange. For example, speed 10 at 45° from height 0 reaches 10.2.
	/// </summary>
	float RangeEq(float _fSpeed, float _fY, float _fAngle, float _fRange)
	{
		float g = 9.8f;

		Vector2 v = new Vector2(Mathf.Cos(_fAngle) * _fSpeed, Mathf.Sin(_fAngle) * _fSpeed);
		float dY = Mathf.Sin(_fAngle) * _fSpeed;
		
		return (v.x/g) * (v.y + Mathf.Sqrt((dY*dY)+(2*g*_fY))) - _fRange;
	}

	void Awake()
	{
		// In replay mode a fresh trail is parented at the ball's origin; otherwise any tracked
		// trail is destroyed.
		if(EZReplayManager.getCurrentMode() == EZReplayManager.Mode.REPLAY)
		{
			if(ballTrailIstance)
			{
				Destroy(ballTrailIstance);
				ballTrailIstance = null;
			}

			if(ballTrail != null) {
				ballTrailIstance = Instantiate(ballTrail, Vector3.zero, Quaternion.identity) as GameObject;
				ballTrailIstance.transform.parent = transform;
				ballTrailIstance.transform.localPosition = Vector3.zero;
			}			
		}
		else
		{
			TrailRemove();
		}
	}

	public void TrailAdd()
	{
		if(ballTrail != null) {
			ballTrailIstance = Instantiate(ballTrail, Vector3.zero, Quaternion.identity) as GameObject;
			ballTrailIstance.transform.parent = transform;
			ballTrailIstance.transform.localPosition = Vector3.zero;
		}		
	}

	public void TrailRemove()
	{
		if(ballTrailIstance)
		{
			Destroy(ballTrailIstance);
			ballTrailIstance = null;
		}
	}

	/// <summary>
	/// Same reset as SetServePosition, but the position is left untouched.
	/// </summary>
	public void SetServe()
	{
		stopPhysics = true;
		ignoreBall = false;
		validBall = true;
		lastBlocked = false;
		lastHitter = null;
	}

	public void SetServePosition(TeamAI _team)
	{
		// Serve spot 1.1 above the ground, mirrored on x and z by the team's teamSign.
		SetServePosition(new Vector3(_team.teamSign * 8.1f, 1.1f, _team.teamSign * 3f), false);
	}

	public void SetServePosition(Vector3 _vPos, bool _setTrail)
	{
		stopPhysics = true;
		ignoreBall = false;
		validBall = true;
		lastBlocked = false;
		lastHitter = null;
		position = _vPos;
		transform.position = position;

		if(_setTrail)
		{
			TrailAdd();
		}
	}

	/// <summary>
	/// Only the simulated position moves; the transform follows at the next FixedUpdate.
	/// </summary>
	public void SetPositionDY(float _fY)
	{
		position = new Vector3(position.x, position.y + _fY, position.z);
	}

	public void SetIgnoreBall()
	{
		ignoreBall = true;
	}

	/// <summary>
	/// Clearing stopPhysics after this would run free physics, since validBall stays false.
	/// </summary>
	public void SetInvalidBall()
	{
		stopPhysics = true;
		validBall = false;
	}

	public bool IsInGame()
	{
		if(ignoreBall)
			return false;

		return validBall;
	}

	public bool WasBlocked()
	{
		return lastBlocked;
	}

	public void Block(PlayerAI _hitter)
	{
		lastHitter = _hitter;
		lastBlocked = true;
		// The last tick's velocity is mirrored in x, flattened and normalised. For example,
		// (5,-2,1) becomes (-0.98,0,0.196), and with a random length of 2.75 the target offset is
		// (-2.70,0,0.54), with z then clamped to ±4.
		speed = (position - positionOld)/Time.fixedDeltaTime;
		speed = new Vector3(-speed.x, speed.y, speed.z);
		speed.y = 0f;
		speed.Normalize();

		Vector3 vTarget = position + speed * Random.Range(2.5f, 3f);
		vTarget.y = 0.05f;
		vTarget.z = Mathf.Clamp(vTarget.z, -4f, 4f);

		HitTarget(_hitter, vTarget, BallHitMode.BLOCK);
	}

	private void _HitTargetBlocked(BallPhysic _b, Vector3 _v, float _fHeight)
	{
		// Plain halfway mid point; ballSpeed is used without ballSpeedMul.
		Vector3 mid = (position + _v) * 0.5f;
		mid.y = _fHeight;
				
		_b.PassPoints(position, mid, _v, ballSpeed);
	}

	private void _HitNet(BallPhysic _b, Vector3 _v, float _fHeight)
	{
		Vector3 mid;

		// For a shot across x = 0, the mid point is where the ground line from ball to target
		// crosses that plane, so the curve passes over x = 0 at _fHeight.
		if(Mathf.Sign(position.x) != Mathf.Sign(_v.x))
		{
			// Our point is on the other side of the net

			// Intersect with the net
			Vector3 start = position;
			start.y = 0f;
			Vector3 dir = _v;
			dir.y = 0f;
			dir -= start;
			dir.Normalize();
			Ray ray = new Ray(start, dir);
			float fT = 0f;
			Plane PlaneNet = new Plane(Vector3.right, Vector3.zero);
			// fT receives the distance along the flattened ray to the x = 0 plane.
			PlaneNet.Raycast(ray, out fT);

			mid = start + dir * fT;
			mid.y = _fHeight;

			vEstimatedWall = mid;
		}
		else
		{
			// Flat ball, no need to care about the net
			mid = (position + _v) * 0.5f;
			mid.y = _fHeight;
		}

		_b.PassPoints(position, mid, _v, ballSpeed * ballSpeedMul);
	}

	private void _HitTarget(BallPhysic _b, Vector3 _v, float _fHeight)
	{
		Vector3 mid;

		if(Mathf.Sign(position.x) != Mathf.Sign(_v.x))
		{
			// Our point is on the other side of the net

			// Intersect with the net
			Vector3 start = position;
			start.y = 0f;
			Vector3 dir = _v;
			dir.y = 0f;
			dir -= start;
			dir.Normalize();
			Ray ray = new Ray(start, dir);
			float fT = 0f;

			Plane PlaneNet = new Plane(Vector3.right, Vector3.zero);
			PlaneNet.Raycast(ray, out fT);
			
			mid = start + dir * fT;
			mid.y = _fHeight;

			vEstimatedWall = mid;
		}
		else
		{
			// Check angle
			Vector3 start = position;
			start.y = 0f;
			Vector3 dir = _v;
			dir.y = 0f;
			dir -= start;
			float actualDist = dir.magnitude;
			// Same-side shots longer than 6 units get a higher mid point, raised by half the
			// excess: at 10 units a height of 2.9 becomes 4.9.
			if(actualDist >= 6f)
			{
				float dY = (actualDist - 6f) * 0.5f;
				_fHeight += dY;
			}

			mid = (position + _v) * 0.5f;
			mid.y = _fHeight;
		}

		_b.PassPoints(position, mid, _v, ballSpeed * ballSpeedMul);
	}

	public void HitTargets(PlayerAI _hitter, Vector3 _vL, Vector3 _vH, BallHitMode _hitMode)
	{
		lastHitter = _hitter;
		ballSpeedMul = 1f;

		lastBlocked = false;
		stopPhysics = false;
			
		// Both curves start from the same position with mid height 2.8; blending starts fully on
		// the H curve, and SetBlendPercentage moves it.
		_HitTarget(ballPhysicL, _vL, 2.8f);
		_HitTarget(ballPhysicH, _vH, 2.8f);

		// Estimates come from the L curve even while the ball follows H.
		vEstimatedWall = ballPhysicL.vMidPoint;
		vEstimatedGround = ballPhysicL.vHitGround;

		iNTargets = 2;
		fTargetsPerc = 1f;
		fTargetsPercFinal = 1f;

		if(_hitMode == BallHitMode.SERVE)
		{
			audio.clip = ballSoundsStrong.GetRandomSound();
			audio.Play();
		}
		else
		{
			audio.clip = ballSoundsWeak.GetRandomSound();
			audio.Play();
		}
		// The clip is also handed to AudioReplay so that the sound can be played again in replays.
		gameObject.GetComponent<AudioReplay>().SaveAudio(audio.clip);
	}

	public void HitNet(PlayerAI _hitter, Vector3 _v, BallHitMode _hitMode)
	{
		lastHitter = _hitter;

		if(_hitMode == BallHitMode.ATTACK_SUPER)
		{
			ballSpeedMul = 3f;
			// ignoreBall stays set until SetServe or SetServePosition clears it.
			ignoreBall = true;
		}
		else if(_hitMode == BallHitMode.ATTACK)
		{
			ballSpeedMul = 2f;
		}
		else
		{
			ballSpeedMul = 1f;
		}

		lastBlocked = false;
		stopPhysics = false;

		// Net shots use a mid height of 2.3 jittered by ±0.1.
		_HitNet(ballPhysicL, _v, 2.3f + Random.Range(-0.1f, 0.1f));

		vEstimatedWall = ballPhysicL.vMidPoint;
		vEstimatedGround = ballPhysicL.vHitGround;

		iNTargets = 1;

		if(_hitMode == BallHitMode.SERVE)
		{
			audio.clip = ballSoundsStrong.GetRandomSound();
			audio.Play();
		}
		else
		{
			audio.clip = ballSoundsWeak.GetRandomSound();
			audio.Play();
		}
		gameObject.GetComponent<AudioReplay>().SaveAudio(audio.clip);
	}

	public void HitTarget(PlayerAI _hitter, Vector3 _v, BallHitMode _hitMode)
	{
		lastHitter = _hitter;

		if(_hitMode == BallHitMode.ATTACK_SUPER)
		{
			ballSpeedMul = 3f;
			ignoreBall = true;
		}
		else if(_hitMode == BallHitMode.ATTACK)
		{
			ballSpeedMul = 2f;
		}
		else
		{
			ballSpeedMul = 1f;
		}

		lastBlocked = false;
		stopPhysics = false;

		// BLOCK ignores ballSpeedMul and the long-shot height boost. Other modes use a mid height
		// of 2.7 for ATTACK and 2.9 otherwise.
		if(_hitMode == BallHitMode.BLOCK)
		{
			_HitTargetBlocked(ballPhysicL, _v, 2.7f);
		}
		else
		{
			_HitTarget(ballPhysicL, _v, (_hitMode == BallHitMode.ATTACK) ? 2.7f : 2.9f);
		}

		vEstimatedWall = ballPhysicL.vMidPoint;
		vEstimatedGround = ballPhysicL.vHitGround;

		iNTargets = 1;

		if(_hitMode == BallHitMode.SERVE)
		{
			audio.clip = ballSoundsStrong.GetRandomSound();
			audio.Play();
		}
		else
		{
			audio.clip = ballSoundsWeak.GetRandomSound();
			audio.Play();
		}
		gameObject.GetComponent<AudioReplay>().SaveAudio(audio.clip);
	}
	
	public void SetSpeedToHitTargetOld(PlayerAI _hitter, float _fPitch, Vector3 _v)
	{
		// Sets a free-flight velocity without touching BallPhysic, so it drives the ball only
		// through UpdatePhysic, which runs once validBall is false.
		lastHitter = _hitter;
		lastBlocked = false;
		stopPhysics = false;

		Vector3 dir = _v - position;
		dir = new Vector3(dir.x, 0f, dir.z);

		// Atan2(x, z) is the heading from +z, matching the sin/cos split of the velocity below.
		float angle = Mathf.Atan2(dir.x, dir.z);
		float maxRange = Vector3.Magnitude(dir);

		{
			int i = 8;
			float g = 9.8f;
			// The flat-ground speed sqrt(R·g/sin 2θ) is the upper bound, because launching from
			// above the ground overshoots at that speed, while speed 0 gives -R. Eight halvings
			// narrow the bracket 256-fold, and equal signs at both ends stop the search.
			float v0 = Mathf.Sqrt(maxRange * g / Mathf.Sin(2 * _fPitch)) ;
			float y0 = position.y;
			float lo = 0f;
			float hi = v0;
			while(i > 0)
			{
				float mid = lo + (hi - lo) * 0.5f;
				float val_lo = RangeEq(lo, y0, _fPitch, maxRange);
				float val_hi = RangeEq(hi, y0, _fPitch, maxRange);
				float val_mid = RangeEq(mid, y0, _fPitch, maxRange);

				if(Mathf.Sign(val_lo) == Mathf.Sign(val_hi))
				{
					break;
				}

				if(Mathf.Sign(val_lo) == Mathf.Sign(val_mid))
				{
					lo = mid;
				}
				
				if(Mathf.Sign(val_hi) == Mathf.Sign(val_mid))
				{
					hi = mid;
				}
				
				i--;
			}

			v0 = lo + (hi - lo) * 0.5f;			
			speed = new Vector3(Mathf.Sin(angle) * Mathf.Cos(_fPitch), Mathf.Sin(_fPitch), Mathf.Cos(angle) * Mathf.Cos(_fPitch));
			speed *= v0;
		}

		DoEstimates();
	}

	protected void DoEstimates()
	{
		// ground floor crash
		float a = 0.5f * gravity.y;
		float b = speed.y;
		float c = position.y;
		float delta = b*b - 4*a*c;
		delta = Mathf.Sqrt(delta);
		float t = (-b - delta)/(2f*a);
		vEstimatedGround = new Vector3(position.x + speed.x * t, position.y + speed.y * t + 0.5f * gravity.y * t * t, position.z + speed.z * t);

		// Net Crash
		float n = (-position.x) / speed.x;
		// The net estimate is updated only when reaching x = 0 lies ahead in time.
		if(n >= 0)
		{
			vEstimatedWall = new Vector3(position.x + speed.x * n, position.y + speed.y * n + 0.5f * gravity.y * n * n, position.z + speed.z * n);
		}
	}

	public Vector3 GetWallPosition()
	{
		return vEstimatedWall;
	}

	public Vector3 GetEstimatedGround()
	{
		return vEstimatedGround;
	}

	public float GetTimeToGround()
	{
		// Remaining horizontal distance along the L curve, in step units rather than seconds.
		return ballPhysicL.stepDistance - ballPhysicL.GetStep();
	}

	public float GetTimeToGroundH()
	{
		return ballPhysicH.stepDistance - ballPhysicH.GetStep();
	}
	
	public float GetTimeToMidpoint()
	{
		return ballPhysicL.stepMidDistance - ballPhysicL.GetStep();
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawSphere(vEstimatedGround, 0.1f);
		Gizmos.DrawSphere(vEstimatedWall, 0.1f);
		if(ballPhysicL != null)
		{
			Gizmos.DrawSphere (ballPhysicL.vEnd, 0.2f);
		}

		if(ballPhysicH != null)
		{
			Gizmos.DrawSphere (ballPhysicH.vEnd, 0.2f);
		}
	}

	public void SetBlendPercentage(float _fTarget)
	{
		fTargetsPercFinal = _fTarget;
	}

	private void UpdateParabola()
	{
		// Parabola
		positionOld = position;		
		ballPhysicL.Step(ref position);

		// Multiple Targets		
		if(iNTargets == 2)
		{
			// Step overwrites p, so its zero start value is never used.
			Vector3 p = Vector3.zero;
			ballPhysicH.Step(ref p);
			fTargetsPerc = Mathf.Lerp(fTargetsPerc, fTargetsPercFinal, 0.1f);
			position = Vector3.Lerp(position, p, fTargetsPerc);
		}

		// Rotation
		Vector3 dir = (position - positionOld) / (Time.fixedDeltaTime * ballSpeed);
		float  mag = dir.magnitude;
		mag *= Time.fixedDeltaTime * 300f;
		Vector3 axis = Vector3.Cross(dir, Vector3.up);
		axis.Normalize();
		transform.Rotate(axis * -mag, Space.World);
	}

	private void UpdatePhysic()
	{
		// Normal Physic
		positionOld = position;
		Vector3 OldSpeed = speed;
		speed = speed + gravity * Time.fixedDeltaTime;
		// Averaging the old and new velocity makes each step exact for constant gravity.
		Vector3 between = (OldSpeed + speed) * 0.5f;
		position = position + between * Time.fixedDeltaTime;
		
		// Mag
		float mag = (between).magnitude;
		mag *= Time.fixedDeltaTime*2f;
		Vector3 axis = Vector3.Cross(between, Vector3.up);
		axis.Normalize();
		transform.Rotate(axis * -mag, Space.World);

		Debug.DrawLine(position, position + (axis*2f), Color.red);
	}

	private void FixedUpdate()
	{
		// The shadow moves before the pause check, so it keeps tracking the ball while the game is
		// paused.
		if(ballShadow) ballShadow.transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);

		if(ManagerGame.paused)
			return;

		if(!stopPhysics)
		{
			if(validBall)
			{
				UpdateParabola();
			}
			else
			{
				UpdatePhysic();
			}
		}

		// Written every tick, so changes made while stopped, such as SetPositionDY, still show.
		transform.position = position;
	}

	private void OnCollisionEnter(Collision collision)
	{
		if(stopPhysics)
		{
			return;
		}

		foreach(ContactPoint contact in collision.contacts) {
			if(validBall)
			{
				// Velocity is not kept in speed during the scripted curve, so it is rebuilt from
				// the last tick's displacement.
				speed = (position - positionOld) / Time.fixedDeltaTime;
			}

			Debug.DrawRay(contact.point, contact.normal, Color.white, debugRayTime);

			// rebond
			Vector3 hitRebond = speed - 2 * Vector3.Dot(speed, contact.normal) * contact.normal;
			speed = hitRebond;

			speed *= bounciness;

			Debug.DrawRay(contact.point, speed, Color.green, debugRayTime);
			Debug.DrawRay(contact.point, hitRebond, Color.yellow, debugRayTime);

			// The ball is placed 0.125 out along the contact normal.
			position = contact.point + contact.normal * 0.125f;
			transform.position = position;

			// Only the first contact while valid is reported, because validBall is cleared right
			// after.
			if(validBall)
			{
				ManagerGame.instance.NotifyBallCollision(lastHitter, position, contact.otherCollider.tag);
			}
			validBall = false;
		}

		float fSpeed = Vector3.Magnitude(speed);
		// Below 0.4 the ball freezes and loses its trail.
		if(fSpeed < 0.4f)
		{
			stopPhysics = true;
			TrailRemove();
		}

		// A new sound starts only when none is playing, so contacts in quick succession don't
		// restart it.
		if(!audio.isPlaying)
		{
			audio.clip = ballSoundsWeak.GetRandomSound();
			audio.Play();
			gameObject.GetComponent<AudioReplay>().SaveAudio(audio.clip);
		}
	}

	private void OnCollisionStay(Collision collision)
	{
		if(stopPhysics)
		{
			return;
		}

		foreach(ContactPoint contact in collision.contacts) {
			Debug.DrawRay(contact.point, contact.normal, Color.red, debugRayTime);
			// While touching, the ball keeps being pushed out from each contact, and with several
			// contacts the last one wins.
			position = contact.point + contact.normal * 0.125f;
			transform.position = position;
		}
	}
}
