/*
 * Draws one gesture button on every GUI pass: a background texture, a charged overlay whose alpha
 * follows charge, and optional title and content text with a black drop shadow. The button's
 * centre comes from virtualPosition as fractions of the screen, shifted by the alignment settings
 * so it can sit against a screen border. Sizes, fonts and shadow offsets scale with screen width
 * against a 1920-pixel reference. Start must run before OnGUI, because it builds the shadow styles
 * and stores the base font sizes that OnGUI rescales on every pass.
 */
using UnityEngine;

public class GestureButton : MonoBehaviour
{
    public InputManager.GestureAction gesture;

    public Rect virtualPosition;

    public ManagerMenu.XAlignementType xAlignement;
    public ManagerMenu.YAlignementType yAlignement;

    public Texture2D backgroundImage;
    public Texture2D chargedImage;
    
    public string title;
    public ManagerLanguages.eLocalizedStrings titleLocalized;
    public GUIStyle titleStyle;
    private GUIStyle titleShadow;
    /// <summary>
    /// Stores the unscaled size. OnGUI writes scaled sizes back into titleStyle, so rescaling from
    /// this stored value keeps the size from shrinking again on every pass.
    /// </summary>
    private int titleFontSize;

    public string content;
    public ManagerLanguages.eLocalizedStrings contentLocalized;
    public GUIStyle contentStyle;
    private GUIStyle contentShadow;
    private int contentFontSize;
    
    /// <summary>
    /// Used as the overlay alpha, so 0 hides the charged image and 1 shows it fully.
    /// </summary>
    private float charge;

    // Externally Editable vars
    [HideInInspector]
    public bool isActive = true;

    void Start()
    {
        charge = 0;

        titleShadow = new GUIStyle(titleStyle);
        titleShadow.normal.textColor = Color.black;
        titleFontSize = titleStyle.fontSize;

        contentShadow = new GUIStyle(contentStyle);
        contentShadow.normal.textColor = Color.black;
        contentFontSize = contentStyle.fontSize;
    }

    void OnGUI()
    {
        // For example, a 1280-pixel-wide screen gives a scale of about 0.667.
        float RefScreenScale = Screen.width / 1920.0f;

        titleStyle.fontSize = Mathf.CeilToInt(titleFontSize * RefScreenScale);
        titleShadow.fontSize = titleStyle.fontSize;

        contentStyle.fontSize = Mathf.CeilToInt(contentFontSize * RefScreenScale);
        contentShadow.fontSize = contentStyle.fontSize;

        Rect position = new Rect();
        position.x = virtualPosition.x * Screen.width;
        position.y = virtualPosition.y * Screen.height;
        position.width = virtualPosition.width * RefScreenScale;
        position.height = virtualPosition.height * RefScreenScale;

        // CONVERSION FROM LIB
        Vector2 centre = new Vector2(position.x, position.y);

        position.width = backgroundImage.width * RefScreenScale;
        position.height = backgroundImage.height * RefScreenScale;

        // The rectangle is centred on the origin, so the matrix translation set below places the
        // texture's middle exactly at centre.
        position.x = -position.width / 2;
        position.y = -position.height / 2;

        switch (xAlignement)
        {
            case ManagerMenu.XAlignementType.CENTER:
                break;
            case ManagerMenu.XAlignementType.LEFT_BORDER:
                // Adds half the scaled width, so a virtualPosition.x of 0 puts the left edge on
                // the screen border. A 200-pixel texture at scale 1 gets centre.x = 100.
                centre.x += ((backgroundImage.width * RefScreenScale) / 2);
                break;
            case ManagerMenu.XAlignementType.RIGHT_BORDER:
                // Mirrors the left case: a virtualPosition.x of 0 puts the right edge on the right
                // border, and negative fractions move the button inward.
                centre.x += Screen.width - ((backgroundImage.width * RefScreenScale) / 2);
                break;
        }

        switch (yAlignement)
        {
            case ManagerMenu.YAlignementType.MIDDLE:
                break;
            case ManagerMenu.YAlignementType.UPPER_BORDER:
                // Same rule vertically: a y of 0 with UPPER_BORDER puts the top edge at the top of
                // the screen.
                centre.y += ((backgroundImage.height * RefScreenScale) / 2);
                break;
            case ManagerMenu.YAlignementType.LOWER_BORDER:
                centre.y += Screen.height - ((backgroundImage.height * RefScreenScale) / 2);
                break;
        }
        // END CONVERSION


        if (isActive)
        {
            GUI.depth = GuiLayerManager.MENU_BUTTONS;

            // Translation only, with no rotation and unit scale, so the label and texture
            // rectangles stay in button-local coordinates.
            GUI.matrix = Matrix4x4.TRS(new Vector3(centre.x, centre.y, 0), Quaternion.Euler(new Vector3(0, 0, 0)), Vector3.one);

            GUI.DrawTexture(position, backgroundImage, ScaleMode.ScaleToFit);

            // The overlay fades in with charge. The colour is reset right after so the text and
            // other GUI drawing stay opaque.
            GUI.color = new Color(1, 1, 1, charge);

            GUI.DrawTexture(position, chargedImage, ScaleMode.ScaleToFit);

            GUI.color = Color.white;

            // An empty title skips both the shadow and the text label.
            if (title != string.Empty)
            {
                Rect shadowPosition = new Rect(position);
                // The shadow is offset 5 pixels right and down at 1920 width and scales with the
                // screen.
                shadowPosition.x += 5 * RefScreenScale;
                shadowPosition.y += 5 * RefScreenScale;

                GUI.Label(shadowPosition, title, titleShadow);

                GUI.Label(position, title, titleStyle);
            }

            if (content != string.Empty)
            {
                Rect shadowPosition = new Rect(position);
                shadowPosition.x += 5 * RefScreenScale;
                shadowPosition.y += 5 * RefScreenScale;

                GUI.Label(shadowPosition, content, contentShadow);

                GUI.Label(position, content, contentStyle);
            }

            // Restores the identity matrix so GUI code that runs later is not translated.
            GUI.matrix = Matrix4x4.identity;
        }
    }
}
