using System;
using System.Runtime.InteropServices;
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net.Interop.Manager
{
    class Service
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void ManagedCallbackDelegate(Int32 metadataSize);

        private static Boolean isInternal()
        {
            return Client.IsInternal();
        }

        /// <summary>
        /// Initializes the SDK engine. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function need to called a single time when the application is starting.
        /// This function blocks the application until the device is initialized.
        /// </remarks>
        /// <param name="password">
        /// 32 bit integer to identify user application.
        /// Use 0 to specify generic application.
        /// </param>
        /// <param name="range">
        /// DALTETOR_RANGE_e  Range at which device will be optimized for (Mode 3)
        /// </param>
        /// <param name="imageInfo">
        /// Color image format and resolution (See image format param).
        /// </param>
        /// <param name="control">
        /// Data buffer that control NIRA device.
        /// </param>
        internal static DALTETOR_ERROR_e Init(UInt32 password, DALTETOR_RANGE_e range, ref SImageInfo imageInfo, byte[] control = null)
        {
            if (!isInternal())
            {
                return ServiceExternalDll.Init(password, range, ref imageInfo, control);
            }
            else
            {
                return ServiceInternalDll.DALTETOR_SDK_SERVICE_Init(password, (int)range, ref imageInfo, control);
            }
        }

        /// <summary>
        /// Starts the front-end IP core. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function should be called after the DALTETOR_SDK_SERVICE_Init 
        /// function, and the algorithm is starting
        /// </remarks>
        internal static DALTETOR_ERROR_e Start()
        {
            if (!isInternal())
            {
                return ServiceExternalDll.Start();
            }
            else
            {
                return ServiceInternalDll.DALTETOR_SDK_SERVICE_Start();
            }
        }

        /// <summary>
        /// Stop the front-end IP core. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function should be called when the algorithm is done or when the is need to stop the SDK from sending data from the device.
        /// </remarks>
        internal static DALTETOR_ERROR_e Stop()
        {
            if (!isInternal())
            {
                return ServiceExternalDll.Stop();
            }
            else
            {
                return ServiceInternalDll.DALTETOR_SDK_SERVICE_Stop();
            }
        }

        /// <summary>
        /// Close the front-end IP core. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function closes the SDK  and needs to be called at the end of the application.
        /// </remarks>
        internal static DALTETOR_ERROR_e Close()
        {
            if (!isInternal())
            {
                return ServiceExternalDll.Close();
            }
            else
            {
                return ServiceInternalDll.DALTETOR_SDK_SERVICE_Close();
            }
        }

        /// <summary>
        /// Reset the front-end IP core. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function is used to release the NIRA camera, in case the camera is not exited properly or in case of an unrecoverable camera error.
        /// </remarks>
        internal static DALTETOR_ERROR_e Reset()
        {
            if (!isInternal())
            {
                return ServiceExternalDll.Reset();
            }
            else
            {
                return ServiceInternalDll.DALTETOR_SDK_SERVICE_Reset();
            }
        }

        /// <summary>
        /// Get the NIRA SDK version.
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        internal static DALTETOR_ERROR_e GetVersion(IntPtr versionBuffer, int bufferLength)
        {
            if (!isInternal())
            {
                return ServiceExternalDll.GetVersion(versionBuffer, bufferLength);
            }
            else
            {
                return ServiceInternalDll.DALTETOR_SDK_SERVICE_GetVersion(versionBuffer, bufferLength);
            }
        }
    }
}
