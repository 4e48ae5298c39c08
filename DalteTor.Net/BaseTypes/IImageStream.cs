namespace DalteTor.Net.BaseTypes
{
    /// <summary>
    /// A stream of images, whose format fixes the size of each image buffer.
    /// </summary>
    public interface IImageStream
    {
        ImageInfo StreamImageInfo { get; }
    }
}
