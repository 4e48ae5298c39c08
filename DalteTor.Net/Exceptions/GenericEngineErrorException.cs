using System;

namespace DalteTor.Net.Exceptions
{
	// This exception is thrown when the runtime encounters any other error from the camera
		
	public class GenericEngineErrorException : Exception
	{
		public GenericEngineErrorException( string msg )
			: base( msg )
		{
		}
	}
}
