/*
 * Draws an on-screen debug panel with buttons stacked 50 pixels apart. The buttons toggle scene
 * objects, the game GUI, the four AI players and the pause state. An invisible 64-pixel square
 * button in the top-right corner opens and closes the panel. Each object toggle passes its current
 * flag to SetActive and then flips it. The flags start false, so the first press deactivates the
 * object and the next press reactivates it.
 */
using System.Xml.Xsl;

using UnityEngine;

public class DebugDisableMe : MonoBehaviour
{
	public GameObject 	disableScene;
	public GameObject 	disableBackground;
	public GameObject 	disableNet;
	public GameObject 	disableTree;
	
	private bool bDisableScene;
	private bool bDisableBackground;
	private bool bDisableNet;
	private bool bDisableTree;
	private bool bShowPlayer;
	private bool bShowGui;
	
	void	Start()
	{
		bDisableScene		=	false;
		bDisableBackground	=	false;
		bDisableNet			=	false;
		bDisableTree		=	false;
		bShowPlayer			=	false;
		bShowGui			=	false;
	}
	
	void	Update()
	{
	}
	
	void	OnGUI()
	{
	    // The label style and empty text keep this toggle button invisible.
	    if (GUI.Button(new Rect(Screen.width - 64, 0, 64, 64), "",GUI.skin.label))
	    {
	        bShowGui = !bShowGui;
	    }
	    
	    if (!bShowGui)  return;
	    
	    float yy = 0.0f;
	    
		// Buttons for unassigned objects are skipped, but their slot stays empty because yy
		// advances anyway.
		if(disableScene && GUI.Button(new Rect(0, yy, 300, 40), "Scene")) 
		{
			disableScene.SetActive(bDisableScene);
			bDisableScene = !bDisableScene;	
		}
		
		yy += 50.0f;
		
		if(disableBackground && GUI.Button(new Rect(0, yy, 300, 40), "Background")) 
		{
			disableBackground.SetActive(bDisableBackground);
			bDisableBackground = !bDisableBackground;	
		}
		
		yy += 50.0f;
		
		if(disableNet && GUI.Button(new Rect(0, yy, 300, 40), "Net"))
		{
			disableNet.SetActive(bDisableNet);
			bDisableNet = !bDisableNet;
		}
		
		yy += 50.0f;
		
		if(disableTree && GUI.Button(new Rect(0, yy, 300, 40), "Tree"))
		{
			disableTree.SetActive(bDisableTree);
			bDisableTree = !bDisableTree;
		}
		
		yy += 50.0f;
		
		if(GUI.Button(new Rect(0, yy, 300, 40), "GUI"))
		{
            ManagerGame.instance.debugDisableGui = !ManagerGame.instance.debugDisableGui;
		}
		
		yy += 50.0f;
		
		if(GUI.Button(new Rect(0, yy, 300, 40), "Player")) 
		{
            // Uses the same flag scheme: the first press calls Show(false) on players 0 to 3, and
            // the second calls Show(true).
            ManagerGame.instance.managerAI.players[0].Show(bShowPlayer);
            ManagerGame.instance.managerAI.players[1].Show(bShowPlayer);
            ManagerGame.instance.managerAI.players[2].Show(bShowPlayer);
            ManagerGame.instance.managerAI.players[3].Show(bShowPlayer);
			bShowPlayer = !bShowPlayer;	
		}
		
		yy += 50.0f;
		
	    if (GUI.Button(new Rect(0, yy, 300, 40), "Pause"))
	    {
	        // Switches between frozen time and normal speed; any nonzero scale counts as running
	        // and goes to 0.
	        if (Time.timeScale == 0)
	            Time.timeScale = 1;
            else
	            Time.timeScale = 0;
	    }
	    
		yy += 50.0f;
	}
}
