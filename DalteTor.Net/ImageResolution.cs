namespace DalteTor.Net
{
    /// <summary>
    /// Colour image resolutions the engine accepts; ImageInfo turns each into a width and height.
    /// </summary>
    public enum ImageResolution
    {
        Resolution640x480,
        Resolution640X480 = Resolution640x480
    }
}
