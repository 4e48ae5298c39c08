using System;
using System.Runtime.InteropServices;
using DalteTor.Net.Interop.Manager;
using DalteTor.Net.Interop.Types;
using DalteTor.Net.Patterns;


namespace DalteTor.Net.Interop.Metadata
{

    class DecoderExternalDll
    {
        
        /// <summary>
        /// Retrieve metadata header information
        /// </summary>
        /// <returns>Error code</returns>
        /// <param name="metadata">Metadata buffer (Caller should allocate)</param>
        /// <param name="version">Set to valid on return</param>
        /// <param name="elementsNum">Set to valid on return</param>
        [DllImport(DllNames.METADATA_DECODER_DLL_NAME, EntryPoint = "DALTETOR_SDK_METADATA_GetMetadataHeader", CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e GetMetadataHeader(byte[] metadata, ref Int32 version, ref Int32 elementsNum);

        /// <summary>
        /// Get metadata element header
        /// </summary>
        /// <returns>Error code</returns>
        /// <param name="metadata">Metadata buffer (Caller should allocate)</param>
        /// <param name="elementIndex">Metadata element index (Caller should allocate)</param>
        /// <param name="elementId">Set to valid on return</param>
        /// <param name="elementDataSize">Set to valid on return</param>
        [DllImport(DllNames.METADATA_DECODER_DLL_NAME, EntryPoint = "DALTETOR_SDK_METADATA_GetElementHeader", CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e GetElementHeader(
            byte[] metadata,
            Int32 elementIndex,
            ref Int32 elementId,
            ref Int32 elementDataSize);

        [DllImport(DllNames.METADATA_DECODER_DLL_NAME, EntryPoint = "DALTETOR_SDK_METADATA_GetMetadataTimeStamp", CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e GetMetadataTimeStamp(byte[] metadata, out UInt64 timeStamp);

        [DllImport(DllNames.METADATA_DECODER_DLL_NAME, EntryPoint = "DALTETOR_SDK_METADATA_GetMetadataSerialNum", CallingConvention = CallingConvention.StdCall)]
        internal static extern DALTETOR_ERROR_e GetMetadataSerialNum(
           byte[] metadata,
           ref UInt32 serialNum);
    }
}
