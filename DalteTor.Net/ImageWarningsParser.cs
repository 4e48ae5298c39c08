/*
 * Reads the engine's latest warnings into a shared buffer and folds them into two flag sets. Low
 * light, too many people and strong backlighting become image warnings; environment change and low
 * frame rate become stream warnings.
 */
using DalteTor.Net.BaseTypes;
using DalteTor.Net.Exceptions;
using DalteTor.Net.Interop.Manager;
using DalteTor.Net.Interop.Types;

namespace DalteTor.Net
{
    internal class ImageWarningsParser
    {
        /// <summary>
        /// The buffer and the count are static, so every call reuses the same ten slots.
        /// </summary>
        private static DALTETOR_WARNING_e[] _warningArr = new DALTETOR_WARNING_e[10];
        private static int warningsCount = 10;

        public static void GetImageWarnings(out ImageWarnings imageWarnings, out ImageStreamWarnings streamWarnings)
        {
            imageWarnings = ImageWarnings.None;
            streamWarnings = ImageStreamWarnings.None;

            _warningArr.Initialize();
            // The count is reset to the buffer's capacity before each call, because it is passed
            // by ref and read back as the number of entries to scan.
            warningsCount = 10;
            EngineErrorHandler.Handle(Client.GetLatestWarnings(_warningArr, ref warningsCount), "Failed calling GetLatestWranings");
            // For example, a buffer holding LIGHT_LOW and LOW_FRAME_RATE with a count of 2 yields
            // LightLow as the image warning and LowFrameRate as the stream warning.
            for (int count = 0; count < warningsCount; count++)
            {
                switch (_warningArr[count])
                {
                    // Saturation is recognized but sets no flag. Unknown values fall through to
                    // default and are ignored too.
                    case DALTETOR_WARNING_e.LIGHT_SATURATION:
                        break;
                    case DALTETOR_WARNING_e.LIGHT_LOW:
                        imageWarnings |= ImageWarnings.LightLow;
                        break;
                    case DALTETOR_WARNING_e.TOO_MANY_PEOPLE:
                        imageWarnings |= ImageWarnings.TooManyPeople;
                        break;
                    case DALTETOR_WARNING_e.STRONG_BACKLIGHTING:
                        imageWarnings |= ImageWarnings.StrongBacklighting;
                        break;
                    case DALTETOR_WARNING_e.ENVIRONMENT_CHANGED:
                        streamWarnings |= ImageStreamWarnings.EnvironmentChanged;
                        break;
                    case DALTETOR_WARNING_e.LOW_FRAME_RATE:
                        streamWarnings |= ImageStreamWarnings.LowFrameRate;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
