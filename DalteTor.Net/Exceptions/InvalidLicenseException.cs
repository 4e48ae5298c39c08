using System;

namespace DalteTor.Net.Exceptions
{
	// This exception is thrown when the license is invalid

	public class InvalidLicenseException : Exception
	{
		public InvalidLicenseException( string msg )
			: base( msg )
		{
		}
	}
}
