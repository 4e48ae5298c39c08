using System;

namespace DalteTor.Net.ExtremeMotion.Data
{
	/// <summary>
	/// Frame edges - Off frame screen information reporting enums
	/// </summary>
	[Flags]
	public enum FrameEdges
	{
		None = 0x00000000,
		Right = 0x00000001,
		Left = 0x00000002,
		Near = 0x00000010,
		Far = 0x00000020
	}

	/// <summary>
	/// Tracking state enum
	/// </summary>
	public enum TrackingState
	{
		/// <summary>
		/// The initializing tracking state
		/// </summary>
		Initializing,

		/// <summary>
		/// The not tracked state
		/// </summary>
		NotTracked,

		/// <summary>
		/// The calibrating tracking state
		/// </summary>
		Calibrating,

		/// <summary>
		/// The tracked tracking State
		/// </summary>
		Tracked
	}
}
