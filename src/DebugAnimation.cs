/*
 * Freezes an animation on one pose for inspection. Each frame it makes sure the named clip is
 * playing, sets its speed to zero and pins its time to animTime. An on-screen slider that spans
 * the clip's length drives animTime. If trackerObject is set, it is held at position.
 */
using System.Xml.Xsl;

using UnityEngine;

using DalteTor.Net;
using DalteTor.Net.ExtremeMotion; 

public class DebugAnimation : MonoBehaviour
{
	public GameObject	targetObject;
	public GameObject	trackerObject;
	
	public  string		animationName;
	
	public  Vector3		position;
	
	protected float		animTime	= 0.0f;
	
	protected Animation anim;
	
	void	Start()
	{
		animTime = 0.0f;
		anim = targetObject.GetComponent<Animation>();
	}
	
	void    ChangeAnimation()
	{
	}
	
	void	Update()
	{
        if(targetObject == null) { return; }
        
        if (!anim.IsPlaying(animationName))
        {
            anim.Play();
            anim.CrossFade(animationName);
        }
        
        // With speed at zero the clip cannot advance on its own, so only the slider chooses the
        // frame.
        anim[animationName].speed = 0;
        
        anim[animationName].time = animTime;
        
        if (trackerObject != null)
        {
            trackerObject.transform.position = position;
        }
	}
	
	void	OnGUI()
	{
	    if(targetObject == null) { return; }
	    
	    GUILayout.Label("Anim : " + animationName + " " + anim.animation[animationName].length);
	    GUILayout.Label("Anim Time : " + animTime);
	    animTime    =   GUILayout.HorizontalSlider(animTime, 0.0f, anim[animationName].length);
	}
}
