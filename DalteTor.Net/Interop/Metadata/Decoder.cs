using System;
using DalteTor.Net.Interop.Manager;
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net.Interop.Metadata
{
    class Decoder
    {
        private static Boolean isInternal()
        {
            return Client.IsInternal();
        }

       
        /// <summary>
        /// Retrieve metadata header information
        /// </summary>
        /// <returns>Error code</returns>
        /// <param name="metadata">Metadata buffer (Caller should allocate)</param>
        /// <param name="version">Set to valid on return</param>
        /// <param name="elementsNum">Set to valid on return</param>
        internal static DALTETOR_ERROR_e GetMetadataHeader(byte[] metadata, ref Int32 version, ref Int32 elementsNum)
        {
            if (!isInternal())
            {
                return DecoderExternalDll.GetMetadataHeader(metadata, ref version, ref elementsNum);
            }
            else
            {
                return DecoderInternalDll.DALTETOR_SDK_METADATA_GetMetadataHeader(metadata, ref version, ref elementsNum);
            }
        }

        /// <summary>
        /// Get metadata element header
        /// </summary>
        /// <returns>Error code</returns>
        /// <param name="metadata">Metadata buffer (Caller should allocate)</param>
        /// <param name="elementIndex">Metadata element index (Caller should allocate)</param>
        /// <param name="elementId">Set to valid on return</param>
        /// <param name="elementDataSize">Set to valid on return</param>
        internal static DALTETOR_ERROR_e GetElementHeader(byte[] metadata, Int32 elementIndex, ref Int32 elementId, ref Int32 elementDataSize)
        {
            if (!isInternal())
            {
                return DecoderExternalDll.GetElementHeader(metadata, elementIndex, ref elementId, ref  elementDataSize);
            }
            else
            {
                return DecoderInternalDll.DALTETOR_SDK_METADATA_GetElementHeader(metadata, elementIndex, ref elementId, ref elementDataSize);
            }
        }


        internal static DALTETOR_ERROR_e GetMetadataSerialNum(byte[] metadata, ref UInt32 serialNum)
        {
            if (!isInternal())
            {
                return DecoderExternalDll.GetMetadataSerialNum(metadata, ref serialNum);
            }
            else
            {
                return DecoderInternalDll.DALTETOR_SDK_METADATA_GetMetadataSerialNum(metadata, ref serialNum);
            }
        }

        internal static DALTETOR_ERROR_e GetMetadataTimeStamp(byte[] metadata, out UInt64 timeStamp)
        {
            if (!isInternal())
            {
                return DecoderExternalDll.GetMetadataTimeStamp(metadata, out timeStamp);
            }
            else
            {
                return DecoderInternalDll.DALTETOR_SDK_METADATA_GetMetadataTimeStamp(metadata, out timeStamp);
            }
        }
    }
}
