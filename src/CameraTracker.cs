/*
 * Points a camera at a tracked object, found by the Ball tag if none is set, easing rotation and
 * field of view each frame and narrowing the view as the object moves away. Update either follows
 * the ball, when tracking is on and the ball is in play or replay mode is not stopped, or orbits
 * the parent around the world origin while looking at it. Local position drifts toward
 * targetPosition once servePositionLock is cleared.
 */
using UnityEngine;

public class CameraTracker : MonoBehaviour
{

#region Variables

	public Vector3 targetPosition;
	public float smoothness;
	public float fovMin;
	public float fovMax;
	
	public GameObject trackingObject;
	
	public float orbitingDelta;

	protected Ball ballObject;
	protected Quaternion rotationTarget = new Quaternion();
	protected float targetFov;
	
	public bool orbiting;
	public bool tracking;
	public bool servePositionLock;

#endregion

#region Methods

	// Use this for initialization
	void Start () {
		
		if(trackingObject == null)
			trackingObject = GameObject.FindGameObjectWithTag("Ball");
		
		targetPosition = transform.localPosition;
		ballObject = trackingObject.GetComponent<Ball>();

		orbiting = false;
		tracking = false;
		servePositionLock = true;
	}
	
	/// <summary>
	/// Smootherstep easing: returns b plus c scaled by 6t^5 - 15t^4 + 10t^3, which runs from 0 at
	/// t=0 to 1 at t=1 with flat ends. At a ball distance of 15, t is 0.5, the curve gives 0.5, and
	/// the FOV lands midway between fovMax and fovMin.
	/// </summary>
	private float Tween(float t, float b, float c)
	{
		float t2 = t*t;
		float t3 = t2*t;
		return b + c * (6 * t3*t2 + -15 * t2*t2 + 10 * t3);
	}
	
	public void SetTargetPosition(Vector3 _v)
	{
		targetPosition = _v;
	}

	public void ForceLook()
	{
		if(trackingObject == null)
			return;
		
		Vector3 direction = trackingObject.transform.position - transform.position;
		float distToBall = direction.magnitude;
		direction.Normalize();
		rotationTarget.SetLookRotation(direction, Vector3.up);
		
		Quaternion rotation = transform.rotation;
		rotation = rotationTarget;
		
		if(distToBall < 10)
			targetFov = fovMax;
		else if(distToBall < 20)
			targetFov = Tween((distToBall - 10) / 10, fovMax, (fovMin - fovMax));
		else
			targetFov = fovMin;

		gameObject.camera.fieldOfView = targetFov;
		transform.rotation = rotation;
	}
	
	void _UpdateCamera()
	{
		// Smoothing factor for Slerp and Lerp, clamped so a long frame or large smoothness moves
		// at most fully onto the target; smoothness 0 skips easing entirely.
		float t = (Time.deltaTime * smoothness);
		t = Mathf.Clamp01(t);
		
		Vector3 direction = trackingObject.transform.position - transform.position;
		float distToBall = direction.magnitude;
		direction.Normalize();
		rotationTarget.SetLookRotation(direction, Vector3.up);
		
		Quaternion rotation = transform.rotation;
		if(smoothness == 0)
			rotation = rotationTarget;
		else
			rotation = Quaternion.Slerp(rotation, rotationTarget, t);
		
		
		// Under 10 units the widest fovMax is used, from 20 on fovMin, with the eased curve
		// between.
		if(distToBall < 10)
			targetFov = fovMax;
		else if(distToBall < 20)
			targetFov = Tween((distToBall - 10) / 10, fovMax, (fovMin - fovMax));
		else
			targetFov = fovMin;
		
		if(smoothness == 0)
			gameObject.camera.fieldOfView = targetFov;
		else
			gameObject.camera.fieldOfView = Mathf.Lerp(gameObject.camera.fieldOfView, targetFov, t);
		
		transform.rotation = rotation;
	}
	
	public void UpdateCamera()
	{
		_UpdateCamera();
	}
	
	// Update is called once per frame
	void Update()
	{
		if(trackingObject == null)
			return;

		if(ManagerGame.paused)
			return;
		
		if(orbiting == false)
		{
			if(servePositionLock == false)
				gameObject.transform.localPosition = Vector3.Lerp (gameObject.transform.localPosition, targetPosition, (Time.deltaTime * 0.8f));
			
			//Dont track the ball if:
			// ---- not launched yet
			if(EZReplayManager.getCurrentMode() == EZReplayManager.MODE_STOPPED && !ballObject.IsInGame())
				return;

			if(tracking)
				_UpdateCamera();
		}
		else //orbiting
		{
			//rotate
			transform.parent.Rotate(Vector3.up * Time.deltaTime * orbitingDelta, Space.Self);
			
			//Look at the center of the view
			float t = (Time.deltaTime * smoothness);
			t = Mathf.Clamp01(t);
			// While orbiting the camera aims at the world origin rather than the ball.
			Vector3 direction = Vector3.zero - transform.position;
			direction.Normalize();
			rotationTarget.SetLookRotation(direction, Vector3.up);
			Quaternion rotation = transform.rotation;
			
			if(smoothness == 0)
				rotation = rotationTarget;
			else
				rotation = Quaternion.Slerp(rotation, rotationTarget, t);
			
			transform.rotation = rotation;
		}
	}
#endregion
} //Class CameraTracker
