using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace Yahoo.Shared
{
	/// <summary>
	/// Provides Web (HTTP/HTTPS) related utility methods
	/// </summary>
	public static class WebUtils
	{
		/// <summary>
		/// Builds a URL-formatted string based on values in a <see cref="System.Collections.Hashtable"/>
		/// </summary>
		/// <param name="ht"><see cref="System.Collections.Hashtable"/> to create params from</param>
		/// <returns>formatted string</returns>
		public static string BuildUrlParamsFromHashtable(Hashtable ht)
		{
			StringBuilder sb = new StringBuilder();
			bool bFirst = true;
			// The keys must all be strings, or the cast throws. Only values are escaped, so a key
			// with '&' or '=' corrupts the output. Entries come out in Hashtable order, not
			// insertion order. For example, {a:"x y"} gives "a=x%20y".
			foreach (string key in ht.Keys) {
				if (!bFirst) {
					sb.Append("&");
				}
				sb.Append(key);
				sb.Append("=");
				// A null value throws NullReferenceException.
				sb.Append(Uri.EscapeDataString(ht[key].ToString()));
				bFirst = false;
			}
			return sb.ToString();
		}
		/// <summary>
		/// Provides an HTTP GET request of the specified URL using the <see cref="System.Net.CookieContainer"/>
		/// returning a <see cref="System.Net.HttpWebResponse"/> object on success.
		/// </summary>
		/// <param name="url">URL to request</param>
		/// <param name="cc"><see cref="System.Net.CookieContainer"/> object</param>
		/// <param name="nTimeout">Timeout in milliseconds</param>
		/// <param name="bAllowRedirect">true to allow trailing redirect of the request</param>
		/// <returns><see cref="System.Net.HttpWebResponse"/> object on success, otherwise null.</returns>
		public static HttpWebResponse DownloadUrlResponse(string url, CookieContainer cc, Int32 nTimeout, bool bAllowRedirect)
		{
			HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
			req.CookieContainer = cc;
			req.AllowAutoRedirect = bAllowRedirect;
			req.Timeout = nTimeout;

			// Failures, including HTTP error statuses, are raised by GetResponse as WebException
			// and are never returned as null. The caller must dispose the response.
			return (HttpWebResponse)req.GetResponse();
		}
		/// <summary>
		/// Provides an HTTP POST request of the specified URL using the <see cref="System.Net.CookieContainer"/>
		/// returning a <see cref="System.Net.HttpWebResponse"/> object on success.
		/// </summary>
		/// <param name="url">URL to request</param>
		/// <param name="cc"><see cref="System.Net.CookieContainer"/> object</param>
		/// <param name="postData">POST data, format expected: "n1=v1&n2=v2&n3=v3"</param>
		/// <param name="nTimeout">Timeout in milliseconds</param>
		/// <param name="bAllowRedirect">true to allow trailing redirect of the request</param>
		/// <returns><see cref="System.Net.HttpWebResponse"/> object on success, otherwise null.</returns>
		public static HttpWebResponse DownloadUrlResponse(string url, string postData, CookieContainer cc, Int32 nTimeout, bool bAllowRedirect)
		{
			HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
			req.CookieContainer = cc;
			req.AllowAutoRedirect = bAllowRedirect;
			req.Timeout = nTimeout;
			// Null or empty postData sends a GET with no body.
			if (postData != null && postData != String.Empty) {
				req.Method = "POST";
				req.ContentType = "application/x-www-form-urlencoded";

				// convert to bytes
				byte[] bData = Encoding.UTF8.GetBytes(postData);

				// ContentLength is the UTF-8 byte count, not the character count, and it must be
				// set before GetRequestStream is called.
				req.ContentLength = bData.Length;
				using (Stream reqStrm = req.GetRequestStream()) {
					reqStrm.Write(bData, 0, bData.Length);
					reqStrm.Close();
				}
			}

			return (HttpWebResponse)req.GetResponse();
		}
		/// <summary>
		/// Attempts to create an HTTP response from the specified URL
		/// </summary>
		/// <param name="url">URL to request response from</param>
		/// <param name="cc">Cookie Container</param>
		/// <param name="nTimeout">Timeout of request in ms</param>
		/// <param name="bAllowRedirect">true to allow redirections</param>
		/// <param name="resp">HTTP Web Response on success</param>
		/// <returns>true on success, false otherwise</returns>
		public static bool TryDownloadUrlResponse(string url, CookieContainer cc, Int32 nTimeout, bool bAllowRedirect, out HttpWebResponse resp)
		{
			// Every exception is swallowed, so the caller cannot tell a timeout from a bad URL.
			try {
				resp = DownloadUrlResponse(url, cc, nTimeout, bAllowRedirect);
				return true;
			}
			catch (WebException) {
			}
			catch (Exception) {
			}
			resp = null;
			return false;
		}
		/// <summary>
		/// Provides an HTTP GET request of the specified URL using the <see cref="System.Net.CookieContainer"/>
		/// returning a <see cref="System.IO.Stream"/> object on success.
		/// </summary>
		/// <param name="url">url to request</param>
		/// <param name="cc"><see cref="System.Net.CookieContainer"/> object</param>
		/// <param name="nTimeout">Timeout in milliseconds</param>
		/// <param name="bAllowRedirect">true to allow trailing redirect of the request</param>
		/// <returns><see cref="System.IO.Stream"/> object on success, otherwise null.</returns>
		public static Stream DownloadUrlStream(string url, string postData, CookieContainer cc, Int32 nTimeout, bool bAllowRedirect)
		{
			HttpWebResponse resp = DownloadUrlResponse(url, postData, cc, nTimeout, bAllowRedirect);
			if (resp != null) {
				// Disposing this stream closes the response, and that is the only place the
				// response is released.
				return resp.GetResponseStream();
			}
			return null;
		}
		/// <summary>
		/// Attempts to create an HTTP stream of the specified URL
		/// </summary>
		/// <param name="url">URL to request</param>
		/// <param name="cc">Cookie Container</param>
		/// <param name="nTimeout">Timeout in ms</param>
		/// <param name="bAllowRedirect">true to allow redirect</param>
		/// <param name="str">Stream on success, null otherwise</param>
		/// <returns>true on success, false otherwise</returns>
		public static bool TryDownloadUrlStream(string url, CookieContainer cc, Int32 nTimeout, bool bAllowRedirect, out Stream str)
		{
			try {
				// The response stream stays open on success, and the caller must dispose it.
				str = DownloadUrlStream(url, null, cc, nTimeout, bAllowRedirect);
				return true;
			}
			catch (WebException) {
			}
			catch (Exception) {
			}
			str = null;
			return false;
		}
		/// <summary>
		/// Provides an HTTP GET request of the specified URL using the cookies specified
		/// returning a <see cref="System.IO.Stream"/> object on success.
		/// </summary>
		/// <param name="url">url to request</param>
		/// <param name="cookies">cookies delimted by (char)1</param>
		/// <param name="nTimeout">Timeout in milliseconds</param>
		/// <param name="bAllowRedirect">true to allow trailing redirect of the request</param>
		/// <returns><see cref="System.IO.Stream"/> object on success, otherwise null.</returns>
		public static Stream DownloadUrlStream(string url, string cookies, Int32 nTimeout, bool bAllowRedirect)
		{
			CookieContainer cc = new CookieContainer();
			// The result of this call is ignored. A null cookie string throws here before any
			// request is made.
			CookieUtils.ReadCookiesIntoContainer(cc, cookies);
			return DownloadUrlStream(url, null, cc, nTimeout, bAllowRedirect);
		}
		/// <summary>
		/// Attempts to create an HTTP stream of the specified URL
		/// </summary>
		/// <param name="url">URL to request</param>
		/// <param name="cookies">Cookies</param>
		/// <param name="nTimeout">Timeout in ms</param>
		/// <param name="bAllowRedirect">true to allow redirect</param>
		/// <param name="str">Stream on success, null otherwise</param>
		/// <returns>true on success, false otherwise</returns>
		public static bool TryDownloadUrlStream(string url, string cookies, Int32 nTimeout, bool bAllowRedirect, out Stream str)
		{
			CookieContainer cc = new CookieContainer();
			CookieUtils.ReadCookiesIntoContainer(cc, cookies);
			return TryDownloadUrlStream(url, cc, nTimeout, bAllowRedirect, out str);
		}
		/// <summary>
		/// Provides an HTTP GET request of the specified URL using the <see cref="System.Net.CookieContainer"/>
		/// returning the results as a string.
		/// </summary>
		/// <param name="url">url to request</param>
		/// <param name="cc"><see cref="System.Net.CookieContainer"/> object</param>
		/// <param name="nTimeout">Timeout in milliseconds</param>
		/// <param name="bAllowRedirect">true to allow trailing redirect of the request</param>
		/// <returns><see cref="System.String"/> on success, otherwise empty string.</returns>
		public static string DownloadUrlString(string url, CookieContainer cc, Int32 nTimeout, bool bAllowRedirect)
		{
			// The using block disposes the stream, which releases the connection even after
			// ReadToEnd returns.
			using (Stream strm = DownloadUrlStream(url, null, cc, nTimeout, bAllowRedirect)) {
				if (strm != null) {
					// When the response declares no charset and has no byte order mark,
					// StreamReader decodes it as UTF-8.
					StreamReader reader = new StreamReader(strm);
					return reader.ReadToEnd();
				}
			}
			return "";
		}
		/// <summary>
		/// Attempts to create an HTTP string representing the specified URL
		/// </summary>
		/// <param name="url">URL to create string from</param>
		/// <param name="cc">Cookie Container</param>
		/// <param name="nTimeout">Timeout of request in ms</param>
		/// <param name="bAllowRedirect">true to allow redirections</param>
		/// <param name="resp">HTTP Web URL string on success</param>
		/// <returns>true on success, false otherwise</returns>
		public static bool TryDownloadUrlString(string url, CookieContainer cc, Int32 nTimeout, bool bAllowRedirect, out string resp)
		{
			try {
				resp = DownloadUrlString(url, cc, nTimeout, bAllowRedirect);
				return true;
			}
			catch (Exception) {
			}
			resp = "";
			return false;
		}
		/// <summary>
		/// Provides an HTTP GET request of the specified URL using the specified cookies
		/// returning the results as a string.
		/// </summary>
		/// <param name="url">url to request</param>
		/// <param name="cookies">cookies delimted by (char)1</param>
		/// <param name="nTimeout">Timeout in milliseconds</param>
		/// <param name="bAllowRedirect">true to allow trailing redirect of the request</param>
		/// <returns><see cref="System.String"/> on success, otherwise empty string.</returns>
		public static string DownloadUrlString(string url, string cookies, Int32 nTimeout, bool bAllowRedirect)
		{
			CookieContainer cc = new CookieContainer();
			CookieUtils.ReadCookiesIntoContainer(cc, cookies);
			return DownloadUrlString(url, cc, nTimeout, bAllowRedirect);
		}
		/// <summary>
		/// Attempts to create an HTTP string representing the specified URL
		/// </summary>
		/// <param name="url">URL to request</param>
		/// <param name="cookies">cookies</param>
		/// <param name="nTimeout">Timeout of request in ms</param>
		/// <param name="bAllowRedirect">true to allow redirections</param>
		/// <param name="resp">HTTP Web URL string on success</param>
		/// <returns>true on success, false otherwise</returns>
		public static bool TryDownloadUrlString(string url, string cookies, Int32 nTimeout, bool bAllowRedirect, out string resp)
		{
			CookieContainer cc = new CookieContainer();
			CookieUtils.ReadCookiesIntoContainer(cc, cookies);
			return TryDownloadUrlString(url, cc, nTimeout, bAllowRedirect, out resp);
		}
		/// <summary>
		/// Provides an HTTP GET request of the specified URL using the <see cref="System.Net.CookieContainer"/>
		/// returning the results deserialized for the specified type.
		/// </summary>
		/// <param name="url">url to request</param>
		/// <param name="cc"><see cref="System.Net.CookieContainer"/> object</param>
		/// <param name="nTimeout">Timeout in milliseconds</param>
		/// <param name="bAllowRedirect">true to allow trailing redirect of the request</param>
		/// <param name="outputType">Object type expected as output</param>
		/// <returns>Deserialized object on success, null otherwise.</returns>
		public static object DownloadUrlAndDeserialize(string url, string postData, CookieContainer cc, Int32 nTimeout, bool bAllowRedirect, Type outputType)
		{
			// A failed request throws before the using block is entered, so there is no null
			// stream to dispose on that path.
			using (Stream strm = DownloadUrlStream(url, postData, cc, nTimeout, bAllowRedirect)) {
				// convert results to this type
				XmlSerializer x = new XmlSerializer(outputType);
				return x.Deserialize(strm);
			}
		}
		/// <summary>
		/// Attempts to create an HTTP response from the specified URL deserialized into the 
		/// expected output type.
		/// </summary>
		/// <param name="url">URL to request response from</param>
		/// <param name="cc">Cookie Container</param>
		/// <param name="nTimeout">Timeout of request in ms</param>
		/// <param name="bAllowRedirect">true to allow redirections</param>
		/// <param name="outputType">Type of expeced object</param>
		/// <param name="retval">On success, deserialized object of type outputType</param>
		/// <returns>true on success, false otherwise</returns>
		public static bool TryDownloadUrlAndDeserialize(string url, CookieContainer cc, Int32 nTimeout, bool bAllowRedirect, Type outputType, out object retval)
		{
			try {
				// An empty postData makes this a GET request.
				retval = DownloadUrlAndDeserialize(url, String.Empty, cc, nTimeout, bAllowRedirect, outputType);
				return true;
			}
			catch (Exception e) {
				// The error goes only to the console and is not written to the trace log. The
				// caller sees only false.
				Console.WriteLine("TryDownloadUrlAndDeSerialize error = {0}", e.Message);
			}
			retval = null;
			return false;
		}
		public static bool TryDownloadUrlAndDeserialize(string url, string postData, CookieContainer cc, Int32 nTimeout, bool bAllowRedirect, Type outputType, out object retval)
		{
			try
			{
				retval = DownloadUrlAndDeserialize(url, postData, cc, nTimeout, bAllowRedirect, outputType);
				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine("TryDownloadUrlAndDeSerialize error = {0}", e.Message);
			}
			retval = null;
			return false;
		}
		/// <summary>
		/// Provides an HTTP GET request of the specified URL using the given cookies
		/// returning the results deserialized for the specified type.
		/// </summary>
		/// <param name="url">url to request</param>
		/// <param name="cookies">cookies delimted by (char)1</param>
		/// <param name="nTimeout">Timeout in milliseconds</param>
		/// <param name="bAllowRedirect">true to allow trailing redirect of the request</param>
		/// <param name="outputType">Object type expected as output</param>
		/// <returns>Deserialized object on success, null otherwise.</returns>
		public static object DownloadUrlAndDeserialize(string url, string postData, string cookies, Int32 nTimeout, bool bAllowRedirect, Type outputType)
		{
			CookieContainer cc = new CookieContainer();
			CookieUtils.ReadCookiesIntoContainer(cc, cookies);
			return DownloadUrlAndDeserialize(url, postData, cc, nTimeout, bAllowRedirect, outputType);
		}
		/// <summary>
		/// Attempts to create an HTTP response from the specified URL deserialized into the 
		/// expected output type.
		/// </summary>
		/// <param name="url">URL to request response from</param>
		/// <param name="cookies">Cookies delimted by (char)1</param>
		/// <param name="nTimeout">Timeout of request in ms</param>
		/// <param name="bAllowRedirect">true to allow redirections</param>
		/// <param name="outputType">Type of expeced object</param>
		/// <param name="retval">On success, deserialized object of type outputType</param>
		/// <returns>true on success, false otherwise</returns>
		public static bool TryDownloadUrlAndDeserialize(string url, string postData, string cookies, Int32 nTimeout, bool bAllowRedirect, Type outputType, out object retval)
		{
			CookieContainer cc = new CookieContainer();
			CookieUtils.ReadCookiesIntoContainer(cc, cookies);
			return TryDownloadUrlAndDeserialize(url, postData, cc, nTimeout, bAllowRedirect, outputType, out retval);
		}
	}
}
