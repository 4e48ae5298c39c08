/*
 * Keeps a player's list of customizable skin parts and controls which of them render. Awake and
 * Show both switch off the renderer of every part not typed BODY, so only body parts stay visible.
 * Show(true) then passes the stored configure string to ConfigurePlayer. DebugPlayers reads m_Body
 * and m_BodyMaterial to put a skin texture on the body.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCustomize : MonoBehaviour
{
	/// <summary>
	/// One inspector entry per part; part must have a renderer, because Awake and Show use it
	/// directly.
	/// </summary>
	[Serializable] public class CustomizeSkinPart
	{
	    public string                   name;
	    public CustomizePartType        type;
	    public GameObject               part;
        public bool                     changeMaterial;
	}
	
	public enum CustomizePartType
	{
		HAIR,
		UPPER,
		LOWER,
		HAT,
		GLASSES,
        FACIAL_HAIR_TOP,
		FACIAL_HAIR_BOTTOM,
        ARMBAND,
        BODY
    }
    
    /// <summary>
    /// Awake and Show leave entries typed BODY alone; every other entry starts hidden.
    /// </summary>
    public  List < CustomizeSkinPart >  m_Parts;
    
    public  GameObject                  m_Body;
    /// <summary>
    /// DebugPlayers finds body materials whose names start with this material's name, then replaces
    /// this reference with the matched instance.
    /// </summary>
    public  Material                    m_BodyMaterial;
    
    protected   string                  m_szConfigureString;
    
    void  Awake()
    {
        foreach(CustomizeSkinPart pPart in m_Parts)
        {
            if (pPart.type != CustomizePartType.BODY)
            {
                pPart.part.renderer.enabled = false;
            }
        }
    }
    
   	// ---------------------------------------------------------------------
	// Update.
	// ---------------------------------------------------------------------
	void Update()
	{
	}
	
	// ---------------------------------------------------------------------
	// Show Player.
	// ---------------------------------------------------------------------
	public void Show(bool _bShow)
	{
        // Hiding happens in both cases, so Show(false) leaves only BODY parts visible.
        foreach(CustomizeSkinPart pPart in m_Parts)
        {
            if (pPart.type != CustomizePartType.BODY)
            {
                pPart.part.renderer.enabled = false;
            }
        }
    
        if (_bShow)
            ConfigurePlayer(m_szConfigureString);
    }
	
	// ---------------------------------------------------------------------
	// Configure Player.
	// ---------------------------------------------------------------------
	public  void    ConfigurePlayer(string _szConfigureString)
	{
	}
}
