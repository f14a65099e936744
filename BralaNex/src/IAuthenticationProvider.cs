using System;

namespace BralaNex
{
	/// <summary>
	/// The sign-in events of a network.
	/// </summary>
	public interface IAuthenticationProvider
	{
		event EventHandler<LoggedInArgs> LoggedIn;
		event EventHandler<LoggedOffArgs> LoggedOff;
		event EventHandler<LoginFailedArgs> LoginFailed;
		event EventHandler<LogoffFailedArgs> LogoffFailed;
	}
}
