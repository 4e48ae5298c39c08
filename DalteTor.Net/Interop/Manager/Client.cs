using System;
using System.Linq;
using System.Runtime.InteropServices;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.Interop.Types;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.Interop.Manager
{
    class Client
    {
        internal static Boolean IsInternal()
        {
            return SingletonBase<Properties>.Instance.Platform == PlatformType.IOS;
        }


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
        internal static DALTETOR_ERROR_e RegisterManaged(Service.ManagedCallbackDelegate lpCallback, out Int32 clientId)
        {
            if (!IsInternal())
            {
                return ClientExternalDll.RegisterManaged(lpCallback, out clientId);
            }
            else
            {
                return ClientInternalDll.DALTETOR_SDK_SERVICE_CLIENT_RegisterManaged(lpCallback, out clientId);
            }
        }

        /// <summary>
        /// Unregisters the session from the SDK.
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <param name="clientId">
        /// The session ID to be unregistered.
        /// </param>
        internal static DALTETOR_ERROR_e UnRegister(Int32 clientId)
        {
            if (!IsInternal())
            {
                return ClientExternalDll.UnRegister(clientId);
            }
            else
            {
                return ClientInternalDll.DALTETOR_SDK_SERVICE_CLIENT_UnRegister(clientId);
            }
        }

        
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
        internal static DALTETOR_ERROR_e AddGestures(Int32 clientId, Int32 gesturesNum, tagDALTETOR_MD_GESTURE_e[] gesturesIds)
        {
            if (!IsInternal())
            {
                return ClientExternalDll.AddGestures(clientId, gesturesNum, gesturesIds);
            }
            else
            {
                return ClientInternalDll.DALTETOR_SDK_SERVICE_CLIENT_AddGestures(clientId, gesturesNum, gesturesIds);
            }
        }

        /// <summary>
        /// Remove a session from the SDK manager.
        /// </summary>
        /// <remarks>
        /// This function should usually be called at the end of the application, 
        /// unless the client chooses to call DALTETOR_SDK_SERVICE_CLIENT_AddGestures for other reasons. 
        /// After this function is called, the user can not get any metadata, 
        /// and the callback will not be called anymore.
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
        internal static DALTETOR_ERROR_e RemoveGestures(Int32 clientId, Int32 gesturesNum, tagDALTETOR_MD_GESTURE_e[] gesturesIds)
        {
            if (!IsInternal())
            {
                return ClientExternalDll.RemoveGestures(clientId, gesturesNum, gesturesIds);
            }
            else
            {
                return ClientInternalDll.DALTETOR_SDK_SERVICE_CLIENT_RemoveGestures(clientId, gesturesNum, gesturesIds);
            }
        }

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
        internal static DALTETOR_ERROR_e GetMetadata(Int32 clientId, [Out] byte[] metadata, ref Int32 remainingMetadatasCount)
        {
            if (!IsInternal())
            {
                return ClientExternalDll.GetMetadata(clientId, metadata, ref remainingMetadatasCount);
            }
            else
            {
                return ClientInternalDll.DALTETOR_SDK_SERVICE_CLIENT_GetMetadata(clientId, metadata, ref remainingMetadatasCount);
            }
        }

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
        internal static DALTETOR_ERROR_e GetImageById(UInt32 frameID, byte[] image)
        {
            if (!IsInternal())
            {
                return ClientExternalDll.GetImageById(frameID, image);
            }
            else
            {
                return ClientInternalDll.DALTETOR_SDK_SERVICE_CLIENT_GetImageById(frameID, image);
            }
        }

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
        /// <param name="timestamp">
        /// Timestamp of the received image
        /// </param>
        internal static DALTETOR_ERROR_e GetLastImage(byte[] pImage, out UInt32 frameId, out UInt32 timestamp)
        {
            if (!IsInternal())
            {
                return ClientExternalDll.GetLastImageEx(pImage, out frameId, out timestamp);
            }
            else
            {
                return ClientInternalDll.DALTETOR_SDK_SERVICE_CLIENT_GetLastImageEx(pImage, out frameId, out timestamp);
            }
        }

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
        internal static DALTETOR_ERROR_e GetLastMetadata(Int32 clientId, [Out] byte[] metadata)
        {
            if (!IsInternal())
            {
                return ClientExternalDll.GetLastMetadata(clientId, metadata);
            }
            else
            {
                return ClientInternalDll.DALTETOR_SDK_SERVICE_CLIENT_GetLastMetadata(clientId, metadata);
            }
        }


        /// <summary>
        /// GetLatestWarnings function receive 32 bit array of last FIFO cell 
        /// which contains event bits and warnings in bits
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <param name="warnings">
        /// Warning array buffer
        /// </param>
        /// <param name="warningsCount">
        /// Warning array buffer
        /// </param>
        internal static DALTETOR_ERROR_e GetLatestWarnings(DALTETOR_WARNING_e[] warnings, ref Int32 warningsCount)
        {
            if (!IsInternal())
            {
                return ClientExternalDll.GetLatestWarnings(warnings, ref warningsCount);
            }
            else
            {
                return ClientInternalDll.DALTETOR_SDK_SERVICE_CLIENT_GetLatestWarnings(warnings, ref warningsCount);
            }
        }
        
    }
}
