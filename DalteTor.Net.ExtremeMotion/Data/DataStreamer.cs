/*
 * Each fetch decodes the generator's latest cached metadata buffer into one skeleton record and
 * publishes it. The record holds a tracking id, a proximity value, the joints, the edge flags and
 * the process state. Only gesture kinds the stream handles that also appear in that buffer's
 * element map are decoded, each through a native decoder. Per-frame fields are reset, filled by
 * reference and then stored on the stream. Frame-ready args are set on the helper only when
 * decoding succeeded. An engine error clears the stream's signal and drops the frame.
 */
using System.Collections.Generic;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.Exceptions;
using DalteTor.Net.ExtremeMotion.Interop.Metadata;
using DalteTor.Net.ExtremeMotion.Interop.Types;
using DalteTor.Net.Interop.Manager;
using DalteTor.Net.Interop.Metadata;
using DalteTor.Net.Interop.Types;
using DalteTor.Net.Patterns;
using Tuple = System.Tuple;

namespace DalteTor.Net.ExtremeMotion.Data
{
	/// <summary>
	/// This streamer handles metadata streams and creates the Skeleton array.
	/// </summary>
	internal class DataStreamer : StreamerBase<DataStream, Skeleton[], DataFrameReadyEventArgs>
	{
		#region Fields

		private readonly GeneratorBase _generator;
		/// <summary>
		/// Obtained with an "as" cast, so it is null when the base helper is another type, and
		/// FetchFrame then does nothing.
		/// </summary>
		private readonly StreamerBase<DataStream, Skeleton[], DataFrameReadyEventArgs>.FrameStateHelper<DataStream, Skeleton[], DataFrameReadyEventArgs> _helper;
		private readonly DataStream _stream;

		/// <summary>
		/// Reused every frame, and its first element is passed by reference, so the native decoder
		/// fills this array in place.
		/// </summary>
		private DALTETOR_Joint_s[] _joints;
		private int _trackingId;
		private int _skeletonProximity;
		private FrameEdges _edges;
		private DALTETOR_ProcessStatus_e _state;
		/// <summary>
		/// Ten slots; the length is passed as the capacity when warnings are requested.
		/// </summary>
		private readonly DALTETOR_WARNING_e[] _clientWarnings;

		#endregion

		#region Constructor

		public DataStreamer(GeneratorBase generator)
			: base(new DataStream(generator), new ContextEventHandler<DataFrameReadyEventArgs>(ContextEventHandler<DataFrameReadyEventArgs>.ContextSynchronizationMethod.Post))
		{
			_generator = generator;
			_helper = FrameHelper as FrameStateHelper<DataStream, Skeleton[], DataFrameReadyEventArgs>;
			_stream = Stream;
			_joints = new DALTETOR_Joint_s[Skeleton.JointTypeValues.Length];
			_clientWarnings = new DALTETOR_WARNING_e[10];
		}

		#endregion

		#region Methods

		public override void FetchFrame()
		{
			if (_stream == null || _helper == null) return;

			FrameKey key;
			long timestamp;

			// When nothing is decoded or an engine error occurs, SetArgs is skipped for this
			// fetch.
			if (TryGetNextFrameInternalNoThrow(out key, out timestamp))
			{
				_helper.SetArgs(DataFrameReadyEventArgs.Create(_stream, key, timestamp));
			}
		}

		private bool TryGetNextFrameInternalNoThrow(out FrameKey key, out long timestamp)
		{
			key = FrameKey.Invalid;
			timestamp = 0;
			// Assign default values in case the main data is not available
			key = _generator.Cache.Latest.Key;
			_trackingId = -1;
			_skeletonProximity = -1;
			for (int i = 0; i < _joints.Length; i++)
			{
				// Each slot is reset with its index as the joint type, so slot i describes
				// JointType i even when no skeleton element arrives.
				_joints[i] = new DALTETOR_Joint_s { jointType = (JointType)i };
			}
			_edges = FrameEdges.None;
			bool anyAvailable = false;

			foreach (tagDALTETOR_MD_GESTURE_e handlable in _stream.Handleables)
			{
				int elementId;
				ulong metadataTimestamp;
				if (_generator.Cache.Latest.Value.Item2.TryGetValue(handlable, out elementId))
				{
					anyAvailable = true;

					try
					{
						// Several handleables may be present in one frame. They share the same
						// fields, and the timestamp is read again after each one.
						FetchFrameInternal(_generator.Cache.Latest.Value.Item1, handlable, elementId,
										   ref _trackingId, ref _skeletonProximity, ref _joints, ref _edges, ref _state);
						EngineErrorHandler.Handle(
							Decoder.GetMetadataTimeStamp(_generator.Cache.Latest.Value.Item1, out metadataTimestamp),
							"Failed calling GetMetadataTimeStamp");
						timestamp = (long)metadataTimestamp;
					}
					catch (GenericEngineErrorException)
					{
						//Might be possible to have no skeltons this frame
						//Even so, the metadata buffer will store head rotation
						//We should reset the NextFrameEvent so that Next* methods will block on the stream only
						//If its passed, this stream would be signaled no matter what, so NextAllFramesReady/Any would return the previous
						if (!SingletonBase<Properties>.Instance.Platform.Equals(PlatformType.Local))
						{
							_stream.NextFrameEvent.Reset();
						}
						_stream.IsSignaled = false;
						// Anything decoded for earlier handleables in this frame is discarded,
						// since nothing is stored.
						return false;
					}
				}
			}

			if (anyAvailable)
			{
				// Exactly one entry is stored, keyed by tracking id. That id remains -1 when only
				// the process-status element was present.
				_stream.StoreSkeletonData(key, timestamp,
					new[] { new KeyValuePair<int, System.Tuple<int, DALTETOR_Joint_s[], FrameEdges, DALTETOR_ProcessStatus_e>>(
						_trackingId, Tuple.Create(_skeletonProximity, _joints, _edges, _state)) });
			}

			return anyAvailable;
		}

		private void FetchFrameInternal(byte[] buffer, tagDALTETOR_MD_GESTURE_e handlable, int elementId,
										 ref int trackingId, ref int skeletonProximity, ref DALTETOR_Joint_s[] joints,
										 ref FrameEdges skeletonWarnings, ref DALTETOR_ProcessStatus_e state)
		{
			switch (handlable)
			{
				case tagDALTETOR_MD_GESTURE_e.DALTETOR_MD_enSPECIAL_SKELETON:
					int numberOfJoints = -1;
					EngineErrorHandler.Handle(
						SkeletonDecoder.DALTETOR_SDK_METADATA_GetSkeletonMetaData(
							buffer, elementId, ref trackingId, ref skeletonProximity, ref numberOfJoints, joints.Length, ref joints[0]),
						"Failed calling GetSkeletonMetaData");
					break;
				case tagDALTETOR_MD_GESTURE_e.DALTETOR_MD_enSPECIAL_PROC_STATUS:
					EngineErrorHandler.Handle(SkeletonDecoder.DALTETOR_SDK_METADATA_GetState(buffer, elementId, ref state),
											  "Failed calling GetState");
					break;
			}

			// This runs after every handleable, so the warnings from the last call are what get
			// stored.
			skeletonWarnings = FetchFrameEdges();
		}

		private FrameEdges FetchFrameEdges()
		{
			// Starts as the buffer capacity and is passed by reference. After the call, the loop
			// reads that many entries.
			int numOfWarnings = _clientWarnings.Length;
			_clientWarnings.Initialize();
			EngineErrorHandler.Handle(Client.GetLatestWarnings(_clientWarnings, ref numOfWarnings),
									  "Failed calling GetLatestWarning");
			FrameEdges result = FrameEdges.None;
			for (int i = 0; i < numOfWarnings; i++)
			{
				// Only the four position warnings are mapped, and any other codes are ignored. For
				// example, TOO_FAR plus TOO_LEFT gives Far | Left, which is 0x22.
				switch (_clientWarnings[i])
				{
					case DALTETOR_WARNING_e.DALTETOR_WARNING_JOINTS_TOO_FAR:
						result |= FrameEdges.Far;
						break;
					case DALTETOR_WARNING_e.DALTETOR_WARNING_JOINTS_TOO_NEAR:
						result |= FrameEdges.Near;
						break;
					case DALTETOR_WARNING_e.DALTETOR_WARNING_JOINTS_TOO_LEFT:
						result |= FrameEdges.Left;
						break;
					case DALTETOR_WARNING_e.DALTETOR_WARNING_JOINTS_TOO_RIGHT:
						result |= FrameEdges.Right;
						break;
				}
			}
			return result;
		}

		#endregion
	}
}
