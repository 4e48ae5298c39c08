using UnityEngine;

/**
 * A simulated mouse pointer for our re-written menu.
 */
public class DummyMenuCursor : MonoBehaviour {

	/* Our reference resolution to which to measure the cursor size
	 * and position.
	 */
	private const float RefDimX = 1280f;
	private const float RefDimY = 1024f;
	
	/* Information on the current simulated arrow cursor:
	 * PointerSize: 	Pixel size of the arrow cursor.
	 * PointerAnimation:Graphics of the timer.
	 * HotSpot:      	Offset: Arrow coordinate of its target point/spot 
	 * 					inside the arrow graphics.
	 */
    public Vector2 PointerSize;
    public Texture2D[] PointerAnimation;
    public Vector2 HotSpot;

	public float steadyTolerance = 4;
	public float steadyDelay = 1; // time we have to be steady to start the clock
	public float clickDelay = 2; // time to move the cursor still to initiate a click
	
	/* Where we paint. The position is measured from the upper left
	 * corner and refers to a screen with the dimensions Dim.
	 */
	private Rect arrowArea;
    private Vector2 Pos;


	// In our scene?
	private bool ActiveInScene = true;

	// Is the arrow active or hidden?
    private bool IsActive = true;
	/// <summary>
	/// Scale factors from the 1280x1024 reference to the current screen, recomputed on every paint.
	/// </summary>
	private float fx = 1, fy = 1;
	private bool prevActive = true;

	// Is the arrow currently targeting an object?
    private bool IsMouseOver = false;
    private float click;
    private float timeSteady;
    private float oldX;
    private float oldY;

//---------------------------------------------------
// Setup and tear down:
//---------------------------------------------------
    private void Awake() {
		IsActive = true;
	}

	// Use this for initialization
	void Start () {
		Screen.showCursor = false; // hide original mouse
	
		// Where to paint the arrow pointer:
		arrowArea = new Rect(0, 0, PointerSize.x, PointerSize.y);
		ResetPos(); // Reset the move clock and counter
	}
	
	private void OnDestroy() {
		Screen.showCursor = true; // restore original mouse
		IsActive = false;
	}
	
	// Flag if the arrow currently targets something
    public void SetMouseOver(bool mode) {
        IsMouseOver = mode;
    }

	// Reset the move clock and counter:
    private void ResetPos() {
        IsMouseOver = false;
        click = 0; // Counts steadyness
        timeSteady = 0; // Counts time that the mouse hasn't moved
        // -100 lies far from any on-screen position, so the next paint sees movement and restarts
        // the clock from there.
        oldX = -100; // to reinit clock (cursor is off screen anyway)
        oldY = -100;
    }
    
    // Hide or Activate the arrow pointer:
    private bool Active{
        get { 
			return IsActive;
		} set {
            IsActive = value;
            if (! IsActive) {
				ResetPos(); // If we just hide it, start over later
			}
		}
	}
	
	// Position the arrow pointer:
    public void SetPos( Vector2 p) {
        Pos = p;
    }
    
    public bool Clicked {
		get { 
			return (click >= 1); 
		}
	}

	/**
	 * Paints the arrow cursor.
	 */
	void OnGUI() {
		
		if (DaltetorGeneratorStateManager.CheckIfMouseNeeded) {
			DaltetorGeneratorStateManager.CheckIfMouseNeeded = false;

			ActiveInScene = true;
			ResetPos();
		}
		
		// Stop right here if we are in the wrong menu:
		if (! ActiveInScene) {
			click = 0;
			return;
		}
		
		// Mouse or Click is Off
		if (XtrGameInput.IsActive() != prevActive) {
			Active = XtrGameInput.IsActive();
			prevActive = XtrGameInput.IsActive();
		}
		if (! Active) {
			click = 0;
			return;
		}
			
		// Position the cursor:
		fx = Screen.width / RefDimX;
		fy = Screen.height / RefDimY;
		// Scaled so the hotspot lands on Pos: on a 1920x1080 screen, fx is 1.5 and fy is about
		// 1.05.
		arrowArea.x = Pos.x - HotSpot.x * fx;
		arrowArea.y = Pos.y - HotSpot.y * fy;
		arrowArea.width = PointerSize.x * fx;
		arrowArea.height = PointerSize.y * fy;
		
		// Is the mouse cursor rather steady and players want to click?
		timeSteady += Time.deltaTime;
		if (timeSteady > steadyDelay + clickDelay) {
			// Capped so click can reach exactly 1 but no extra steady time builds up beyond it.
			timeSteady = steadyDelay + clickDelay; // keep constant
		}
		if ( (Mathf.Abs(oldX - Pos.x) > steadyTolerance) ||
			 (Mathf.Abs(oldY - Pos.y) > steadyTolerance) ) {
				// Set clock back to 0s:
				oldX = Pos.x;
				oldY = Pos.y;
				timeSteady = 0;
		}
		
		// With steadyDelay 1 and clickDelay 2, two seconds steady gives (2-1)/2 = 0.5; below
		// steadyDelay the value is negative and clamps to 0.
		click = (timeSteady - steadyDelay) / clickDelay;
		click = Mathf.Clamp01(click); // clamp at 100%
		
		int curClick = 0; // Default animation, no wait-icon, cursor steady
		
		if (IsMouseOver && Pos.x >= 0) {
		// Time to paint:
			
			// Map click to 0-8; we have 9 frames
			if (click > 0) {
				// A click of 0.5 gives frame ceil(4) = 4 and a click of 1 gives frame 8, so
				// PointerAnimation needs nine textures.
				curClick = Mathf.CeilToInt(8f*click);
			}
					
			// Init 'Clock' - the wait-for-action-animation sequence!
			GUI.depth = 0; // Will _always_ paint on top
			GUI.DrawTexture (arrowArea, PointerAnimation[curClick]);
		}
	}
}
