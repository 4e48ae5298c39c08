using System;
using System.Runtime.InteropServices;
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net.Interop.Manager
{

    class ClientExternalDll
    {
        /// <summary>
        /// Registers the session with the SDK.
        /// Once a session has been registered the user can use any of the below functions for service
        /// The caller can query the buffer size
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <param name="lpCallback">
        /// The callback function that the SDK calls when an event is fired.
        /// </param>
        /// <param name="clientId">
        /// Set to valid on return
        /// </param>
        [DllImport(DllNames.MANAGER_DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e RegisterManaged(Service.ManagedCallbackDelegate lpCallback, out Int32 clientId);

        /// <summary>
        /// Unregisters the session from the SDK.
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <param name="clientId">
        /// The session ID to be unregistered.
        /// </param>
        [DllImport(DllNames.MANAGER_DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e UnRegister(Int32 clientId);

        
        /// <summary>
        /// Add gestures to the SDK. 
        /// </summary>
        /// <remarks>
        /// Gestures that are not added to the SDK are ignored. 
        /// Gestures whose ID is not a valid ID of a gesture that the SDK supports are ignored.
        /// </remarks>
        /// <param name="clientId">
        /// The session ID to be registered.
        /// </param>
        /// <param name="gesturesNum">
        /// Number of gestures to be added.
        /// </param>
        /// <param name="gesturesIds">
        /// Gestures IDs of the gestures to be added.
        /// </param>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        [DllImport(DllNames.MANAGER_DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e AddGestures(Int32 clientId, Int32 gesturesNum, tagDALTETOR_MD_GESTURE_e[] gesturesIds);

        /// <summary>
        /// Remove a session from the SDK manager.
        /// </summary>
        /// <remarks>
        /// This function should usually be called at the end of the application, unless the client chooses to call DALTETOR_SDK_SERVICE_CLIENT_AddGestures for other reasons. 
        /// After this function is called, the user can not get any metadata, and the callback will not be called anymore.
        /// </remarks>
        /// <param name="clientId">
        /// The session ID of the user who want to remove the gestures.
        /// </param>
        /// <param name="gesturesNum">
        /// Number of gestures to be removed.
        /// </param>
        /// <param name="gesturesIds">
        /// Gestures IDs of the gestures to be removed.
        /// </param>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        [DllImport(DllNames.MANAGER_DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e RemoveGestures(Int32 clientId, Int32 gesturesNum, tagDALTETOR_MD_GESTURE_e[] gesturesIds);

        /// <summary>
        /// TThis function gets the metadata of an oldest unread metadata result.
        /// </summary>
        /// <param name="clientId">
        /// The session ID of the user.
        /// </param>
        /// <param name="metadata">
        /// The buffer that will be filled by the metadata result.
        /// </param>
        /// <param name="RemainingMetadatasCount">
        /// Would be filled by the number of remaining unread metadata results. 
        /// </param>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        [DllImport(DllNames.MANAGER_DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e GetMetadata(Int32 clientId, [Out] byte[] metadata, ref Int32 RemainingMetadatasCount);

        /// <summary>
        /// Get image info based on frame id.
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function needs to be called after metadata callback is called for a given frameID.
        /// </remarks>
        /// <param name="frameID">
        /// The frame id of the received image.
        /// </param>
        /// <param name="image">
        /// Data buffer of color image
        /// </param>
        [DllImport(DllNames.MANAGER_DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e GetImageById(UInt32 frameID, byte[] image);

        /// <summary>
        /// Get last image.
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function needs to be called after metadata callback is called for a given frameID.
        /// </remarks>
        /// <param name="frameId">
        /// The frame id of the received image.
        /// </param>
        /// <param name="pImage">
        /// Data buffer of color image
        /// </param>
        [DllImport(DllNames.MANAGER_DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e GetLastImageEx(byte[] pImage, out uint frameId, out uint timestamp);

        /// <summary>
        /// Get last unread metadata
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function required for compatibility (DONT USE IT !!!!!)
        /// </remarks>
        /// <param name="clientId">
        /// The session ID of the user.
        /// </param>
        /// <param name="metadata">
        /// Data buffer of color image
        /// </param>
        [DllImport(DllNames.MANAGER_DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e GetLastMetadata(Int32 clientId, [Out] byte[] metadata);

        [DllImport(DllNames.MANAGER_DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e GetLatestWarnings(DALTETOR_WARNING_e[] warnings, ref Int32 warningsCount);
    }
}
