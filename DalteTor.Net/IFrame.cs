namespace DalteTor.Net
{
    /// <summary>
    /// A frame opened from a frame-ready event; disposing it returns its pool entry to the stream.
    /// </summary>
    public interface IFrame<TFrameKey, TData>
    {
    }
}
