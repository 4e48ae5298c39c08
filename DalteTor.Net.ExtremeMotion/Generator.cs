using System;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.ExtremeMotion.Data;
using DalteTor.Net.Interop.Types;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.ExtremeMotion
{
	/// <summary>
	/// Represents the main class in charge of the entire DALTETOR SDK
	/// </summary>
	public class Generator : GeneratorBase
	{
		#region Fields

		private readonly StreamerBase<DataStream, Skeleton[], DataFrameReadyEventArgs> _dataStreamer;

		#endregion

		#region Properties

		public DataStream DataStream
		{
			get { return _dataStreamer.Stream; }
		}

		#endregion

		#region Constructor

		internal Generator()
			: base(DALTETOR_RANGE_e.DALTETOR_RANGE_unEXTENDED)
		{
			_dataStreamer = new DataStreamer(this);
			Streamers.Add(_dataStreamer);
		}

		#endregion

		#region Events

		///<summary>
		/// Triggered when a new 'data' frame is received
		/// </summary>
		public event EventHandler<DataFrameReadyEventArgs> DataFrameReady
		{
			add
			{
				_dataStreamer.Handler.AddHandler(value);
				_dataStreamer.Stream.Enable();
			}
			remove
			{
				_dataStreamer.Handler.RemoveHandler(value);
				using (EnterWriteLock())
				{
					if (!_dataStreamer.HasInvocations)
					{
						_dataStreamer.Stream.Disable();
					}
				}
			}
		}

		#endregion
	}
}
