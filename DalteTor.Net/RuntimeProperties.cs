/*
 * Holds the process-wide platform setting and derives the streaming policy from it: iOS uses
 * polling, every other platform uses push callbacks. Properties has a private constructor so
 * SingletonBase can create its single instance.
 */
using DalteTor.Net.BaseTypes;
using DalteTor.Net.Patterns;

namespace DalteTor.Net
{
    internal class Properties
    {
        public PlatformType Platform { get; set; }

        private Properties()
        { }
    }

    internal sealed class RuntimeProperties : SingletonBase<Properties>
    {
        private RuntimeProperties()
        { }

        public static StreamingPolicy StreamingPolicy
        {
            get
            {
                if (SingletonBase<Properties>.Instance.Platform == PlatformType.IOS)
                {
                    return StreamingPolicy.POLL;
                }

                return StreamingPolicy.PUSH;
            }
        }
    }
}
