using UnityEngine;

/* ///////////////////////////////////////////////////////////////////////////////

 File:      AlignToCamera.cs

 Overview:  AlignToCamera class, and its functions

			functions of AlignToCamera were made for the purpose of making plane that is
			always put as plane that watching camera by using "LookAt" command at the
			Update() function

/////////////////////////////////////////////////////////////////////////////// */

public class AlignToCamera : MonoBehaviour
{

#region Member Enums

	//place of enum for setting value
	public enum aligner
	{
		ALIGN,		//care about 2 d system
		PLANE,		//care about 3 d system
	}

#endregion
#region Member Variables
	
	//declare enum "aligner" as a variable
	public aligner mode;

#endregion
#region Member Methods
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		//get the information of main camera from unity
		if (Camera.main == null) return;
		
		//target look at
		if (mode == aligner.ALIGN)
		{
			transform.LookAt(Camera.main.transform.position);
			transform.Rotate(new Vector3(90,0,0));
		}
		
		//for placing as only at the one angle of camera which is the screen
		else
		{
			//in world position, find out where the camera is
			Vector3 vec = new Vector3();
			vec = Camera.main.transform.position;
			//Watch only the xz for without changing the position of y
			vec = new Vector3(vec.x, transform.position.y, vec.z);
			//target look at
			transform.LookAt(vec);
		}
	}
#endregion
} //Class AlignToCamera
