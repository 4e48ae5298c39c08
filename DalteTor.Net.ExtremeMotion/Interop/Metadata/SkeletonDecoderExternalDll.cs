using System.Runtime.InteropServices;
using DalteTor.Net.ExtremeMotion.Interop.Types;
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net.ExtremeMotion.Interop.Metadata
{
	/// <summary>
	/// Encapsulates the external calls to DALTETOR_SDK_Metadata.dll
	/// This class is internal because the inteded access to this dll is via the SkeletonDecoder class
	/// </summary>
	internal class SkeletonDecoderExternalDll
	{
		#region Methods

		[DllImport("DALTETOR_SDK_Metadata", CallingConvention = CallingConvention.Cdecl)]
		internal static extern DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetSkeletonMetaData(byte[] metadata, int elementIndex, ref int skeletonId, ref int skeletonProximity, ref int numOfJoints, int maxNumOfJoints, ref DALTETOR_Joint_s joints);

		[DllImport("DALTETOR_SDK_Metadata", CallingConvention = CallingConvention.Cdecl)]
		internal static extern DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetHeadRotation(byte[] metadata, int elementIndex, ref int skeletonId, ref float heading, ref float attitude, ref float bank);

		[DllImport("DALTETOR_SDK_Metadata", CallingConvention = CallingConvention.Cdecl)]
		internal static extern DALTETOR_ERROR_e DALTETOR_SDK_METADATA_GetState(byte[] metadata, int elementIndex, ref DALTETOR_ProcessStatus_e state);

		#endregion
	}
}
