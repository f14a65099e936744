// Stand-in for the messenger network's servers: accounts, contact lists, presence, buddy requests, IM (with offline
// storage), typing and file-transfer relay for the BralaNex engine, over the line protocol of WireProtocol.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BralaNex;

namespace MessengerServer
{
	public class Server
	{
		private readonly object sync = new object();
		private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		private readonly List<Connection> connections = new List<Connection>();
		private readonly TcpListener listener;

		public Server(int port, IDictionary<string, string> accounts)
		{
			foreach (KeyValuePair<string, string> pair in accounts)
			{
				string id = pair.Key.ToLowerInvariant();
				this.accounts[id] = new Account { Id = id, Password = pair.Value };
			}
			// Listens on loopback only, so only programs on the same machine can connect, unlike
			// the messenger network's servers, which took connections over the internet.
			listener = new TcpListener(IPAddress.Loopback, port);
		}

		public Server(int port, string accountsFile)
			: this(port, ReadAccounts(accountsFile))
		{
		}

		public int Port { get; private set; }

		public static Dictionary<string, string> ReadAccounts(string path)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length >= 2 && !parts[0].StartsWith("#"))
				{
					result[parts[0]] = parts[1];
				}
			}
			return result;
		}

		public void Start()
		{
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Thread thread = new Thread(AcceptLoop);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			listener.Stop();
			lock (sync)
			{
				foreach (Connection connection in connections.ToArray())
				{
					connection.Close();
				}
			}
		}

		private void AcceptLoop()
		{
			try
			{
				while (true)
				{
					Connection connection = new Connection(listener.AcceptTcpClient());
					lock (sync)
					{
						connections.Add(connection);
					}
					Thread thread = new Thread(() => ReadLoop(connection));
					thread.IsBackground = true;
					thread.Start();
				}
			}
			catch (Exception)
			{
			}
		}

		private void ReadLoop(Connection connection)
		{
			try
			{
				string line;
				while ((line = connection.Reader.ReadLine()) != null)
				{
					string[] packet = WireProtocol.Decode(line);
					lock (sync)
					{
						if (!Handle(connection, packet))
						{
							break;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			lock (sync)
			{
				connections.Remove(connection);
				connection.Close();
				Account account = connection.Account;
				if (account != null && account.Connection == connection)
				{
					account.Connection = null;
					NotifyPresence(account);
				}
			}
		}

		// Returns false when the connection is to be closed.
		private bool Handle(Connection connection, string[] p)
		{
			Account me = connection.Account;
			if (me == null)
			{
				return p[0] != WireProtocol.Login || Login(connection, p);
			}
			if (me.Connection != connection)
			{
				return false;
			}
			switch (p[0])
			{
			case WireProtocol.Logoff:
				connection.Send(WireProtocol.LoggedOff);
				return false;
			case WireProtocol.Status:
				me.Status = p[1];
				me.StatusText = p[2];
				NotifyPresence(me);
				break;
			case WireProtocol.Visible:
				me.Visible = p[1] == "1";
				NotifyPresence(me);
				break;
			case WireProtocol.Stealth:
				me.Stealth[p[1].ToLowerInvariant()] = p[2];
				NotifyPresence(me);
				break;
			case WireProtocol.Add:
				AddBuddy(me, p[1].ToLowerInvariant(), p[2], p[3]);
				break;
			case WireProtocol.Accept:
			case WireProtocol.Decline:
				AnswerRequest(me, p[1].ToLowerInvariant(), p[0] == WireProtocol.Accept, p.Length > 2 ? p[2] : "");
				break;
			case WireProtocol.Remove:
				if (me.Entries.RemoveAll(e => e.Buddy == p[1].ToLowerInvariant() && e.Group == p[2]) > 0)
				{
					connection.Send(WireProtocol.Removed, p[1], p[2]);
				}
				else
				{
					connection.Send(WireProtocol.RemoveError, p[1], p[2], WireProtocol.ErrNotInGroup);
				}
				break;
			case WireProtocol.Move:
				MoveBuddy(me, p[1].ToLowerInvariant(), p[2], p[3]);
				break;
			case WireProtocol.Rename:
				RenameGroup(me, p[1], p[2]);
				break;
			case WireProtocol.IM:
				SendIM(me, p[1].ToLowerInvariant(), p[2]);
				break;
			case WireProtocol.Typing:
				SendTo(p[1].ToLowerInvariant(), WireProtocol.Typing, me.Id, p[2]);
				break;
			case WireProtocol.FtInvite:
			case WireProtocol.FtAccept:
			case WireProtocol.FtDecline:
			case WireProtocol.FtCancel:
			case WireProtocol.FtData:
			case WireProtocol.FtEnd:
				string[] relayed = (string[])p.Clone();
				relayed[1] = me.Id;
				if (!SendTo(p[1].ToLowerInvariant(), relayed))
				{
					connection.Send(WireProtocol.FtCancel, p[1], p[2], WireProtocol.ReasonOffline);
				}
				break;
			}
			return true;
		}

		private bool Login(Connection connection, string[] p)
		{
			Account me;
			if (!accounts.TryGetValue(p[1].ToLowerInvariant(), out me))
			{
				connection.Send(WireProtocol.LoginError, WireProtocol.ErrUnknownId, "unknown id");
				return false;
			}
			if (p[2].Length > 0 ? p[2] != me.Password : !me.Tokens.Contains(p[3]))
			{
				connection.Send(WireProtocol.LoginError, WireProtocol.ErrWrongPassword, "wrong password");
				return false;
			}
			if (me.Connection != null)
			{
				me.Connection.Send(WireProtocol.Kicked, WireProtocol.ReasonLoginAtOtherPlace);
				me.Connection.Close();
			}
			me.Connection = connection;
			connection.Account = me;
			me.Visible = p[4] == "1";
			me.Status = "0";
			me.StatusText = "";
			string token = "";
			if (p[5] == "1")
			{
				token = Guid.NewGuid().ToString("N");
				me.Tokens.Add(token);
			}
			connection.Send(WireProtocol.LoginOk, me.Id, token);
			foreach (Entry entry in me.Entries)
			{
				string[] presence = PresenceFields(accounts[entry.Buddy], me);
				connection.Send(WireProtocol.Buddy, entry.Group, entry.Buddy, presence[0], presence[1], presence[2], StealthOf(me, entry.Buddy));
			}
			connection.Send(WireProtocol.Ready);
			foreach (KeyValuePair<string, string> request in me.Requests)
			{
				connection.Send(WireProtocol.Request, request.Key, request.Value);
			}
			foreach (string[] packet in me.Queue)
			{
				connection.Send(packet);
			}
			me.Queue.Clear();
			for (int i = 0; i < me.OfflineIMs.Count; i++)
			{
				string[] im = me.OfflineIMs[i];
				connection.Send(WireProtocol.OfflineIM, im[0], im[1], im[2], WireProtocol.Bool(i + 1 < me.OfflineIMs.Count));
			}
			me.OfflineIMs.Clear();
			NotifyPresence(me);
			return true;
		}

		private void AddBuddy(Account me, string buddyId, string group, string message)
		{
			Account buddy;
			string error = buddyId == me.Id ? WireProtocol.ErrSelf
				: !accounts.TryGetValue(buddyId, out buddy) ? WireProtocol.ErrUnknownId
				: me.Entries.Any(e => e.Buddy == buddyId && e.Group == group) ? WireProtocol.ErrAlreadyInGroup : null;
			if (error != null)
			{
				me.Connection.Send(WireProtocol.AddError, buddyId, group, error);
				return;
			}
			buddy = accounts[buddyId];
			me.Entries.Add(new Entry { Group = group, Buddy = buddyId });
			me.Connection.Send(WireProtocol.Added, buddyId, group);
			if (buddy.Accepted.Contains(me.Id))
			{
				me.Connection.Send(Presence(buddy, me));
				return;
			}
			buddy.Requests[me.Id] = message;
			SendTo(buddyId, WireProtocol.Request, me.Id, message);
		}

		private void AnswerRequest(Account me, string requesterId, bool accept, string reason)
		{
			if (!me.Requests.Remove(requesterId))
			{
				return;
			}
			Account requester = accounts[requesterId];
			if (accept)
			{
				me.Accepted.Add(requesterId);
				SendOrQueue(requester, WireProtocol.Accepted, me.Id);
				if (requester.Connection != null)
				{
					requester.Connection.Send(Presence(me, requester));
				}
			}
			else
			{
				requester.Entries.RemoveAll(e => e.Buddy == me.Id);
				SendOrQueue(requester, WireProtocol.Denied, me.Id, reason);
			}
		}

		private void MoveBuddy(Account me, string buddyId, string fromGroup, string toGroup)
		{
			Entry entry = me.Entries.FirstOrDefault(e => e.Buddy == buddyId && e.Group == fromGroup);
			if (entry == null)
			{
				me.Connection.Send(WireProtocol.MoveError, buddyId, fromGroup, toGroup, WireProtocol.ErrNotInGroup);
				return;
			}
			if (me.Entries.Any(e => e.Buddy == buddyId && e.Group == toGroup))
			{
				me.Entries.Remove(entry);
			}
			else
			{
				entry.Group = toGroup;
			}
			me.Connection.Send(WireProtocol.Moved, buddyId, fromGroup, toGroup);
		}

		private void RenameGroup(Account me, string oldName, string newName)
		{
			string error = !me.Entries.Any(e => e.Group == oldName) ? WireProtocol.ErrNoSuchGroup
				: me.Entries.Any(e => e.Group == newName) ? WireProtocol.ErrNameInUse : null;
			if (error != null)
			{
				me.Connection.Send(WireProtocol.RenameError, oldName, newName, error);
				return;
			}
			foreach (Entry entry in me.Entries.Where(e => e.Group == oldName))
			{
				entry.Group = newName;
			}
			me.Connection.Send(WireProtocol.Renamed, oldName, newName);
		}

		private void SendIM(Account me, string toId, string text)
		{
			Account to;
			if (!accounts.TryGetValue(toId, out to))
			{
				me.Connection.Send(WireProtocol.IMError, toId, text, WireProtocol.ErrUnknownId);
				return;
			}
			string time = WireProtocol.ToUnixTime(DateTime.UtcNow);
			if (!SendTo(toId, WireProtocol.IM, me.Id, text, time))
			{
				to.OfflineIMs.Add(new string[] { me.Id, time, text });
			}
		}

		private bool SendTo(string id, params string[] packet)
		{
			Account account;
			if (!accounts.TryGetValue(id, out account) || account.Connection == null)
			{
				return false;
			}
			account.Connection.Send(packet);
			return true;
		}

		private void SendOrQueue(Account account, params string[] packet)
		{
			if (account.Connection != null)
			{
				account.Connection.Send(packet);
			}
			else
			{
				account.Queue.Add(packet);
			}
		}

		// Tells every signed-in account that lists this one what it may now see of it.
		private void NotifyPresence(Account account)
		{
			foreach (Account watcher in accounts.Values)
			{
				if (watcher.Connection != null && watcher.Entries.Any(e => e.Buddy == account.Id))
				{
					watcher.Connection.Send(Presence(account, watcher));
				}
			}
		}

		private string[] Presence(Account account, Account watcher)
		{
			string[] fields = PresenceFields(account, watcher);
			return new string[] { WireProtocol.Presence, account.Id, fields[0], fields[1], fields[2] };
		}

		private string[] PresenceFields(Account account, Account watcher)
		{
			string stealth = StealthOf(account, watcher.Id);
			bool online = account.Connection != null && account.Accepted.Contains(watcher.Id)
				&& (stealth == "VisibleTo" || (stealth == "None" && account.Visible));
			return online ? new string[] { "1", account.Status, account.StatusText } : new string[] { "0", "-1", "" };
		}

		private static string StealthOf(Account account, string buddyId)
		{
			string stealth;
			return account.Stealth.TryGetValue(buddyId, out stealth) ? stealth : "None";
		}

		private class Entry
		{
			public string Group;
			public string Buddy;
		}

		private class Account
		{
			public string Id;
			public string Password;
			public Connection Connection;
			public bool Visible;
			public string Status = "0";
			public string StatusText = "";
			public readonly List<Entry> Entries = new List<Entry>();
			public readonly Dictionary<string, string> Stealth = new Dictionary<string, string>();
			public readonly HashSet<string> Accepted = new HashSet<string>();
			public readonly Dictionary<string, string> Requests = new Dictionary<string, string>();
			public readonly List<string[]> Queue = new List<string[]>();
			public readonly List<string[]> OfflineIMs = new List<string[]>();
			public readonly HashSet<string> Tokens = new HashSet<string>();
		}

		private class Connection
		{
			private readonly TcpClient client;
			private readonly StreamWriter writer;
			public readonly StreamReader Reader;
			public Account Account;

			public Connection(TcpClient client)
			{
				this.client = client;
				UTF8Encoding encoding = new UTF8Encoding(false);
				Reader = new StreamReader(client.GetStream(), encoding);
				writer = new StreamWriter(client.GetStream(), encoding);
				writer.NewLine = "\n";
				writer.AutoFlush = true;
			}

			public void Send(params string[] packet)
			{
				lock (writer)
				{
					try
					{
						writer.WriteLine(WireProtocol.Encode(packet));
					}
					catch (Exception)
					{
					}
				}
			}

			public void Close()
			{
				try
				{
					client.Client.Shutdown(SocketShutdown.Both);
				}
				catch (Exception)
				{
				}
				client.Close();
			}
		}
	}
}
