/*
 * Holds GUI.depth values for draw layers; lower values draw on top, so DEBUG at -200 covers
 * everything and MENU_BG defaults to 0.
 */
using UnityEngine;

public class GuiLayerManager
{
	public static int MENU_BG;
	public static int MENU_MIDDLE = -5;
    public static int MENU_BUTTONS = -10;
    public static int MENU_IN_GAME = -15;
    public static int MOUSE_POINTER = -20;
    public static int FADE = -50;
    public static int CALIBRATION = -100;
    public static int DEBUG = -200;
}
