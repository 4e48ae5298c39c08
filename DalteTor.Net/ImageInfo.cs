/*
 * Describes a color image's size and pixel layout. The constructors map a resolution to width and
 * height, then map a format to bits per pixel, bytes per pixel and a FourCC code, and derive
 * stride and buffer size from these. Only 640x480 is mapped; any other resolution throws
 * InvalidOperationException.
 */
using System;
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net
{
    /// <summary>
    /// Provides basic information about the color image captured and sent from the NIRA device.
    /// </summary>
    public class ImageInfo
    {
        public enum ImageFormat
        {
            RGB888,
            RGBA8888,
            BGR,
            /// <summary>
            /// RGB is an alias of RGB888, so the two compare equal and take the same switch case.
            /// </summary>
            RGB = RGB888
        }

        public ImageFormat Format { get; private set; }       // Color image format
        public UInt32 FourCC { get; private set; }           // FourCC code for this format
        public Int32 Height { get; private set; }             // Image height in pixels
        public Int32 Width { get; private set; }              // Image width in pixels
        public Int32 Stride { get; private set; }             // Image stride in bytes
        public Int32 BitsPerPixel { get; private set; }       // Bits per pixel
        /// <summary>
        /// Height times width times bytes per pixel, with no padding; for example 480*640*3 =
        /// 921600.
        /// </summary>
        public Int32 ImageSize
        {
            get
            {
                return Height * Width * _bytesPerPixel;
            }
        }

        // bytes per pixel
        private Int32 _bytesPerPixel;

        // resolution and format
        public ImageInfo()
        {
            Int32 height;
            Int32 width;
            ResolutionToWidthHeight(ImageResolution.Resolution640x480, out width, out height);
            Width = width;
            Height = height;
            SetFormatParams(ImageFormat.RGB888);
            // Stride must be set after SetFormatParams because it needs _bytesPerPixel; done
            // earlier it would be 0. For 640 wide RGB888 it is 1920.
            Stride = width * _bytesPerPixel;
        }

        public ImageInfo(ImageResolution resolution, ImageFormat format)
        {
            Int32 height;
            Int32 width;
            ResolutionToWidthHeight(resolution, out width, out height);
            Width = width;
            Height = height;
            SetFormatParams(format);
            Stride = width * _bytesPerPixel;
        }

        private void SetFormatParams(ImageFormat format)
        {
            Format = format;
            switch (format)
            {
                case ImageFormat.RGB888:
                    FourCC = 0;
                    BitsPerPixel = 24;
                    _bytesPerPixel = 3;
                    break;
                case ImageFormat.RGBA8888:
                    FourCC = CharsToFourCC('R', 'G', 'B', 'A');
                    BitsPerPixel = 32;
                    _bytesPerPixel = 4;
                    break;
                // BGR falls here, so it is described as 24 bits, 3 bytes per pixel and FourCC 0,
                // the same as RGB888.
                default:
                    FourCC = 0;
                    BitsPerPixel = 24;
                    _bytesPerPixel = 3;
                    break;
            }
        }

        private UInt32 CharsToFourCC(char ch0, char ch1, char ch2, char ch3)
        {
            // ch0 goes in the lowest byte and ch3 in the highest byte.
            return (((uint)ch0) | ((uint)ch1 << 8) | ((uint)ch2 << 16) | ((uint)ch3 << 24));
        }

        public static void ResolutionToWidthHeight(ImageResolution resolution, out Int32 width, out Int32 height)
        {
            switch (resolution)
            {
                case ImageResolution.Resolution640x480:
                    width = 640;
                    height = 480;
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }
    };
}
