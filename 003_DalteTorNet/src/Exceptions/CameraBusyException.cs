/*
 * An exception that carries only a message, passed straight through to Exception.
 */
using System;

namespace DalteTor.Net.Exceptions
{
    public class CameraBusyException : Exception
    {
        public CameraBusyException(string msg)
            : base(msg)
        {

        }
    }
}
