/*
 * Preview tool that builds one player model for a chosen tournament squad and squad member, skins
 * it, and lets the user turn it. OnGUI lists the squads and four member slots as buttons. Picking
 * one sets squadIdTeam or squadMember and calls CreatePlayer. CreatePlayer destroys the previous
 * model, keeps its rotation and builds a new one through PlayerCustomize. That instantiates the
 * mesh prefab, activates one named child, loads the team's skin from Resources and puts it on the
 * body material, then applies the squad's configure string.
 */
using UnityEngine;

public class DebugPlayers : MonoBehaviour
{
    public  GameObject  playerMeshes;
    public  GameObject  playerMeshesMobile;
    
    public  int         squadIdTeam;
    public  int         squadMember;
    public  float       rotateSpeed     = 15.0f;
    public  float       selfRotate      = 0.0f;
    
    protected   GameObject playerShow;
    
    /// <summary>
    /// Builds the Resources path of a skin. iTeam is zero-padded to two digits, and iIdx 0 picks A
    /// while any other value picks B. For example, team 3, index 1, male gives
    /// Textures/SquadMob/Male/Squad03_M_B.
    /// </summary>
    protected string    GetSkinName(int iTeam, int iIdx, bool _male)
    {
        return string.Format("Textures/SquadMob/{0}/Squad{1:00}_{2}_{3}",
            _male ? "Male" : "Female", iTeam,
            _male ? "M" : "F", iIdx == 0 ? "A" : "B");
    }
    
    /// <summary>
    /// Every preview is built through the mobile mesh set.
    /// </summary>
    protected   void    PlayerCustomize(int i, string _type, string _szParams, bool _male)
    {
        PlayerCustomizeMobile(i, _type, _szParams, _male);
    }

    protected   void    PlayerCustomizeMobile(int i, string _type, string _szParams, bool _male)
    {
        GameObject meshes = (GameObject)Instantiate(playerMeshesMobile);
        
        meshes.transform.localPosition = Vector3.zero;
        meshes.transform.localRotation = Quaternion.identity;        

        // The prefab needs at least twelve children; all are hidden so only the one found below
        // shows.
        meshes.transform.GetChild(0).gameObject.SetActive(false);
        meshes.transform.GetChild(1).gameObject.SetActive(false);
        meshes.transform.GetChild(2).gameObject.SetActive(false);
        meshes.transform.GetChild(3).gameObject.SetActive(false);
        meshes.transform.GetChild(4).gameObject.SetActive(false);
        meshes.transform.GetChild(5).gameObject.SetActive(false);
        meshes.transform.GetChild(6).gameObject.SetActive(false);
        meshes.transform.GetChild(7).gameObject.SetActive(false);
        meshes.transform.GetChild(8).gameObject.SetActive(false);
        meshes.transform.GetChild(9).gameObject.SetActive(false);
        meshes.transform.GetChild(10).gameObject.SetActive(false);
        meshes.transform.GetChild(11).gameObject.SetActive(false);
        
        // i is squadMember % 2, so members 0 and 2 get the A model and members 1 and 3 the B
        // model.
        int playerModel = (i % 2);
        
        if (playerModel == 0)   _type += "_Low_A";
        if (playerModel == 1)   _type += "_Low_B";
        
        // The suffixed name must match a child of the prefab, e.g. a name ending in _Low_B when i
        // is 1.
        meshes.transform.FindChild(_type).gameObject.SetActive(true);
        
        int iTeam = (squadIdTeam + 1);
        
        string  skinName = GetSkinName(iTeam, playerModel, _male);
      
        // If the chosen skin does not load, the index-0 (A) skin is tried; if that is also
        // missing, skin stays null.
        Texture	skin = (Texture)Resources.Load(skinName);
		if (skin == null) {
            skinName = GetSkinName(iTeam, 0, _male);
			skin = (Texture)Resources.Load(skinName);
        }
        
        Debug.Log(_type+"-"+_szParams+" "+skinName);
        
        PlayerCustomize pc  =   meshes.GetComponentInChildren<PlayerCustomize>();
        
        if (pc != null)
        {
            int mm = 0;
            
            // Matching by name prefix also catches a copy whose name extends the original. Each
            // match gets the skin and becomes the new m_BodyMaterial.
            for (mm = 0; mm < pc.m_Body.renderer.materials.Length; mm++)
            {
	            if (pc.m_BodyMaterial != null && 
	                pc.m_Body.renderer.materials[mm].name.StartsWith(pc.m_BodyMaterial.name))
                {
                    pc.m_Body.renderer.materials[mm].SetTexture("_MainTex", skin);
                    pc.m_BodyMaterial = pc.m_Body.renderer.materials[mm];
                }
	        }    
	        
	        // With no body material configured, the first material slot takes the skin.
	        if (pc.m_BodyMaterial == null)
	        {
                pc.m_Body.renderer.materials[0].SetTexture("_MainTex", skin);
                pc.m_BodyMaterial = pc.m_Body.renderer.materials[0];
	        }

            // Runs only after the skin is on the body, passing the squad's configure string.
            pc.ConfigurePlayer(_szParams);
        }
        
        // Stored so CreatePlayer can destroy this model later and Update can rotate it.
        playerShow  =   meshes;
    }
    
    /// <summary>
    /// Desktop counterpart: it hides six children, uses _type as given and takes the skin path from
    /// ManagerGame.GetSkinName with no fallback. m_BodyMaterial must be set, because its name is
    /// read directly.
    /// </summary>
    protected   void    PlayerCustomizePC(int i, string _type, string _szParams, bool _male)
    {
        GameObject meshes = (GameObject)Instantiate(playerMeshes);
        
        meshes.transform.localPosition = Vector3.zero;
        meshes.transform.localRotation = Quaternion.identity;        

        meshes.transform.GetChild(0).gameObject.SetActive(false);
        meshes.transform.GetChild(1).gameObject.SetActive(false);
        meshes.transform.GetChild(2).gameObject.SetActive(false);
        meshes.transform.GetChild(3).gameObject.SetActive(false);
        meshes.transform.GetChild(4).gameObject.SetActive(false);
        meshes.transform.GetChild(5).gameObject.SetActive(false);
                
        meshes.transform.FindChild(_type).gameObject.SetActive(true);
        
        int iTeam = (squadIdTeam + 1);
        
        string  skinName = ManagerGame.GetSkinName(iTeam, i % 2, _male);
        
        Texture	skin = (Texture)Resources.Load(skinName);
        
        Debug.Log(_type+"-"+_szParams+" "+skinName);
        
        PlayerCustomize pc  =   meshes.GetComponentInChildren<PlayerCustomize>();
        
        if (pc != null)
        {
            int mm = 0;
            
            for (mm = 0; mm < pc.m_Body.renderer.materials.Length; mm++)
            {
	            if (pc.m_Body.renderer.materials[mm].name.StartsWith(
	                pc.m_BodyMaterial.name))
                {
                    pc.m_Body.renderer.materials[mm].SetTexture("_MainTex", skin);
                    pc.m_BodyMaterial = pc.m_Body.renderer.materials[mm];
                }
	        }    

            pc.ConfigurePlayer(_szParams);
        }
        
        playerShow  =   meshes;
    }
    
    // ---------------------------------------------------------------------
	// Start.
	// ---------------------------------------------------------------------
	void	Start()
	{
	    CreatePlayer();
	}
	
	protected   void    CreatePlayer()
	{
	    // The first model uses identity; after that the old model's rotation carries over, so
	    // switching squads keeps the viewing angle.
	    Quaternion   rotation  = Quaternion.identity;
	    
	    if (playerShow != null)
	    {
	        rotation = playerShow.transform.rotation;
	        // Destroy takes effect at the end of the frame; the reference is cleared at once so
	        // the new model replaces it.
	        Destroy(playerShow);
	        playerShow  =   null;
	    }
	    
	    // Members 0 and 1 are male, with mesh types 0 and 1 and configure strings 0 and 1. Members
	    // 2 and 3 are female, reusing mesh types 0 and 1 with configure strings 2 and 3.
	    if (squadMember == 0) PlayerCustomize(
	        squadMember % 2, 
	        ManagerGame.GetMeshFromId(true, ManagerTournament.singleton.m_Squads[squadIdTeam].m_MeshType0),
	        ManagerTournament.singleton.m_Squads[squadIdTeam].m_ConfString0,
	        true);
	        
	    if (squadMember == 1) PlayerCustomize(
	        squadMember % 2, 
	        ManagerGame.GetMeshFromId(true, ManagerTournament.singleton.m_Squads[squadIdTeam].m_MeshType1),
	        ManagerTournament.singleton.m_Squads[squadIdTeam].m_ConfString1,
	        true);
	        
	    if (squadMember == 2) PlayerCustomize(
	        squadMember % 2, 
	        ManagerGame.GetMeshFromId(false, ManagerTournament.singleton.m_Squads[squadIdTeam].m_MeshType0),
	        ManagerTournament.singleton.m_Squads[squadIdTeam].m_ConfString2,
	        false);
	        
	    if (squadMember == 3) PlayerCustomize(
	        squadMember % 2, 
	        ManagerGame.GetMeshFromId(false, ManagerTournament.singleton.m_Squads[squadIdTeam].m_MeshType1),
	        ManagerTournament.singleton.m_Squads[squadIdTeam].m_ConfString3,
	        false);
	        
	    // A model is built only when squadMember is 0 to 3.
	    playerShow.transform.rotation = rotation;
	}

	// ---------------------------------------------------------------------
	// Update.
	// ---------------------------------------------------------------------
	void	Update()
	{
		// Converts degrees per second into degrees for this frame; e.g. 15 at 60 FPS is 0.25
		// degrees.
		float rotateSpeed2	=	rotateSpeed * Time.deltaTime;
		
		if (Input.GetKey(KeyCode.A))
			playerShow.transform.Rotate(Vector3.up * rotateSpeed2, Space.World);
		
		if (Input.GetKey(KeyCode.S))
			playerShow.transform.Rotate(Vector3.up * - rotateSpeed2, Space.World);
		
		// selfRotate spins the model continuously in degrees per second, on top of the A and S
		// keys.
		if (selfRotate != 0.0f)
			playerShow.transform.Rotate(Vector3.up * selfRotate * Time.deltaTime, Space.World);
	}

	// ---------------------------------------------------------------------
	// Draw Gui.
	// ---------------------------------------------------------------------
	void	OnGUI()
	{
        int ii = 0;
        
		float yy = 0.0f;
		float columnWidth = 140.0f;
        // Draws one 40-pixel row per squad in the left column, labelled with its code; the
        // selected squad's button is 130 wide and the others 100.
        foreach(ManagerTournament.TournamentSquad  sq in ManagerTournament.singleton.m_Squads)
        {
            if (GUI.Button(new Rect(0, yy, ii == squadIdTeam ? (columnWidth-10) : (columnWidth-40), 40), sq.m_Code))
            {
                // redo
                squadIdTeam = ii;
                CreatePlayer();
            }   
            
            ii++;
            yy += 40;
        }
        
		// The member buttons form a second column at x = 140, widened the same way for the
		// selected member.
		yy = 0.0f;
		
            if (GUI.Button(new Rect(0+columnWidth, yy, squadMember==0 ? (columnWidth-10) : (columnWidth-40), 40), "Male 0"))
            {
                // redo
                squadMember = 0;
                
                CreatePlayer();
            }   

        yy += 40;
        
            if (GUI.Button(new Rect(0+columnWidth, yy, squadMember==1 ? (columnWidth-10) : (columnWidth-40), 40), "Male 1"))
            {
                // redo
                squadMember = 1;
                
                CreatePlayer();
            }   

        yy += 40;
        
            if (GUI.Button(new Rect(0+columnWidth, yy, squadMember==2 ? (columnWidth-10) : (columnWidth-40), 40), "Female 1"))
            {
                // redo
                squadMember = 2;
                
                CreatePlayer();
            }   

        yy += 40;
        
            if (GUI.Button(new Rect(0+columnWidth, yy, squadMember==3 ? (columnWidth-10) : (columnWidth-40), 40), "Female 2"))
            {
                // redo
                squadMember = 3;
                
                CreatePlayer();
            }   
    }
}
