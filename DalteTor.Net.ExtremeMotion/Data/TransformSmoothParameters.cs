namespace DalteTor.Net.ExtremeMotion.Data
{
	public class TransformSmoothParameters
	{
		public TransformSmoothParameters()
		{
			// Some smoothing with little latency (defaults).
			// Only filters out small changes while not
			// affecting latency.
			Smoothing = 0.35f;
			Correction = 0.7f;
			OutlierRemovalSensitivity = 10;
			MaxNumberOfConsecutiveRemovals = 10;
		}

		/// <summary>
		/// The smoothing continuity. 0: more info, 1: smoother
		/// </summary>
		public float Smoothing { get; set; }

		/// <summary>
		/// The correction continuity. 0: more correction, 1: less correction
		/// </summary>
		public float Correction { get; set; }

		/// <summary>
		/// How aggressively to remove outliers
		/// </summary>
		public int OutlierRemovalSensitivity { get; set; }

		/// <summary>
		/// Maximum number of consecutive outliers before still considering the sample good
		/// </summary>
		public int MaxNumberOfConsecutiveRemovals { get; set; }
	}
}
