/*
 * Builders for the menu scenes "InputSelect" and "Menu" and the prefabs the menus load through
 * Resources.Load. They create only what the scripts look up: the objects, names, child order,
 * components and inspector values, with blank placeholder art. Engine scene files are not written.
 */
using System.Collections.Generic;
using UnityEngine;
using L = ManagerLanguages.eLocalizedStrings;
using Id = Menu.ItemId;
using Item = ManagerMenu.MenuManagerItem;

namespace Example
{
	/// <summary>
	/// Register must run before any of these scenes load, since it creates the button texture every
	/// Button item uses and registers the scene builders called on load.
	/// </summary>
	public static class MenuScenes
	{
		// the path ManagerTournament loads the flags from: m_FlagsPath + field 5 of the squad file + "_1".."_3"
		const string FlagsPath = "Textures/Flags/";

		/// <summary>
		/// Set in Register; a Button made before Register would get a null image.
		/// </summary>
		static Texture2D buttonImage;

		public static void Register()
		{
			buttonImage = Blank("button", 400, 100);

			EngineHost.RegisterScene("InputSelect", BuildInputSelect);
			EngineHost.RegisterScene("Menu", BuildMenu);

			EngineHost.RegisterPrefab("Input/MouseInputPrefab", Prefab("MouseInputPrefab", typeof(MouseGameInput)));
			// Both prefabs are registered under their Resources paths; the tournament prefab gets
			// its squad file and flags path from Tournament before registration.
			EngineHost.RegisterPrefab("Prefabs/ManagerTournament", Tournament(Prefab("ManagerTournament", typeof(ManagerTournament))));

			// the flags the squad file names, plain, selected and disabled
			string[] squads = ((TextAsset)Resources.Load("Tournament/squads", typeof(TextAsset))).text.Split('\n');
			// Each line of the squad file is split on ';' and field 5 names a flag, e.g. a flag F
			// registers Textures/Flags/F_1, F_2 and F_3, three blank textures of 256x160.
			foreach (string s in squads)
			{
				string flag = s.Split(';')[5];
				for (int i = 1; i <= 3; i++)
				{
					EngineHost.RegisterResource(FlagsPath + flag + "_" + i, Blank(flag + "_" + i, 256, 160));
				}
			}
		}

		/// <summary>
		/// A single page; forceMenuPage together with menuPageCurr MAIN makes the menu start on
		/// MAIN.
		/// </summary>
		static void BuildInputSelect()
		{
			InputObjects();
			ManagerMenu menu = MenuObject(
				Page(Menu.MenuPageId.MAIN,
					Text(L.L_TITLE_SELECT_INPUT, 0.5f, 0.15f),
					Button(Id.BUTTON_MOUSE, L.L_KEYBOARD_MODE, 0.5f, 0.4f),
					Button(Id.BUTTON_TOUCH, L.L_TOUCH_MODE, 0.5f, 0.55f),
					Button(Id.BUTTON_WEBCAM, L.L_WEBCAM_MODE, 0.5f, 0.7f)));
			menu.forceMenuPage = true;
			menu.menuPageCurr = Menu.MenuPageId.MAIN;
		}

		static void BuildMenu()
		{
			InputObjects();
			// An existing ManagerTournament is kept; only when none is found is a new one made and
			// set up the same way as the prefab.
			if (Object.FindObjectOfType(typeof(ManagerTournament)) == null)
			{
				Tournament(new GameObject("ManagerTournament").AddComponent<ManagerTournament>().gameObject);
			}
			new GameObject("Credits").AddComponent<Credits>();

			// The returned menu is not kept, and unlike the input selection no page is forced
			// here.
			MenuObject(
				Page(Menu.MenuPageId.MAIN,
					Button(Id.BUTTON_TOURNAMENT, L.L_TOURNAMENT, 0.5f, 0.35f),
					Button(Id.BUTTON_QUICK_GAME, L.L_QUICK_GAME, 0.5f, 0.5f),
					Button(Id.BUTTON_CREDITS, L.L_CREDITS, 0.5f, 0.65f),
					Button(Id.BUTTON_EXIT, L.L_EXIT, 0.5f, 0.8f)),
				Page(Menu.MenuPageId.DIFFICULTY,
					Text(L.L_TITLE_SELECT_DIFFICULTY, 0.5f, 0.15f),
					Button(Id.BUTTON_EASY, L.L_EASY, 0.5f, 0.35f),
					Button(Id.BUTTON_MEDIUM, L.L_MEDIUM, 0.5f, 0.5f),
					Button(Id.BUTTON_HARD, L.L_HARD, 0.5f, 0.65f),
					Button(Id.BUTTON_BACK_DIFFICULTY, L.L_BACK, 0.15f, 0.9f)),
				Page(Menu.MenuPageId.NEW_OR_CONTINUE,
					Button(Id.BUTTON_NEW_GAME, L.L_TOURNAMENT_GAME_NEW, 0.5f, 0.4f),
					Button(Id.BUTTON_CONTINUE, L.L_TOURNAMENT_GAME_LOAD, 0.5f, 0.55f),
					Button(Id.BUTTON_BACK_MAIN, L.L_BACK, 0.15f, 0.9f)),
				// the 16 flags are added by ManagerMenu.Start
				Page(Menu.MenuPageId.SELECT_TEAM,
					Text(L.L_TITLE_SELECT_TEAM, 0.5f, 0.08f),
					Button(Id.BUTTON_SCROLL_TEAMS_DX, L.L_PREV, 0.1f, 0.9f),
					Button(Id.BUTTON_SCROLL_TEAMS_SX, L.L_NEXT, 0.9f, 0.9f),
					Button(Id.BUTTON_BACK_TEAM, L.L_BACK, 0.5f, 0.9f)),
				Page(Menu.MenuPageId.SELECT_GENDER,
					Text(L.L_TITLE_SELECT_CATEGORY, 0.5f, 0.15f),
					Button(Id.BUTTON_MALE, L.L_PLAYER_MALE, 0.5f, 0.4f),
					Button(Id.BUTTON_FEMALE, L.L_PLAYER_FEMALE, 0.5f, 0.55f),
					Button(Id.BUTTON_BACK_GENDER, L.L_BACK, 0.15f, 0.9f)),
				Page(Menu.MenuPageId.SELECT_LEVEL,
					Text(L.L_TITLE_SELECT_LEVEL, 0.5f, 0.1f),
					Button(Id.BUTTON_LEVEL_1, L.L_LEVEL_1, 0.5f, 0.25f),
					Button(Id.BUTTON_LEVEL_2, L.L_LEVEL_2, 0.5f, 0.37f),
					Button(Id.BUTTON_LEVEL_3, L.L_LEVEL_3, 0.5f, 0.49f),
					Button(Id.BUTTON_LEVEL_4, L.L_LEVEL_4, 0.5f, 0.61f),
					Button(Id.BUTTON_LEVEL_5, L.L_LEVEL_5, 0.5f, 0.73f),
					Button(Id.BUTTON_BACK_SELECT_LEVEL, L.L_BACK, 0.15f, 0.9f)),
				Page(Menu.MenuPageId.GAME_LOADING),
				// the two flags are added by ManagerMenu.Start
				Page(Menu.MenuPageId.TOURNAMENT_PAGE,
					Text(L.L_TITLE_TOURNAMENT_PAGE, 0.5f, 0.15f),
					Button(Id.BUTTON_CONTINUE_TOURNAMENT, L.L_TOURNAMENT_NEXT_MATCH, 0.5f, 0.8f),
					Button(Id.BUTTON_BACK_MAIN, L.L_BACK, 0.15f, 0.9f)),
				Page(Menu.MenuPageId.TOURNAMENT_WIN,
					Text(L.L_TOURNAMENT_WIN, 0.5f, 0.4f),
					Button(Id.BUTTON_BACK_MAIN, L.L_BACK, 0.15f, 0.9f)),
				Page(Menu.MenuPageId.TOURNAMENT_LOSE,
					Text(L.L_TOURNAMENT_LOSE, 0.5f, 0.4f),
					Button(Id.BUTTON_BACK_MAIN, L.L_BACK, 0.15f, 0.9f)),
				// the Credits object draws the roll
				Page(Menu.MenuPageId.CREDITS,
					Button(Id.BUTTON_BACK_MAIN, L.L_BACK, 0.15f, 0.9f)));
		}

		// the input manager on mouse input with its MenuCursor child
		static void InputObjects()
		{
			// The cursor becomes a child of the input manager with a 64x64 pointer, and input is
			// fixed to mouse and keyboard with mouse use on and debug drawing off.
			GameObject go = new GameObject("InputManager");
			GameObject cursor = new GameObject("MenuCursor");
			cursor.transform.parent = go.transform;
			MenuCursor mc = cursor.AddComponent<MenuCursor>();
			mc.PointerSize = new Vector2(64, 64);
			InputManager im = go.AddComponent<InputManager>();
			im.SelectInput = InputManager.InputType.MouseKeyboard;
			im.useMouse = true;
			im.showDebug = false;
		}

		/// <summary>
		/// Every style comes from Style, all centred: 40 for normal, disabled and shadow, 44 for
		/// selected, 56 for titles and their shadow, 32 for lower items.
		/// </summary>
		static ManagerMenu MenuObject(params ManagerMenu.MenuManagerPage[] pages)
		{
			ManagerMenu menu = new GameObject("ManagerMenu").AddComponent<ManagerMenu>();
			menu.pages = new List<ManagerMenu.MenuManagerPage>(pages);
			menu.menuItem = Style(40);
			menu.menuItemSelected = Style(44);
			menu.menuItemDisabled = Style(40);
			menu.menuItemShadow = Style(40);
			menu.menuItemTitle = Style(56);
			menu.menuTitleShadow = Style(56);
			menu.menuItemLower = Style(32);
			return menu;
		}

		/// <summary>
		/// Items are copied into a new list in the order given.
		/// </summary>
		static ManagerMenu.MenuManagerPage Page(Menu.MenuPageId id, params Item[] items)
		{
			ManagerMenu.MenuManagerPage page = new ManagerMenu.MenuManagerPage();
			page.menuPage = id;
			page.buttons = new List<Item>(items);
			return page;
		}

		// a line of text; ManagerMenu.PageChanged sets the SELECT_TEAM title by its id TITLE
		static Item Text(L text, float x, float y)
		{
			// Every line of text gets the id TITLE, a zero-size rectangle at the given position
			// and an empty plain text beside its localized id.
			Item i = new Item();
			i.buttonId = Id.TITLE;
			i.textLocalized = text;
			i.text = string.Empty;
			i.virtualPosition = new Rect(x, y, 0, 0);
			i.isButtonActive = true;
			return i;
		}

		// a clickable item: only items with an image get a hit rectangle
		static Item Button(Id id, L text, float x, float y)
		{
			// Built on Text, so it keeps the position and localized text, then takes its own id,
			// the button flag and the shared image.
			Item i = Text(text, x, y);
			i.buttonId = id;
			i.isButton = true;
			i.normalImage = buttonImage;
			return i;
		}

		/// <summary>
		/// The size is a font size; everything else keeps the GUIStyle defaults.
		/// </summary>
		internal static GUIStyle Style(int size)
		{
			GUIStyle s = new GUIStyle();
			s.fontSize = size;
			s.alignment = TextAnchor.MiddleCenter;
			return s;
		}

		/// <summary>
		/// Only the name and size are set; the pixels are left as Texture2D creates them.
		/// </summary>
		internal static Texture2D Blank(string name, int width, int height)
		{
			Texture2D t = new Texture2D(width, height);
			t.name = name;
			return t;
		}

		/// <summary>
		/// One new object carrying a single component of the given type.
		/// </summary>
		static GameObject Prefab(string name, System.Type component)
		{
			GameObject go = new GameObject(name);
			go.AddComponent(component);
			return go;
		}

		/// <summary>
		/// The object must already hold a ManagerTournament, or GetComponent gives null; the same
		/// object is returned so the call can wrap Prefab as in Register.
		/// </summary>
		static GameObject Tournament(GameObject go)
		{
			ManagerTournament t = go.GetComponent<ManagerTournament>();
			t.m_SquadDesc = (TextAsset)Resources.Load("Tournament/squads", typeof(TextAsset));
			t.m_FlagsPath = FlagsPath;
			return go;
		}
	}
}
