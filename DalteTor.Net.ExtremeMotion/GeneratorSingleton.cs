/*
 * Derives from SingletonBase<Generator>; the private constructor keeps other code from creating
 * instances directly.
 */
namespace DalteTor.Net.ExtremeMotion
{
    using Patterns;

    public sealed class GeneratorSingleton : SingletonBase<Generator>
    {
        private GeneratorSingleton()
        {
            // Nothing to do
        }
    }
}
