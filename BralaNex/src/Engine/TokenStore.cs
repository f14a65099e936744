using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BralaNex
{
	/// <summary>
	/// Remember-password tokens, one line per normalised user id, in a file under the user's local
	/// application data.
	/// </summary>
	internal class TokenStore
	{
		internal string m_path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BralaNex"), "tokens.txt");

		/// <summary>
		/// Lower case, without an "@yahoo..." suffix: the form used for every lookup and on the wire.
		/// </summary>
		internal static string NormaliseId(string id)
		{
			string normalised = (id ?? string.Empty).Trim().ToLowerInvariant();
			int at = normalised.IndexOf("@yahoo", StringComparison.Ordinal);
			return at > 0 ? normalised.Substring(0, at) : normalised;
		}

		internal string Get(string userId)
		{
			string token;
			return Read().TryGetValue(NormaliseId(userId), out token) ? token : null;
		}

		/// <summary>
		/// A null token forgets the id.
		/// </summary>
		internal void Set(string userId, string token)
		{
			lock (this)
			{
				Dictionary<string, string> tokens = Read();
				tokens.Remove(NormaliseId(userId));
				if (token != null)
				{
					tokens[NormaliseId(userId)] = token;
				}
				StringBuilder text = new StringBuilder();
				foreach (KeyValuePair<string, string> entry in tokens)
				{
					text.Append(WireProtocol.Encode(entry.Key, entry.Value)).Append('\n');
				}
				Directory.CreateDirectory(Path.GetDirectoryName(m_path));
				File.WriteAllText(m_path, text.ToString(), new UTF8Encoding(false));
			}
		}

		private Dictionary<string, string> Read()
		{
			Dictionary<string, string> tokens = new Dictionary<string, string>();
			if (File.Exists(m_path))
			{
				foreach (string line in File.ReadAllLines(m_path, Encoding.UTF8))
				{
					string[] fields = WireProtocol.Decode(line);
					if (fields.Length >= 2)
					{
						tokens[fields[0]] = fields[1];
					}
				}
			}
			return tokens;
		}
	}
}
