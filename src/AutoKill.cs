/*
 * Keeps one copy of this object alive across scene loads and shows its children only while the
 * input type is Primesense, rechecked every frame; later copies destroy themselves in Awake.
 */
using UnityEngine;

using DalteTor.Net.GestureEngine;
using DalteTor.Net.GestureUtils;


public class AutoKill : MonoBehaviour
{
	/// <summary>
	/// Starts true, so a first check under any other input type disables the children.
	/// </summary>
	bool working = true;
	
	static bool exist = false;
	
	/////////////////////////////////////
	
	void Awake()
	{
		if (exist)
		{
			Debug.Log("destroy");
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
		else
		{
			Debug.Log("persist");
			exist = true;
			DontDestroyOnLoad(this);
			UpdateActivation();
		}
	}
	
	void UpdateActivation()
	{
		bool newWork = InputManager.GetInputType() == InputManager.InputType.Primesense;
		if (newWork != working)
		{
			Debug.Log("change to " + newWork);
		
			working = newWork;
			foreach (Transform child in transform)
				child.gameObject.SetActive(working);
		}
	}	
	
	void Update()
	{
		UpdateActivation();
	}
}
