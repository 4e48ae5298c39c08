/*
 * Fits a vertical parabola through a start, mid and end point, then steps a position along it at a
 * set speed. PassPoints turns each point into (horizontal distance from start, height) and solves
 * y = fA·x² + fB·x + fC. It also finds where the curve meets height zero and pre-runs the stepping
 * to count the seconds until then. Step then advances the horizontal parameter each tick and
 * returns the 3D point. PassPoints must run before Step, and it resets step and fhitTime.
 */
using UnityEngine;

public class BallPhysic {

	private float fA = 0f;
	private float fB = 0f;
	private float fC = 0f;

	private Vector3 vS = Vector3.zero;
	private Vector3 vE = Vector3.zero;
	private Vector3 vDir = Vector3.zero;

	/// <summary>
	/// Horizontal distances from the start to the mid and end points, compared against step by
	/// Ball's remaining-time getters.
	/// </summary>
	public	float stepMidDistance;
	public	float stepDistance;

	public Vector3	vHitGround;
	public Vector3	vMidPoint;
	public Vector3	vEnd;

	/// <summary>
	/// fhitGroundTime is the precomputed number of seconds to reach the ground; fhitTime is the
	/// seconds stepped so far.
	/// </summary>
	public float	fhitGroundTime;
	public float	fhitTime;

	protected float step = 0f;
	protected float speed = 1f;

	public float GetStep()
	{
		return step;
	}

	public void PassPoints(Vector3 vA, Vector3 vB, Vector3 vC, float _speed)
	{
		speed = _speed;

		vMidPoint = vB;
		vEnd		 = vC;

		vS = vA;
		vE = vC;
		vS.y = 0f;
		vE.y = 0f;
		vDir = vE - vS;
		vDir.Normalize();
		// The start becomes x = 0, so its matrix row is (0,0,1) and fC comes out as the start
		// height.
		vA.x = 0f;
		
		Vector3 temp = vB;
		temp.y = 0f;
		vB.x = Vector3.Distance(vS, temp);
		temp = vC;
		temp.y = 0f;
		vC.x = Vector3.Distance(vS, temp);
		
		step = 0f;
		
		stepMidDistance = vB.x;
		stepDistance = vC.x;
		
		float[,] matM = new float[3,3];
		float[,] matI = new float[3,3];
		
		matM[0, 0] = vA.x * vA.x;
		matM[0, 1] = vA.x;
		matM[0, 2] = 1;
		matM[1, 0] = vB.x * vB.x;
		matM[1, 1] = vB.x;
		matM[1, 2] = 1;
		matM[2, 0] = vC.x * vC.x;
		matM[2, 1] = vC.x;
		matM[2, 2] = 1;
		
		float determinant =     matM[0, 0]*(matM[2, 2]*matM[1, 1]-matM[2, 1]*matM[1, 2])
								-matM[1, 0]*(matM[2, 2]*matM[0, 1]-matM[2, 1]*matM[0, 2])
								+matM[2, 0]*(matM[1, 2]*matM[0, 1]-matM[1, 1]*matM[0, 2]);
		
		// Cofactor inverse of the 3x3 matrix; the three horizontal distances must differ, or the
		// determinant is zero.
		matI[0, 0] = (matM[2, 2]*matM[1, 1]-matM[2, 1]*matM[1, 2])/determinant;
		matI[0, 1] = -(matM[2, 2]*matM[0, 1]-matM[2, 1]*matM[0, 2])/determinant;
		matI[0, 2] = (matM[1, 2]*matM[0, 1]-matM[1, 1]*matM[0, 2])/determinant;
		
		matI[1, 0] = -(matM[2, 2]*matM[1, 0]-matM[2, 0]*matM[1, 2])/determinant; 
		matI[1, 1] = (matM[2, 2]*matM[0, 0]-matM[2, 0]*matM[0, 2])/determinant; 
		matI[1, 2] = -(matM[1, 2]*matM[0, 0]-matM[1, 0]*matM[0, 2])/determinant;
		
		matI[2, 0] = (matM[2, 1]*matM[1, 0]-matM[2, 0]*matM[1, 1])/determinant;
		matI[2, 1] = -(matM[2, 1]*matM[0, 0]-matM[2, 0]*matM[0, 1])/determinant;
		matI[2, 2] = (matM[1, 1]*matM[0, 0]-matM[1, 0]*matM[0, 1])/determinant;
		
		fA = matI[0, 0]*vA.y + matI[0, 1]*vB.y + matI[0, 2]*vC.y;
		fB = matI[1, 0]*vA.y + matI[1, 1]*vB.y + matI[1, 2]*vC.y;
		fC = matI[2, 0]*vA.y + matI[2, 1]*vB.y + matI[2, 2]*vC.y;
		
		float fXG = 0f;

		float tmpDelta = fB*fB - 4*fA*fC;
		
		if(tmpDelta >= 0)
		{
			float tmpA = (-fB + Mathf.Sqrt(tmpDelta))/(2*fA);
			float tmpB = (-fB - Mathf.Sqrt(tmpDelta))/(2*fA);
			
			// Takes the smaller ground root unless it is negative. Without real roots, fXG stays 0
			// and vHitGround is the start point.
			if(tmpB < tmpA)
			{
				fXG = tmpB;
				
				if(fXG < 0f)
				{
					fXG = tmpA;
				}
			}
			else
			{
				fXG = tmpA;
				
				if(fXG < 0f)
				{
					fXG = tmpB;
				}
			}
		}

		// ground hit
		vHitGround = vS + vDir * fXG;

		float t = 0f;
		fhitTime = 0f;
		fhitGroundTime = 0f;
		
		// Repeats Step's advance rule without moving anything, adding one fixed tick per pass
		// until the height falls below zero.
		while(true)
		{
			float x1 = t;
			float x2 = t + 0.05f;
			float y1 = fA*x1*x1 + fB*x1 + fC;
			float y2 = fA*x2*x2 + fB*x2 + fC;
			float angle = Mathf.Atan2(y2-y1,x2-x1);
			t += Mathf.Cos(angle)*speed*Time.fixedDeltaTime;
			if(y1 < 0f) break;
			fhitGroundTime += Time.fixedDeltaTime;
		}
	}

	public void Step(ref Vector3 _v)
	{
		float x1 = step;
		float x2 = step + 0.05f;
		float y1 = fA*x1*x1 + fB*x1 + fC;
		float y2 = fA*x2*x2 + fB*x2 + fC;
		float angle = Mathf.Atan2(y2-y1,x2-x1);
		// Advancing by cos(slope)·speed·dt keeps the distance along the curve near speed·dt; on a
		// 45° stretch x grows by 0.707·speed·dt.
		step += Mathf.Cos(angle)*speed*Time.fixedDeltaTime;
		
		// The returned point is at the parameter from before this tick's advance.
		_v = vS + vDir * x1;
		_v.y = y1;

		fhitTime += Time.fixedDeltaTime;
	}
}
