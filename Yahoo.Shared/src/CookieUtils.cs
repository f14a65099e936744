using System;
using System.Net;

namespace Yahoo.Shared
{
	/// <summary>
	/// Provides utility classes related to Cookies
	/// </summary>
	public static class CookieUtils
	{
		#region Public Methods
		/// <summary>
		/// Read a string value into a <see cref="System.Net.Cookie"/> object.
		/// </summary>
		/// <param name="name">Name of cookie</param>
		/// <param name="cookie"><see cref="System.Net.Cookie"/> object as a string</param>
		/// <returns><see cref="System.Net.Cookie"/> object or null</returns>
		public static Cookie CreateCookieFromString(string name, string cookie)
		{
			// A null or empty name or cookie text yields null, and ReadCookiesIntoContainer then
			// skips that entry.
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(cookie)) { return null; }

			// These defaults apply when the text has no second or third ';' segment.
			string val = "", ckPath = "/", ckDomain = ".yahoo.com";

			string[] strCk = cookie.Split(';');
			if (strCk != null) {
				int cl = strCk.Length;
				if (cl > 0) {
					// Only position matters: the first segment is the value, the second the path,
					// the third the domain, whatever their keys say. For
					// "abc;path=/x;domain=.y.com" that gives value "abc", path "/x" and domain
					// ".y.com".
					val = strCk[0];
					if (cl > 1) {
						// let's see if we've got a path here
						int i = strCk[1].IndexOf("=");
						if (i >= 0) {
							// Everything after the first '=' is taken, so "p=/a=b" gives path
							// "/a=b".
							ckPath = strCk[1].Substring(i + 1);
						}
						if (cl > 2) {
							// let's see if we've got a domain here
							i = strCk[2].IndexOf("=");
							if (i >= 0) {
								ckDomain = strCk[2].Substring(i + 1);
							}
						}
					}
				}
			}

			return new Cookie(name, val, ckPath, ckDomain);
		}
		/// <summary>
		/// Read the string value of cookies into a <see cref="System.Net.CookieContainer"/> object
		/// </summary>
		/// <param name="cc"><see cref="System.Net.CookieContainer"/> object</param>
		/// <param name="strCookie">string representing cookies</param>
		/// <returns>bool representing success</returns>
		public static bool ReadCookiesIntoContainer(CookieContainer cc, string strCookie)
		{
			// A null container fails without parsing. A null strCookie is not checked and throws
			// on Split.
			if (cc == null) { return false; }

			// Entries are separated by the character with code 1, not by ';', which already splits
			// the fields inside one cookie.
			foreach (string entry in strCookie.Split(Convert.ToChar(1))) {
				// just look for the first = (following cookie names can have '='
				// and we don't care about the rest).
				int i = entry.IndexOf("=");
				// An entry with no '=' is skipped, and so is one that starts with '=' because its
				// name would be empty.
				if (i >= 0) {
					string name = entry.Substring(0, i);
					string val = entry.Substring(i + 1);

					Cookie cookie = CreateCookieFromString(name, val);
					if (cookie != null) {
						cc.Add(cookie);
					}
				}
			} // for
			// This returns true even when no cookie was added.
			return true;
		}
		#endregion
	}
}
