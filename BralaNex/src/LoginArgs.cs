using System;

namespace BralaNex
{
	/// <summary>
	/// Event data of BeforeLoggedIn and LoggedIn: the provider and the signed-in user.
	/// </summary>
	public class LoggedInArgs : EventArgs
	{
		internal LoggedInArgs(IAuthenticationProvider providerIn, IMyself userIn)
		{
			m_provider = providerIn;
			m_user = userIn;
		}
		internal IAuthenticationProvider m_provider;
		internal IMyself m_user;

		public IAuthenticationProvider provider { get { return m_provider; } }
		public IMyself user { get { return m_user; } }
	};

	public class LoggedOffArgs : EventArgs
	{
		internal LoggedOffArgs(IAuthenticationProvider providerIn, IMyself userIn)
		{
			m_provider = providerIn;
			m_user = userIn;
		}
		internal IAuthenticationProvider m_provider;
		internal IMyself m_user;

		public IAuthenticationProvider provider { get { return m_provider; } }
		public IMyself user { get { return m_user; } }
	};

	/// <summary>
	/// A login that failed or was cancelled; error says why.
	/// </summary>
	public class LoginFailedArgs : EventArgs
	{
		internal LoginFailedArgs(IAuthenticationProvider providerIn, YCPError errorIn)
		{
			m_provider = providerIn;
			m_error = errorIn;
		}
		internal IAuthenticationProvider m_provider;
		internal YCPError m_error;

		public IAuthenticationProvider provider { get { return m_provider; } }
		public YCPError error { get { return m_error; } }
	};

	/// <summary>
	/// A sign-out that the user did not ask for; error.errorString is "YMSG.LoginAtOtherPlace" or
	/// "YMSG.NetworkFailure".
	/// </summary>
	public class LogoffFailedArgs : EventArgs
	{
		internal LogoffFailedArgs(IAuthenticationProvider providerIn, YCPError errorIn)
		{
			m_provider = providerIn;
			m_error = errorIn;
		}
		internal IAuthenticationProvider m_provider;
		internal YCPError m_error;

		public IAuthenticationProvider provider { get { return m_provider; } }
		public YCPError error { get { return m_error; } }
	};
}
