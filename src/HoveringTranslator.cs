using DalteTor.Net.ExtremeMotion.Data;
using UnityEngine;

// Turns the right hand's normalised image coordinates into a screen pointer position, centred on the head
// of the starting pose and scaled by the user's distance against the distance at that pose.
public class HoveringTranslator
{
	// half of the image width/height the hand sweeps around the head to cross the whole screen
	private const float Reach = 0.25f;

	private float startProximity = 1.0f;
	private float centreX = 0.5f;
	private float centreY = 0.5f;

	public void Init(float proximity, JointCollection joints)
	{
		startProximity = proximity > 0.0f ? proximity : 1.0f;
		centreX = joints.Head.skeletonPoint.ImgCoordNormHorizontal;
		centreY = joints.Head.skeletonPoint.ImgCoordNormVertical;
	}

	public void WHCoordsToScreenWH(ref float x, ref float y, float proximity, JointCollection joints)
	{
		// a user further away than at the start looks smaller in the image: the same arm movement covers less of it
		float gain = 0.5f / Reach;
		if (proximity > 0.0f)
		{
			gain *= startProximity / proximity;
		}
		x = Screen.width * Mathf.Clamp01(0.5f + (x - centreX) * gain);
		y = Screen.height * Mathf.Clamp01(0.5f + (y - centreY) * gain);
	}
}
