using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using BralaNex;
using MessengerServer;
using Xunit;
using Yahoo.Messenger.YmCore;
using Yahoo.Messenger.YmCore.Preferences;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace YmCore.Tests
{
	/// <summary>
	/// One stand-in server on a free loopback port with the given accounts (password = id + "pw"),
	/// SessionManager.Current pointed at it, and plain engine sessions as the other parties. Dispose
	/// signs everybody out and stops the server.
	/// </summary>
	internal sealed class TestNet : IDisposable
	{
		public readonly Server Server;
		private readonly List<YahooBuddyNetwork> peers = new List<YahooBuddyNetwork>();

		public TestNet(params string[] ids)
		{
			Dictionary<string, string> accounts = new Dictionary<string, string>();
			foreach (string id in ids)
			{
				accounts[id] = Password(id);
			}
			Server = new Server(0, accounts);
			Server.Start();
			ConnectionPrefs.Instance.ServerHost = "localhost";
			ConnectionPrefs.Instance.ServerPort = Server.Port;
		}

		public static string Password(string id)
		{
			return id + "pw";
		}

		public static string Uuid(string id)
		{
			return YahooUser.GenerateUUID(id, "yahoo");
		}

		/// <summary>
		/// Signs the session in as the window does and waits for LoggedOn. No synchronization
		/// context is passed on, so events come on the engine's thread.
		/// </summary>
		public void SignIn(string id, bool visible = true)
		{
			using (ManualResetEventSlim loggedOn = new ManualResetEventSlim())
			{
				EventHandler<LoginEventArgs> handler = (s, e) => loggedOn.Set();
				SessionManager.Current.LoggedOn += handler;
				try
				{
					YCPError error = WithoutContext(() => SessionManager.Current.AttemptLogin(id, Password(id), visible, false));
					Assert.True(error.Succeeded());
					Assert.True(loggedOn.Wait(TimeSpan.FromSeconds(10)), "no LoggedOn");
				}
				finally
				{
					SessionManager.Current.LoggedOn -= handler;
				}
			}
		}

		/// <summary>
		/// Another party: a plain engine session signed in as id.
		/// </summary>
		public YahooBuddyNetwork Peer(string id)
		{
			YahooBuddyNetwork peer = new YahooBuddyNetwork();
			peer.ServerHost = "localhost";
			peer.ServerPort = Server.Port;
			using (ManualResetEventSlim loggedIn = new ManualResetEventSlim())
			{
				peer.LoggedIn += (s, e) => loggedIn.Set();
				WithoutContext(() => peer.login(id, Password(id), true, false));
				Assert.True(loggedIn.Wait(TimeSpan.FromSeconds(10)), "peer not logged in");
			}
			peers.Add(peer);
			return peer;
		}

		public static T WithoutContext<T>(Func<T> action)
		{
			SynchronizationContext saved = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(null);
			try
			{
				return action();
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(saved);
			}
		}

		/// <summary>
		/// Waits up to 10 s for a condition that the engine's thread makes true.
		/// </summary>
		public static void WaitFor(Func<bool> condition, string what)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.Elapsed < TimeSpan.FromSeconds(10))
			{
				try
				{
					if (condition())
					{
						return;
					}
				}
				catch (InvalidOperationException)
				{
					// a collection changed under the enumeration: look again
				}
				Thread.Sleep(20);
			}
			Assert.True(false, "timed out waiting for " + what);
		}

		public void Dispose()
		{
			if (SessionManager.Current.Mode != SessionManager.LoginMode.LoggedOut)
			{
				SessionManager.Current.AttemptLogoff();
			}
			foreach (YahooBuddyNetwork peer in peers)
			{
				peer.logoff();
			}
			Server.Stop();
		}
	}
}
