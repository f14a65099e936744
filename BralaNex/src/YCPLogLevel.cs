/*
 * Log levels ordered 0 to 7 from all to off, plus YCPLogInherit at 8.
 */
namespace BralaNex
{
	public enum YCPLogLevel
	{
		YCPLogAll,
		YCPLogDetailedDebug,
		YCPLogDebug,
		YCPLogInfo,
		YCPLogWarn,
		YCPLogError,
		YCPLogFatal,
		YCPLogOff,
		YCPLogInherit
	}
}
