/*
 * Abstract base for an input backend: Unity's Update forwards to doUpdate each frame, and the
 * input manager finds the subclass on its instantiated prefab and routes pose, player, pause and
 * pointer queries through these methods.
 */
using UnityEngine;

public abstract class GameInput : MonoBehaviour
{
	/////////////////////////////////////////////////////////
	
	public abstract void doUpdate();
	
	public abstract bool IsPaused();
	public abstract bool IsOk();
	
	public abstract int GetMaxSupportedPlayers();
	public abstract int GetNumPlayers();
	public abstract bool SetRequiredPlayers(int num);
	
	public abstract InputManager.GestureAction GetCurPose(int player);
	
	public abstract void ShowPointer(bool mode);
	public abstract float GetClick();
	public abstract Vector2 GetPointerPos();
	
	/////////////////////////////////////////////////////////
	
	void Start()
	{
	}
	
	void Update()
	{
		doUpdate();
	}
}
