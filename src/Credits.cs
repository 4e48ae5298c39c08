/*
 * Scrolls a fixed list of credit lines upward inside a clipped GUI area while shown, then hands
 * control to a menu page. Open makes it visible and resets the scroll offset. OnGUI stacks the
 * lines one step apart from that offset and advances the offset only on Repaint events while input
 * is not paused. Once the whole list has passed the top, it asks a ManagerMenu found in the scene
 * to show the exit page, or restarts the scroll if there is none.
 */
using UnityEngine;

public class Credits : MonoBehaviour
{
    private const float RefDimX = 1280.0f;
    private const float RefDimY = 960.0f;

    private GUIStyle style;
    public Font font;
    public int fontSize = 20;
    public Color textColor = Color.white;

    public Menu.MenuPageId exitPage = Menu.MenuPageId.MAIN;
    
    public float startY;
    public float clippingY = 0.8f;
    public float stepY = 50.0f;
    public float scrollSpeed = 30.0f;
    private float curY;
	
	private bool Visible;

    public string[] text = new string[]
    {
        "DEAD MOTION prologue",
        "",
        "a Sample Studio and Leap Motion Co-Production",
        "",
        "Game Design and Production: Pat Rowan",
        "",
        "Programmers:",
        "Sam Keller and Jordan Price",
        "",
        "Artists:",
        "Chris Dalton",
        "Pat Rowan",
        "Robin Hale",
        "Taylor Brooks",
        "Morgan Ellis",
        "Casey Grant",
        "Jamie Lowe",
        "Drew Carter",
        "Riley Moss",
        "",
        "Animation:",
        "Quinn Avery",
        "",
        "Level Design:",
        "Pat Rowan",
        "",
        "Music and FX:",
        "Pat Rowan",
        "",
    };

    private float fx = 1.0f;
    private float fy = 1.0f;

    void Awake()
    {
        style = new GUIStyle();
        style.font = font;
        // The font scales with screen height against the 960-pixel reference, so a size of 20 on a
        // 1440-pixel-high screen becomes 30.
        style.fontSize = Mathf.RoundToInt(fontSize * Screen.height / RefDimY);
        style.normal.textColor = textColor;
        style.alignment = TextAnchor.UpperCenter;
		
		Visible = false;
		
		// The group drawn in OnGUI is Screen.height * clippingY tall, so this offset puts the
		// first line just below its visible bottom edge.
		curY = Screen.height * clippingY;
    }

	public void Open(){
		
		Visible = true;
		
		curY = Screen.height * clippingY;
	}
	
	public void Close(){
		
		Visible = false;
	}
	
    void OnGUI()
    {			
		if ( Visible ) {	
				
			fx = Screen.width / RefDimX;
			fy = Screen.height / RefDimY;
	
			GUI.depth = GuiLayerManager.MENU_MIDDLE;
	
			// The group clips the labels and makes curY relative to its top, which sits at startY
			// as a fraction of screen height.
			GUI.BeginGroup(new Rect(0, Screen.height * startY, Screen.width, Screen.height * clippingY));
			
			float y = curY;
	        float h = stepY * fy;
			for (int i = 0; i < text.Length; ++i) {
	            
	            GUI.Label(new Rect(0 * fx, y, Screen.width, h), text[i], style);
	            
	            y += stepY * fy;
	        }
			
	        // OnGUI runs for several event types per frame, so advancing only on Repaint moves the
	        // text once per frame.
	        if (!InputManager.IsPaused() && Event.current.type == EventType.Repaint) {
	            curY -= Time.deltaTime * scrollSpeed * fy;
	            // The list is text.Length * h tall. With 30 lines, a step of 50 and fy of 1, it
	            // ends once curY drops below -1500.
	            if (curY < -( text.Length * h )) {
					
	                ManagerMenu m = (ManagerMenu)FindObjectOfType(typeof(ManagerMenu));
	                if (m != null) {
						
						// With NONE, no page is requested and the offset keeps decreasing, so
						// nothing more is drawn.
						if (exitPage != Menu.MenuPageId.NONE) {
							
							m.SetNextPage(exitPage);
						}
	                }
					else {
						
						curY = Screen.height * clippingY;
					}
	            }
	        }
	
	        GUI.EndGroup();
		}
    }
}
