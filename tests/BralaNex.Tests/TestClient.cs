using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BralaNex;
using MessengerServer;
using Xunit;

namespace BralaNex.Tests
{
	/// <summary>
	/// A signed-in user as the program's session manager sees it: a YahooBuddyNetwork with every
	/// event recorded, so a test can wait (bounded) for the one it expects.
	/// </summary>
	internal class TestClient : IDisposable
	{
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

		public readonly YahooBuddyNetwork Net = new YahooBuddyNetwork();
		private readonly List<KeyValuePair<string, object>> m_events = new List<KeyValuePair<string, object>>();
		private readonly string m_tokenFile;

		public TestClient(int port)
		{
			m_tokenFile = Path.Combine(Path.GetTempPath(), "bralanex-tokens-" + Guid.NewGuid().ToString("N") + ".txt");
			Net.m_engine.m_tokens.m_path = m_tokenFile;
			Net.ServerPort = port;
			Net.LoggedIn += (s, e) => Record("LoggedIn", e);
			Net.LoginFailed += (s, e) => Record("LoginFailed", e);
			Net.LoggedOff += (s, e) => Record("LoggedOff", e);
			Net.BuddyAdded += (s, e) => Record("BuddyAdded", e);
			foreach (Type type in new[] { typeof(IIMMessage), typeof(IFileTransferMessage) })
			{
				Net.getChannelProvider(type).NewChannel += (s, e) =>
				{
					Record("NewChannel", e);
					Hook(e.channel);
				};
			}
		}

		/// <summary>
		/// Records what a channel raises, as a conversation hooks it.
		/// </summary>
		public void Hook(IChannel channel)
		{
			channel.MessageReceived += (s, e) => Record("MessageReceived", e);
			channel.MessageSent += (s, e) => Record("MessageSent", e);
		}

		public void Record(string name, object args)
		{
			lock (m_events)
			{
				m_events.Add(new KeyValuePair<string, object>(name, args));
				Monitor.PulseAll(m_events);
			}
		}

		/// <summary>
		/// Takes the first recorded event of that name (and matching test) out of the record,
		/// waiting for it up to a few seconds.
		/// </summary>
		public T Wait<T>(string name, Func<T, bool> test = null) where T : class
		{
			DateTime end = DateTime.UtcNow + Timeout;
			lock (m_events)
			{
				while (true)
				{
					for (int i = 0; i < m_events.Count; i++)
					{
						T args = m_events[i].Value as T;
						if (m_events[i].Key == name && args != null && (test == null || test(args)))
						{
							m_events.RemoveAt(i);
							return args;
						}
					}
					TimeSpan left = end - DateTime.UtcNow;
					Assert.True(left > TimeSpan.Zero, "no " + name + " within " + Timeout);
					Monitor.Wait(m_events, left);
				}
			}
		}

		/// <summary>
		/// True when an event of that name is recorded (nothing is waited for).
		/// </summary>
		public bool Has(string name)
		{
			lock (m_events)
			{
				return m_events.Exists(e => e.Key == name);
			}
		}

		/// <summary>
		/// The login of the program: no synchronization context, so the events come on the engine's thread.
		/// </summary>
		public YCPError Login(string id, string password, bool visible = true, bool remember = false)
		{
			SynchronizationContext saved = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(null);
			try
			{
				return Net.login(id, password, visible, remember);
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(saved);
			}
		}

		public void SignIn(string id)
		{
			Assert.True(Login(id, id + "123").Succeeded());
			Wait<LoggedInArgs>("LoggedIn");
		}

		public void SignOut()
		{
			Assert.True(Net.logoff().Succeeded());
			Wait<LoggedOffArgs>("LoggedOff");
		}

		public YahooUser User(string id)
		{
			return (YahooUser)Net.getUserObject(YahooUser.GenerateUUID(id, "yahoo"));
		}

		/// <summary>
		/// Waits until the condition holds, checking after each recorded event.
		/// </summary>
		public void WaitUntil(Func<bool> condition, string what)
		{
			// The condition is read outside the record's lock: it may call into the engine, whose
			// thread takes that lock while it records.
			DateTime end = DateTime.UtcNow + Timeout;
			while (!condition())
			{
				TimeSpan left = end - DateTime.UtcNow;
				Assert.True(left > TimeSpan.Zero, "not " + what + " within " + Timeout);
				lock (m_events)
				{
					Monitor.Wait(m_events, TimeSpan.FromMilliseconds(Math.Min(100, left.TotalMilliseconds)));
				}
			}
		}

		public void Dispose()
		{
			Net.logoff();
			File.Delete(m_tokenFile);
		}
	}

	/// <summary>
	/// The stand-in server on a free loopback port, with the three sample accounts.
	/// </summary>
	internal class TestServer : IDisposable
	{
		public readonly Server Server;

		public TestServer()
		{
			Server = new Server(0, new Dictionary<string, string> { { "alice", "alice123" }, { "bob", "bob123" }, { "carol", "carol123" } });
			Server.Start();
		}

		public int Port
		{
			get { return Server.Port; }
		}

		public void Dispose()
		{
			Server.Stop();
		}
	}
}
