/*
 * Supplies the GameInput interface from keyboard and mouse. Up to two players read poses from
 * separate key groups, the left mouse button is the click, and the mouse position becomes the
 * pointer. The player count set here decides which player indices can get anything but NO_POSE.
 */
using UnityEngine;

public class MouseGameInput : GameInput {
	private int wantedUsers = 1;

	// Start is called before the first frame update
	void Start () {
	}
	
	public override void doUpdate ()
	{
	}

	public override bool IsPaused()
	{
		return false;
	}

	public override bool IsOk()
	{
		return true;
	}

	public override int GetMaxSupportedPlayers()
	{
		return 2;
	}

	public override int GetNumPlayers()
	{
		return wantedUsers;
	}

	public override bool SetRequiredPlayers(int num)
	{
		// Accepts only 1 or 2; any other count leaves the current count unchanged and returns
		// false.
		if ((num > 0) && (num <= GetMaxSupportedPlayers()))
		{
			wantedUsers = num;
			return true;
		}
		return false;
	}

	public override InputManager.GestureAction GetCurPose(int player)
	{
		// Players at or beyond the requested count never pose, so with one player the second key
		// group is ignored.
		if (player >= GetNumPlayers())
			return InputManager.GestureAction.NO_POSE;

		// Escape and R are checked before the move keys, so they apply to every active player and
		// win over any move key held at the same time.
		if (Input.GetKey(KeyCode.Escape))
			return InputManager.GestureAction.EXIT;
		if (Input.GetKey(KeyCode.R))
			return InputManager.GestureAction.RESUME;
		if (player == 0)
		{
			if (Input.GetKey(KeyCode.A))
				return InputManager.GestureAction.UNDERARM;
			if (Input.GetKey(KeyCode.S))
				return InputManager.GestureAction.BLOCK;
			if (Input.GetKey(KeyCode.D))
				return InputManager.GestureAction.ATTACK;
			if (Input.GetKey(KeyCode.F))
				return InputManager.GestureAction.ATTACK;
			if (Input.GetKey(KeyCode.Z))
				return InputManager.GestureAction.ATTACK_SUPER;
		}
		else if (player == 1)
		{
			if (Input.GetKey(KeyCode.G))
				return InputManager.GestureAction.UNDERARM;
			if (Input.GetKey(KeyCode.H))
				return InputManager.GestureAction.BLOCK;
			if (Input.GetKey(KeyCode.J))
				return InputManager.GestureAction.ATTACK;
			if (Input.GetKey(KeyCode.K))
				return InputManager.GestureAction.ATTACK;
			if (Input.GetKey(KeyCode.B))
				return InputManager.GestureAction.ATTACK_SUPER;
		}

		return InputManager.GestureAction.NO_POSE;
	}

	public override void ShowPointer( bool mode )
	{
	}
	
	public override float GetClick()
	{
		if (Input.GetMouseButton(0))
			return 1;
		return 0;
	}
	
	public override Vector2 GetPointerPos()
	{
		Vector2 p = Vector2.zero;
		p.x = Input.mousePosition.x / Screen.width;
		// Normalised to 0..1 with y flipped so the top is 0: the mouse at (640, 768) on a
		// 1280x1024 screen gives (0.5, 0.25).
		p.y = 1-Input.mousePosition.y / Screen.height;
		return p;
	}
}
