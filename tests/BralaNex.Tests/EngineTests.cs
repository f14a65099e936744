/*
 * These xUnit tests drive the engine's YahooBuddyNetwork against a TestServer that each test
 * starts, with one TestClient per user. The first test installs a single-thread
 * SynchronizationContext around the login call. It then checks that the LoggedIn handler ran on
 * that context's thread. The second test sends two files from alice to bob over a file-transfer
 * channel and has bob accept the invite. It waits until both sessions reach ISS_COMPLETED, then
 * compares the received files byte for byte.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;
using BralaNex;
using Xunit;

namespace BralaNex.Tests
{
	/// <summary>
	/// The jobs of the engine through YahooBuddyNetwork as the messenger uses it, each against its
	/// own stand-in server.
	/// </summary>
	public class EngineTests
	{
		/// <summary>
		/// The caller's thread as the WPF dispatcher would be: one thread running what is posted to it.
		/// </summary>
		private class QueueContext : SynchronizationContext
		{
			/// <summary>
			/// Posted callbacks wait here. GetConsumingEnumerable blocks the thread until an item
			/// arrives, so callbacks run one at a time in the order they were posted.
			/// </summary>
			private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> m_queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();
			public readonly Thread Thread;

			public QueueContext()
			{
				Thread = new Thread(() =>
				{
					foreach (KeyValuePair<SendOrPostCallback, object> item in m_queue.GetConsumingEnumerable())
					{
						item.Key(item.Value);
					}
				});
				// Made a background thread so that the loop, which waits on the queue forever,
				// does not keep the test process alive.
				Thread.IsBackground = true;
				Thread.Start();
			}

			/// <summary>
			/// Only Post is overridden. Send keeps the base SynchronizationContext behavior, which
			/// runs the callback on the calling thread.
			/// </summary>
			public override void Post(SendOrPostCallback d, object state)
			{
				m_queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
			}
		}

		[Fact]
		public void Events_ComeThroughTheLoginCallersContext()
		{
			using (TestServer server = new TestServer())
			using (TestClient alice = new TestClient(server.Port))
			{
				QueueContext context = new QueueContext();
				// Subscribed before login so that the LoggedIn event cannot fire before the
				// handler is attached.
				alice.Net.LoggedIn += (s, e) => alice.Record("LoggedInOn", Thread.CurrentThread);
				// Installed only for the duration of the login call, so any event that reaches the
				// queue thread was routed through the context that was current at that call. The
				// finally block resets the context so it does not stay on this test thread.
				SynchronizationContext.SetSynchronizationContext(context);
				try
				{
					Assert.True(alice.Net.login("alice", "alice123", true, false).Succeeded());
				}
				finally
				{
					SynchronizationContext.SetSynchronizationContext(null);
				}
				// Assert.Same rather than Assert.Equal: the handler must have run on the queue's
				// own thread, which shows the event went through the posted context.
				Assert.Same(context.Thread, alice.Wait<Thread>("LoggedInOn"));
			}
		}

		[Fact]
		public void FileTransferOfTwoFiles_ArrivesByteEqual()
		{
			// A new GUID-named folder for each run keeps runs from clashing over files. The
			// finally block deletes the folder with everything in it.
			string folder = Path.Combine(Path.GetTempPath(), "bralanex-ft-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				using (TestServer server = new TestServer())
				using (TestClient alice = new TestClient(server.Port))
				using (TestClient bob = new TestClient(server.Port))
				{
					string big = Path.Combine(folder, "big.bin");
					string small = Path.Combine(folder, "small.txt");
					// 130 * 1024 = 133,120 bytes. The seeded Random(7) gives the same content on
					// every run.
					byte[] bigBytes = new byte[130 * 1024];
					new Random(7).NextBytes(bigBytes);
					File.WriteAllBytes(big, bigBytes);
					File.WriteAllText(small, "five!");
					alice.SignIn("alice");
					bob.SignIn("bob");

					YCPError error = new YCPError();
					// findOrCreateChannel reports failure through the ref error. The cast gives
					// access to beginNewFileTransfer and acceptInvite.
					YahooFileTransferChannel toBob = (YahooFileTransferChannel)alice.Net.getChannelProvider(typeof(IFileTransferMessage)).findOrCreateChannel(alice.User("bob"), ref error);
					alice.Hook(toBob);
					toBob.beginNewFileTransfer(new ArrayList { big, small }, ref error);
					Assert.True(error.Succeeded());
					IFileTransferMessage invite = (IFileTransferMessage)alice.Wait<MessageReceivedArgs>("MessageSent").message;
					Assert.Equal(InviteMessageType.Invite, invite.inviteMessageType);

					YahooFileTransferChannel fromAlice = (YahooFileTransferChannel)bob.Wait<NewChannelArgs>("NewChannel").channel;
					IFileTransferMessage received = (IFileTransferMessage)bob.Wait<MessageReceivedArgs>("MessageReceived").message;
					Assert.Equal(InviteMessageType.Invite, received.inviteMessageType);
					YahooFileTransferInviteSession incoming = (YahooFileTransferInviteSession)received.session;
					Assert.Equal(new[] { "big.bin", "small.txt" }, incoming.fileNames);
					// The invite carries the sum of both file sizes: 133,120 bytes plus the 5
					// bytes of "five!", which is 133,125.
					Assert.Equal(bigBytes.Length + 5, incoming.totalBytes);

					string target = Path.Combine(folder, "in");
					// The test does not create the target folder before accepting the invite.
					fromAlice.acceptInvite(received, target, ref error);
					Assert.True(error.Succeeded());
					// Both sides are waited on, because bob's session completing does not by
					// itself show that alice's session has also reached ISS_COMPLETED.
					bob.WaitUntil(() => incoming.inviteSessionState == InviteSessionState.ISS_COMPLETED, "transfer received");
					alice.WaitUntil(() => invite.session.inviteSessionState == InviteSessionState.ISS_COMPLETED, "transfer sent");
					Assert.Equal(incoming.totalBytes, incoming.bytesTransferred);
					Assert.Equal(bigBytes, File.ReadAllBytes(Path.Combine(target, "big.bin")));
					Assert.Equal("five!", File.ReadAllText(Path.Combine(target, "small.txt")));
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
