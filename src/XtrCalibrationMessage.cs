/*
 * Draws the tracking status and any engine start error near the top of the screen, and covers the
 * view with a calibration image whenever the player is not tracked.
 */
using UnityEngine;
using DalteTor.Net.ExtremeMotion.Data;

/// <summary>
/// This class shows the tracking info and a calibration popup while the Player is not tracked.
/// </summary>
public class XtrCalibrationMessage : MonoBehaviour
{
    public Texture2D popup;
    public Rect textArea;
    private Rect errorArea;
    private Rect area;

    private void Start()
    {
        // textArea is entered in screen fractions, with x as the centre. On a 1000x800 screen,
        // (0.5, 0.1, 0.4, 0.05) becomes width 400, x 300, height 40 and y 80.
        textArea.width *= Screen.width;
        textArea.x = textArea.x * Screen.width - textArea.width / 2;
        textArea.height *= Screen.height;
        textArea.y *= Screen.height;

        errorArea = textArea;
        // The error line sits directly below, at y 120 in that example.
        errorArea.y = textArea.y + textArea.height;

        // The popup is centred horizontally, with its top 200 pixels down.
        area = new Rect((Screen.width - popup.width) / 2, 200, popup.width, popup.height);
    }

    /// <summary>
    /// The OnGUI method that is called automatically by Unity to show the GUI.
    /// </summary>
    void OnGUI()
    {
        // Print debug info - tracking and init error
        GUI.Label(textArea, XtrGameInput.trackingString);
        if (!DaltetorGeneratorStateManager.InitOk)
        {
            GUI.Label(errorArea, DaltetorGeneratorStateManager.InitErrorString);
        }

        // Returning early skips the popup while the player is tracked.
        if (XtrGameInput.Tracking) return;

        // Show calibration popup
        GUI.DrawTexture(area, popup);
    }
}
