/*
 * Reads body-tracking frames from the sensor library's Generator singleton and turns them into
 * static input values, which are then classified into game gestures. Two event handlers subscribed
 * in Start record joints, tracking state, warnings and a pointer position under skeletonLock.
 * Update copies that state out under the same lock, derives scaled head, spine and hand vectors,
 * and resets the generator after tracking stays lost. OnGUI draws the init-error, calibration or
 * first active warning popup and sets the Paused flag. XtrGameInputManager reads the static
 * vectors on each doUpdate and maps hand and head heights to one GestureAction.
 */
using System;
using System.Collections.Generic;
using DalteTor.Net;
using DalteTor.Net.ExtremeMotion;
using DalteTor.Net.ExtremeMotion.Data;
using DalteTor.Net.ExtremeMotion.Interop.Types;
using DalteTor.Net.ColorImage;
using UnityEngine;

public class XtrGameInput : MonoBehaviour
{
    /// <summary>
    /// Shown untranslated, upper-cased, on the calibration popup.
    /// </summary>
    private const string calibrationString = "Stay in the PSI pose for a few seconds to calibrate";
    /// <summary>
    /// Indices into Warnings and warningText, so the two arrays must list warnings in this order.
    /// The order also sets display priority in OnGUI, lowest index first, and MaxWarnings must
    /// equal the length of both.
    /// </summary>
    private const int WarningFar = 0;
    private const int WarningNear = 1;
    private const int WarningLeft = 2;
    private const int WarningRight = 3;
    private const int WarningTooManyPeople = 4;
    private const int WarningLightLow = 5;
    private const int WarningLightSaturation = 6;
    private const int MaxWarnings = 7;
    /// <summary>
    /// Reference screen size the popup textures and pixel offsets are laid out for; only the height
    /// is used for scaling.
    /// </summary>
    private const float RefDimX = 1280;
    private const float RefDimY = 960;

    /// <summary>
    /// Multipliers Update applies to normalized image-space differences, so XtrGameInputManager's
    /// thresholds are in these scaled units; at 20, a hand 0.2 above its shoulder gives 4.
    /// </summary>
    public float HandsSensibility = 20.0f;
    public float TurnSensibility = 10.0f;
    public float TurnDeadZone = 0.1f;

    /// <summary>
    /// Guards Warnings, state, Proximity, jointPos, lockedMousePos and StartingHead, which the
    /// frame handlers write and Update and OnGUI read.
    /// </summary>
    private object skeletonLock = new object();
    private bool[] Warnings;
    /// <summary>
    /// Seconds of lost tracking since tracking was last held. waitPsi is true from the start and
    /// after a generator reset until tracking is reached; while it is true, lost time is not
    /// counted.
    /// </summary>
    private float lostDelay;
    private bool waitPsi = true;
    /// <summary>
    /// Used to drop repeated or older data frames; -1 lets a first frame numbered 0 through.
    /// </summary>
    private long skeletonCurFrame = -1;
    private long skeletonLastFrame = -1;
    private TrackingState state = TrackingState.Calibrating;

    public Texture2D calibrationPopup;
    public Vector2 calibrationPos = new Vector2(0.5f, 0.5f);
    private Rect calibrationArea = new Rect();
    private Rect calibrationTextArea = new Rect();
    public Texture2D warningPopup;
    public Vector2 warningPos = new Vector2(0.5f, 0.5f);
    private Rect warningArea = new Rect();
    private Rect warningTextArea = new Rect();
    public ManagerLanguages.eLocalizedStrings[] warningText = new ManagerLanguages.eLocalizedStrings[] {
        ManagerLanguages.eLocalizedStrings.L_XTR_WARNING_0
        , ManagerLanguages.eLocalizedStrings.L_XTR_WARNING_1
        , ManagerLanguages.eLocalizedStrings.L_XTR_WARNING_2
        , ManagerLanguages.eLocalizedStrings.L_XTR_WARNING_3
        , ManagerLanguages.eLocalizedStrings.L_XTR_WARNING_4
        , ManagerLanguages.eLocalizedStrings.L_XTR_WARNING_5
        , ManagerLanguages.eLocalizedStrings.L_XTR_WARNING_6
    };
    public Font font;
    public int fontSize;
    public Color textColor = Color.yellow;
    private GUIStyle style;

    /// <summary>
    /// Rewrites the right hand's normalized coordinates in place into the value stored as the
    /// pointer position.
    /// </summary>
    private HoveringTranslator hovering;
    private float Proximity;
    /// <summary>
    /// Written by the frame handler under the lock and copied into mousePos by Update; it is (-1,
    /// -1) on frames where the head is not tracked.
    /// </summary>
    private Vector2 lockedMousePos;

    /// <summary>
    /// Outputs refreshed by Update for other scripts to read; being static, they are shared by
    /// every instance.
    /// </summary>
    public static Vector2 mousePos;
    public static Vector2 LeftHand = Vector2.zero;
    public static Vector2 RightHand = Vector2.zero;
    public static Vector2 Head = Vector2.zero;
    public static Vector2 SpineVect = Vector2.zero;
    private static Vector2 LeftShoulder = Vector2.zero;
    private static Vector2 RightShoulder = Vector2.zero;
    private static Vector2 Hip = Vector2.zero;
    public static Vector2 LeftAbsHand = Vector2.zero;
    public static Vector2 RightAbsHand = Vector2.zero;

    /// <summary>
    /// Tracking is set by Update from the latest tracking state. When WantTracking is false, OnGUI
    /// draws nothing.
    /// </summary>
    public static bool Tracking = false;
    public static bool WantTracking = true;
    /// <summary>
    /// Cleared at the start of each OnGUI call and set there when any warning is active; IsActive
    /// reads it.
    /// </summary>
    private static bool Paused = false;

    /// <summary>
    /// StartingHead is the head position from the first head-tracked frame after HeadFound was
    /// false; Update measures Head from it.
    /// </summary>
    private static bool HeadFound = false;
    private static Vector2 StartingHead = Vector2.zero;

    public static string trackingString = String.Empty;

    private void Start()
    {
        hovering = new HoveringTranslator();

        waitPsi = true;
        Warnings = new bool[MaxWarnings];

        // Both axes use the height ratio so popups keep their aspect; e.g. a 1080-pixel-high
        // screen gives 1080 / 960 = 1.125.
        float ddy = ((float)Screen.height / RefDimY);
        float ddx = ddy;

        style = new GUIStyle();
        style.font = font;
        style.fontSize = Mathf.RoundToInt(fontSize * Screen.height / RefDimY);
        style.normal.textColor = textColor;
        style.alignment = TextAnchor.MiddleCenter;
        style.fontStyle = FontStyle.Bold;
        style.wordWrap = true;

        // warningPos is turned from screen fractions into pixels in place, so this must run only
        // once. The popup is centered on its x with its top edge at its y; e.g. on 1920 wide with
        // a 900-pixel scaled popup, x = 960 - 450 = 510.
        warningPos.x *= Screen.width;
        warningPos.y *= Screen.height;
        warningArea.width = warningPopup.width * ddx;
        warningArea.height = warningPopup.height * ddy;
        warningArea.x = warningPos.x - warningArea.width / 2;
        warningArea.y = warningPos.y;

        // Text inset in scaled reference pixels: 40 from the left, 60 from the right (100 minus
        // 40), and 80 each from top and bottom.
        warningTextArea.x = warningArea.x + 40 * ddx;
        warningTextArea.width = warningArea.width - 100 * ddx;
        warningTextArea.y = warningArea.y + 80 * ddy;
        warningTextArea.height = warningArea.height - 160 * ddy;

        // rettangolo dove vanno disegnati l'area del popup e del testo del popup di calibrazione
        calibrationArea.width = calibrationPopup.width * ddx;
        calibrationArea.height = calibrationPopup.height * ddy;
        calibrationArea.x = calibrationPos.x * Screen.width - calibrationArea.width / 2;
        calibrationArea.y = calibrationPos.y * Screen.height;

        // Text starts 180 scaled pixels below the popup top and runs to its bottom edge, inset 30
        // on each side.
        calibrationTextArea.x = calibrationArea.x + 30 * ddx;
        calibrationTextArea.width = calibrationArea.width - 60 * ddx;
        calibrationTextArea.y = calibrationArea.y + 180 * ddy;
        calibrationTextArea.height = calibrationArea.height - 180 * ddy;

        // Subscribed last, after hovering and Warnings exist, because the handlers write to both.
        DalteTor.Net.Patterns.SingletonBase<Generator>.Instance.DataFrameReady += MyDataFrameReady;
        DalteTor.Net.Patterns.SingletonBase<Generator>.Instance.ColorImageFrameReady += ImageWarningHandler;
    }

    /// <summary>
    /// True only while tracked and no warning popup was shown on the latest OnGUI call.
    /// </summary>
    public static bool IsActive()
    {
        return Tracking && !Paused;
    }

    public static Vector2 GetStartingHead()
    {
        return StartingHead;
    }

    /// <summary>
    /// Holds the latest joint positions with y flipped, all zero while the head is not tracked.
    /// Update reads only these six keys, which exist from initialisation.
    /// </summary>
    private Dictionary<JointType, Vector2> jointPos = new Dictionary<JointType, Vector2>()
    {
        { JointType.HipCenter , Vector2.zero },
        { JointType.ShoulderLeft , Vector2.zero },
        { JointType.ShoulderRight , Vector2.zero },
        { JointType.HandRight , Vector2.zero },
        { JointType.HandLeft , Vector2.zero },
        { JointType.Head , Vector2.zero },
    };

    /// <summary>
    /// Copies the three image-based warning bits of each color frame into Warnings; the frame is
    /// disposed when the using block ends.
    /// </summary>
    private void ImageWarningHandler(object sender, ColorImageFrameReadyEventArgs e)
    {
        using (var frame = e.OpenFrame() as ColorImageFrame)
        {
            // Valid frame
            if (frame != null)
            {
                lock (skeletonLock)
                {
                    ImageWarnings warnings = frame.Warnings;
                    Warnings[WarningLightLow] = (warnings & ImageWarnings.EastimatedColorSensorLightLow) != 0;
                    Warnings[WarningLightSaturation] = (warnings & ImageWarnings.EstimatedColorSensorLightSaturation) != 0;
                    Warnings[WarningTooManyPeople] = (warnings & ImageWarnings.EstimatedTooManyPeople) != 0;
                }
            }
        }
    }

    private void MyDataFrameReady(object sender, DataFrameReadyEventArgs e)
    {
        // Only handle frames whose frame number has changed.
        using (var frame = e.OpenFrame() as DataFrame)
        {
            // Valid frame
            if (frame != null)
            {
                // A frame number not above the last accepted one, e.g. last 10 and current 10,
                // marks a repeated or out-of-order frame, which is skipped.
                skeletonCurFrame = frame.FrameKey.FrameNumberKey;
                // Checking for a new frame every now and again is a good idea to be safe.
                if (skeletonCurFrame <= skeletonLastFrame)
                {
                    return;
                }

                // Record last frame number.
                skeletonLastFrame = skeletonCurFrame;

                // Ok if we have got to here we know we have a valid skeleton
                Skeleton skeleton = frame.Skeletons[0];
                // Only the first skeleton in the frame is read.
                JointCollection Joints = skeleton.Joints;
                FrameEdges Edges = skeleton.ClippedEdges;
                float Prox = frame.Skeletons[0].Proximity.SkeletonProximity;
                // The pointer keeps (-1, -1) unless the head is tracked.
                float pointerX = -1;
                float pointerY = -1;

                lock (skeletonLock)
                {
                    // Stored for Update, which turns it into Tracking and trackingString.
                    state = skeleton.TrackingState;

                    // Recuperare la posizione delle mani

                    Warnings[WarningFar] = (Edges & FrameEdges.Far) != 0;
                    Warnings[WarningLeft] = (Edges & FrameEdges.Left) != 0;
                    Warnings[WarningNear] = (Edges & FrameEdges.Near) != 0;
                    Warnings[WarningRight] = (Edges & FrameEdges.Right) != 0;
                    Proximity = Prox;

                    // Joint positions are refreshed only while the head is tracked. Each y is 1
                    // minus the image value, e.g. 0.25 becomes 0.75, so a joint higher in the
                    // image gets a larger y.
                    if (Joints.Head.jointTrackingState == JointTrackingState.Tracked)
                    {
                        jointPos[JointType.HipCenter] = new Vector2(Joints.HipCenter.skeletonPoint.ImgCoordNormHorizontal, 1.0f - Joints.HipCenter.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.ShoulderLeft] = new Vector2(Joints.ShoulderLeft.skeletonPoint.ImgCoordNormHorizontal, 1.0f - Joints.ShoulderLeft.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.ShoulderRight] = new Vector2(Joints.ShoulderRight.skeletonPoint.ImgCoordNormHorizontal, 1.0f - Joints.ShoulderRight.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.HandRight] = new Vector2(Joints.HandRight.skeletonPoint.ImgCoordNormHorizontal, 1.0f - Joints.HandRight.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.HandLeft] = new Vector2(Joints.HandLeft.skeletonPoint.ImgCoordNormHorizontal, 1.0f - Joints.HandLeft.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.Head] = new Vector2(Joints.Head.skeletonPoint.ImgCoordNormHorizontal, 1.0f - Joints.Head.skeletonPoint.ImgCoordNormVertical);
                        // The first tracked head after a loss sets the reference for Head and
                        // reinitialises hovering with the current proximity and joints.
                        if (!HeadFound)
                        {
                            StartingHead = jointPos[JointType.Head];
                            hovering.Init(Proximity, Joints);
                        }
                        HeadFound = true;

                        // The pointer starts from the unflipped right-hand coordinates, which
                        // WHCoordsToScreenWH rewrites in place.
                        pointerX = Joints.HandRight.skeletonPoint.ImgCoordNormHorizontal;
                        pointerY = Joints.HandRight.skeletonPoint.ImgCoordNormVertical;
                        hovering.WHCoordsToScreenWH(ref pointerX, ref pointerY, Proximity, Joints);
                    }
                    else
                    {
                        // Zeroing makes Update's hand and spine vectors zero and lets the next
                        // tracked head capture a new StartingHead.
                        HeadFound = false;
                        jointPos[JointType.HipCenter] = Vector2.zero;
                        jointPos[JointType.ShoulderLeft] = Vector2.zero;
                        jointPos[JointType.ShoulderRight] = Vector2.zero;
                        jointPos[JointType.HandRight] = Vector2.zero;
                        jointPos[JointType.HandLeft] = Vector2.zero;
                        jointPos[JointType.Head] = Vector2.zero;
                    }

                    lockedMousePos = new Vector2(pointerX, pointerY);
                }
            }
        }
    }

    // gestisce la visualizzazione del popup di calibrazione e warnings
    private void OnGUI()
    {
        // Recomputed on every OnGUI call, which Unity can make several times per frame, and left
        // false on every early return.
        Paused = false;
        String warning = String.Empty;

        if (!WantTracking)
            return;

        // A large negative depth draws these popups above other GUI.
        GUI.depth = -1000;

        // Checks run in order: generator init failure, then lost tracking, then warnings; each
        // earlier case hides the later ones.
        if (!DaltetorGeneratorStateManager.InitOk)
        {
            GUI.DrawTexture(warningArea, warningPopup);
            GUI.Label(warningTextArea, DaltetorGeneratorStateManager.InitErrorString.ToUpper(), style);

            return;
        }

        // While untracked, both the calibration instruction and the raw tracking-state name are
        // shown.
        if (!Tracking)
        {
            GUI.DrawTexture(calibrationArea, calibrationPopup);
            GUI.Label(calibrationTextArea, calibrationString.ToUpper(), style);

            GUI.DrawTexture(warningArea, warningPopup);
            GUI.Label(warningTextArea, trackingString.ToUpper(), style);
            return;
        }

        lock (skeletonLock)
        {
            // visualizzazione warnings
            for (int i = 0; i < MaxWarnings; ++i)
            {
                if (Warnings[i])
                {
                    Paused = true;
                    warning = ManagerLanguages.instance.L(warningText[i]).ToUpper();
                    break;
                }
            }
        }

        if (Paused)
        {
            GUI.DrawTexture(warningArea, warningPopup);
            GUI.Label(warningTextArea, warning, style);
        }
    }
    
    /// <summary>
    /// Copies the shared state under the lock once per frame, then derives the static outputs
    /// outside it.
    /// </summary>
    private void Update() 
    {
        Vector2 leftHandPos, rightHandPos, headPos;
        Vector2 startHeadPos;
        lock (skeletonLock)
        {
            leftHandPos = jointPos[JointType.HandLeft];
            rightHandPos = jointPos[JointType.HandRight];
            headPos = jointPos[JointType.Head];
            LeftShoulder = jointPos[JointType.ShoulderLeft];
            RightShoulder = jointPos[JointType.ShoulderRight];
            Hip = jointPos[JointType.HipCenter];
            startHeadPos = StartingHead;
            Tracking = state == TrackingState.Tracked;
            trackingString = state.ToString();
            mousePos.x = lockedMousePos.x;
            mousePos.y = lockedMousePos.y;
        }

        // Once tracking has been reached, losing it for more than 0.5 s of frame time resets the
        // generator, about 31 frames at 60 fps. waitPsi then blocks further resets until tracking
        // returns.
        if (Tracking)
        {
            waitPsi = false;
            lostDelay = 0.0f;
        }
        else if (!waitPsi)
        {
            lostDelay += Time.deltaTime;
            if (lostDelay > 0.5f)
            {
                lostDelay = 0.0f;
                waitPsi = true;
                DalteTor.Net.Patterns.SingletonBase<Generator>.Instance.Reset();
            }
        }

        // Head is the offset from StartingHead. SpineVect is the head relative to the hip, with x
        // scaled by TurnSensibility and y by HandsSensibility. E.g. a head 0.005 right of the hip
        // at 10 gives 0.05, under the 0.1 dead zone, so x becomes 0.
        Head = (headPos - startHeadPos) * HandsSensibility;
        SpineVect.x = (headPos.x - Hip.x)*TurnSensibility;
        SpineVect.y = (headPos.y - Hip.y) * HandsSensibility;
        if (Mathf.Abs(SpineVect.x) < TurnDeadZone) SpineVect.x = 0;


        // Hands relative to their shoulders in scaled units, which XtrGameInputManager compares to
        // its thresholds; the Abs values keep the flipped image positions.
        LeftHand = (leftHandPos - LeftShoulder) * HandsSensibility;
        RightHand = (rightHandPos - RightShoulder) * HandsSensibility;
        LeftAbsHand = leftHandPos;
        RightAbsHand = rightHandPos;
    }
}


/// <summary>
/// Turns XtrGameInput's scaled vectors into one GestureAction per update for a single player.
/// </summary>
public class XtrGameInputManager : GameInput {
    /// <summary>
    /// Set by doUpdate while tracking is lost and calibration is wanted; IsOk reads it.
    /// </summary>
    private bool paused;
    private int numTracked;
    private int wantedUsers = 1; //per ora non lo usato!!
    private InputManager.GestureAction curPose;
    


    /// <summary>
    /// Crouch state with hysteresis, kept between updates.
    /// </summary>
    private bool crouch;
    


    void Start ()
    {
        paused = false;
        numTracked = 0;
        curPose = InputManager.GestureAction.NO_POSE;
        crouch = false;
	}


    public override void doUpdate()
    {
        GetComponent<DummyMenuCursor>().SetPos(MenuCursor.GetPos()); // the menu's pointer, in pixels, for the hold-still click
        // With tracking lost and calibration wanted, no player is counted and no pose is reported.
        if (!XtrGameInput.Tracking && InputManager.WantCalibration())
                {	
		    numTracked = 0;
		    paused = true;
		    curPose = InputManager.GestureAction.NO_POSE;
		    return;
        }
        paused = false;
        numTracked = 1; //per ora uso solo 1 utente
        // Reset on every update, so a pose is reported only on updates where it is held.
        curPose = InputManager.GestureAction.NO_POSE;
        //diversa posa in base all'altezza delle mani
        float lhand_x = XtrGameInput.LeftHand.x; //Left destra giocatore, Right sinistra giocatore
        float rhand_x = XtrGameInput.RightHand.x;
		float lhand = XtrGameInput.LeftHand.y;
		float rhand = XtrGameInput.RightHand.y;
		
        bool mezzo_sx = false, mezzo_dx = false, alta_sx = false, alta_dx = false;
        
        //zone verife logiche
        if (lhand >= 4f)
			alta_sx = true;
		else if (lhand >= 1.5f)
			mezzo_sx = true;
		if (rhand >= 4f)
			alta_dx = true;
		else if (rhand >= 1.5f)
			mezzo_dx = true;


//      zona pausa
        if(Mathf.Abs(lhand+0.5f)<3 && Mathf.Abs(rhand+0.5f)<3 && lhand_x <= -4.5f && rhand_x >= 4.5f) //mani basse e a lanciato
        {
            // Matches when both hands are between -3.5 and 2.5 vertically and spread sideways by
            // at least 4.5 each; e.g. left (-5, 0) with right (5, 1). It is checked before every
            // other pose and returns before the crouch update.
            curPose = InputManager.GestureAction.EXIT;
            return;
        }


        //---zona bassa---
		bool bassa_sx = false;
		// A hand is low when it is more than 2 scaled units below its shoulder.
		if (lhand < -2f)
			bassa_sx = true;
		bool bassa_dx = false;
		if (rhand < -2f)
			bassa_dx = true;
		
        // Crouch turns on when the head is more than 2 scaled units below its start and off only
        // above -0.5; values between keep the last state.
        float headY = XtrGameInput.Head.y;
        if(headY < -2f) //per non scambiare l'underarm con il serve_prepare
            crouch = true;
        else if(headY > -0.5)
            crouch = false;
        
		//Ok fin qui abbiamo trovato tutte le possibili zone delle mani, se sono in quella giusta passiamo alle pose
		
		if (bassa_sx && bassa_dx && lhand_x >= 0f && rhand_x <= -1f) { //Underarm mani parallele e basse con leggera flessione delle gambe (serve anche a limitare le pause)
            // Underarm needs both hands low with lhand_x at least 0 and rhand_x at most -1, and
            // takes priority over the crouch-dependent poses.
            curPose = InputManager.GestureAction.UNDERARM;
            return;
        }

        // While crouched, the attack and block checks are skipped. A single low hand gives
        // SERVE_PREPARE; otherwise control falls through to the RESUME check.
        if(crouch) //postura per la battuta => serve_prepare
        {
            if (bassa_sx && !bassa_dx && lhand_x < 1f) //Serve prepare: postura per attivare caricamento battuta
            {
                curPose = InputManager.GestureAction.SERVE_PREPARE;
                return;
            }
            else if (bassa_dx && !bassa_sx && rhand_x > -1f)
            {
                curPose = InputManager.GestureAction.SERVE_PREPARE;
                return;
            }
        }
		else
		{
			// Both hands high give ATTACK_SUPER if lhand_x is at least 1 and rhand_x at most -1,
			// and BLOCK otherwise; one high hand gives ATTACK.
			if (alta_dx && alta_sx)
			{ 	//Attack super = 2 mani alzate in posizione di attacco
				if (lhand_x >= 1f && rhand_x <= -1f)
				{
					curPose = InputManager.GestureAction.ATTACK_SUPER; //2mani alzate avanti: super attack
					return;
				}
				
				curPose = InputManager.GestureAction.BLOCK; //altrimenti block: super debuff (colpisce random avversario per alcuni turni)
				return;
			}
			else if (alta_sx)
			{
				curPose = InputManager.GestureAction.ATTACK;
				return;
			}
			else if (alta_dx)
			{
				curPose = InputManager.GestureAction.ATTACK;
				return;
			}
		}
		//Fin qui non ci sono poser principi, le sotto poser sono per la pausa del gioco (ha bisogno di un pelino più di fluidità)
		if (mezzo_sx && mezzo_dx) // Pausa/Resume
		{
			// Reached only if no earlier pose matched. Per hand, middle and high exclude each
			// other, so two middle hands never also satisfy the attack branch.
			curPose = InputManager.GestureAction.RESUME;
			return;
        }
        


    }

	/// <summary>
	/// Paused whenever XtrGameInput is not tracked or a warning popup is up.
	/// </summary>
	public override bool IsPaused()
	{
		if (XtrGameInput.IsActive())
			return false;
		else
			return true;
	}
	
	/// <summary>
	/// Uses this manager's own paused flag, unlike IsPaused.
	/// </summary>
	public override bool IsOk()
	{
		return XtrGameInput.Tracking && !paused;
	}
	
	
	public override int GetMaxSupportedPlayers()
	{
		return 1;
	}
	
	public override int GetNumPlayers()
	{
		return numTracked;
	}

	public override bool SetRequiredPlayers(int num)
	{
		// Only 1 is accepted since the maximum is 1; e.g. 0 or 2 return false and leave
		// wantedUsers unchanged.
		if (num>0 && num<=GetMaxSupportedPlayers()) {
			wantedUsers = num;
			return true;
		}
		
		return false;
	}

	public override InputManager.GestureAction GetCurPose(int player)
	{
        // The player argument is ignored, and the single current pose is returned.
        return curPose;
    }

    public override void ShowPointer(bool mode) { }
	
	
	// the hold-still click of the simulated pointer on this input's object
	public override float GetClick()
	{
		return GetComponent<DummyMenuCursor>().Clicked ? 1f : 0f;
	}
	
	// MenuCursor holds the menu's pointer in screen pixels; callers read 0..1
	public override Vector2 GetPointerPos()
	{
		// E.g. (960, 540) on a 1920x1080 screen gives (0.5, 0.5).
		return new Vector2(MenuCursor.GetPos().x / Screen.width, MenuCursor.GetPos().y / Screen.height);
	}
}
