/*
 * Connects to the engine, switches tracking on and off, and runs one background thread that hands
 * frames from every registered stream to its subscribers. Initialize stores the image format and
 * the platform, then RequestEngineRunning opens the service, registers a client and starts either
 * the push thread or the polling thread. Start, Stop and Reset then drive tracking, and _state
 * records the step reached. On each update, OnCallBackBase refreshes the metadata cache and flags
 * every streamer whose handled gestures appear in the newest entry. The thread then fetches the
 * flagged frames, invokes streamers one at a time and raises the all-frames event last. Shutdown
 * and Dispose undo the setup in reverse order, and all state changes happen inside the base
 * class's upgradeable-read and write locks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DalteTor.Net.Interop.Types;
using DalteTor.Net.Exceptions;
using DalteTor;
using DalteTor.Net;
using DalteTor.Net.Interop.Manager;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.Patterns;
using DalteTor.Net.AllFrames;
using DalteTor.Net.ColorImage;

namespace DalteTor.Net.BaseTypes
{
    /// <summary>
    /// Subclasses choose the range passed to the engine and may override Init.
    /// </summary>
    public abstract class GeneratorBase : InteropSyncBase, IGenerator
    {
        #region Nested Types

        /// <summary>
        /// Idle means not connected. Initialized is set after the thread starts and again after
        /// Stop, Started after Start, and Resumed after Reset. IsInitialized treats every value
        /// other than Idle as initialized.
        /// </summary>
        protected enum GeneratorState
        {
            Idle        = 0,
            Initialized = 1,
            Resumed     = 2,
            Started     = 3
        }

        #endregion Nested Types

        #region Constants

        /// <summary>
        /// Number of entries the metadata cache is built with.
        /// </summary>
        private const int CACHE_POOL_DEPTH = 2;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Written only while the write lock is held. IsInitialized reads it without a lock.
        /// </summary>
        protected GeneratorBase.GeneratorState _state;
        protected readonly DALTETOR_RANGE_e       _range;

        /// <summary>
        /// A new kill event is created for each run and passed to the thread, which disposes it
        /// through its using block. InternalShutdown sets the event and then drops this reference.
        /// </summary>
        private ManualResetEvent                          _hKillThread;
        private Thread                                    _thread;
        /// <summary>
        /// Delegate passed to Client.RegisterManaged. OnCallBack is added to it only under the push
        /// policy, so under polling nothing is attached to it here.
        /// </summary>
        private Service.ManagedCallbackDelegate           _cacheCallback;
        private readonly ColorImageStreamer               _colorImageStreamer;
        internal readonly AllFramesStreamer               _allFramesStreamer;
        private readonly MetadataCache                    _metadataCache;
        /// <summary>
        /// Only the color image streamer is added, so the dispatch loops and
        /// SignalAllHandleableStreams visit it alone. The all-frames streamer is kept apart and
        /// served once after each dispatch pass.
        /// </summary>
        private readonly ThreadSafeList<IStreamer<FrameKey>> _streamers;
        /// <summary>
        /// Assigned by the out argument of Client.RegisterManaged and passed back to
        /// Client.UnRegister on shutdown.
        /// </summary>
        private int                                       _clientID;

        #endregion Fields

        #region Properties

        internal ColorImageStreamer ColorImageStreamer
        {
            get { return _colorImageStreamer; }
        }

        internal IMetadataCache Cache
        {
            get { return _metadataCache; }
        }

        internal ThreadSafeList<IStreamer<FrameKey>> Streamers
        {
            get { return _streamers; }
        }

        public int ClientID
        {
            get { return _clientID; }
        }

        #endregion Properties

        #region Constructor

        protected GeneratorBase(DALTETOR_RANGE_e range)
        {
            _range     = range;
            _state     = GeneratorState.Idle;
            _streamers = new ThreadSafeList<IStreamer<FrameKey>>();
            _metadataCache     = new MetadataCache(this, CACHE_POOL_DEPTH);
            _colorImageStreamer = new ColorImageStreamer(this);
            Streamers.Add(_colorImageStreamer);
            _allFramesStreamer = new AllFramesStreamer(this);
        }

        #endregion Constructor

        #region ThreadDataFlow

        /// <summary>
        /// Returns false when the cache reports no update. No stream is then flagged, and the
        /// polling loop skips dispatch for that cycle.
        /// </summary>
        private bool OnCallBackBase()
        {
            if (!_metadataCache.OnCallback())
            {
                return false;
            }
            SignalAllHandleableStreams();
            return true;
        }
        
        /// <summary>
        /// For each streamer, scans its handleables for a key in the latest cache entry's
        /// dictionary. The first match flags the stream and breaks, so a stream is flagged at most
        /// once per update. IsSignaled is always set, but the event is set only off iOS; the
        /// polling loop matches this by reading IsSignaled on iOS and the event on every other
        /// platform.
        /// </summary>
        private void SignalAllHandleableStreams()
        {
            foreach (var streamer in _streamers)
            {
                foreach (var handleable in streamer.Stream.Handleables)
                {
                    if (Cache.Latest.Value.Item2.ContainsKey(handleable))
                    {
                        // Optimization not necessary for ios because of manual reset events overhead increase and because
                        // the bool streamers updates 60 times per second
                        if (!SingletonBase<Properties>.Instance.Platform.Equals(PlatformType.IOS))
                        {
                            streamer.Stream.NextFrameEvent.Set();
                        }
                        streamer.Stream.IsSignaled = true;
                        break;
                    }
                }
            }
        }

        protected virtual void Init()
        {
            // Image info comes from the color stream, which Initialize filled just before this is
            // called.
            SImageInfo img_info = new SImageInfo(_colorImageStreamer.Stream.StreamImageInfo);
            // The range and the image info are passed by ref to Service.Init. A
            // GenericEngineErrorException thrown from here is caught by RequestEngineRunning.
            EngineErrorHandler.Handle(Service.Init(1611521773, _range, ref img_info, null), "Service connection initialization failed.");
        }

        /// <summary>
        /// Adapts the registered callback signature: the int argument is ignored and the bool
        /// result is discarded.
        /// </summary>
        private void OnCallBack(int metadataSize)
        {
            OnCallBackBase();
        }

        #endregion ThreadDataFlow


        #region EngineMethods


        /// <summary>
        /// Enabling acts only from Idle, so a second Initialize call while running does nothing.
        /// Disabling always runs InternalShutdown, whatever the state.
        /// </summary>
        private void RequestEngineRunning(bool enable, StreamingPolicy streamingPolicy)
        {
            using (var readLock = EnterUpgradeableReadLock())
            {
                if (enable) // state machine
                {
                    if (_state.Equals(GeneratorState.Idle))
                    {
                        using (var writeLock = readLock.UpgradeToWrite())
                        {
                            try
                            {
                                Init();
                            }
                            catch (GenericEngineErrorException)
                            {
                                // Tears down whatever Init left open, then rethrows so the caller
                                // still sees the original engine error, even when closing fails too.
                                try
                                {
                                    InternalShutdown();
                                }
                                catch {}
                                throw;
                            }

                            // The event must be new because the previous run's thread disposed the
                            // old one when it exited.
                            _hKillThread = new ManualResetEvent(false);
                            _hKillThread.Reset(); // clear kill flag for process thread           
                            // Push waits on stream events that the registered callback sets. Poll
                            // sleeps and calls OnCallBackBase itself.
                            if (streamingPolicy.Equals(StreamingPolicy.PUSH))
                            {
                                _thread = new Thread(MainBackgroundThreadProc);
                                _cacheCallback = OnCallBack;
                            }
                            else 
                            {
                                _thread = new Thread(MainPollingBackgroundThreadProc);
                            }
                            // If this throws, what Init opened is torn down and _state is left at
                            // Idle, because the state is set only after the thread starts.
                            try
                            {
                                EngineErrorHandler.Handle(Client.RegisterManaged(_cacheCallback, out _clientID), "Attempt to register caching callback failed");
                            }
                            catch (GenericEngineErrorException)
                            {
                                // The thread never started: the teardown must not wait for it, and
                                // its kill event is disposed here.
                                _thread = null;
                                using (_hKillThread)
                                {
                                    InternalShutdown();
                                }
                                throw;
                            }
                            _thread.Name         = string.Format("Background {0} Thread", GetType().ToString());
                            // A background thread does not keep the process alive if Shutdown is
                            // never called.
                            _thread.IsBackground = true;
                            _thread.Start(_hKillThread); // kick off processing thread
                            _state = GeneratorState.Initialized;
                        }
                    }
                }
                else
                {
                    using (var writeLock = readLock.UpgradeToWrite())
                    {
                        InternalShutdown();
                    }
                }
            }
        }

        /// <summary>
        /// _state goes to Idle first and every stream is disabled. An unregister error is swallowed
        /// so that Service.Close still runs. The outer finally always stops the thread, even when
        /// Close throws.
        /// </summary>
        private void InternalShutdown()
        {
            _state = GeneratorState.Idle;
            foreach (var streamer in _streamers)
            {
                streamer.Stream.Disable();
            }
            try
            {
                try
                {
                    try
                    {
                        EngineErrorHandler.Handle(Client.UnRegister(ClientID), "Attempt to un-register caching callback failed");    
                    }
                    catch {}
                }
                finally //whatever happens close connection
                {
                    EngineErrorHandler.Handle(Service.Close(), "Service connection closing failed.");
                }
            }
            finally
            {
                if (_hKillThread != null)
                {
                    // Both loops see this signal: the polling loop tests it at the top of each
                    // pass, and the push loop gets it from WaitAny.
                    _hKillThread.Set(); // set kill flag for process thread
                    _hKillThread = null;
                }
                if (_thread != null)
                {
                    // Blocks until the background thread has left its loop and disposed the kill
                    // event.
                    _thread.Join(); //signal the thread to stop and wait for it.
                    _thread = null;
                }
            }
        }

        /// <summary>
        /// No state is checked: Start and Stop go straight to the engine. _state is updated only if
        /// the error handler does not throw first.
        /// </summary>
        private void RequestEngineTracking(bool enable)
        {
            using (var readLock = EnterUpgradeableReadLock())
            {
                if (enable) // state machine
                {
                    using (var writeLock = readLock.UpgradeToWrite())
                    {
                        EngineErrorHandler.Handle(Service.Start(), "Attempt to acquire tracking failed.");
                        _state = GeneratorState.Started;
                    }
                }
                else
                {
                    using (var writeLock = readLock.UpgradeToWrite())
                    {
                        EngineErrorHandler.Handle(Service.Stop(), "Attempt to stop tracking failed.");
                        _state = GeneratorState.Initialized;
                    }
                }
            }
        }

        #endregion EngineMethods

        #region IGenerator

        #region ColorImageStreamer

        /// <summary>
        /// Adding a handler enables the stream, which subscribes its gesture for the client.
        /// Removing the last handler disables the stream under the write lock.
        /// </summary>
        public event EventHandler<ColorImageFrameReadyEventArgs> ColorImageFrameReady
        {
            add
            {
                ColorImageStreamer.Handler.AddHandler(value);
                ColorImageStreamer.Stream.Enable();
            }
            remove
            {
                ColorImageStreamer.Handler.RemoveHandler(value);
                using (EnterWriteLock())
                {
                    if (!ColorImageStreamer.HasInvocations)
                    {
                        ColorImageStreamer.Stream.Disable();
                    }
                }
            }
        }

        #endregion //ColorImageStreamer

        /// <summary>
        /// Indicates whether "GeneratorBase.Initialize()" was called or not
        /// </summary>
        public bool IsInitialized { get { return !GeneratorState.Idle.Equals(_state); } }

        public void Initialize(PlatformType platformType)
        {
            // The default is 640x480 RGB888.
            var imageInfo = new ImageInfo(ImageResolution.Resolution640x480, ImageInfo.ImageFormat.RGB888);
            Initialize(platformType, imageInfo);
        }

        public void Initialize(PlatformType platformType, ImageInfo imageInfo)
        {
            // The image info must be stored before RequestEngineRunning, because Init reads it.
            _colorImageStreamer.Stream.StreamImageInfo = imageInfo;
            // The platform must be set before RuntimeProperties.StreamingPolicy is read, because
            // it decides between push and poll.
            SingletonBase<Properties>.Instance.Platform = platformType;
            RequestEngineRunning(true, RuntimeProperties.StreamingPolicy);
        }

        public void Shutdown()
        {
            RequestEngineRunning(false, StreamingPolicy.PUSH); //policy dose not matter on shutdown
        }

        #region AllFramesStreamer

        /// <summary>
        /// Adding a handler marks every streamer as having internal invocations and enables its
        /// stream. This keeps streams fetching even when they have no subscribers of their own.
        /// </summary>
        public event EventHandler<AllFramesReadyEventArgs> AllFramesReady
        {
            add
            {
                _allFramesStreamer.Handler.AddHandler(value);
                foreach (var streamer in Streamers)
                {
                    streamer.HasInternalInvocations = true;
                    streamer.Stream.Enable();
                }
            }
            remove
            {
                // Clears the internal flag on every streamer and disables each one for which
                // HasInvocations then reports false, that is, one with no subscribers of its own.
                _allFramesStreamer.Handler.RemoveHandler(value);
                using (EnterWriteLock())
                {
                    foreach (var streamer in Streamers)
                    {
                        streamer.HasInternalInvocations = false;
                        if (!streamer.HasInvocations)
                        {
                            streamer.Stream.Disable();
                        }
                    }
                }
            }
        }

        #endregion //AllFramesStreamer

        #region ThreadingMethods

        /// <summary>
        /// Each pass checks the kill event without blocking, records which streams are enabled and
        /// have invocations, sleeps 30 ms, then polls the cache. Dispatch runs only when that poll
        /// reports an update.
        /// </summary>
        private void MainPollingBackgroundThreadProc(object data)
        {
            using (ManualResetEvent killEvent = (ManualResetEvent)data)
            {
                var hasWorkingStreamer = new Dictionary<IStream, bool>();
                // On iOS streams are flagged only through IsSignaled, because
                // SignalAllHandleableStreams never sets their events there.
                bool isIOS = SingletonBase<Properties>.Instance.Platform.Equals(PlatformType.IOS);
                while (true)
                {
                    if (killEvent.WaitOne(0, false))
                        break;
                    #region check if buisy aggregator
                    // This snapshot is taken before the sleep, so a stream enabled during the
                    // sleep is skipped until the next pass.
                    foreach (var streamer in Streamers)
                    {
                        if (streamer.Stream != null && streamer.Stream.IsEnabled && streamer.HasInvocations)
                        {
                            hasWorkingStreamer[streamer.Stream] = true;
                        }
                        else
                        {
                            hasWorkingStreamer[streamer.Stream] = false;
                        }
                    }
                    #endregion
                    Thread.Sleep(30);
                    if (OnCallBackBase())
                    {
                        int lastWorkingStreamsCount = 0;
                        int workingStreamsCount = 0;
                        bool keepGoing = true;
                        // Each inner pass fetches frames for flagged streamers whose helper can
                        // take new args, then invokes at most one helper. The loop ends on the
                        // first pass where no helper qualifies.
                        while (keepGoing)
                        {
                            #region Fetch the latest frame if it is requested
                            foreach (var streamer in Streamers)
                            {
                                if (!hasWorkingStreamer[streamer.Stream])
                                {
                                    continue;
                                }
                                if (streamer.FrameHelper.IsReadyForSetArgs)
                                {
                                    // && binds tighter than ||, so this reads as (iOS and
                                    // IsSignaled) or (not iOS and event set).
                                    if (isIOS && streamer.Stream.IsSignaled
                                        || !isIOS && streamer.Stream.NextFrameEvent.WaitOne(0))
                                    {
                                        streamer.FetchFrame();
                                        streamer.Stream.IsSignaled = false;
                                        if (!isIOS)
                                        {
                                            // A manual-reset event stays set until it is reset, so
                                            // without this the same stream would be fetched again
                                            // on the next pass.
                                            streamer.Stream.NextFrameEvent.Reset();
                                        }
                                    }
                                }
                            }
                            #endregion
                            #region Update all frames and send all frames ready event
                            // The search starts at Int64.MaxValue. Each helper that passes
                            // IsCandidateForInvoke replaces the bar, so the pass ends holding the
                            // last helper accepted against the values before it.
                            long timestamp              = Int64.MaxValue;
                            FrameKey frameKey           = new FrameKey { FrameNumberKey = Int64.MaxValue };
                            IFrameStateHelper<FrameKey> nextInvokeStreamer = null;
                            foreach (var streamer in Streamers)
                            {
                                var helper = streamer.FrameHelper;
                                if (helper.IsCandidateForInvoke(timestamp, frameKey))
                                {
                                    timestamp        = helper.MostRecentTimestamp;
                                    frameKey         = helper.MostRecentFrameKey;
                                    nextInvokeStreamer = helper;
                                }
                            }
                            if (nextInvokeStreamer != null && (!isIOS || lastWorkingStreamsCount <= Streamers.Count))
                            {
                                nextInvokeStreamer.Invoke(this);
                                workingStreamsCount++;
                            }
                            else
                            {
                                workingStreamsCount = lastWorkingStreamsCount;
                                lastWorkingStreamsCount = 0;
                                keepGoing = false;
                            }
                            #endregion
                        }
                        // The aggregate is fetched and raised once per update, after every
                        // per-stream invocation. Its args are reset so the next cycle starts
                        // empty.
                        if (_allFramesStreamer.HasInvocations)
                        {
                            _allFramesStreamer.FetchFrame();
                            _allFramesStreamer.Handler.Invoke(this, _allFramesStreamer.FrameHelper.ResetAndReturnArgs() as AllFramesReadyEventArgs);
                            _allFramesStreamer.Stream.IsSignaled = false;
                        }
                        workingStreamsCount = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Waits up to 250 ms on the kill event plus the NextFrameEvent of every working stream.
        /// The list is rebuilt on every pass, so streams enabled or disabled since the last pass
        /// are picked up; a timeout simply loops back to rebuild it.
        /// </summary>
        private void MainBackgroundThreadProc(object data)
        {
            using (ManualResetEvent killEvent = (ManualResetEvent)data)
            {
                List<System.Threading.WaitHandle> eventArr  = new List<System.Threading.WaitHandle> { killEvent };
                var hasWorkingStreamer = new Dictionary<IStream, bool>();
                while (true)
                {
                    if (eventArr.Count > 1)
                    {
                        // Trims the list back to the kill event alone, at index 0.
                        eventArr.RemoveRange(1, eventArr.Count - 1);
                    }
                    #region check if busy aggregator
                    foreach (var streamer in Streamers)
                    {
                        hasWorkingStreamer[streamer.Stream] = false;
                        if (streamer.Stream != null && streamer.Stream.IsEnabled && streamer.HasInvocations)
                        {
                            eventArr.Add(streamer.Stream.NextFrameEvent);
                            hasWorkingStreamer[streamer.Stream] = true;
                        }
                    }
                    #endregion

                    int waitResult = WaitHandle.WaitAny(eventArr.ToArray(), 250);
                    if (waitResult == WaitHandle.WaitTimeout)
                    {
                        continue;
                    }
                    // WaitAny returns the lowest index among the set handles. Because the kill
                    // event is at index 0, it wins over a frame signaled at the same moment.
                    if (waitResult == 0) // event if kill thread is first
                    {
                        break;
                    }

                    int workingStreamsCount = 0;
                    bool keepGoing = true;
                    while (keepGoing)
                    {
                        #region Fetch the latest frame if it is requested
                        foreach (var streamer in Streamers)
                        {
                            if (!hasWorkingStreamer[streamer.Stream])
                            {
                                continue;
                            }
                            // WaitOne(0) only tests the event; it never blocks.
                            if (streamer.FrameHelper.IsReadyForSetArgs && streamer.Stream.NextFrameEvent.WaitOne(0))
                            {
                                streamer.FetchFrame();
                                streamer.Stream.NextFrameEvent.Reset();
                            }
                        }
                        #endregion

                        #region Update all frames and send all frames ready event
                        long timestamp              = Int64.MaxValue;
                        FrameKey frameKey           = new FrameKey { FrameNumberKey = Int64.MaxValue };
                        IFrameStateHelper<FrameKey> nextInvokeStreamer = null;
                        foreach (var streamer in Streamers)
                        {
                            var helper = streamer.FrameHelper;
                            if (helper.IsCandidateForInvoke(timestamp, frameKey))
                            {
                                timestamp        = helper.MostRecentTimestamp;
                                frameKey         = helper.MostRecentFrameKey;
                                nextInvokeStreamer = helper;
                            }
                        }
                        if (nextInvokeStreamer != null)
                        {
                            nextInvokeStreamer.Invoke(this);
                            workingStreamsCount++;
                        }
                        else
                        {
                            keepGoing = false;
                        }
                        #endregion
                    }
                    if (_allFramesStreamer.HasInvocations)
                    {
                        _allFramesStreamer.FetchFrame();
                        _allFramesStreamer.Handler.Invoke(this, _allFramesStreamer.FrameHelper.ResetAndReturnArgs() as AllFramesReadyEventArgs);
                        _allFramesStreamer.Stream.IsSignaled = false;
                    }
                    workingStreamsCount = 0;
                }
            }
        }

        #endregion ThreadingMethdos

        #endregion IGenerator

        /// <summary>
        /// Resets model
        /// </summary>
        public void Reset()
        {
            // No state is required. After the engine resets, _state becomes Resumed, which still
            // counts as initialized.
            using (var readLock = EnterUpgradeableReadLock())
            {
                using (var writeLock = readLock.UpgradeToWrite())
                {
                    EngineErrorHandler.Handle(Service.Reset(), "Attempt to reacquire tracking failed.");
                    _state = GeneratorState.Resumed;
                }
            }
        }

        /// <summary>
        /// Activates acquiring and tracking
        /// </summary>
        public void Start()
        {
            RequestEngineTracking(true);
        }

        /// <summary>
        /// Stops tracking
        /// </summary>
        public void Stop()
        {
            RequestEngineTracking(false);
        }

        public void Dispose()
        {
            // The dispose lock together with IsDisposed makes a second Dispose call return at
            // once.
            lock (CommonDisposeLock)
            {
                if (IsDisposed) return;

                using (EnterWriteLock())
                {
                    // Handlers are disposed before shutdown so that no event reaches subscribers
                    // while the engine closes.
                    _allFramesStreamer.Handler.Dispose();
                    ColorImageStreamer.Handler.Dispose();

                    if (IsInitialized)
                    {
                        Shutdown();
                    }
                    IsDisposed = true;
                }
                // This lock is disposed outside the using block, after the write lock has been
                // released.
                CommonInitializeLock.Dispose();
            }
        }
    }
}
