/*
 * Keeps one persistent object that sets up, starts and stops the tracking Generator singleton
 * across scene loads. Awake lets only the first instance survive, caps the frame rate on mobile,
 * and initializes the Generator with a 640x480 image whose pixel order depends on the platform.
 * The first Update then starts the engine once, recording success in InitOk or a message in
 * InitErrorString, which the calibration popup reads. Quitting stops and shuts down the Generator.
 * On iOS, pausing stops it and resuming starts it again.
 */
using System;
using DalteTor.Net.ExtremeMotion;
using DalteTor.Net.ExtremeMotion.Data;
using DalteTor.Net;
using DalteTor.Net.Exceptions;
using DalteTor.Net.Patterns;
using UnityEngine;
using DalteTor.Net.BaseTypes;

public class DaltetorGeneratorStateManager : MonoBehaviour {
    /////////////////// Needed for generator compatibility with android /////////////////////
    
    static bool initDone = false;
    /// <summary>
    /// Set on duplicates that Awake destroys, so that their OnApplicationQuit returns early and
    /// does not stop the shared Generator.
    /// </summary>
    bool isClone = false;
    string cameraString = string.Empty;
    static String initError = String.Empty;
	public static bool CheckIfMouseNeeded = true;

    /// <summary>
    /// Becomes true only after Start succeeds in Update and false again on quit. It stays false
    /// after any start failure, because the start is never retried.
    /// </summary>
    private static bool initOk = false;

    public static bool InitOk
    {
        get { return initOk; }
    }

    //************* Needed to steup generator info - if a new camera come in ************

    public static ImageInfo GeneratorImageInfo { get; private set; }

    // ************Check if daltetor initialization is ok - if not - notify the user***************
    public static string InitErrorString
    {
        get { return initError; }
    }

    // Needed for generator compatibility with android
    void Awake()
    {
		// This reset runs even on a duplicate that is about to be destroyed, so every scene that
		// holds this component raises the flag again.
		CheckIfMouseNeeded = true;

        //check if we have destroyed already existing DaltetorGeneratorState game object during scene change.
        if (initDone)
        {
            // The static initDone survives scene loads, so a copy in a newly loaded scene finds it
            // set and removes itself. The original, kept alive by DontDestroyOnLoad, stays the
            // only owner.
            isClone = true;
            Destroy(gameObject);
            return;
        }

        initDone = true;
        DontDestroyOnLoad(this);

        // On Android, it is not possible to access the camera if the application's
        // targetFrameRate is too high -> changed to 10 frames per second.
        if (Application.platform == RuntimePlatform.Android)
            Application.targetFrameRate = 10;

        // iOS gets the same 10 frames-per-second cap as Android.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            Application.targetFrameRate = 10;

        PlatformType platform = getPlatformType();
        Debug.Log("Platform type detected: " + platform);
        //if platform is iOS then we go with bgr data else rgb data
        ImageInfo.ImageFormat changeModeTo = platform.Equals(PlatformType.iOS) ? ImageInfo.ImageFormat.BGR : ImageInfo.ImageFormat.RGB;

        // Initialize the Generator with:
        // - Image resolution of 640x480
        // - Image format depending on the platform
        GeneratorImageInfo = new ImageInfo (ImageResolution.Resolution640X480, changeModeTo);
        
        
        // Initialize only configures the engine; it is started later, from the first Update.
        SingletonBase<Generator>.Instance.Initialize(platform, GeneratorImageInfo);
    }
	/// <summary>
	/// If level is loaded - force to check game input
	/// </summary>
	void OnLevelWasLoaded(int level){
		CheckIfMouseNeeded = true;
    }
	/// <summary>
	/// Check if mobile or PC
	/// </summary>
	/// <returns>The type.</returns>
    public static PlatformType getPlatformType()
    {
        // Every platform other than Android and iPhone, the editor included, falls through to
        // Windows.
        PlatformType type = PlatformType.Windows;
        if (Application.platform == RuntimePlatform.Android)
        {
            type = PlatformType.Android;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            type = PlatformType.iOS;
        }
        return type;
    }

    private bool startAlreadyCalled = false;

    private void Update()
    {
        // To startup the Skeleton Frame data on Android,
        // the Update() method has to be called, since this is
        // where DALTETOR checks if the camera is present.
        if (!startAlreadyCalled)
        {
            try
            {
                // Each failure kind is caught separately. Every failure leaves initOk false and
                // stores the selected message followed by the exception text in parentheses, as in
                // "message (text)".
                SingletonBase<Generator>.Instance.Start();
                Debug.Log("GeneratorSingleton.Instance.Start() completed");
                cameraString = "Camera found. Engine started.";
                initOk = true;
            }
            catch (CameraAbsentException e)
            {
                cameraString = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_XTR_INIT_NOT_FOUND);
                Debug.LogError(cameraString + " " + e.Message);
                initError = cameraString + " (" + e.Message + ")";
            }
            catch (CameraBusyException e)
            {
                cameraString = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_XTR_INIT_BUSY);
                Debug.LogError(cameraString + " " + e.Message);
                initError = cameraString + " (" + e.Message + ")";
            }
            catch (Exception e)
            {
                cameraString = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_XTR_INIT_GENERIC_ERROR);
                Debug.LogError(cameraString + " " + e.Message);
                initError = cameraString + " (" + e.Message + ")";
            }

            //mark that we have already called start for Generator instance
            startAlreadyCalled = true;
        }
    }

    // When the application quits, the Generator has to be stopped.
    void OnApplicationQuit()
    {
        if (isClone)
            return;

        // this should be true so we stop only if we are the instance that has been running
        if (!initDone)
            return;

        // Clearing initDone first makes any later quit call return early instead of stopping the
        // engine again.
        initDone = false;
        Debug.Log("Stopping DALTETOR for application quit");
        // The engine is stopped and initOk cleared before Shutdown, so readers see the engine as
        // down before it is released.
        SingletonBase<Generator>.Instance.Stop();
        initOk = false;

        SingletonBase<Generator>.Instance.Shutdown();
    }

    // When the application is paused set the Generator to sleep mode ( g_generator->Stop() ).
    // When the application re-opens, use the Wake-Up method (g_generator->Start() ).
    void OnApplicationPause(bool paused)
    {
        // On iOS, it is not possible to use the camera if the application is not in the focus,
        // so stop and start xtr
        if (Application.platform == RuntimePlatform.IPhonePlayer && initOk)
        {
            // On other platforms the Generator keeps running while the application is paused.
            if (paused)
            {
                Debug.Log("Application in background");
                SingletonBase<Generator>.Instance.Stop();
            }
            else
            {
                Debug.Log("Application in foreground");
                SingletonBase<Generator>.Instance.Start();
            }
        }
    }
}
