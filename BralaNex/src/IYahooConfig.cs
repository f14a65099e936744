/*
 * Configuration source queried for messaging XML, the cache directory, image expiry, log levels
 * and files for three loggers, proxy details, an intl code and a vendor id.
 */
using System;

namespace BralaNex
{
	public interface IYahooConfig
	{
		String getYMSGConfigurationXML();
		String getCacheDirectory();
		int getImageExpirationTime();
		YCPLogLevel getYMSGLogLevel();
		String getYMSGLogFile();
		YCPLogLevel getPELRAREXLogLevel();
		String getPELRAREXLogFile();
		YCPLogLevel getYCPRootLogLevel();
		String getYCPRootLogFile();
		String getHTTPProxyServer();	
		int getHTTPProxyPort();
		String getPhotoSharingAbuseServer();
		String getIntlCode();
		int getVendorId();
	}
}
