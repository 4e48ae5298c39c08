/*
 * Declares the metadata decoder entry points bound to the app's own linked symbols, which Decoder
 * uses when Client.IsInternal reports iOS. Unlike the external declarations these name no calling
 * convention, so the DllImport default applies.
 */
using System;
using System.Runtime.InteropServices;
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net.Interop.Metadata
{
    class DecoderInternalDll
    {
        [DllImport(DllNames.INTERNAL_DLL_NAME, EntryPoint = "DALTETOR_SDK_METADATA_GetMetadataHeader")]
        internal static extern DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetMetadataHeader(byte[] metadata, ref Int32 version, ref Int32 elementsNum);

        [DllImport(DllNames.INTERNAL_DLL_NAME, EntryPoint = "DALTETOR_SDK_METADATA_GetElementHeader")]
        internal static extern DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetElementHeader(byte[] metadata, Int32 elementIndex, ref Int32 elementId, ref Int32 elementDataSize);

        [DllImport(DllNames.INTERNAL_DLL_NAME, EntryPoint = "DALTETOR_SDK_METADATA_GetMetadataSerialNum")]
        internal static extern DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetMetadataSerialNum(byte[] metadata, ref UInt32 serialNum);

        /// <summary>
        /// The timestamp comes back as a 64-bit out value, while the serial number is a 32-bit ref
        /// value.
        /// </summary>
        [DllImport(DllNames.INTERNAL_DLL_NAME, EntryPoint = "DALTETOR_SDK_METADATA_GetMetadataTimeStamp")]
        internal static extern DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetMetadataTimeStamp(byte[] metadata, out ulong timeStamp);
    }
}
