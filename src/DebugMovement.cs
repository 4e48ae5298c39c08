/*
 * Test driver that moves the object tagged Ball with the Horizontal and Vertical input axes. This
 * character plays the walk clip for the direction of the ball. The ball's position in local space
 * gives an angle from local forward. That angle is snapped to the nearest of eight 45-degree
 * directions, each tied to one clip. With moveMe set, the character also walks toward the ball at
 * one unit per second.
 */
using System.Xml.Xsl;

using UnityEngine;

public class DebugMovement : MonoBehaviour
{
	protected Animation animatedObject;
	
	public AnimationClip	animationForward;
	public AnimationClip	animationForwardRight;
	public AnimationClip	animationRight;
	public AnimationClip	animationBackwardRight;
	public AnimationClip	animationBackward;
	public AnimationClip	animationBackwardLeft;
	public AnimationClip	animationLeft;
	public AnimationClip	animationForwardLeft;
	
	public  bool            moveMe;
    public  string          runToAnim;
	
	void	Start()
	{
	    animatedObject = GetComponentInChildren<Animation>();
	    
	    if (animatedObject!=null)
	    {
            animatedObject.animation.CrossFade(animationForward.name);
        }
	}
	
	/// <summary>
	/// Returns the signed difference between two angles in radians, wrapped into -PI..PI; e.g. from
	/// 7PI/4 to 0 gives PI/4.
	/// </summary>
	float	angleDiff(float from, float to)
	{
		float diff= to - from;
		while (diff < -Mathf.PI) diff = diff + (Mathf.PI*2);
		while (diff > Mathf.PI) diff = diff - (Mathf.PI*2);
		return diff;
	}
	
	void	Update()
	{
	    // Gameplay debug
	    GameObject	ball    =   GameObject.FindGameObjectWithTag("Ball");
	    
	    // The ball's height is forced to 0 every frame.
	    ball.transform.position = new Vector3(ball.transform.position.x + Input.GetAxis("Horizontal"),
	        0, ball.transform.position.z + Input.GetAxis("Vertical"));
	    
	    Vector3  localSpacePos   =   this.transform.InverseTransformPoint(ball.transform.position);

		// Atan2(x, z) is 0 straight ahead and grows toward local +x, so PI/2 is right and -PI/2 is
		// left.
		float angle =  Mathf.Atan2(localSpacePos.x, localSpacePos.z);
		
		float minAngleDiff = 0.0f;
		int minAngleIndex = 0;
		
		int	ii	=	0;
		
		// Match the direction to the ball with 8 walk directions
		const float angleTo8WayRotationsStep = Mathf.PI * 0.25f; // 45 degrees
		float rotAngle = 0.0f;
		// Index ii stands for ii times 45 degrees. For example, a ball at local (-1, 0, 0) has
		// angle -PI/2, which wraps to 0 apart from 3PI/2, so index 6 (left) wins. On a tie the
		// lower index is kept.
		for (ii=0; ii<8; ii++)
		{
			if (ii == 0)
				{
					minAngleDiff = Mathf.Abs(angleDiff(rotAngle, angle));
					minAngleIndex = 0;
				}
			else
			{
				float  angleDifference = Mathf.Abs(angleDiff(rotAngle, angle));
				if (angleDifference < minAngleDiff) {
					minAngleIndex = ii;
					minAngleDiff = angleDifference;
				}
			}
			rotAngle += angleTo8WayRotationsStep;
		}
		
		if (minAngleIndex == 0)  runToAnim = animationForward.name;
		if (minAngleIndex == 1)  runToAnim = animationForwardRight.name;
		if (minAngleIndex == 2)  runToAnim = animationRight.name;
		if (minAngleIndex == 3)  runToAnim = animationBackwardRight.name;
		if (minAngleIndex == 4)  runToAnim = animationBackward.name;
		if (minAngleIndex == 5)  runToAnim = animationBackwardLeft.name;
		if (minAngleIndex == 6)  runToAnim = animationLeft.name;
		if (minAngleIndex == 7)  runToAnim = animationForwardLeft.name;
		
        if (animatedObject!=null)
            animatedObject.animation.CrossFade(runToAnim);
        
        if (moveMe)
		    transform.position  =  Vector3.MoveTowards(this.transform.position, ball.transform.position, 1 * Time.deltaTime);
	}
}
