/*
 * The platform the generator runs on, and the streaming policy derived from it. IOS is the
 * statically linked "__Internal" build, which polls; iOS and Local are other names for it.
 */
namespace DalteTor.Net.BaseTypes
{
    public enum PlatformType
    {
        Windows,
        Android,
        IOS,
        iOS = IOS,
        Local = IOS
    }

    /// <summary>
    /// PUSH: the engine calls back on each new record. POLL: the generator thread asks every 30 ms.
    /// </summary>
    public enum StreamingPolicy
    {
        PUSH,
        POLL
    }
}
