/*
 * Runs one messenger session at a time. Login records a Connection and starts a thread that
 * connects, writes the login packet and reads newline-separated packets, posting each to Handle
 * under m_lock on the caller's SynchronizationContext. Handle updates the shared users, groups,
 * channels and transfers and raises events on the network, channel and provider objects. Caller
 * operations take the same lock, check local state and write through Send, which needs a session
 * that has reached READY. A session ends through Close, which clears m_connection, so later
 * packets from that Connection are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BralaNex
{
	/// <summary>
	/// The engine behind YahooBuddyNetwork: one TCP connection to the messenger server per sign-in
	/// (packets in WireProtocol.cs), the contact list, presence, channels and file transfers.
	/// Packets are read on the engine's own thread and handled on the SynchronizationContext that
	/// was current when login was called (inline on the engine thread when there was none), so the
	/// objects change and the events are raised on the caller's thread.
	/// </summary>
	internal class ClientEngine
	{
		/// <summary>
		/// Raw bytes per FT_DATA packet.
		/// </summary>
		private const int FileChunkSize = 48 * 1024;

		/// <summary>
		/// One sign-in: the socket and what the engine knows about its progress.
		/// </summary>
		private class Connection
		{
			/// <summary>
			/// The normalised id. It keys the remembered token and names YahooMyself.
			/// </summary>
			internal string userId;
			internal bool visible;
			internal bool remember;
			/// <summary>
			/// True when the login used a remembered token instead of a password, so LoginError
			/// knows to forget the token on a wrong-password reply.
			/// </summary>
			internal bool usedToken;
			/// <summary>
			/// Captured at Login. Post queues handlers here, or runs them inline on the engine
			/// thread when it is null.
			/// </summary>
			internal SynchronizationContext context;
			internal TcpClient client;
			/// <summary>
			/// Set by the engine thread only after connecting, under lock(c). Until then Write
			/// returns false, so earlier sends fail without throwing.
			/// </summary>
			internal StreamWriter writer;
			/// <summary>
			/// Set by Ready. Send, Logoff and CancelLogin use it to tell a signed-in session from
			/// one still logging in.
			/// </summary>
			internal bool loggedIn;
			/// <summary>
			/// Lets ConnectionEnded report a close that follows Logoff as LoggedOff rather than as
			/// a dropped connection.
			/// </summary>
			internal bool logoffRequested;
		}

		private readonly YahooBuddyNetwork m_network;
		/// <summary>
		/// Held while a packet is handled and while a caller's operation runs, so both see the
		/// objects in one state. It is re-entrant, so event handlers may call back into the engine.
		/// </summary>
		private readonly object m_lock = new object();
		/// <summary>
		/// The current sign-in, or null. Handle and ConnectionEnded compare their Connection with
		/// it, so work left over from a closed one does nothing.
		/// </summary>
		private Connection m_connection;
		/// <summary>
		/// Remembered login tokens, keyed by normalised id.
		/// </summary>
		internal readonly TokenStore m_tokens = new TokenStore();
		internal readonly YahooIMChannelProvider m_imProvider;
		internal readonly YahooFileTransferChannelProvider m_ftProvider;
		internal readonly MediaUnavailableChannelProvider m_mediaProvider;
		/// <summary>
		/// The groups shown in the list. A group leaves it when its last buddy is removed.
		/// </summary>
		internal readonly BuddyGroupCollection m_groups = new BuddyGroupCollection();
		/// <summary>
		/// Every group object by name, including ones made by GetGroupObject for events about
		/// groups not in m_groups. Keeping them means one name always gives the same object.
		/// </summary>
		private readonly Dictionary<string, YahooBuddyGroup> m_groupObjects = new Dictionary<string, YahooBuddyGroup>();
		/// <summary>
		/// Keyed by the uuid from YahooUser.GenerateUUID, not by the plain id.
		/// </summary>
		private readonly Dictionary<string, YahooUser> m_users = new Dictionary<string, YahooUser>();
		/// <summary>
		/// At most one open channel per user, keyed by yahooUserId. The same holds for
		/// m_ftChannels.
		/// </summary>
		private readonly Dictionary<string, YahooIMChannel> m_imChannels = new Dictionary<string, YahooIMChannel>();
		private readonly Dictionary<string, YahooFileTransferChannel> m_ftChannels = new Dictionary<string, YahooFileTransferChannel>();
		/// <summary>
		/// Running transfers by session id. EndTransfer removes an entry, and FileTransferPacket
		/// ignores packets whose id is not here.
		/// </summary>
		private readonly Dictionary<string, YahooFileTransferInviteSession> m_transfers = new Dictionary<string, YahooFileTransferInviteSession>();
		/// <summary>
		/// Created by LoginOk and cleared by EndSession, so it is null whenever no session is
		/// running.
		/// </summary>
		internal YahooMyself m_myself;

		/// <summary>
		/// The providers get the engine so that their channels can call back into it.
		/// </summary>
		internal ClientEngine(YahooBuddyNetwork network)
		{
			m_network = network;
			m_imProvider = new YahooIMChannelProvider(this);
			m_ftProvider = new YahooFileTransferChannelProvider(this);
			m_mediaProvider = new MediaUnavailableChannelProvider();
		}

		#region sign-in

		/// <summary>
		/// Checks state and credentials under m_lock and records the Connection before the thread
		/// starts, so a second Login fails and CancelLogin can find it. It returns success once the
		/// thread is started; the outcome arrives later as LoginFailed or LoggedIn.
		/// </summary>
		internal YCPError Login(string userId, string password, bool visible, bool remember)
		{
			lock (m_lock)
			{
				if (m_connection != null)
				{
					return new YCPError(YCPErrorCode.PELRAREX_InvalidState, "YMSG.AlreadyLoggedIn");
				}
				string id = TokenStore.NormaliseId(userId);
				string token = null;
				// A null password means logging in with the token remembered for this id; when
				// none is stored the login fails at once.
				if (password == null)
				{
					token = m_tokens.Get(id);
					if (token == null)
					{
						return new YCPError(YCPErrorCode.PasswordIncorrect, "YMSG.NoStoredPassword");
					}
				}
				if (id.Length == 0)
				{
					return new YCPError(YCPErrorCode.LoginUnknownError1, "YMSG.NoUserId");
				}
				Connection c = new Connection();
				c.userId = id;
				c.visible = visible;
				c.remember = remember;
				c.usedToken = token != null;
				// Captured here so that every handler of this sign-in runs on the caller's
				// context.
				c.context = SynchronizationContext.Current;
				c.client = new TcpClient();
				m_connection = c;
				// The packet carries either the password or the token, with the other left empty,
				// followed by the visible and remember flags.
				string[] packet = { WireProtocol.Login, id, password ?? string.Empty, token ?? string.Empty, WireProtocol.Bool(visible), WireProtocol.Bool(remember) };
				// Host and port are read now, so the thread uses the settings as they were at the
				// call.
				string host = m_network.ServerHost;
				int port = m_network.ServerPort;
				// The thread is given c itself, not m_connection, so it keeps working on its own
				// sign-in even after m_connection changes.
				Thread reader = new Thread(delegate() { Run(c, host, port, packet); });
				reader.IsBackground = true;
				reader.Name = "BralaNex engine";
				reader.Start();
				return new YCPError();
			}
		}

		/// <summary>
		/// Acts only before READY. Close clears m_connection, so the engine thread's later
		/// ConnectionEnded returns early and LoginFailed is raised once, here.
		/// </summary>
		internal void CancelLogin()
		{
			lock (m_lock)
			{
				Connection c = m_connection;
				if (c != null && !c.loggedIn)
				{
					Close(c);
					m_network.raise_LoginFailed(m_network, new LoginFailedArgs(m_network, new YCPError(YCPErrorCode.YCP_netConnectionClosed, "YMSG.LoginCancelled")));
				}
			}
		}

		/// <summary>
		/// Writes the logoff packet and lets the server's LOGGEDOFF, or the socket closing, finish
		/// the session. If the write fails, the session ends at once.
		/// </summary>
		internal YCPError Logoff()
		{
			lock (m_lock)
			{
				Connection c = m_connection;
				if (c == null || !c.loggedIn)
				{
					return NotLoggedIn();
				}
				// Set before writing, so a close that races the reply is still reported as a
				// logoff.
				c.logoffRequested = true;
				if (!Write(c, WireProtocol.Logoff))
				{
					LoggedOff(c);
				}
				return new YCPError();
			}
		}

		/// <summary>
		/// The engine thread: connect, sign in, then hand every packet to Handle until the
		/// connection ends.
		/// </summary>
		private void Run(Connection c, string host, int port, string[] loginPacket)
		{
			// Set once the writer exists. ConnectionEnded uses it to report a refused connection
			// (false) or a closed one (true).
			bool connected = false;
			try
			{
				c.client.Connect(host, port);
				NetworkStream stream = c.client.GetStream();
				// UTF8Encoding(false) writes no byte order mark, so the first line sent starts
				// with its first field. The reader below uses the same encoding.
				StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
				// Each packet is one line ending in \n, whatever the platform's own newline is.
				writer.NewLine = "\n";
				// Write locks the same object, so another thread sees either no writer or a
				// finished one.
				lock (c)
				{
					c.writer = writer;
				}
				connected = true;
				Write(c, loginPacket);
				StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
				string line;
				// ReadLine returns null when the server ends the stream, which ends the loop
				// normally.
				while ((line = reader.ReadLine()) != null)
				{
					string[] packet = WireProtocol.Decode(line);
					// Only decoding happens on this thread. Handling is posted, so it runs under
					// m_lock on the caller's context.
					Post(c, delegate() { Handle(c, packet); });
				}
			}
			catch (SocketException)
			{
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (InvalidOperationException)
			{
			}
			catch (ArgumentException)
			{
				// cancelLogin closed the socket between connecting and opening its stream.
			}
			// Reached after the end of the stream or any of the caught errors. It is posted the
			// same way as the packets, after the last of them.
			Post(c, delegate() { ConnectionEnded(c, connected); });
		}

		/// <summary>
		/// Ends a sign-in whose socket has closed. A connection still logging in raises
		/// LoginFailed; a requested logoff raises LoggedOff; anything else counts as dropped. It
		/// returns at once when CancelLogin, LoginError or LoggedOff already ended this connection,
		/// so each sign-in ends once.
		/// </summary>
		private void ConnectionEnded(Connection c, bool connected)
		{
			if (c != m_connection)
			{
				return;
			}
			if (!c.loggedIn)
			{
				Close(c);
				YCPError error = connected ? new YCPError(YCPErrorCode.YCP_netConnectionClosed, "YMSG.ServerClosedConnection")
					: new YCPError(YCPErrorCode.YCP_netConnectionRefused, "YMSG.NetworkFailure");
				m_network.raise_LoginFailed(m_network, new LoginFailedArgs(m_network, error));
			}
			else if (c.logoffRequested)
			{
				LoggedOff(c);
			}
			else
			{
				Dropped(c, "YMSG.NetworkFailure");
			}
		}

		/// <summary>
		/// m_myself is kept before EndSession clears it, so LoggedOff still names the user who
		/// signed off.
		/// </summary>
		private void LoggedOff(Connection c)
		{
			YahooMyself myself = m_myself;
			EndSession(c);
			m_network.raise_LoggedOff(m_network, new LoggedOffArgs(m_network, myself));
		}

		/// <summary>
		/// A sign-out nobody asked for; errorString tells the UI why.
		/// </summary>
		private void Dropped(Connection c, string errorString)
		{
			// Ends the session before raising LogoffFailed, so handlers already see no connection
			// and no myself.
			EndSession(c);
			m_network.raise_LogoffFailed(m_network, new LogoffFailedArgs(m_network, new YCPError(YCPErrorCode.YCP_netConnectionClosed, errorString)));
		}

		/// <summary>
		/// Closes the connection, every channel and every running transfer.
		/// </summary>
		private void EndSession(Connection c)
		{
			Close(c);
			// A copy is walked so the dictionary may change while the channels close.
			foreach (YahooIMChannel channel in new List<YahooIMChannel>(m_imChannels.Values))
			{
				channel.close();
			}
			foreach (YahooFileTransferChannel channel in new List<YahooFileTransferChannel>(m_ftChannels.Values))
			{
				channel.close();
			}
			// EndTransfer removes each session from m_transfers, which is why a copy is walked
			// here too.
			foreach (YahooFileTransferInviteSession session in new List<YahooFileTransferInviteSession>(m_transfers.Values))
			{
				EndTransfer(session, InviteSessionState.ISS_CANCELLED);
			}
			m_myself = null;
		}

		/// <summary>
		/// Clears m_connection only while it still is c, so closing a stale connection never drops
		/// a newer one. Closing the client ends the engine thread's blocked read.
		/// </summary>
		private void Close(Connection c)
		{
			if (m_connection == c)
			{
				m_connection = null;
			}
			c.client.Close();
		}

		/// <summary>
		/// Updates the remembered token from field 2. With remember set and a token sent, it is
		/// stored; with remember unset, a stored token is deleted; with remember set but field 2
		/// empty, the store is left alone. Then every contact-list object is reset so the buddy
		/// entries that follow rebuild the list.
		/// </summary>
		private void LoginOk(Connection c, string[] p)
		{
			if (c.remember && Field(p, 2).Length > 0)
			{
				m_tokens.Set(c.userId, Field(p, 2));
			}
			else if (!c.remember && m_tokens.Get(c.userId) != null)
			{
				m_tokens.Set(c.userId, null);
			}
			// Each old group's buddy list is emptied as well as the group list, so group objects
			// kept from an earlier session show no buddies.
			foreach (YahooBuddyGroup group in m_groupObjects.Values)
			{
				group.m_buddies.ClearItems();
			}
			m_groups.ClearItems();
			m_groupObjects.Clear();
			m_users.Clear();
			m_imChannels.Clear();
			m_ftChannels.Clear();
			m_transfers.Clear();
			// m_myself exists from LOGINOK on, but loggedIn waits for READY, so sends in between
			// still fail.
			m_myself = new YahooMyself(m_network, c.userId, c.visible);
		}

		private void Ready(Connection c)
		{
			// Set before either event, so handlers of both can already send. BeforeLoggedIn is
			// always raised before LoggedIn, with the same myself.
			c.loggedIn = true;
			m_network.raise_BeforeLoggedIn(m_network, new LoggedInArgs(m_network, m_myself));
			m_network.raise_LoggedIn(m_network, new LoggedInArgs(m_network, m_myself));
		}

		private void LoginError(Connection c, string code)
		{
			// Closing first clears m_connection, so the engine thread's ConnectionEnded raises no
			// second LoginFailed.
			Close(c);
			YCPError error;
			if (code == WireProtocol.ErrWrongPassword)
			{
				error = new YCPError(YCPErrorCode.PasswordIncorrect, "YMSG.PasswordIncorrect");
				// A token the server no longer takes is forgotten.
				if (c.usedToken)
				{
					m_tokens.Set(c.userId, null);
				}
			}
			else if (code == WireProtocol.ErrUnknownId)
			{
				error = new YCPError(YCPErrorCode.TokenAuth_IdDoesNotExist, "YMSG.IdDoesNotExist");
			}
			else
			{
				error = new YCPError(YCPErrorCode.YCP_netProtocolError, "YMSG.BadRequest");
			}
			m_network.raise_LoginFailed(m_network, new LoginFailedArgs(m_network, error));
		}

		#endregion

		#region packets

		private void Post(Connection c, Action action)
		{
			if (c.context != null)
			{
				// With a context, the action is queued and takes m_lock only when it runs. Without
				// one, it runs now on the calling thread under m_lock.
				c.context.Post(delegate(object state) { lock (m_lock) { action(); } }, null);
			}
			else
			{
				lock (m_lock)
				{
					action();
				}
			}
		}

		/// <summary>
		/// Raises the second step of an incoming message after the handlers of the first (NewChannel)
		/// have run, even when they post their own work to the same context.
		/// </summary>
		private void PostCurrent(Action action)
		{
			// Does nothing when no connection is current, so work for an ended session is dropped.
			Connection c = m_connection;
			if (c != null)
			{
				Post(c, action);
			}
		}

		/// <summary>
		/// Returns false when the writer is missing or the stream fails, leaving the choice of
		/// error to the caller. The lock on c keeps lines written by different threads, such as the
		/// sender in SendFiles, from mixing.
		/// </summary>
		private bool Write(Connection c, params string[] fields)
		{
			try
			{
				lock (c)
				{
					if (c.writer == null)
					{
						return false;
					}
					c.writer.WriteLine(WireProtocol.Encode(fields));
					c.writer.Flush();
				}
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (ObjectDisposedException)
			{
				return false;
			}
		}

		/// <summary>
		/// Sends a packet of a signed-in user's operation.
		/// </summary>
		internal YCPError Send(params string[] fields)
		{
			// Callers get NotLoggedIn before READY and a network error when the write fails; no
			// reply from the server is awaited.
			lock (m_lock)
			{
				Connection c = m_connection;
				if (c == null || !c.loggedIn)
				{
					return NotLoggedIn();
				}
				if (!Write(c, fields))
				{
					return new YCPError(YCPErrorCode.YCP_netConnectionFailure, "YMSG.NetworkFailure");
				}
				return new YCPError();
			}
		}

		internal static YCPError NotLoggedIn()
		{
			return new YCPError(YCPErrorCode.PELRAREX_InvalidState, "YMSG.NotLoggedIn");
		}

		private static string Field(string[] p, int index)
		{
			// Missing fields read as empty strings, so short packets do not throw. For a two-field
			// packet, Field(p, 3) gives an empty string.
			return index < p.Length ? p[index] : string.Empty;
		}

		private void Handle(Connection c, string[] p)
		{
			// Packets of a connection that is no longer current are ignored, and packet types with
			// no case fall through the switch.
			if (c != m_connection)
			{
				return;
			}
			switch (p[0])
			{
			case WireProtocol.LoginOk:
				LoginOk(c, p);
				break;
			case WireProtocol.LoginError:
				LoginError(c, Field(p, 1));
				break;
			case WireProtocol.Buddy:
				BuddyEntry(p);
				break;
			case WireProtocol.Ready:
				Ready(c);
				break;
			case WireProtocol.LoggedOff:
				LoggedOff(c);
				break;
			case WireProtocol.Kicked:
				Dropped(c, "YMSG.LoginAtOtherPlace");
				break;
			case WireProtocol.Presence:
				// Fields are the id, an online flag ("1" for online), a numeric status and a
				// status message.
				GetUser(Field(p, 1)).SetPresence(Field(p, 2) == "1", ParseStatus(Field(p, 3)), Field(p, 4));
				break;
			case WireProtocol.Request:
				// The request text is field 2; the two empty strings fill arguments this packet
				// does not carry.
				m_network.raise_BuddyAddRequested(m_network, new BuddyAddRequestedArgs(m_network, GetUser(Field(p, 1)), Field(p, 2), string.Empty, string.Empty));
				break;
			case WireProtocol.Accepted:
				m_network.raise_BuddyAddAccepted(m_network, new BuddyAddAcceptedArgs(m_network, GetUser(Field(p, 1))));
				break;
			case WireProtocol.Denied:
				Denied(GetUser(Field(p, 1)), Field(p, 2));
				break;
			case WireProtocol.Added:
				Added(GetUser(Field(p, 1)), Field(p, 2));
				break;
			case WireProtocol.AddError:
				m_network.raise_BuddyAddError(m_network, new BuddyAddErrorArgs(m_network, GetUser(Field(p, 1)), GetGroupObject(Field(p, 2)), (int)ErrorCode(Field(p, 3))));
				break;
			case WireProtocol.Removed:
				RemoveFromGroup(GetUser(Field(p, 1)), Field(p, 2));
				// GetUser returns the same cached object as on the line above.
				m_network.raise_BuddyRemoved(m_network, new BuddyRemovedArgs(m_network, GetUser(Field(p, 1))));
				break;
			case WireProtocol.RemoveError:
				m_network.raise_BuddyRemoveError(m_network, new BuddyRemoveErrorArgs(m_network, GetUser(Field(p, 1)), GetGroupObject(Field(p, 2)), (int)ErrorCode(Field(p, 3))));
				break;
			case WireProtocol.Moved:
				Moved(GetUser(Field(p, 1)), Field(p, 2), Field(p, 3));
				break;
			case WireProtocol.Renamed:
				Renamed(Field(p, 1), Field(p, 2));
				break;
			case WireProtocol.IM:
				// IM carries the text before the time. OFFLINEIM, below, carries the time before
				// the text, plus a flag that more offline messages follow.
				IncomingIM(GetUser(Field(p, 1)), Field(p, 2), WireProtocol.FromUnixTime(Field(p, 3)), false, false);
				break;
			case WireProtocol.OfflineIM:
				IncomingIM(GetUser(Field(p, 1)), Field(p, 3), WireProtocol.FromUnixTime(Field(p, 2)), true, Field(p, 4) == "1");
				break;
			case WireProtocol.IMError:
				IMError(GetUser(Field(p, 1)), Field(p, 2));
				break;
			case WireProtocol.Typing:
				IncomingTyping(GetUser(Field(p, 1)), Field(p, 2) == "1");
				break;
			case WireProtocol.FtInvite:
				FileTransferInvite(GetUser(Field(p, 1)), p);
				break;
			case WireProtocol.FtAccept:
			case WireProtocol.FtDecline:
			case WireProtocol.FtCancel:
			case WireProtocol.FtData:
			case WireProtocol.FtEnd:
				FileTransferPacket(p);
				break;
			}
			// MOVEERR and RENAMEERR have no event: moveBuddy and renameGroup check the same rules
			// before sending, so the server refuses only what changed in between.
		}

		#endregion

		#region contact list

		internal YahooUser GetUser(string id)
		{
			// Users are cached by uuid the first time an id is seen, so every packet about one id
			// yields the same object.
			string uuid = YahooUser.GenerateUUID(id, "yahoo");
			YahooUser user;
			if (!m_users.TryGetValue(uuid, out user))
			{
				user = new YahooUser(m_network, TokenStore.NormaliseId(id));
				m_users[uuid] = user;
			}
			return user;
		}

		/// <summary>
		/// Any uuid made by GenerateUUID; other strings are taken as a plain id.
		/// </summary>
		internal IUser GetUserObject(string uuid)
		{
			lock (m_lock)
			{
				// "yahoo/bob" and "bob" both give the user bob; null gives the user of an empty
				// id.
				string id = uuid ?? string.Empty;
				if (id.StartsWith("yahoo/", StringComparison.Ordinal))
				{
					id = id.Substring("yahoo/".Length);
				}
				return GetUser(id);
			}
		}

		/// <summary>
		/// The group object of a name, created (outside the list) when none exists yet.
		/// </summary>
		internal YahooBuddyGroup GetGroupObject(string name)
		{
			YahooBuddyGroup group;
			// Events about groups that are not in the list, such as AddError or the target of a
			// move, still get a stable object this way.
			if (!m_groupObjects.TryGetValue(name, out group))
			{
				group = new YahooBuddyGroup(m_network, name);
				m_groupObjects[name] = group;
			}
			return group;
		}

		internal YahooBuddyGroup FindGroup(string name)
		{
			lock (m_lock)
			{
				YahooBuddyGroup group;
				return name != null && m_groupObjects.TryGetValue(name, out group) ? group : null;
			}
		}

		/// <summary>
		/// Adds the group to the list on its first use and the user only once. Re-adding a user who
		/// is already in the group changes nothing and raises no groups change.
		/// </summary>
		private void AddToGroup(YahooUser user, string groupName)
		{
			YahooBuddyGroup group = GetGroupObject(groupName);
			if (!m_groups.contains(group))
			{
				m_groups.AddItem(group);
			}
			if (!group.m_buddies.contains(user))
			{
				group.m_buddies.AddItem(user);
				user.m_groups.AddItem(group);
				user.NotifyPropertyChanged("groups");
			}
		}

		private void RemoveFromGroup(YahooUser user, string groupName)
		{
			// Looks the group up without creating it; an unknown name or a user not in the group
			// changes nothing.
			YahooBuddyGroup group = FindGroup(groupName);
			if (group != null && group.m_buddies.contains(user))
			{
				group.m_buddies.RemoveItem(user);
				user.m_groups.RemoveItem(group);
				// The server keeps a group only while it holds a buddy.
				if (group.m_buddies.Count == 0)
				{
					m_groups.RemoveItem(group);
				}
				user.NotifyPropertyChanged("groups");
			}
		}

		private void BuddyEntry(string[] p)
		{
			// Fields 1 to 6 are group, id, online flag, status, status message and stealth
			// setting.
			YahooUser user = GetUser(Field(p, 2));
			user.m_stealth = ParseStealth(Field(p, 6));
			user.SetPresence(Field(p, 3) == "1", ParseStatus(Field(p, 4)), Field(p, 5));
			AddToGroup(user, Field(p, 1));
		}

		private void Added(YahooUser user, string groupName)
		{
			AddToGroup(user, groupName);
			m_network.raise_BuddyAdded(m_network, new BuddyAddedArgs(m_network, user));
		}

		/// <summary>
		/// The server has taken the user out of all our groups; BuddyRemoved tells the list first.
		/// </summary>
		private void Denied(YahooUser user, string reason)
		{
			// Read before the removals below empty user.m_groups.
			bool wasBuddy = user.m_groups.Count > 0;
			// A copy is walked because RemoveFromGroup changes user.m_groups.
			foreach (YahooBuddyGroup group in new List<IBuddyGroup>(user.m_groups.m_items).ConvertAll(g => (YahooBuddyGroup)g))
			{
				RemoveFromGroup(user, group.GroupName);
			}
			if (wasBuddy)
			{
				m_network.raise_BuddyRemoved(m_network, new BuddyRemovedArgs(m_network, user));
			}
			m_network.raise_BuddyAddDenied(m_network, new BuddyAddDeniedArgs(m_network, user, reason));
		}

		private void Moved(YahooUser user, string fromGroup, string toGroup)
		{
			// Remove then add, so a move into a group that is not yet listed creates it, and a
			// group emptied by the move leaves the list.
			RemoveFromGroup(user, fromGroup);
			AddToGroup(user, toGroup);
			m_network.raise_BuddyMoved(m_network, new BuddyMovedArgs(m_network, user, GetGroupObject(toGroup)));
		}

		private void Renamed(string oldName, string newName)
		{
			// The group keeps its object and its place in the list; only its key and name change,
			// so references held elsewhere stay valid.
			YahooBuddyGroup group = FindGroup(oldName);
			if (group != null)
			{
				m_groupObjects.Remove(oldName);
				m_groupObjects[newName] = group;
				group.m_name = newName;
				group.NotifyPropertyChanged("GroupName");
			}
		}

		internal YCPError AddBuddy(string userId, string groupName, string message)
		{
			string id = TokenStore.NormaliseId(userId);
			if (id.Length == 0 || string.IsNullOrEmpty(groupName))
			{
				// A refused add ends as one that the server refuses.
				m_network.raise_BuddyAddError(m_network, new BuddyAddErrorArgs(m_network, GetUserObject(id), null, (int)YCPErrorCode.PELRAREX_InvalidArguments));
				return new YCPError(YCPErrorCode.PELRAREX_InvalidArguments, "YMSG.InvalidArguments");
			}
			return Send(WireProtocol.Add, id, groupName, message ?? string.Empty);
		}

		/// <summary>
		/// Checks only local membership. The list itself changes when the server's REMOVED packet
		/// arrives.
		/// </summary>
		internal YCPError RemoveBuddy(IUser user, IBuddyGroup group)
		{
			lock (m_lock)
			{
				YahooUser buddy = user as YahooUser;
				if (buddy == null || group == null || !buddy.m_groups.contains(group))
				{
					return new YCPError(YCPErrorCode.PELRAREX_InvalidArguments, "YMSG.NotInGroup");
				}
				return Send(WireProtocol.Remove, buddy.yahooUserId, group.GroupName);
			}
		}

		/// <summary>
		/// Checks locally that the buddy is in fromGroup. The move happens when MOVED arrives.
		/// </summary>
		internal YCPError MoveBuddy(IUser user, IBuddyGroup fromGroup, string toGroup)
		{
			lock (m_lock)
			{
				YahooUser buddy = user as YahooUser;
				if (buddy == null || fromGroup == null || string.IsNullOrEmpty(toGroup) || !buddy.m_groups.contains(fromGroup))
				{
					return new YCPError(YCPErrorCode.PELRAREX_InvalidArguments, "YMSG.NotInGroup");
				}
				return Send(WireProtocol.Move, buddy.yahooUserId, fromGroup.GroupName, toGroup);
			}
		}

		internal YCPError RenameGroup(IBuddyGroup group, string newName)
		{
			lock (m_lock)
			{
				if (group == null || !m_groups.contains(group) || string.IsNullOrEmpty(newName))
				{
					return new YCPError(YCPErrorCode.PELRAREX_InvalidArguments, "YMSG.NoSuchGroup");
				}
				// A name counts as taken only while its group is in the list, not while an emptied
				// group object of that name remains in m_groupObjects.
				YahooBuddyGroup other = FindGroup(newName);
				if (other != null && m_groups.contains(other))
				{
					return new YCPError(YCPErrorCode.PELRAREX_AlreadyExists, "YMSG.NameInUse");
				}
				return Send(WireProtocol.Rename, group.GroupName, newName);
			}
		}

		/// <summary>
		/// The local setting changes as soon as the packet is written, without waiting for a server
		/// reply.
		/// </summary>
		internal YCPError SetStealth(IUser user, StealthSetting setting)
		{
			lock (m_lock)
			{
				YahooUser buddy = user as YahooUser;
				if (buddy == null)
				{
					return new YCPError(YCPErrorCode.PELRAREX_InvalidArguments, "YMSG.InvalidArguments");
				}
				YCPError error = Send(WireProtocol.Stealth, buddy.yahooUserId, StealthName(setting));
				if (error.Succeeded())
				{
					buddy.m_stealth = setting;
				}
				return error;
			}
		}

		/// <summary>
		/// The wire names; StealthSetting.ToString() may give an alias such as YVIS_HIDDEN.
		/// </summary>
		private static string StealthName(StealthSetting setting)
		{
			switch (setting)
			{
			case StealthSetting.VisibleTo:
				return "VisibleTo";
			case StealthSetting.InvisibleTo:
				return "InvisibleTo";
			default:
				return "None";
			}
		}

		private static StealthSetting ParseStealth(string name)
		{
			// Any other name, including an empty one, reads as None.
			return name == "VisibleTo" ? StealthSetting.VisibleTo : name == "InvisibleTo" ? StealthSetting.InvisibleTo : StealthSetting.None;
		}

		private static UserAwayStatus ParseStatus(string value)
		{
			int status;
			// A numeric field is cast as it is, so "2" becomes (UserAwayStatus)2; anything else
			// gives Unknown.
			return int.TryParse(value, out status) ? (UserAwayStatus)status : UserAwayStatus.Unknown;
		}

		private static YCPErrorCode ErrorCode(string reason)
		{
			// Reasons not listed map to InvalidArguments.
			switch (reason)
			{
			case WireProtocol.ErrUnknownId:
				return YCPErrorCode.TokenAuth_IdDoesNotExist;
			case WireProtocol.ErrAlreadyInGroup:
				return YCPErrorCode.PELRAREX_AlreadyExists;
			default:
				return YCPErrorCode.PELRAREX_InvalidArguments;
			}
		}

		#endregion

		#region IM

		/// <summary>
		/// The open IM channel with the user, or a new one.
		/// </summary>
		internal YahooIMChannel FindOrCreateIMChannel(IUser participant, ref YCPError error, bool incoming)
		{
			// NewChannel is raised only for a channel that an incoming packet creates, and before
			// that packet's message is delivered.
			lock (m_lock)
			{
				YahooUser user = participant as YahooUser;
				if (user == null)
				{
					error = new YCPError(YCPErrorCode.PELRAREX_Communications_InvalidParticipant, "YMSG.InvalidParticipant");
					return null;
				}
				YahooIMChannel channel;
				if (!m_imChannels.TryGetValue(user.yahooUserId, out channel))
				{
					channel = new YahooIMChannel(this, user);
					m_imChannels[user.yahooUserId] = channel;
					if (incoming)
					{
						m_imProvider.raise_NewChannel(m_imProvider, new NewChannelArgs(m_imProvider, channel, true));
					}
				}
				return channel;
			}
		}

		internal void ChannelClosed(YahooIMChannel channel)
		{
			lock (m_lock)
			{
				YahooIMChannel open;
				// Removes the entry only while it still is this channel, so closing an old channel
				// never removes a newer one for the same user.
				if (m_imChannels.TryGetValue(channel.m_participant.yahooUserId, out open) && open == channel)
				{
					m_imChannels.Remove(channel.m_participant.yahooUserId);
				}
			}
		}

		private void IncomingIM(YahooUser user, string text, DateTime time, bool offline, bool expectMore)
		{
			YCPError error = new YCPError();
			// The channel and message are built now; only raising the events is posted. The
			// channel's MessageReceived comes before the network's IMReceived or
			// OfflineIMReceived.
			YahooIMChannel channel = FindOrCreateIMChannel(user, ref error, true);
			YahooIMMessage message = offline ? new YahooIMOfflineMessage(channel, user, text, time) : new YahooIMMessage(channel, user, text, time);
			PostCurrent(delegate()
			{
				channel.raise_MessageReceived(channel, new MessageReceivedArgs(channel, message));
				if (offline)
				{
					m_network.raise_OfflineIMReceived(m_network, new OfflineIMReceivedArgs(m_network, user, text, expectMore));
				}
				else
				{
					m_network.raise_IMReceived(m_network, new IMReceivedArgs(m_network, user, text));
				}
			});
		}

		private void IMError(YahooUser user, string text)
		{
			YahooIMChannel channel;
			// An error for a user with no open channel is dropped.
			if (m_imChannels.TryGetValue(user.yahooUserId, out channel))
			{
				channel.raise_MessageSentError(channel, new MessageSentErrorArgs(channel, user, text));
			}
		}

		/// <summary>
		/// The first notice of a channel delivers its typing message; later ones flip isTyping.
		/// </summary>
		private void IncomingTyping(YahooUser user, bool typing)
		{
			YahooIMChannel channel;
			if (!m_imChannels.TryGetValue(user.yahooUserId, out channel))
			{
				// A stop notice for a user with no channel opens none.
				if (!typing)
				{
					return;
				}
				YCPError error = new YCPError();
				channel = FindOrCreateIMChannel(user, ref error, true);
			}
			if (channel.m_typingMessage == null)
			{
				YahooTypingMessage message = new YahooTypingMessage(channel, user, typing);
				channel.m_typingMessage = message;
				PostCurrent(delegate() { channel.raise_MessageReceived(channel, new MessageReceivedArgs(channel, message)); });
			}
			else
			{
				channel.m_typingMessage.SetTyping(typing);
			}
		}

		#endregion

		#region file transfer

		internal YahooFileTransferChannel FindOrCreateFileTransferChannel(IUser participant, ref YCPError error, bool incoming)
		{
			// Works like FindOrCreateIMChannel, but keeps its own map, so a user can have one IM
			// and one file-transfer channel at the same time.
			lock (m_lock)
			{
				YahooUser user = participant as YahooUser;
				if (user == null)
				{
					error = new YCPError(YCPErrorCode.PELRAREX_Communications_InvalidParticipant, "YMSG.InvalidParticipant");
					return null;
				}
				YahooFileTransferChannel channel;
				if (!m_ftChannels.TryGetValue(user.yahooUserId, out channel))
				{
					channel = new YahooFileTransferChannel(this, user);
					m_ftChannels[user.yahooUserId] = channel;
					if (incoming)
					{
						m_ftProvider.raise_NewChannel(m_ftProvider, new NewChannelArgs(m_ftProvider, channel, true));
					}
				}
				return channel;
			}
		}

		internal void ChannelClosed(YahooFileTransferChannel channel)
		{
			lock (m_lock)
			{
				YahooFileTransferChannel open;
				// Removes only the channel that is still registered, as for IM channels.
				if (m_ftChannels.TryGetValue(channel.m_participant.yahooUserId, out open) && open == channel)
				{
					m_ftChannels.Remove(channel.m_participant.yahooUserId);
				}
			}
		}

		/// <summary>
		/// Builds FTINVITE as type, peer id, a new transfer id of 32 hex digits, then a name and a
		/// size for each file. For a.txt of 10 bytes and b.png of 20 bytes, that is type, peer, id,
		/// "a.txt", "10", "b.png", "20". The session keeps the full paths for SendFiles.
		/// </summary>
		internal void BeginFileTransfer(YahooFileTransferChannel channel, ArrayList filePaths, ref YCPError error)
		{
			lock (m_lock)
			{
				if (filePaths == null || filePaths.Count == 0)
				{
					error = new YCPError(YCPErrorCode.PELRAREX_InvalidArguments, "YMSG.NoFiles");
					return;
				}
				string[] paths = new string[filePaths.Count];
				List<string> packet = new List<string>();
				string transferId = Guid.NewGuid().ToString("N");
				packet.Add(WireProtocol.FtInvite);
				packet.Add(channel.m_participant.yahooUserId);
				packet.Add(transferId);
				for (int i = 0; i < paths.Length; i++)
				{
					// Each entry is converted to a string, so the list may hold any objects.
					paths[i] = Convert.ToString(filePaths[i]);
					if (!File.Exists(paths[i]))
					{
						error = new YCPError(YCPErrorCode.YCP_fileNotFound, "YMSG.FileNotFound");
						return;
					}
					packet.Add(Path.GetFileName(paths[i]));
					packet.Add(new FileInfo(paths[i]).Length.ToString());
				}
				YahooFileTransferInviteSession session = new YahooFileTransferInviteSession(channel, m_myself, transferId, false, packet.ToArray());
				session.m_filePaths = paths;
				error = Send(packet.ToArray());
				if (!error.Succeeded())
				{
					return;
				}
				// The session is registered only after the send succeeds, so a missing file or a
				// failed send leaves no transfer behind.
				m_transfers[transferId] = session;
				session.SetState(InviteSessionState.ISS_INVITESENT);
				channel.raise_MessageSent(channel, new MessageReceivedArgs(channel, new YahooFileTransferMessage(channel, m_myself, InviteMessageType.IMT_INVITE, session)));
			}
		}

		internal void AcceptInvite(YahooFileTransferChannel channel, IFileTransferMessage invite, string folder, ref YCPError error)
		{
			lock (m_lock)
			{
				YahooFileTransferInviteSession session = invite == null ? null : invite.session as YahooFileTransferInviteSession;
				// Only an incoming invite still in ISS_INVITED can be accepted, and it needs a
				// target folder.
				if (session == null || !session.isIncoming || session.inviteSessionState != InviteSessionState.ISS_INVITED || string.IsNullOrEmpty(folder))
				{
					error = new YCPError(YCPErrorCode.PELRAREX_InvalidState, "YMSG.NoOpenInvite");
					return;
				}
				try
				{
					// Every file is created before the accept is sent, so an unwritable folder is
					// reported without telling the peer.
					Directory.CreateDirectory(folder);
					session.m_filePaths = new string[session.fileNames.Length];
					for (int i = 0; i < session.m_filePaths.Length; i++)
					{
						// Passing the paths chosen so far keeps two files of the same name in one
						// transfer from sharing a path.
						session.m_filePaths[i] = FreePath(folder, session.fileNames[i], session.m_filePaths, i);
						// Created now, so a file of zero bytes, which gets no data, exists too.
						File.Create(session.m_filePaths[i]).Close();
					}
				}
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
				{
					error = new YCPError(YCPErrorCode.YCP_fileNotWritable, "YMSG.FileNotWritable");
					return;
				}
				// The state changes to accepted only when the packet is written; after a failed
				// send the created files stay, and the invite stays open.
				error = Send(WireProtocol.FtAccept, channel.m_participant.yahooUserId, session.sessionId);
				if (error.Succeeded())
				{
					session.SetState(InviteSessionState.ISS_ACCEPTED);
					channel.raise_MessageSent(channel, new MessageReceivedArgs(channel, new YahooFileTransferMessage(channel, m_myself, InviteMessageType.IMT_ACCEPT, session)));
				}
			}
		}

		/// <summary>
		/// The name in folder, numbered when a file of that name exists or is taken by an earlier
		/// file of the same transfer.
		/// </summary>
		private static string FreePath(string folder, string name, string[] taken, int count)
		{
			// GetFileName drops any folder part of the sender's name, so the file lands in folder.
			string safeName = Path.GetFileName(name);
			string path = Path.Combine(folder, safeName);
			// Counts up until a free name is found. If a.txt exists, the result is "a (1).txt"; if
			// that is taken too, "a (2).txt".
			for (int n = 1; File.Exists(path) || Array.IndexOf(taken, path, 0, count) >= 0; n++)
			{
				path = Path.Combine(folder, Path.GetFileNameWithoutExtension(safeName) + " (" + n + ")" + Path.GetExtension(safeName));
			}
			return path;
		}

		internal void DeclineInvite(YahooFileTransferChannel channel, IFileTransferMessage invite, ref YCPError error)
		{
			lock (m_lock)
			{
				YahooFileTransferInviteSession session = invite == null ? null : invite.session as YahooFileTransferInviteSession;
				if (session == null || !session.isIncoming || session.inviteSessionState != InviteSessionState.ISS_INVITED)
				{
					error = new YCPError(YCPErrorCode.PELRAREX_InvalidState, "YMSG.NoOpenInvite");
					return;
				}
				// The session ends as declined only after the packet is written.
				error = Send(WireProtocol.FtDecline, channel.m_participant.yahooUserId, session.sessionId);
				if (error.Succeeded())
				{
					EndTransfer(session, InviteSessionState.ISS_DECLINED);
					channel.raise_MessageSent(channel, new MessageReceivedArgs(channel, new YahooFileTransferMessage(channel, m_myself, InviteMessageType.IMT_DECLINE, session)));
				}
			}
		}

		internal void CancelTransfer(YahooFileTransferChannel channel, IInviteSession inviteSession, ref YCPError error)
		{
			lock (m_lock)
			{
				YahooFileTransferInviteSession session = inviteSession as YahooFileTransferInviteSession;
				if (session == null || !m_transfers.ContainsKey(session.sessionId))
				{
					error = new YCPError(YCPErrorCode.PELRAREX_InvalidState, "YMSG.NoOpenTransfer");
					return;
				}
				// Sends with an empty reason and ends the transfer locally whatever the send
				// returns; the returned error still reports a failed send.
				error = Send(WireProtocol.FtCancel, session.m_peer.yahooUserId, session.sessionId, string.Empty);
				EndTransfer(session, InviteSessionState.ISS_CANCELLED);
				channel.raise_MessageSent(channel, new MessageReceivedArgs(channel, new YahooFileTransferMessage(channel, m_myself, InviteMessageType.IMT_CANCEL, session)));
			}
		}

		private void FileTransferInvite(YahooUser sender, string[] p)
		{
			YCPError error = new YCPError();
			YahooFileTransferChannel channel = FindOrCreateFileTransferChannel(sender, ref error, true);
			// The session gets the whole packet, laid out as the invite that BeginFileTransfer
			// builds. Field 2 is the transfer id.
			YahooFileTransferInviteSession session = new YahooFileTransferInviteSession(channel, sender, Field(p, 2), true, p);
			m_transfers[session.sessionId] = session;
			session.SetState(InviteSessionState.ISS_INVITED);
			YahooFileTransferMessage message = new YahooFileTransferMessage(channel, sender, InviteMessageType.IMT_INVITE, session);
			// The delivery is posted so that NewChannel handlers for a new channel run first.
			PostCurrent(delegate() { channel.raise_MessageReceived(channel, new MessageReceivedArgs(channel, message)); });
		}

		private void FileTransferPacket(string[] p)
		{
			YahooFileTransferInviteSession session;
			// Packets for an unknown transfer id, or from anyone but the transfer's peer, are
			// ignored.
			if (!m_transfers.TryGetValue(Field(p, 2), out session) || session.m_peer.yahooUserId != TokenStore.NormaliseId(Field(p, 1)))
			{
				return;
			}
			YahooFileTransferChannel channel = session.m_channel;
			switch (p[0])
			{
			case WireProtocol.FtAccept:
				// An accept counts only for our own invite and only once; a duplicate finds the
				// state already changed.
				if (!session.isIncoming && session.inviteSessionState == InviteSessionState.ISS_INVITESENT)
				{
					session.SetState(InviteSessionState.ISS_ACCEPTED);
					channel.raise_MessageReceived(channel, new MessageReceivedArgs(channel, new YahooFileTransferMessage(channel, session.m_peer, InviteMessageType.IMT_ACCEPT, session)));
					// Captured so the sending thread keeps writing to this connection; its writes
					// fail once that stream is closed.
					Connection c = m_connection;
					Thread sender = new Thread(delegate() { SendFiles(c, session); });
					sender.IsBackground = true;
					sender.Start();
				}
				break;
			case WireProtocol.FtDecline:
				EndTransfer(session, InviteSessionState.ISS_DECLINED);
				channel.raise_MessageReceived(channel, new MessageReceivedArgs(channel, new YahooFileTransferMessage(channel, session.m_peer, InviteMessageType.IMT_DECLINE, session)));
				break;
			case WireProtocol.FtCancel:
				session.m_reason = Field(p, 3);
				EndTransfer(session, InviteSessionState.ISS_CANCELLED);
				channel.raise_MessageReceived(channel, new MessageReceivedArgs(channel, new YahooFileTransferMessage(channel, session.m_peer, InviteMessageType.IMT_CANCEL, session)));
				break;
			case WireProtocol.FtData:
				// Field 3 is the file's index in the invite and field 4 the Base64 chunk.
				ReceiveData(session, int.Parse(Field(p, 3)), Convert.FromBase64String(Field(p, 4)));
				break;
			case WireProtocol.FtEnd:
				EndTransfer(session, InviteSessionState.ISS_COMPLETED);
				break;
			}
		}

		private void ReceiveData(YahooFileTransferInviteSession session, int fileIndex, byte[] data)
		{
			// Chunks are dropped unless this is a receiver in ISS_ACCEPTED, so data after a cancel
			// or end is ignored.
			if (!session.isIncoming || session.inviteSessionState != InviteSessionState.ISS_ACCEPTED)
			{
				return;
			}
			try
			{
				// The stream stays open while chunks of one file keep coming and is swapped when
				// the index changes. Chunks for files 0, 0, 1 open file 0 once, then close it and
				// open file 1.
				if (session.m_stream == null || session.m_streamIndex != fileIndex)
				{
					session.CloseStream();
					session.m_stream = new FileStream(session.m_filePaths[fileIndex], FileMode.Append, FileAccess.Write);
					session.m_streamIndex = fileIndex;
				}
				session.m_stream.Write(data, 0, data.Length);
				session.AddProgress(data.Length);
			}
			catch (IOException)
			{
				// A write failure cancels at both ends, and EndTransfer deletes the partial files.
				Send(WireProtocol.FtCancel, session.m_peer.yahooUserId, session.sessionId, "write failed");
				EndTransfer(session, InviteSessionState.ISS_CANCELLED);
			}
		}

		/// <summary>
		/// The sending side's thread: reads the files in invite order and sends them in chunks
		/// until done or cancelled.
		/// </summary>
		private void SendFiles(Connection c, YahooFileTransferInviteSession session)
		{
			// One buffer of FileChunkSize is reused; 49152 bytes encode to 65536 Base64 characters
			// per packet. This runs outside m_lock and sends each chunk only while the session is
			// still ISS_ACCEPTED, so a cancel stops the loop before the next chunk.
			byte[] buffer = new byte[FileChunkSize];
			bool sent = true;
			try
			{
				for (int i = 0; i < session.m_filePaths.Length && sent; i++)
				{
					using (FileStream file = File.OpenRead(session.m_filePaths[i]))
					{
						int read;
						while (sent && (read = file.Read(buffer, 0, buffer.Length)) > 0)
						{
							sent = session.inviteSessionState == InviteSessionState.ISS_ACCEPTED
								&& Write(c, WireProtocol.FtData, session.m_peer.yahooUserId, session.sessionId, i.ToString(), Convert.ToBase64String(buffer, 0, read));
							// The posted delegate needs its own copy, because read is one variable
							// that the loop keeps changing.
							int count = read;
							// Progress is posted so it changes on the caller's context.
							Post(c, delegate() { session.AddProgress(count); });
						}
					}
				}
			}
			catch (IOException)
			{
				sent = false;
			}
			catch (UnauthorizedAccessException)
			{
				sent = false;
			}
			// The outcome is settled on the context. A session that ended in the meantime is left
			// alone; otherwise FTEND ends it as completed, and a failed read or write sends
			// FTCANCEL with a reason.
			Post(c, delegate()
			{
				if (session.inviteSessionState != InviteSessionState.ISS_ACCEPTED)
				{
					return;
				}
				if (sent && Write(c, WireProtocol.FtEnd, session.m_peer.yahooUserId, session.sessionId))
				{
					EndTransfer(session, InviteSessionState.ISS_COMPLETED);
				}
				else
				{
					Write(c, WireProtocol.FtCancel, session.m_peer.yahooUserId, session.sessionId, "read failed");
					EndTransfer(session, InviteSessionState.ISS_CANCELLED);
				}
			});
		}

		/// <summary>
		/// Final state of a transfer; a receiver's unfinished files are deleted.
		/// </summary>
		private void EndTransfer(YahooFileTransferInviteSession session, InviteSessionState state)
		{
			// Removed first, so later packets for this id are ignored. Only a receiver's cancelled
			// transfer deletes its files; declined invites have no paths and completed files stay.
			m_transfers.Remove(session.sessionId);
			session.CloseStream();
			if (session.isIncoming && state == InviteSessionState.ISS_CANCELLED && session.m_filePaths != null)
			{
				foreach (string path in session.m_filePaths)
				{
					try
					{
						// A file that cannot be deleted is left in place.
						File.Delete(path);
					}
					catch (IOException)
					{
					}
				}
			}
			session.SetState(state);
		}

		#endregion
	}
}
