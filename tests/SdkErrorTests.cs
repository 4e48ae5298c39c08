/*
 * Checks that EngineErrorHandler.Handle turns SDK error codes into exceptions: OK returns without
 * throwing, each listed code throws its own type, and the generic code's message is the given text
 * followed by errorCode= and the code's name.
 */
using System;
using DalteTor.Net.Exceptions;
using DalteTor.Net.Interop.Types;
using Xunit;

public class SdkErrorTests
{
	[Fact]
	public void OkPassesThrough()
	{
		EngineErrorHandler.Handle(DALTETOR_ERROR_e.DALTETOR_ERROR_OK, "start");
	}

	[Theory]
	[InlineData(DALTETOR_ERROR_e.DALTETOR_ERROR_CAMERA_BUSY, typeof(CameraBusyException))]
	[InlineData(DALTETOR_ERROR_e.DALTETOR_ERROR_NO_CAMERA, typeof(CameraAbsentException))]
	[InlineData(DALTETOR_ERROR_e.DALTETOR_ERROR_INVALID_LICENSE, typeof(InvalidLicenseException))]
	[InlineData(DALTETOR_ERROR_e.DALTETOR_ERROR_NOT_INITIALIZED, typeof(NotInitializedException))]
	[InlineData(DALTETOR_ERROR_e.DALTETOR_ERROR_DLL_ERROR, typeof(GenericEngineErrorException))]
	public void EachCodeBecomesItsException(DALTETOR_ERROR_e code, Type expected)
	{
		// ThrowsAny catches whatever is thrown, and IsType then demands exactly the expected type,
		// not a subclass of it.
		var ex = Assert.ThrowsAny<Exception>(() => EngineErrorHandler.Handle(code, "start"));
		Assert.IsType(expected, ex);
	}

	[Fact]
	public void GenericErrorNamesTheCode()
	{
		var ex = Assert.Throws<GenericEngineErrorException>(() => EngineErrorHandler.Handle(DALTETOR_ERROR_e.DALTETOR_ERROR_GENERIC, "Failed calling GetState"));
		Assert.Equal("Failed calling GetState errorCode= DALTETOR_ERROR_GENERIC", ex.Message);
	}

	// The frame threads and the game's start-up catch GenericEngineErrorException: a busy or absent
	// camera must be one.
	[Fact]
	public void BusyAndAbsentAreEngineErrors()
	{
		// Both camera exceptions must derive from GenericEngineErrorException.
		Assert.IsAssignableFrom<GenericEngineErrorException>(new CameraBusyException("busy"));
		Assert.IsAssignableFrom<GenericEngineErrorException>(new CameraAbsentException("absent"));
	}
}
