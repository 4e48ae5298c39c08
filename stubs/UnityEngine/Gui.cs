// Stand-in of the engine API (UnityEngine), headless: immediate-mode GUI. OnGUI runs once per GUI event (Layout, the
// frame's mouse events, Repaint); what the Repaint pass draws is recorded into EngineHost.LastFrameDraws.
// Controls are told apart by their order within the script's OnGUI call; a button fires when the mouse is released
// over it after being pressed over it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

	public enum TextAnchor { UpperCenter = 1, MiddleCenter = 4 }

	public enum FontStyle { Bold = 1 }

	public enum ScaleMode { StretchToFill, ScaleToFit = 2 }

	public sealed class Event
	{
		static Event s_current = new Event { type = EventType.Ignore };
		Vector2 m_mousePosition;

		public static Event current { get { return s_current; } internal set { s_current = value; } }
		public EventType type { get; set; }
		// GUI space: origin top-left, relative to the current group.
		public Vector2 mousePosition
		{
			get { return m_mousePosition - GUI.groupOffset; }
			set { m_mousePosition = value; }
		}
		internal Vector2 rawMousePosition { get { return m_mousePosition; } }

		public void Use() { type = EventType.Used; }
	}

	public class Font : Object { }

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	[Serializable]
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
	}

	public class GUIContent
	{
		public string text;

		public GUIContent(string text) { this.text = text; }
	}

	[Serializable]
	public class GUIStyle
	{
		GUIStyleState m_normal = new GUIStyleState();
		RectOffset m_border = new RectOffset();

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			if (other == null)
				return;
			font = other.font;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			m_normal.textColor = other.m_normal.textColor;
			m_border.left = other.m_border.left;
			m_border.right = other.m_border.right;
			m_border.top = other.m_border.top;
			m_border.bottom = other.m_border.bottom;
		}

		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public GUIStyleState normal { get { return m_normal; } }
		public RectOffset border { get { return m_border; } }

		// A plain estimate: half the font size per character, 1.25 font sizes per line.
		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : 13f;
			string[] lines = (content?.text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines)
				longest = Math.Max(longest, l.Length);
			return new Vector2(longest * size * 0.5f, lines.Length * size * 1.25f);
		}
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle label { get; } = new GUIStyle();
	}

	public sealed class GUILayoutOption { GUILayoutOption() { } }

	public class GUIText : Behaviour
	{
		Material m_material;

		public string text { get; set; } = "";
		public Material material { get { return m_material ?? (m_material = new Material()); } }
	}

	public class GUITexture : Behaviour
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }
	}

	public static class GUI
	{
		static GUISkin s_skin;
		static readonly Stack<Rect> groups = new Stack<Rect>();
		internal static Vector2 groupOffset;
		static List<GuiDraw> draws = new List<GuiDraw>();
		static MonoBehaviour owner;
		static int controlId;
		static MonoBehaviour hotOwner;
		static int hotId;
		internal static float layoutY;

		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static GUISkin skin { get { return s_skin ?? (s_skin = new GUISkin()); } }

		internal static void Reset()
		{
			hotOwner = null;
			groups.Clear();
			groupOffset = Vector2.zero;
			draws = new List<GuiDraw>();
			Event.current = new Event { type = EventType.Ignore };
		}

		// One frame of OnGUI calls: Layout, then each mouse press/release, then Repaint.
		internal static void RunFrame(MonoBehaviour[] all)
		{
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in all)
				if (mb.started && Engine.Runs(mb) && Engine.HasMethod(mb, "OnGUI"))
					scripts.Add(mb);
			List<Event> events = new List<Event>();
			Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			events.Add(new Event { type = EventType.Layout, mousePosition = mouse });
			foreach (int b in Input.mouseDownEdges)
				events.Add(new Event { type = EventType.MouseDown, mousePosition = mouse });
			foreach (int b in Input.mouseUpEdges)
				events.Add(new Event { type = EventType.MouseUp, mousePosition = mouse });
			events.Add(new Event { type = EventType.Repaint, mousePosition = mouse });
			draws = new List<GuiDraw>();
			foreach (Event e in events)
			{
				bool input = e.type != EventType.Layout && e.type != EventType.Repaint;
				// the front-most script (lowest depth) sees input first and is painted last
				List<MonoBehaviour> ordered = new List<MonoBehaviour>(scripts);
				ordered.Sort((a, b) => a.guiDepth != b.guiDepth ? (input ? a.guiDepth.CompareTo(b.guiDepth) : b.guiDepth.CompareTo(a.guiDepth)) : a.order.CompareTo(b.order));
				Event.current = e;
				foreach (MonoBehaviour mb in ordered)
				{
					if (!Engine.Runs(mb))
						continue;
					color = Color.white;
					enabled = true;
					depth = 0;
					matrix = Matrix4x4.identity;
					groups.Clear();
					groupOffset = Vector2.zero;
					layoutY = 0f;
					owner = mb;
					controlId = 0;
					Engine.Send(mb, "OnGUI");
					mb.guiDepth = depth;
				}
				if (e.type == EventType.MouseUp)
					hotOwner = null;
			}
			owner = null;
			groups.Clear();
			groupOffset = Vector2.zero;
			Event.current = new Event { type = EventType.Ignore, mousePosition = mouse };
			EngineHost.LastFrameDraws = draws;
		}

		static Rect ToScreen(Rect r)
		{
			r.x += groupOffset.x;
			r.y += groupOffset.y;
			Matrix4x4 m = matrix;
			Vector3 a = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f));
			Vector3 b = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
			Vector3 c = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0f));
			Vector3 d = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0f));
			float x0 = Math.Min(Math.Min(a.x, b.x), Math.Min(c.x, d.x)), x1 = Math.Max(Math.Max(a.x, b.x), Math.Max(c.x, d.x));
			float y0 = Math.Min(Math.Min(a.y, b.y), Math.Min(c.y, d.y)), y1 = Math.Max(Math.Max(a.y, b.y), Math.Max(c.y, d.y));
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		static void Record(string kind, Rect screenRect, string text)
		{
			if (Event.current.type == EventType.Repaint)
				draws.Add(new GuiDraw { Kind = kind, Rect = screenRect, Text = text ?? "" });
		}

		static bool Over(Rect screenRect) { return screenRect.Contains(Event.current.rawMousePosition); }

		// Press over a control makes it hot; release over the hot control is a click.
		static bool Clicked(Rect sr)
		{
			int id = ++controlId;
			Event e = Event.current;
			if (!enabled || owner == null)
				return false;
			if (e.type == EventType.MouseDown && Over(sr))
			{
				hotOwner = owner;
				hotId = id;
				e.Use();
			}
			else if (e.type == EventType.MouseUp && hotOwner == owner && hotId == id)
			{
				hotOwner = null;
				e.Use();
				return Over(sr);
			}
			return false;
		}

		/// <summary>
		/// Only the coordinate offset is kept here; Unity also clips whatever is drawn inside the
		/// group to the group's rectangle.
		/// </summary>
		public static void BeginGroup(Rect position)
		{
			groups.Push(position);
			groupOffset = new Vector2(groupOffset.x + position.x, groupOffset.y + position.y);
		}

		public static void EndGroup()
		{
			if (groups.Count == 0)
				return;
			Rect r = groups.Pop();
			groupOffset = new Vector2(groupOffset.x - r.x, groupOffset.y - r.y);
		}

		public static void Label(Rect position, string text) { Record("Label", ToScreen(position), text); }
		/// <summary>
		/// The style is ignored, so the recorded draw is the same as without it; in Unity the style
		/// sets the font, colour and alignment of the label.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", ToScreen(position), text); }
		public static void Box(Rect position, string text) { Record("Box", ToScreen(position), text); }

		public static bool Button(Rect position, string text) { return Button(position, text, null); }

		/// <summary>
		/// The style argument is not used here, while Unity draws the button with it.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Rect sr = ToScreen(position);
			Record("Button", sr, text);
			return Clicked(sr);
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			Rect sr = ToScreen(position);
			Record("Toggle", sr, (value ? "[x] " : "[ ] ") + text);
			return Clicked(sr) ? !value : value;
		}

		/// <summary>
		/// The value changes only on a press and on a release; Unity's slider also follows the
		/// mouse while it is being dragged.
		/// </summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Rect sr = ToScreen(position);
			Record("Slider", sr, value.ToString("0.###"));
			int id = ++controlId;
			Event e = Event.current;
			if (!enabled || owner == null)
				return value;
			bool hot = hotOwner == owner && hotId == id;
			if ((e.type == EventType.MouseDown && Over(sr)) || (e.type == EventType.MouseUp && hot))
			{
				hotOwner = e.type == EventType.MouseDown ? owner : null;
				hotId = id;
				e.Use();
				float t = sr.width > 0f ? Mathf.Clamp01((e.rawMousePosition.x - sr.x) / sr.width) : 0f;
				return leftValue + (rightValue - leftValue) * t;
			}
			return value;
		}

		// A press over the field is taken by it; the host types no text.
		public static string TextField(Rect position, string text)
		{
			Rect sr = ToScreen(position);
			Record("TextField", sr, text);
			++controlId;
			if (enabled && owner != null && Event.current.type == EventType.MouseDown && Over(sr))
				Event.current.Use();
			return text;
		}

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }

		/// <summary>
		/// The scale mode is ignored and only the texture's name and rectangle are recorded; Unity
		/// uses the scale mode to fit the texture into the rectangle.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			if (image != null)
				Record("Texture", ToScreen(position), image.name);
		}

		/// <summary>
		/// The texture coordinates are ignored; Unity draws only that part of the texture.
		/// </summary>
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
		{
			if (image != null)
				Record("Texture", ToScreen(position), image.name);
		}

		internal static Rect LayoutRect(float height)
		{
			Rect r = new Rect(0f, layoutY, Screen.width, height);
			layoutY += height + 2f;
			return r;
		}
	}

	// Plain vertical layout from the top-left corner.
	public static class GUILayout
	{
		/// <summary>
		/// The layout options are ignored and each label takes a 20-pixel row across the whole
		/// screen width; Unity applies options such as a fixed width or height.
		/// </summary>
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(GUI.LayoutRect(20f), text); }

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return GUI.HorizontalSlider(GUI.LayoutRect(12f), value, leftValue, rightValue);
		}
	}
}
