/*
 * The data held by one colour pool entry: the image bytes and the warnings that came with them.
 * Declared inside namespace DalteTor.Net.ColorImage so that the simple name ColorImage means this
 * type there and not the namespace.
 */
namespace DalteTor.Net.ColorImage
{
    public class ColorImage
    {
        public ColorImage(int length)
        {
            Image = new byte[length];
        }

        public byte[] Image { get; private set; }

        public ImageWarnings Warnings { get; set; }
    }
}
