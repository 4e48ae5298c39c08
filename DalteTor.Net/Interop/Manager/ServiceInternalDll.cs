using System;
using System.Runtime.InteropServices;
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net.Interop.Manager
{
    class ServiceInternalDll
    {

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
        [DllImport(DllNames.INTERNAL_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_Init")]
        internal static extern DALTETOR_ERROR_e DALTETOR_SDK_SERVICE_Init(
           UInt32 password,
           Int32 range,
           ref SImageInfo imageInfo,
           byte[] control = null);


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
        [DllImport(DllNames.INTERNAL_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_Start")]
        internal static extern DALTETOR_ERROR_e DALTETOR_SDK_SERVICE_Start();


        /// <summary>
        /// Stop the front-end IP core. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function should be called when the algorithm is done or when the is need to stop the SDK from sending data from the device.
        /// </remarks>
        [DllImport(DllNames.INTERNAL_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_Stop")]
        internal static extern DALTETOR_ERROR_e DALTETOR_SDK_SERVICE_Stop();


        /// <summary>
        /// Close the front-end IP core. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function closes the SDK  and needs to be called at the end of the application.
        /// </remarks>
        [DllImport(DllNames.INTERNAL_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_Close")]
        internal static extern DALTETOR_ERROR_e DALTETOR_SDK_SERVICE_Close();


        /// <summary>
        /// Reset the front-end IP core. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function is used to release the NIRA camera, in case the camera is not exited properly or in case of an unrecoverable camera error.
        /// </remarks>
        [DllImport(DllNames.INTERNAL_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_Reset")]
        internal static extern DALTETOR_ERROR_e DALTETOR_SDK_SERVICE_Reset();


        /// <summary>
        /// Get the NIRA SDK version.
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        [DllImport(DllNames.INTERNAL_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_GetVersion")]
        internal static extern DALTETOR_ERROR_e DALTETOR_SDK_SERVICE_GetVersion(IntPtr versionBuffer, Int32 bufferLength);

        [DllImport(DllNames.INTERNAL_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_SetPowerLineFrequency")]
        internal static extern DALTETOR_ERROR_e DALTETOR_SDK_SERVICE_SetPowerLineFrequency(EPowerLineFrequency powerLineFrequency);
    }
}
