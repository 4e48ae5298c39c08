/*
 * Joins a stream to its subscribers. A subclass fetches the newest frame into the stream's pool and
 * hands the event to its FrameStateHelper with SetArgs; the generator's thread later invokes the
 * helper, which raises the event and, while the all-frames event has subscribers, passes the event
 * on to the generator's all-frames streamer.
 */
using System;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.BaseTypes
{
    public abstract class StreamerBase<S, V, E> : IStreamer<FrameKey>
        where S : IStream
        where E : EventArgs
    {
        public class FrameStateHelper<TS, TV, TE> : IFrameStateHelper<FrameKey>
            where TS : IStream
            where TE : EventArgs
        {
            private readonly StreamerBase<TS, TV, TE> _streamer;
            private TE _args;

            internal FrameStateHelper(StreamerBase<TS, TV, TE> streamer)
            {
                _streamer = streamer;
            }

            public bool IsReadyForSetArgs
            {
                get { return _args == null; }
            }

            public long MostRecentTimestamp { get; private set; }

            public FrameKey MostRecentFrameKey { get; private set; }

            public void SetArgs(TE args)
            {
                var frameArgs = args as IFrameReadyEventArgs<FrameKey, TV>;
                if (frameArgs != null)
                {
                    MostRecentTimestamp = frameArgs.Timestamp;
                    MostRecentFrameKey = frameArgs.FrameKey;
                }
                _args = args;
            }

            /// <summary>
            /// Pending and not newer than the bar: an earlier time, or the same time and a frame
            /// number no higher.
            /// </summary>
            public bool IsCandidateForInvoke(long timestamp, FrameKey key)
            {
                return _args != null
                    && (MostRecentTimestamp < timestamp || MostRecentTimestamp == timestamp && MostRecentFrameKey.FrameNumberKey <= key.FrameNumberKey);
            }

            public void Invoke(object sender)
            {
                TE args = ResetAndReturnArgs() as TE;
                if (args == null)
                {
                    return;
                }
                _streamer.Handler.Invoke(sender, args);
                var generator = sender as GeneratorBase;
                if (_streamer.HasInternalInvocations && generator != null)
                {
                    generator._allFramesStreamer.Collect(args, MostRecentFrameKey, MostRecentTimestamp);
                }
            }

            public EventArgs ResetAndReturnArgs()
            {
                TE args = _args;
                _args = null;
                return args;
            }
        }

        protected StreamerBase(S stream, ContextEventHandler<E> handler)
        {
            Stream = stream;
            Handler = handler;
            FrameHelper = new FrameStateHelper<S, V, E>(this);
        }

        public S Stream { get; private set; }

        IStream IStreamer<FrameKey>.Stream
        {
            get { return Stream; }
        }

        public ContextEventHandler<E> Handler { get; private set; }

        public IFrameStateHelper<FrameKey> FrameHelper { get; private set; }

        public bool HasInvocations
        {
            get { return Handler.HasHandlers || HasInternalInvocations; }
        }

        public bool HasInternalInvocations { get; set; }

        public abstract void FetchFrame();
    }
}
