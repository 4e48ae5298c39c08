namespace DalteTor.Net.BaseTypes
{
    /// <summary>
    /// Marks a frame that holds an image.
    /// </summary>
    public interface IImageFrame
    {
    }
}
