/*
 * Keeps one input manager alive across scenes and hides the chosen backend behind static calls.
 * Awake settles which instance survives, consumes any input type requested through SetInputType,
 * instantiates the matching backend prefab from Resources and takes its GameInput component. The
 * static methods forward to that backend and return fixed defaults while no instance or backend
 * exists. OnGUI dims the screen while input is paused or unavailable and can show the current
 * poses.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
	//COMMON INPUT INTERFACE ACCESSED FROM UNITY ENTIIES
	public enum GestureAction
	{
		NO_POSE,
		
		EXIT,
		RESUME,
		
		UNDERARM,
		BLOCK,
		ATTACK,
		ATTACK_SUPER,
		SERVE_PREPARE,
	}
	
	public enum InputType
	{
		MouseKeyboard,
		Primesense,
		Daltetor,
		TouchScreen, //same as MouseKeyboard - but with mouse refreshed only when touchscreen is touched 

		None
	};

	public InputType SelectInput;
	public bool useMouse;
	public bool showCalibration = true;
	public bool showDebug = true;

	InputType CurrentInput;
	GameInput input;
	MenuCursor cursor;
	Texture2D black;

	/////////////////////////////////////////////////////////INSTANCE SECTION

	void Awake()
	{
		// Three cases: the first instance persists; a later one replaces it only when a different
		// input type was requested; otherwise the later one hands its useMouse, showCalibration
		// and showDebug to the survivor and destroys itself.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this);
		}
		else if (WantedInput != InputType.None && WantedInput != instance.SelectInput)
		{
			//replace the persistent manager by one using the wanted input
			instance.gameObject.SetActive(false);
			Destroy(instance.gameObject);
			instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			//keep the persistent manager, take over the scene settings
			instance.useMouse = useMouse;
			instance.showCalibration = showCalibration;
			instance.showDebug = showDebug;
			// Deactivated first because Destroy only takes effect after the current frame.
			gameObject.SetActive(false);
			Destroy(gameObject);
			ShowPointer(useMouse);
			return;
		}

		if (WantedInput != InputType.None)
		{
			SelectInput = WantedInput;
			// Cleared so the request is applied once; later scenes keep the persistent backend
			// unless a new type is set.
			WantedInput = InputType.None;
		}

		CurrentInput = SelectInput;

		GameObject inputPrefab = null;
		switch (CurrentInput)
		{
		case InputType.MouseKeyboard:
		case InputType.TouchScreen:
			inputPrefab = Instantiate(Resources.Load("Input/MouseInputPrefab")) as GameObject;
			break;
		case InputType.Primesense:
			inputPrefab = Instantiate(Resources.Load("Input/PrimesenseInputPrefab")) as GameObject;
			break;
		case InputType.Daltetor:
			inputPrefab = Instantiate(Resources.Load("Input/XtrInputPrefab")) as GameObject;
			break;
		// Unknown types return early, leaving input null, so the static accessors return their
		// defaults.
		default:
			Debug.LogError("Invalid input type " + CurrentInput);
			return;
		}

		input = null;
		if (inputPrefab != null)
		{
			inputPrefab.transform.parent = transform;
			input = inputPrefab.GetComponent<GameInput>();
		}
		else
		{
			Debug.LogError("inputPrefab not found for: " + CurrentInput.ToString());
		}

		cursor = gameObject.GetComponentInChildren<MenuCursor>();
		ShowPointer(useMouse);
	}

	void Start()
	{
		black = new Texture2D(1, 1);
		// A one-pixel texture, 70% opaque black, stretched over the whole screen in OnGUI while
		// paused.
		black.SetPixel(0, 0, new Color(0, 0, 0, 0.7f));
		black.Apply();
	}

	void Update()
	{
	}

	void OnGUI()
	{
		// Also true when no backend is ready, since IsPaused treats that as paused.
		if (IsPaused())
		{
			GUI.depth = GuiLayerManager.FADE;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), black, ScaleMode.StretchToFill);
		}

		if (showDebug)
		{
			GUI.depth = GuiLayerManager.DEBUG;
			GUI.Box(new Rect(0, 0, 200, 140), "Input Info");

			int y = 25;
			GUI.Label(new Rect(5, y, 200, 50), "pose[0] = " + GetCurrentPose(0));
			y += 20;

			// The second pose line appears only with more than one player.
			if (GetNumPlayers() > 1)
			{
				GUI.Label(new Rect(5, y, 200, 50), "pose[1] = " + GetCurrentPose(1));
				y += 20;
			}
		}
	}

	/////////////////////////////////////////////////////////STATIC SECTION
	
	static InputType WantedInput = InputType.None;
	
	/// <summary>
	/// The surviving manager; every static accessor reads through it.
	/// </summary>
	static InputManager instance;
	
	public static void SetInputType(InputManager.InputType input)
	{
		WantedInput = input;
	}
	
	public static InputManager.InputType GetInputType()
	{
		if (instance == null)
			return InputType.MouseKeyboard;
		else
			return instance.CurrentInput;
	}
	
	public static bool WantCalibration()
	{
		if (instance == null)
			return true;
		else
			return instance.showCalibration;
	}
	
	public static bool WantMouse()
	{
		if (instance == null)
			return true;
		else
			return instance.useMouse;
	}
	
	public static bool IsPaused()
	{
		if (!IsOk())
			return true;
		
		return instance.input.IsPaused();
	}
	
	public static bool IsOk()
	{
		if (instance == null || instance.input == null)
			return false;
		
		return instance.input.IsOk();
	}

	/// <summary>
	/// Checks only that a backend exists, not IsOk, so it answers even before the backend is ready;
	/// SetRequiredPlayersNum does the same.
	/// </summary>
	public static int GetMaxSupportedPlayers()
	{
		if (instance == null || instance.input == null)
			return 0;
		
		return instance.input.GetMaxSupportedPlayers();
	}
	
	public static int GetNumPlayers()
	{
		if (!IsOk())
			return 0;
		
		return instance.input.GetNumPlayers();
	}
	
	public static bool SetRequiredPlayersNum(int num)
	{
		if (instance == null || instance.input == null)
			return false;
		
		return instance.input.SetRequiredPlayers(num);
	}
	
	public static GestureAction GetCurrentPose(int player)
	{
		if (!IsOk())
			return GestureAction.NO_POSE;
		
		return instance.input.GetCurPose(player);
	}
	
	public static void ShowPointer(bool mode)
	{
		if (instance == null || instance.input == null)
			return;
		
		// Records the mode on the manager before forwarding it to the backend and, when present,
		// the menu cursor.
		instance.useMouse = mode;
		instance.input.ShowPointer(mode);
		if (instance.cursor != null)
		{
			instance.cursor.SetActive(mode);
		}
	}
	
	public static void ResetMouseClick()
    {
        if (instance == null) return;

        if (instance.cursor != null)
        {
            instance.cursor.ResetClick();
        }
    }
	
	public static bool GetPointerClick()
	{
		if (!IsOk())
			return false;
		
		// The backend's click is a float; only a value of 1 or more counts as a click.
		return instance.input.GetClick() >= 1;
	}
	
	public static float GetFloatClick()
	{
		if (!IsOk())
			return 0;
		
		return instance.input.GetClick();
	}
	
	public static Vector2 GetPointerPos()
	{
		if (!IsOk())
			return Vector2.zero;
		
		return instance.input.GetPointerPos();
	}
	
	/// <summary>
	/// Scales the normalized pointer by the screen size: (0.5, 0.5) on a 1280 by 1024 screen gives
	/// (640, 512).
	/// </summary>
	public static Vector2 GetPointerScreenPos()
	{
		if (!IsOk())
			return Vector2.zero;
		
		Vector2 pos = instance.input.GetPointerPos();
		pos.x *= Screen.width;
		pos.y *= Screen.height;

		return pos;
	}
	
	public static Vector2 GetVirtualPointerScreenPos()
	{
		return MenuCursor.GetPos();
	}

    public static void SetMouseOver(bool isOver, Vector2 posNearest)
    {
        MenuCursor.SetMouseOver(isOver, posNearest);
    }


}
