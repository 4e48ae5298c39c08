/*
 * Builder for the camera menu scene "Menu_Xtr" and the prefab "Input/XtrInputPrefab" that the
 * InputManager loads for the camera input. They create only what the scripts look up: the objects,
 * components and inspector values, with blank placeholder art. Engine scene files are not written.
 * Every page shows the camera picture in camView, which covers the screen, so a hand at a place in
 * the picture points at the same place on the screen; the buttons lie in the upper 70% of the
 * screen, and hands held low point at nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using L = ManagerLanguages.eLocalizedStrings;
using Id = Menu.ItemId;
using Item = ManagerMenu_xtr.MenuManagerItem;
using Page = ManagerMenu_xtr.MenuManagerPage;

namespace Example
{
	public static class XtrScenes
	{
		static Texture2D buttonImage;
		static Texture2D exitImage;
		static Texture2D exitChargedImage;

		public static void Register()
		{
			buttonImage = MenuScenes.Blank("button", 400, 100);
			exitImage = MenuScenes.Blank("exit pose", 300, 100);
			exitChargedImage = MenuScenes.Blank("exit pose charged", 300, 100);

			EngineHost.RegisterScene("Menu_Xtr", BuildMenuXtr);
			EngineHost.RegisterPrefab("Input/XtrInputPrefab", XtrInputPrefab());
		}

		// the camera input: the poses, the calibration and warning popups, and the hold-still click
		static GameObject XtrInputPrefab()
		{
			GameObject go = new GameObject("XtrInputPrefab");
			go.AddComponent<XtrGameInputManager>();
			XtrGameInput input = go.AddComponent<XtrGameInput>();
			input.calibrationPopup = MenuScenes.Blank("calibration popup", 600, 400);
			input.warningPopup = MenuScenes.Blank("warning popup", 600, 300);
			input.fontSize = 40;
			DummyMenuCursor dwell = go.AddComponent<DummyMenuCursor>();
			dwell.PointerSize = new Vector2(64, 64);
			// half a second still on a button clicks it (both delays count once per GUI event, two a frame)
			dwell.steadyDelay = 0.5f;
			dwell.clickDelay = 0.5f;
			dwell.PointerAnimation = new Texture2D[9];
			for (int i = 0; i < 9; i++)
			{
				dwell.PointerAnimation[i] = MenuScenes.Blank("pointer " + i, 64, 64);
			}
			return go;
		}

		static void BuildMenuXtr()
		{
			new GameObject("DaltetorGeneratorStateManager").AddComponent<DaltetorGeneratorStateManager>();

			GameObject input = new GameObject("InputManager");
			new GameObject("MenuCursor").AddComponent<MenuCursor>().transform.parent = input.transform;
			InputManager im = input.AddComponent<InputManager>();
			im.SelectInput = InputManager.InputType.Daltetor;
			im.useMouse = true;
			im.showDebug = false;

			XtrCalibrationMessage calibration = new GameObject("XtrCalibrationMessage").AddComponent<XtrCalibrationMessage>();
			calibration.popup = MenuScenes.Blank("calibration picture", 400, 300);
			calibration.textArea = new Rect(0.5f, 0.02f, 0.5f, 0.04f);

			GameObject state = new GameObject("TrackingState");
			state.AddComponent<TrackingStateUpdate>().guiTextComponent = state.AddComponent<GUIText>();
			new GameObject("Warnings").AddComponent<WarningsUpdate>();

			Radar radar = new GameObject("Radar").AddComponent<Radar>();
			radar.viewPos = new Vector2(0.5f, 0.05f);
			radar.texDim = new Vector2(320, 240);

			new GameObject("Credits").AddComponent<Credits>();

			GameObject go = new GameObject("ManagerMenu_xtr");
			go.AddComponent<AudioSource>();
			ManagerMenu_xtr menu = go.AddComponent<ManagerMenu_xtr>();
			menu.camView = new Rect(0, 0, 1024, 768);
			menu.menuItem = MenuScenes.Style(40);
			menu.menuItemSelected = MenuScenes.Style(44);
			menu.menuItemDisabled = MenuScenes.Style(40);
			menu.menuItemShadow = MenuScenes.Style(40);
			menu.menuItemTitle = MenuScenes.Style(56);
			menu.menuTitleShadow = MenuScenes.Style(56);
			menu.menuItemLower = MenuScenes.Style(32);
			menu.pages = new List<Page> {
				Page(Menu.MenuPageId.CALIBRATION),
				Page(Menu.MenuPageId.MAIN,
					Button(Id.BUTTON_QUICK_GAME, L.L_QUICK_GAME, 0.5f, 0.3f),
					Button(Id.BUTTON_TOURNAMENT, L.L_TOURNAMENT, 0.5f, 0.45f),
					Button(Id.BUTTON_CREDITS, L.L_CREDITS, 0.5f, 0.6f),
					ExitPose(Id.BUTTON_EXIT, L.L_EXIT)),
				Page(Menu.MenuPageId.DIFFICULTY,
					Text(L.L_TITLE_SELECT_DIFFICULTY, 0.5f, 0.1f),
					Button(Id.BUTTON_EASY, L.L_EASY, 0.5f, 0.3f),
					Button(Id.BUTTON_MEDIUM, L.L_MEDIUM, 0.5f, 0.45f),
					Button(Id.BUTTON_HARD, L.L_HARD, 0.5f, 0.6f),
					ExitPose(Id.BUTTON_BACK_DIFFICULTY, L.L_BACK)),
				Page(Menu.MenuPageId.NEW_OR_CONTINUE,
					Button(Id.BUTTON_NEW_GAME, L.L_TOURNAMENT_GAME_NEW, 0.5f, 0.3f),
					Button(Id.BUTTON_CONTINUE, L.L_TOURNAMENT_GAME_LOAD, 0.5f, 0.45f),
					ExitPose(Id.BUTTON_BACK_MAIN, L.L_BACK)),
				// the 16 flags are added by ManagerMenu_xtr.Start on a carousel at height 0.6
				Page(Menu.MenuPageId.SELECT_TEAM,
					Text(L.L_TITLE_SELECT_TEAM, 0.5f, 0.08f),
					Button(Id.BUTTON_TEAM_SELECT, L.L_SELECT, 0.5f, 0.3f),
					Button(Id.BUTTON_SCROLL_TEAMS_DX, L.L_PREV, 0.15f, 0.45f),
					Button(Id.BUTTON_SCROLL_TEAMS_SX, L.L_NEXT, 0.85f, 0.45f),
					ExitPose(Id.BUTTON_BACK_TEAM, L.L_BACK)),
				Page(Menu.MenuPageId.SELECT_GENDER,
					Text(L.L_TITLE_SELECT_CATEGORY, 0.5f, 0.1f),
					Button(Id.BUTTON_MALE, L.L_PLAYER_MALE, 0.3f, 0.45f),
					Button(Id.BUTTON_FEMALE, L.L_PLAYER_FEMALE, 0.7f, 0.45f),
					ExitPose(Id.BUTTON_BACK_GENDER, L.L_BACK)),
				Levels(Page(Menu.MenuPageId.SELECT_LEVEL,
					Text(L.L_TITLE_SELECT_LEVEL, 0.5f, 0.08f),
					Button(Id.BUTTON_LEVEL_SELECT, L.L_SELECT, 0.5f, 0.3f),
					Button(Id.BUTTON_PREV_LEVEL, L.L_PREV, 0.15f, 0.45f),
					Button(Id.BUTTON_NEXT_LEVEL, L.L_NEXT, 0.85f, 0.45f),
					ExitPose(Id.BUTTON_BACK_SELECT_LEVEL, L.L_BACK))),
				Page(Menu.MenuPageId.GAME_LOADING),
				// the two flags are added by ManagerMenu_xtr.Start
				Page(Menu.MenuPageId.TOURNAMENT_PAGE,
					Text(L.L_TITLE_TOURNAMENT_PAGE, 0.5f, 0.1f),
					Button(Id.BUTTON_CONTINUE_TOURNAMENT, L.L_TOURNAMENT_NEXT_MATCH, 0.5f, 0.3f),
					ExitPose(Id.BUTTON_BACK_MAIN, L.L_BACK)),
				// the Credits object draws the roll
				Page(Menu.MenuPageId.CREDITS,
					ExitPose(Id.BUTTON_BACK_MAIN, L.L_BACK))
			};
		}

		static Page Page(Menu.MenuPageId id, params Item[] items)
		{
			Page page = new Page();
			page.menuPage = id;
			page.showCamView = true;
			page.buttons = new List<Item>(items);
			return page;
		}

		// the five arenas on the level carousel, index 0..4 as scrollIdx
		static Page Levels(Page page)
		{
			for (int i = 0; i < 5; i++)
			{
				Item level = Text(L.L_LEVEL_1 + i, 0.5f + 0.2f * i, 0.6f);
				level.normalImage = MenuScenes.Blank("level " + (i + 1), 256, 160);
				level.scrollable = true;
				level.scrollIdx = i;
				page.buttons.Add(level);
			}
			return page;
		}

		static Item Text(L text, float x, float y)
		{
			Item i = new Item();
			i.buttonId = Id.TITLE;
			i.textLocalized = text;
			i.text = string.Empty;
			i.virtualPosition = new Rect(x, y, 0, 0);
			return i;
		}

		// a button pointed at by a hand: only items with an image get a hit rectangle
		static Item Button(Id id, L text, float x, float y)
		{
			Item i = Text(text, x, y);
			i.buttonId = id;
			i.isButton = true;
			i.normalImage = buttonImage;
			return i;
		}

		// an item fired by holding the exit pose, at the bottom left; it is no pointer target
		static Item ExitPose(Id id, L text)
		{
			Item i = Text(text, 0f, 0f);
			i.buttonId = id;
			i.useExitGesture = true;
			i.xAlignement = ManagerMenu_xtr.XAlignementType.LEFT_BORDER;
			i.yAlignement = ManagerMenu_xtr.YAlignementType.LOWER_BORDER;
			i.normalImage = exitImage;
			i.selectImage = exitChargedImage;
			return i;
		}
	}
}
