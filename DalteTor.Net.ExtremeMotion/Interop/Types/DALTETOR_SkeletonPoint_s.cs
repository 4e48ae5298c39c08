namespace DalteTor.Net.ExtremeMotion.Interop.Types
{
	internal struct DALTETOR_SkeletonPoint_s
	{
		/// <summary>
		/// 3D horizontal value
		/// </summary>
		public int x;
		/// <summary>
		/// 3D vertical value
		/// </summary>
		public int y;
		/// <summary>
		/// 3D depth value
		/// </summary>
		public int z;
		/// <summary>
		/// 2D horizontal value
		/// </summary>
		public int w;
		/// <summary>
		/// 2D vertical value
		/// </summary>
		public int h;
	}
}
