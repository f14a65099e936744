/*
 * Turns a packet's fields into one text line and back, and converts flags and times into field
 * text. Encode joins fields with tabs and escapes backslash, tab, newline and carriage return, so
 * no field holds a bare separator or line break. Decode reverses this, so decoding an encoded line
 * gives the fields back, with null fields as empty strings.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BralaNex
{
	/// <summary>
	/// Line codec shared by the engine and the stand-in messenger server (stubs/MessengerServer links this file):
	/// one packet a line, fields separated by tabs; the packets are described in stubs/MessengerServer/Protocol.md.
	/// </summary>
	internal static class WireProtocol
	{
		public const int DefaultPort = 5101;

		public const string Login = "LOGIN";
		public const string LoginError = "LOGINERR";
		public const string LoginOk = "LOGINOK";
		public const string Buddy = "BUDDY";
		public const string Ready = "READY";
		public const string Request = "REQUEST";
		public const string OfflineIM = "OFFLINEIM";
		public const string Logoff = "LOGOFF";
		public const string LoggedOff = "LOGGEDOFF";
		public const string Kicked = "KICKED";
		public const string Status = "STATUS";
		public const string Visible = "VISIBLE";
		public const string Stealth = "STEALTH";
		public const string Presence = "PRESENCE";
		public const string Add = "ADD";
		public const string Added = "ADDED";
		public const string AddError = "ADDERR";
		public const string Accept = "ACCEPT";
		public const string Decline = "DECLINE";
		public const string Accepted = "ACCEPTED";
		public const string Denied = "DENIED";
		public const string Remove = "REMOVE";
		public const string Removed = "REMOVED";
		public const string RemoveError = "REMOVEERR";
		public const string Move = "MOVE";
		public const string Moved = "MOVED";
		public const string MoveError = "MOVEERR";
		public const string Rename = "RENAME";
		public const string Renamed = "RENAMED";
		public const string RenameError = "RENAMEERR";
		public const string IM = "IM";
		public const string IMError = "IMERR";
		public const string Typing = "TYPING";
		public const string FtInvite = "FT_INVITE";
		public const string FtAccept = "FT_ACCEPT";
		public const string FtDecline = "FT_DECLINE";
		public const string FtCancel = "FT_CANCEL";
		public const string FtData = "FT_DATA";
		public const string FtEnd = "FT_END";

		public const string ErrUnknownId = "UnknownId";
		public const string ErrWrongPassword = "WrongPassword";
		public const string ErrAlreadyInGroup = "AlreadyInGroup";
		public const string ErrSelf = "Self";
		public const string ErrNotInGroup = "NotInGroup";
		public const string ErrNoSuchGroup = "NoSuchGroup";
		public const string ErrNameInUse = "NameInUse";
		public const string ReasonLoginAtOtherPlace = "login at other place";
		public const string ReasonOffline = "offline";

		/// <summary>
		/// Kind is Utc, so subtracting it from a time that has been through ToUniversalTime
		/// compares like with like.
		/// </summary>
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// A null field still gets its tab, so it arrives as an empty field and later fields keep
		/// their positions; fields "IM", null, "x" encode as IM, tab, tab, x.
		/// </summary>
		public static string Encode(params string[] fields)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < fields.Length; i++)
			{
				if (i > 0)
				{
					sb.Append('\t');
				}
				string field = fields[i];
				if (field == null)
				{
					continue;
				}
				foreach (char c in field)
				{
					switch (c)
					{
					case '\\':
						sb.Append("\\\\");
						break;
					case '\t':
						sb.Append("\\t");
						break;
					case '\n':
						sb.Append("\\n");
						break;
					case '\r':
						sb.Append("\\r");
						break;
					default:
						sb.Append(c);
						break;
					}
				}
			}
			return sb.ToString();
		}

		public static string[] Decode(string line)
		{
			// Encode escapes every carriage return inside a field, so only one left over from a
			// CRLF line ending can reach this point.
			if (line.EndsWith("\r"))
			{
				line = line.Substring(0, line.Length - 1);
			}
			List<string> fields = new List<string>();
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (c == '\t')
				{
					fields.Add(sb.ToString());
					sb.Length = 0;
				}
				else if (c == '\\' && i + 1 < line.Length)
				{
					// A backslash takes the next character. The letters t, n and r become their
					// control characters, and any other character, including a second backslash,
					// stands for itself. A backslash that is the last character is kept as it is.
					i++;
					char e = line[i];
					sb.Append(e == 't' ? '\t' : e == 'n' ? '\n' : e == 'r' ? '\r' : e);
				}
				else
				{
					sb.Append(c);
				}
			}
			// The last field is added after the loop, so an empty line gives one empty field and
			// the result never has zero fields.
			fields.Add(sb.ToString());
			return fields.ToArray();
		}

		public static string Bool(bool value)
		{
			return value ? "1" : "0";
		}

		public static string ToUnixTime(DateTime time)
		{
			// The long cast drops fractional seconds toward zero: a time 90.9 seconds after Epoch
			// gives "90", and times before Epoch give negative counts.
			return ((long)(time.ToUniversalTime() - Epoch).TotalSeconds).ToString();
		}

		public static DateTime FromUnixTime(string seconds)
		{
			// long.Parse throws on text that is not a whole number. The result is in local time,
			// so a round trip through ToUnixTime returns the local time without its fractional
			// seconds.
			return Epoch.AddSeconds(long.Parse(seconds)).ToLocalTime();
		}
	}
}
