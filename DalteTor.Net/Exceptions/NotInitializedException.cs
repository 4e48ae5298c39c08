using System;

namespace DalteTor.Net.Exceptions
{
    // This exception is thrown when the runtime fails to initialize the sensor passed to it

    public class NotInitializedException : Exception
    {
        public NotInitializedException( string msg )
            : base( msg )
        {
        }
    }
}
