/*
 * Exposes native decoding of skeleton metadata, covering joints, head rotation and process state.
 * Each call goes to one of two bindings of the same entry points, chosen on every call by
 * Manager.Client.IsInternal(). SkeletonDecoderInternalDll resolves symbols from the running
 * process through Mono's "__Internal" library name; the other binding is used otherwise. All three
 * methods take the raw metadata buffer and an element index, return a DALTETOR_ERROR_e and write
 * their results through ref parameters.
 */
namespace DalteTor.Net.ExtremeMotion.Interop.Metadata
{
    using System.Runtime.InteropServices;
    using DalteTor.Net.ExtremeMotion.Data;
    using DalteTor.Net.ExtremeMotion.Interop.Types;
    using DalteTor.Net.Interop;
    using DalteTor.Net.Interop.Types;

    internal class SkeletonDecoder
    {
        /// <summary>
        /// Asked on every call rather than cached, so a change in the client's answer takes effect
        /// on the next decode.
        /// </summary>
        private static bool isInternal()
        {
            return DalteTor.Net.Interop.Manager.Client.IsInternal();
        }

        internal static DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetSkeletonMetaData(byte[] metadata, int elementIndex, ref int skeletonId, ref int skeletonProximity, ref int numOfJoints, int maxNumOfJoints, ref DALTETOR_Joint_s joints)
        {
            if (!isInternal())
            {
                // The ref joints argument is marshalled as the address of the caller's struct and
                // passed alongside maxNumOfJoints.
                return SkeletonDecoderExternalDll.DALTETOR_SDK_METADATA_GetSkeletonMetaData(metadata, elementIndex, ref skeletonId, ref skeletonProximity, ref numOfJoints, maxNumOfJoints, ref joints);
            }
            return SkeletonDecoderInternalDll.DALTETOR_SDK_METADATA_GetSkeletonMetaData(metadata, elementIndex, ref skeletonId, ref skeletonProximity, ref numOfJoints, maxNumOfJoints, ref joints);
        }

        internal static DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetHeadRotation(byte[] metadata, int elementIndex, ref int skeletonId, ref float heading, ref float attitude, ref float bank)
        {
            if (!isInternal())
            {
                return SkeletonDecoderExternalDll.DALTETOR_SDK_METADATA_GetHeadRotation(metadata, elementIndex, ref skeletonId, ref heading, ref attitude, ref bank);
            }
            return SkeletonDecoderInternalDll.DALTETOR_SDK_METADATA_GetHeadRotation(metadata, elementIndex, ref skeletonId, ref heading, ref attitude, ref bank);
        }

        internal static DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetState(byte[] metadata, int elementIndex, ref DALTETOR_ProcessStatus_e state)
        {
            if (!isInternal())
            {
                return SkeletonDecoderExternalDll.DALTETOR_SDK_METADATA_GetState(metadata, elementIndex, ref state);
            }
            return SkeletonDecoderInternalDll.DALTETOR_SDK_METADATA_GetState(metadata, elementIndex, ref state);
        }
    }

    internal class SkeletonDecoderInternalDll
    {
        /// <summary>
        /// With "__Internal", the runtime looks the symbol up in the executable itself rather than
        /// in a separate library, so these bindings resolve only where the native code is linked
        /// into the process.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "DALTETOR_SDK_METADATA_GetSkeletonMetaData")]
        internal extern static DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetSkeletonMetaData(byte[] metadata, int elementIndex, ref int skeletonId, ref int skeletonProximity, ref int numOfJoints, int maxNumOfJoints, ref DALTETOR_Joint_s joints);

        [DllImport("__Internal", EntryPoint = "DALTETOR_SDK_METADATA_GetHeadRotation")]
        internal extern static DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetHeadRotation(byte[] metadata, int elementIndex, ref int skeletonId, ref float heading, ref float attitude, ref float bank);

        [DllImport("__Internal", EntryPoint = "DALTETOR_SDK_METADATA_GetState")]
        internal extern static DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetState(byte[] metadata, int elementIndex, ref DALTETOR_ProcessStatus_e state);
    }
}
