using System;

namespace DalteTor.Net.Exceptions
{
	// This exception is thrown when no camera is found

	[Serializable()]
	public class CameraAbsentException : GenericEngineErrorException
	{
		public CameraAbsentException( string msg )
			: base( msg )
		{
		}
	}
}
