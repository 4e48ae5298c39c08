/*
 * A streamer pairs a stream with its subscribers. The generator's thread asks it to fetch a frame
 * when its stream is signalled; the fetched event waits in the FrameHelper until the thread invokes
 * the oldest pending one.
 */
using System;

namespace DalteTor.Net.BaseTypes
{
    public interface IStreamer<K>
    {
        IStream Stream { get; }

        IFrameStateHelper<K> FrameHelper { get; }

        /// <summary>
        /// True when someone listens: its own subscribers, or the all-frames event.
        /// </summary>
        bool HasInvocations { get; }

        bool HasInternalInvocations { get; set; }

        void FetchFrame();
    }

    /// <summary>
    /// Holds at most one pending event. Ready for new args while nothing is pending; a candidate
    /// for invocation while something is pending and is older than the bar given.
    /// </summary>
    public interface IFrameStateHelper<K>
    {
        bool IsReadyForSetArgs { get; }

        bool IsCandidateForInvoke(long timestamp, K key);

        long MostRecentTimestamp { get; }

        K MostRecentFrameKey { get; }

        /// <summary>
        /// Raises the pending event from the sender (the generator) and clears it.
        /// </summary>
        void Invoke(object sender);

        /// <summary>
        /// Takes the pending event without raising it.
        /// </summary>
        EventArgs ResetAndReturnArgs();
    }
}
