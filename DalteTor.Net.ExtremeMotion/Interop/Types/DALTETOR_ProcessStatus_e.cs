namespace DalteTor.Net.ExtremeMotion.Interop.Types
{
	internal enum DALTETOR_ProcessStatus_e
	{
		SS_INITIAL_WAIT,   // Skeleton tracking loop, object is alive, but no frames has been given yet.
		SS_BACKGROUND_COMPUTATION, // Loop trys to find background of the scene to do the Player Detection if "AutoBackgroundLearning" feature is on. This is necessary only one time, and skipped for all the other times (if wanted). Also processPercentCompleted returns both background computing and then calibrating if AutoBackgroundLearning=true
		SS_CALIBRATION,            // Loop tries to find a Skeleton by stabilizing body @ calibration pose.
		SS_STEADY                  // Loop tracks the skeleton, calibration is completed, skeleton deducing does not fail here. 
	}
}
