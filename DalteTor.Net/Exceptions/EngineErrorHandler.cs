using DalteTor.Net.Interop.Types;

namespace DalteTor.Net.Exceptions
{
    /// <summary>
    /// The a common interface for handing return codes from the native SDK
    /// It converts return codes into specific exception types that can be handled more easily by the C# apps
    /// </summary>
    internal static class EngineErrorHandler
    {
        internal static void Handle(DALTETOR_ERROR_e returnValue, string msg)
        {
            switch (returnValue)
            {
                case DALTETOR_ERROR_e.DALTETOR_ERROR_CAMERA_BUSY:
                    throw new CameraBusyException(msg);

                case DALTETOR_ERROR_e.DALTETOR_ERROR_NO_CAMERA:
                    throw new CameraAbsentException(msg);

                case DALTETOR_ERROR_e.DALTETOR_ERROR_INVALID_LICENSE:
                    throw new InvalidLicenseException(msg);

                case DALTETOR_ERROR_e.DALTETOR_ERROR_NOT_INITIALIZED:
                    throw new NotInitializedException(msg);

                case DALTETOR_ERROR_e.DALTETOR_ERROR_GENERIC:
                case DALTETOR_ERROR_e.DALTETOR_ERROR_DLL_ERROR:
                case DALTETOR_ERROR_e.DALTETOR_ERROR_UNINITIALIZED:
                case DALTETOR_ERROR_e.DALTETOR_ERROR_NO_CAMERA_CONFIGURED:
                case DALTETOR_ERROR_e.DALTETOR_ERROR_INVALID_CAMERA_CONFIGURATION:
                default:
                    throw new GenericEngineErrorException(msg + " errorCode= " + returnValue);

                case DALTETOR_ERROR_e.DALTETOR_ERROR_OK:
                    return;
            }
        }
    }
}
