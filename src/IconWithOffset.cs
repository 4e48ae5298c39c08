/*
 * Centers a 256x256 GUI texture on screen, treating its existing pixel inset as an offset, tinted
 * white.
 */
using UnityEngine;

public class IconWithOffset : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		float x = guiTexture.pixelInset.x + Screen.width/2 - 128;
		float y = guiTexture.pixelInset.y + Screen.height/2 - 128;
		
		guiTexture.pixelInset = new Rect(x, y, 256, 256);
		guiTexture.color = Color.white;
	}
}
