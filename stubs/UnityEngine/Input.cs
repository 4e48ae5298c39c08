// Stand-in of the engine API (UnityEngine), headless: keyboard and mouse state fed by the host through EngineHost
// (SetKey, SetMouseButton, SetMousePosition) and applied at the start of each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Escape = 27,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, F = 102, G, H, J = 106, K, P = 112, Q, R, S, T, V = 118, W, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F11 = 292, F12,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		// queued changes: key code, or -1 - button for mouse buttons
		internal static readonly List<KeyValuePair<int, bool>> queue = new List<KeyValuePair<int, bool>>();
		internal static Vector3 pendingMouse;
		static Vector3 s_mouse;
		static readonly HashSet<int> held = new HashSet<int>();
		static readonly HashSet<int> down = new HashSet<int>();

		internal static readonly List<int> mouseDownEdges = new List<int>();
		internal static readonly List<int> mouseUpEdges = new List<int>();

		// A press and a release queued before the same frame are spread over two frames, so both edges are seen.
		internal static void BeginFrame()
		{
			down.Clear();
			mouseDownEdges.Clear();
			mouseUpEdges.Clear();
			s_mouse = pendingMouse;
			List<KeyValuePair<int, bool>> later = new List<KeyValuePair<int, bool>>();
			foreach (KeyValuePair<int, bool> e in queue)
			{
				if (later.Exists(l => l.Key == e.Key))
				{
					later.Add(e);
					continue;
				}
				if (e.Value && !held.Contains(e.Key))
				{
					held.Add(e.Key);
					down.Add(e.Key);
					if (e.Key < 0)
						mouseDownEdges.Add(-1 - e.Key);
				}
				else if (!e.Value && held.Contains(e.Key))
				{
					if (down.Contains(e.Key))
					{
						later.Add(e);
						continue;
					}
					held.Remove(e.Key);
					if (e.Key < 0)
						mouseUpEdges.Add(-1 - e.Key);
				}
			}
			queue.Clear();
			queue.AddRange(later);
		}

		internal static void Reset()
		{
			queue.Clear();
			held.Clear();
			down.Clear();
			mouseDownEdges.Clear();
			mouseUpEdges.Clear();
			pendingMouse = s_mouse = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) { return held.Contains((int)key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains((int)key); }
		public static bool GetMouseButton(int button) { return held.Contains(-1 - button); }
		public static bool anyKeyDown { get { return down.Count > 0; } }

		// Screen pixels, origin bottom-left.
		public static Vector3 mousePosition { get { return s_mouse; } }

		// "Horizontal": left/right arrows or A/D; "Vertical": up/down arrows or W/S (raw values -1, 0, 1).
		public static float GetAxis(string axisName)
		{
			if (axisName == "Horizontal")
				return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
			if (axisName == "Vertical")
				return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
			Debug.LogError("Input Axis " + axisName + " is not setup.");
			return 0f;
		}

		static float Axis(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
	}
}
