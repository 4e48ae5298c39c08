/*
 * Turns a neck bone each LateUpdate to face the ball around the vertical axis, clamped to limitYaw
 * degrees either side of the yaw this object had at Start.
 */
using UnityEngine;

public class NeckTracker : MonoBehaviour
{
	public GameObject neck;
	
	public float centerYaw;
	public float limitYaw;
	
	public bool rotate;
	
	protected GameObject neckLerp;
	protected GameObject neckTarget;
	protected GameObject ballTarget;
	
	/////////////////////////////////////////////////////////
	
	void Start()
	{
		neckLerp = new GameObject("lerp");
		neckLerp.transform.parent = neck.transform.parent;
		neckLerp.transform.localPosition = Vector3.zero;
		
		neckTarget = new GameObject("target");
		neckTarget.transform.parent = neck.transform.parent;
		neckTarget.transform.localPosition = Vector3.zero;
		
		ballTarget = GameObject.FindGameObjectWithTag("Ball");
		
		centerYaw = transform.eulerAngles.y;
	}
	
	void LateUpdate()
	{
		if(neck == null)
			return;
		
		if(ballTarget == null)
			return;

		if(!rotate)
			return;

		if(ManagerGame.instance != null)
			neckTarget.transform.LookAt(ManagerGame.instance.ball.transform.position);
		else
			neckTarget.transform.LookAt(ballTarget.transform.position);
		
		float lerpYaw = centerYaw;
		// The difference is wrapped through Atan2 into -180 to 180 degrees: a target yaw of 350
		// against a centre of 10 gives 340, which becomes -20.
		float yDifference = neckTarget.transform.eulerAngles.y - centerYaw;
		yDifference *= Mathf.Deg2Rad;
		float sinDifference = Mathf.Sin(yDifference);
		float cosDifference = Mathf.Cos(yDifference);
		yDifference = Mathf.Atan2(sinDifference, cosDifference);
		yDifference *= Mathf.Rad2Deg;
		
		// Inside the limit the neck takes the target yaw; otherwise it stops at the limit on the
		// same side, setting world rotation with no pitch or roll.
		if(Mathf.Abs(yDifference) < limitYaw)
			lerpYaw = neckTarget.transform.eulerAngles.y;
		else
			lerpYaw = centerYaw + Mathf.Sign(yDifference) * limitYaw;
		
		//APPLY
		neck.transform.rotation = Quaternion.Euler(new Vector3(0, lerpYaw, 0));
	}
}
