/*
 * Pulls the latest color image from the native client on each FetchFrame call, stores it in the
 * stream's pool, and hands ready-event args to the frame helper. The byte buffer is sized once
 * from the stream's image info and then reused, so every fetch overwrites the same array. Native
 * failures surface as exceptions raised by EngineErrorHandler. The try method catches the generic
 * engine error type, clears the stream's signal state and returns false, so no event args are set
 * for that fetch.
 */
using System;

using DalteTor.Net.BaseTypes;
using DalteTor.Net.Exceptions;
using DalteTor.Net.Interop.Manager;
using DalteTor.Net.Interop.Types;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.ColorImage
{
    /// <summary>
    /// ColorImageStreamer
    /// </summary>
    class ColorImageStreamer : StreamerBase<ColorImageStream, ColorImage, ColorImageFrameReadyEventArgs>
    {
        //helper
        private readonly FrameStateHelper<ColorImageStream, ColorImage, ColorImageFrameReadyEventArgs> _helper;
        //generator
        private readonly GeneratorBase _generator;
        private readonly ColorImageStream _stream;
        //image buffer
        private byte[] _image;
        //warnings buffer
        private ImageWarnings _warnings;

        public ColorImageStreamer(GeneratorBase generator)
            : base(new ColorImageStream(generator), new ContextEventHandler<ColorImageFrameReadyEventArgs>(ContextEventHandler<ColorImageFrameReadyEventArgs>.ContextSynchronizationMethod.Post))
        {
            _generator = generator;
            _stream = Stream;
            // FrameHelper is cast with as; if it is another type, _helper stays null and
            // FetchFrame returns without doing anything.
            _helper = FrameHelper as FrameStateHelper<ColorImageStream, ColorImage, ColorImageFrameReadyEventArgs>;
        }

        public override void FetchFrame()
        {
            if (_stream == null || _helper == null)
            {
                return;
            }

            // create the image buffer using the stream image info
            if (_image == null)
            {
                // For a 640x480 image at 3 bytes per pixel this is 640*480*3 = 921600 bytes.
                _image = new byte[Stream.StreamImageInfo.ImageSize];
            }

            FrameKey frameKey;
            // get the image using the recently allocated buffer
            long timestamp;
            if (TryGetNextFrameInternalNoThrow(out frameKey, out timestamp))
            {
                _helper.SetArgs(ColorImageFrameReadyEventArgs.Create(_stream, frameKey, timestamp));
            }
        }

        private bool TryGetNextFrameInternalNoThrow(out FrameKey key, out long timestamp) //needs to not throw since its called from another thread
        {
            key = FrameKey.Invalid;
            timestamp = 0;
            _image.Initialize();

            try
            {
                uint frameID;
                uint imageTimestamp;
                FetchFrameInternal(out frameID, out imageTimestamp, ref _image, ref _warnings, ref _stream._warnings);

                timestamp = imageTimestamp;
                key.FrameNumberKey = frameID;
                // Every key this streamer produces carries the preview-image gesture value as its
                // event key.
                key.EventKey = tagDALTETOR_MD_GESTURE_e.DALTETOR_MD_GESTURE_PREVIEW_IMAGE;
            }
            catch (GenericEngineErrorException)
            {
                if (!SingletonBase<Properties>.Instance.Platform.Equals(PlatformType.IOS))
                {
                    _stream.NextFrameEvent.Reset();
                }
                
                _stream.IsSignaled = false;
                return false;
            }

            // Tuple.Create does not copy the array; the tuple holds the same buffer that the next
            // fetch overwrites.
            Tuple<byte[], ImageWarnings> frameTuple = Tuple.Create(_image, _warnings);
            

            _stream.StoreColorImageData(key, timestamp, frameTuple);

            return true;
        }

        protected void FetchFrameInternal(out uint frameId, out uint timestamp, ref byte[] image, ref ImageWarnings warnings, ref ImageStreamWarnings streamWarnings)
        {
            frameId = 0;
            timestamp = 0;

            EngineErrorHandler.Handle(Client.GetLastImage(image, out frameId, out timestamp), "Failed calling GetLastImage");
            // Warnings are read after the image, into both the streamer's field and the stream's
            // field.
            ImageWarningsParser.GetImageWarnings(out warnings, out streamWarnings);
        }
    }
}
