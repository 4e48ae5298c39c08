/*
 * Checks the native bridge's answers on this platform: the keyboard and message-box Begin and End
 * pairs return fixed answers and fire their callbacks, and the store calls report a trial with no
 * licence and an empty receipt.
 */
using System;
using System.Threading;
using ixreLia;
using Xunit;

public class NativeTests
{
	[Fact]
	public void KeyboardInputRoundTrip()
	{
		var done = new ManualResetEvent(false);
		IAsyncResult result = Native.BeginShowKeyboardInput("Name", "Your name", "", ar => done.Set(), null);

		// End returns the fixed text 24, and the callback must fire within 5 s.
		Assert.Equal("24", Native.EndShowKeyboardInput(result));
		Assert.True(done.WaitOne(5000));
	}

	[Fact]
	public void MessageBoxRoundTripAnswersTheFirstButton()
	{
		var done = new ManualResetEvent(false);
		IAsyncResult result = Native.BeginShowMessageBox("Quit", "Leave the game?", new[] { "Yes", "No" }, 1, Native.MessageBoxIcon.Alert, ar => done.Set(), null);

		// The first button, index 0, is the answer even though 1 was passed.
		Assert.Equal(0, Native.EndShowMessageBox(result));
		Assert.True(done.WaitOne(5000));
	}

	[Fact]
	public void StoreAnswersStayUnpaid()
	{
		string receipt = null;
		Native.RequestProductPurchaseAsync("full_game", true, (r, ex) => receipt = r);

		Assert.True(Native.IsTrialMode);
		Assert.Null(Native.LicenseInformation);
		// Both licence checks return false, even when given null.
		Assert.False(Native.ProductLicense_IsActive(null));
		Assert.False(Native.LicenseInformation_IsActive(null));
		Assert.Equal("", receipt);
	}
}
