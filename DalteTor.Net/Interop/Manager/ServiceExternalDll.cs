using System;
using System.Runtime.InteropServices;
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net.Interop.Manager
{
    class ServiceExternalDll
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
        [DllImport(DllNames.MANAGER_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_Init", CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e Init(
         UInt32 password,
         DALTETOR_RANGE_e range,
         ref SImageInfo imageInfo,
         byte[] control = null);


        /// <summary>
        /// Starts the front-end IP core. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function should be called after the DALTETOR_SDK_SERVICE_Init function, and the algorithm is starting
        /// </remarks>
        [DllImport(DllNames.MANAGER_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_Start", CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e Start();


        /// <summary>
        /// Stop the front-end IP core. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function should be called when the algorithm is done or when the is need to stop the SDK from sending data from the device.
        /// </remarks>
        [DllImport(DllNames.MANAGER_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_Stop", CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e Stop();


        /// <summary>
        /// Close the front-end IP core. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function closes the SDK  and needs to be called at the end of the application.
        /// </remarks>
        [DllImport(DllNames.MANAGER_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_Close", CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e Close();


        /// <summary>
        /// Reset the front-end IP core. 
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        /// <remarks>
        /// This function is used to release the NIRA camera, in case the camera is not exited properly or in case of an unrecoverable camera error.
        /// </remarks>
        [DllImport(DllNames.MANAGER_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_Reset", CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e Reset();


        /// <summary>
        /// Get the NIRA SDK version.
        /// </summary>
        /// <returns>
        /// DALTETOR_ERROR_OK if Successful.
        /// </returns>
        [DllImport(DllNames.MANAGER_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_GetVersion", CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e GetVersion(IntPtr versionBuffer, Int32 bufferLength);

        [DllImport(DllNames.MANAGER_DLL_NAME, EntryPoint = "DALTETOR_SDK_SERVICE_SetPowerLineFrequency", CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e SetPowerLineFrequency(EPowerLineFrequency powerLineFrequency);
    }
}
