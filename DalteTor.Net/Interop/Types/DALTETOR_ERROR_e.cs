/*
 * Return codes, range and power-line settings passed across the native engine's entry points. The
 * values are the contract with the native library: its header must list the same numbers.
 */
namespace DalteTor.Net.Interop.Types
{
    /// <summary>
    /// Returned by every engine call; EngineErrorHandler turns each code other than OK into an
    /// exception.
    /// </summary>
    public enum DALTETOR_ERROR_e : int
    {
        DALTETOR_ERROR_OK = 0,
        DALTETOR_ERROR_GENERIC = 1,
        DALTETOR_ERROR_NOT_INITIALIZED = 2,
        DALTETOR_ERROR_UNINITIALIZED = 3,
        DALTETOR_ERROR_NO_CAMERA = 4,
        DALTETOR_ERROR_CAMERA_BUSY = 5,
        DALTETOR_ERROR_INVALID_LICENSE = 6,
        DALTETOR_ERROR_DLL_ERROR = 7,
        DALTETOR_ERROR_NO_CAMERA_CONFIGURED = 8,
        DALTETOR_ERROR_INVALID_CAMERA_CONFIGURATION = 9
    }

    /// <summary>
    /// Range at which device will be optimized for, passed to Init.
    /// </summary>
    public enum DALTETOR_RANGE_e : int
    {
        DALTETOR_RANGE_unEXTENDED = 0
    }

    /// <summary>
    /// Mains frequency argument of SetPowerLineFrequency. No caller names a value.
    /// </summary>
    public enum EPowerLineFrequency : int
    {
    }
}
