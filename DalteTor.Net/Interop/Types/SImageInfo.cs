/*
 * Sequential-layout struct, filled from an ImageInfo, that is passed by ref to the native Init
 * call.
 */
using System.Runtime.InteropServices;
using DalteTor.Net.BaseTypes;

namespace DalteTor.Net.Interop.Types
{
    // SDK struct holding needed image information
    [StructLayout(LayoutKind.Sequential)]
    struct SImageInfo
    {
        public ushort width;
        public ushort height;
        public int stride;
        public ushort bitsPerPixel;
        public uint format;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="imageInfo"> the image info</param>
        public SImageInfo(ImageInfo imageInfo)
        {
            // Width, height and bits per pixel are narrowed to ushort; 640, 480 and 24 fit, but
            // values above 65535 would be truncated.
            width = (ushort)imageInfo.Width;
            height = (ushort)imageInfo.Height;
            bitsPerPixel = (ushort)imageInfo.BitsPerPixel;
            format = imageInfo.FourCC;
            stride = imageInfo.Stride;
        }
    };
}
