/*
 * Turns tracking off and shows the system cursor while this object exists, then turns tracking
 * back on and restores the earlier cursor visibility.
 */
using UnityEngine;

public class DisableXtr : MonoBehaviour {

	private bool savedMouse = true;
	void Start () {
	
		XtrGameInput.WantTracking = false; // disable input
		savedMouse = Screen.showCursor;
		Screen.showCursor = true;
	}
	
	// Turn backon when destroyed
	private void OnDestroy()
	{
		XtrGameInput.WantTracking = true; //renable input
		Screen.showCursor = savedMouse;
	}
}
