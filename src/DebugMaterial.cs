/*
 * While assign is true, the next Update gives every renderer in the scene tmpMaterial's shader,
 * _Color and _MainTex. Where a material has _SpecColor, that is copied too. Start sets assign, and
 * clearing it afterwards makes the pass run once; ticking assign again in the inspector repeats
 * it.
 */
using System.Xml.Xsl;

using UnityEngine;

public class DebugMaterial : MonoBehaviour
{
	public	 Material	tmpMaterial;
	public 	 bool		assign;
	
	void	Start()
	{
	    assign = true;
	}
	
	void	Update()
	{
	    if (!assign)    return;
	    
	    var	meshes    =	FindObjectsOfType(typeof(GameObject)) as GameObject[];
	    
	    foreach(GameObject go in meshes)
	    {
	        if (go.GetComponent<Renderer>() != null)
	        {
                Renderer rr =    go.GetComponent<Renderer>();
                // Sets tmpMaterial as the renderer's material before the loop copies its
                // properties into each entry of materials.
                rr.material = tmpMaterial;
                
                int nbMat = rr.materials.Length;
                int ii;
                
                for (ii = 0; ii < nbMat; ii++)
                {
	                rr.materials[ii].shader = tmpMaterial.shader;
	                
                    rr.materials[ii].SetColor("_Color", tmpMaterial.GetColor("_Color"));
                    
                    if (rr.materials[ii].HasProperty("_SpecColor"))
                        rr.materials[ii].SetColor("_SpecColor", tmpMaterial.GetColor("_SpecColor"));
                                  
	                rr.materials[ii].SetTexture("_MainTex", tmpMaterial.GetTexture("_MainTex"));
	            }
	        }
	    }
	    
	    assign = false;
	}
}
