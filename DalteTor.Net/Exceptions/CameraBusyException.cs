using System;

namespace DalteTor.Net.Exceptions
{
	// This exception is thrown when the camera is busy

	[Serializable()]
	public class CameraBusyException : GenericEngineErrorException
	{
		public CameraBusyException( string msg )
			: base( msg )
		{
		}
	}
}
