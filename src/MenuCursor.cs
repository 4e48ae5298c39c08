/*
 * Tracks the on-screen menu pointer: on each OnGUI call while active, it reads the normalized
 * pointer and click value from the input manager, converts the position to pixels and sets the
 * draw rectangle offset by the hot spot. The pixel position, hover flag and snap target are
 * static, so InputManager and other code can read or set them without an instance.
 */
using UnityEngine;

public class MenuCursor : MonoBehaviour
{
	public Vector2 PointerSize; //pixels
	public Texture2D[] PointerAnimation;
	
	public Vector2 HotSpot; //pixels

	public bool SnapToButton = false;
	public float SnapDistance = 0.4f; //normalized screen height
	public float snapSmooth = 0.93f;
	public float steadyTolerance = 8;
	public float steadyDelay = 1.0f;
	public float clickDelay = 3.0f;
	public float hideDelay;
	public float smooth = 0.6f;

	const float RefDimX = 1280;
	const float RefDimY = 1024;

	float fx = 1;
	float fy = 1;
	
	Rect arrowArea;
	static Vector2 Pos;
	static bool IsMouseOver = false;
	static Vector2 NewSnapPos;

	Vector2 PosNorm;
	
	bool ActiveInScene = false;
	
	float click;
	float timeSteady;
	float oldX, oldY;
	float oldSnapX, oldSnapY;
	float timeNoPointer;
	
	/////////////////////////////////////////////////////////////////////////////

	void Start()
	{
		arrowArea = new Rect(0.0f, 0.0f, PointerSize.x, PointerSize.y);
		ResetPos();
	}
	
	public void SetActive(bool mode)
	{
		ActiveInScene = mode;
		ResetPos();
	}
	
	public void ResetClick()
	{
		IsMouseOver = false;
		click = 0;
		timeSteady = 0;
	}
	
	/// <summary>
	/// Clears click and hover state and puts the normalized position at the screen centre, (0.5,
	/// 0.5); called on Start and whenever SetActive changes the mode.
	/// </summary>
	void ResetPos()
	{
		IsMouseOver = false;
		click = 0;
		timeSteady = 0;
		oldX = -100;
		oldY = -100;
		oldSnapX = 0;
		oldSnapY = 0;
		timeNoPointer = 0;
		NewSnapPos = Vector2.zero;
		PosNorm.x = 0.5f;
		PosNorm.y = 0.5f;
	}
	
	public static void SetMouseOver(bool mode, Vector2 snapPos)
	{
		IsMouseOver = mode;
		NewSnapPos = snapPos;
	}
	
	public static Vector2 GetPos()
	{
		return Pos;
	}
	
	public static void SetPos(Vector2 pos)
	{
		Pos = pos;
	}
	
	public bool GetClick()
	{
		return click >= 1;
	}
	
	/////////////////////////////////////////////////////////////////////////////

	void OnGUIAndroid()
	{
		// An inactive cursor reports no click.
		if (!ActiveInScene)
		{
			click = 0;
			return;
		}

		PosNorm = InputManager.GetPointerPos();
		Pos = PosNorm;
		Pos.x *= Screen.width;
		Pos.y *= Screen.height;
		click = InputManager.GetFloatClick();

		if (click < 1)
		{
			//Draw high hover arrow
			PosNorm.y = -PosNorm.y; //Normalize
			Pos.y = -Pos.y; //Normalize
		}

		//CALCULATE DRAW RECT
		arrowArea.x = Pos.x - HotSpot.x * fx;
		arrowArea.y = Pos.y - HotSpot.y * fy;
		arrowArea.width = PointerSize.x * fx;
		arrowArea.height = PointerSize.y * fy;
	}
		
	void OnGUI()
	{
		OnGUIAndroid();
	}
	
}
