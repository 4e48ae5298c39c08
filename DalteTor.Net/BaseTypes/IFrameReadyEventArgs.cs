namespace DalteTor.Net.BaseTypes
{
    /// <summary>
    /// The key and time of the frame an event announces; the dispatcher orders pending events by them.
    /// </summary>
    public interface IFrameReadyEventArgs<K, V>
    {
        K FrameKey { get; }

        long Timestamp { get; }
    }
}
