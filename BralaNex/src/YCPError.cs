using System;
using System.Runtime.InteropServices;

namespace BralaNex
{
	/// <summary>
	/// Result of an engine call. The default value means success; errorCode.ToString() and errorString
	/// are resource keys the UI looks up.
	/// </summary>
	public struct YCPError
	{
		private YCPErrorCode m_errorCode;
		private String m_errorString;

		public YCPError(YCPErrorCode errorCode, String errorString)
		{
			m_errorCode = errorCode;
			m_errorString = errorString;
		}

		public YCPErrorCode errorCode { get { return m_errorCode; } }
		public String errorString { get { return m_errorString; } }

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Succeeded()
		{
			return m_errorCode == YCPErrorCode.NoError;
		}
	}
}
