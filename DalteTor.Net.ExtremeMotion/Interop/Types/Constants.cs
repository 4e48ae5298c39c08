namespace DalteTor.Net.ExtremeMotion.Interop.Types
{

    /// <summary>
    /// Constants that are needed to control DalteTor components.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Max skeleton array size, which is 1.
        /// </summary>
        public const int MAX_SKELETON_ARRAY_SIZE = 1;
    }
}
