/*
 * Tests the failure paths of the buddy network against a loopback test server that has the
 * accounts alice, bob and carol. Most refusals come back in one of two ways: as a YCPError
 * returned by the call itself, or as an event recorded later by TestClient. A test reads those
 * events with Wait, which removes the first matching event and fails the test if none arrives
 * within five seconds. Because Wait consumes events, each Wait matches one occurrence, and the
 * order of Waits follows the order in which the engine raises them.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BralaNex;
using Xunit;

namespace BralaNex.Tests
{
	/// <summary>
	/// The failures the jobs rest on: refused and cancelled logins, refused operations, and
	/// transfers that do not complete.
	/// </summary>
	public class ErrorPathTests
	{
		/// <summary>
		/// Covers three ways a login is refused: an unknown account, a null password with no stored
		/// token, and a second login while signed in. It also covers a port where nothing listens.
		/// </summary>
		[Fact]
		public void LoginRefusals()
		{
			using (TestServer server = new TestServer())
			using (TestClient client = new TestClient(server.Port))
			{
				// The call succeeds because the account check happens on the server: "nobody" is
				// not one of the test accounts, so the refusal arrives later as a LoginFailed
				// event.
				Assert.True(client.Login("nobody", "x").Succeeded());
				Assert.Equal(YCPErrorCode.LoginUnknownError1, client.Wait<LoginFailedArgs>("LoginFailed").error.errorCode);

				// No stored token: refused at once, no event.
				YCPError noToken = client.Login("alice", null);
				Assert.Equal(YCPErrorCode.PasswordIncorrect, noToken.errorCode);

				// With alice already signed in on this network object, a further login call fails
				// at once instead of starting a second session.
				client.SignIn("alice");
				Assert.False(client.Login("alice", "alice123").Succeeded());
			}

			int closedPort;
			// Port 0 lets the system pick a free port. Stopping the probe right away leaves that
			// port with no listener, so the client's connection is refused.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			using (TestClient client = new TestClient(closedPort))
			{
				Assert.True(client.Login("alice", "alice123").Succeeded());
				YCPError error = client.Wait<LoginFailedArgs>("LoginFailed").error;
				Assert.Equal(YCPErrorCode.YCP_netConnectionRefused, error.errorCode);
				Assert.Equal("YMSG.NetworkFailure", error.errorString);
			}
		}

		[Fact]
		public void CancelledLogin_FailsOnceAndAllowsTheNext()
		{
			// A server that accepts and never answers keeps the login pending.
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			try
			{
				// The listener is started but never answers, so the login stays pending until it
				// is cancelled.
				using (TestClient client = new TestClient(((IPEndPoint)silent.LocalEndpoint).Port))
				{
					Assert.True(client.Login("alice", "alice123").Succeeded());
					// AcceptTcpClient blocks until the client has connected, so cancelLogin runs
					// while the connection is open and waiting for an answer.
					silent.AcceptTcpClient();
					client.Net.cancelLogin();
					Assert.Equal("YMSG.LoginCancelled", client.Wait<LoginFailedArgs>("LoginFailed").error.errorString);

					using (TestServer server = new TestServer())
					{
						client.Net.ServerPort = server.Port;
						client.SignIn("alice");
						Assert.False(client.Has("LoginFailed"));
					}
				}
			}
			finally
			{
				// Stopping the silent listener in finally frees its port even when an assertion
				// fails.
				silent.Stop();
			}
		}

		[Fact]
		public void RememberedToken_SignsInWithoutPassword()
		{
			using (TestServer server = new TestServer())
			using (TestClient client = new TestClient(server.Port))
			{
				// Signs in with remember set to true, using a mixed-case id with a domain suffix.
				// The lookup with "ALICE" at the next step expects the stored token to be found
				// under the plain id, whatever its case.
				Assert.True(client.Login("Alice@yahoo.com", "alice123", true, true).Succeeded());
				client.Wait<LoggedInArgs>("LoggedIn");
				Assert.NotNull(client.Net.getTokenCredentials("ALICE"));
				client.SignOut();

				Assert.True(client.Login("alice", null).Succeeded());
				client.Wait<LoggedInArgs>("LoggedIn");
				client.SignOut();

				// A sign-in without remember forgets the token.
				client.SignIn("alice");
				// SignIn leaves remember at its default of false, so the earlier token is expected
				// to be gone.
				Assert.Null(client.Net.getTokenCredentials("alice"));
			}
		}

		[Fact]
		public void RefusedContactOperations()
		{
			using (TestServer server = new TestServer())
			using (TestClient alice = new TestClient(server.Port))
			{
				// Before any sign-in, the add is refused at once by the call.
				Assert.False(alice.Net.addBuddy("bob", "Friends", "").Succeeded());

				alice.SignIn("alice");
				// Each add is waited for, so the buddy list holds bob in Friends and carol in Work
				// before the checks below.
				Assert.True(alice.Net.addBuddy("bob", "Friends", "").Succeeded());
				alice.Wait<BuddyAddedArgs>("BuddyAdded");
				Assert.True(alice.Net.addBuddy("carol", "Work", "").Succeeded());
				alice.Wait<BuddyAddedArgs>("BuddyAdded");
				YahooUser bob = alice.User("bob");
				IBuddyGroup work = alice.Net.getBuddyGroupObject("Work");
				// bob is in Friends, not Work, so removing him from Work and moving him out of
				// Work are both refused.
				Assert.False(alice.Net.removeBuddy(bob, work).Succeeded());
				Assert.False(alice.Net.moveBuddy(bob, work, "Friends").Succeeded());
				// Renaming Work to a group name that already exists returns AlreadyExists, and
				// looking up an unknown group returns null rather than an error.
				Assert.Equal(YCPErrorCode.PELRAREX_AlreadyExists, alice.Net.renameGroup(work, "Friends").errorCode);
				Assert.Null(alice.Net.getBuddyGroupObject("Nothing"));
			}
		}

		[Fact]
		public void ClosedChannels_AndMediaNotAvailable()
		{
			using (TestServer server = new TestServer())
			using (TestClient alice = new TestClient(server.Port))
			using (TestClient bob = new TestClient(server.Port))
			{
				alice.SignIn("alice");
				bob.SignIn("bob");
				IChannelProvider provider = alice.Net.getChannelProvider(typeof(IIMMessage));
				YCPError error = new YCPError();
				// findOrCreateChannel reports problems through the ref error, so the error is
				// reset before each call whose result is checked.
				YahooIMChannel first = (YahooIMChannel)provider.findOrCreateChannel(alice.User("bob"), ref error);
				first.close();
				Assert.Equal(ChannelState.Closed, first.state);
				first.sendIM("lost", ref error);
				Assert.False(error.Succeeded());
				error = new YCPError();
				// After a close, the provider hands out a fresh channel rather than the closed
				// one.
				YahooIMChannel second = (YahooIMChannel)provider.findOrCreateChannel(alice.User("bob"), ref error);
				Assert.NotSame(first, second);

				// bob closes his channel; alice's next message opens a new one, announced first.
				second.sendIM("one", ref error);
				// bob's client hooks every channel announced through NewChannel, so the message on
				// that channel is recorded as well.
				IChannel bobChannel = bob.Wait<NewChannelArgs>("NewChannel").channel;
				bob.Wait<MessageReceivedArgs>("MessageReceived");
				bobChannel.close();
				// alice's channel is still open after bob closes his side. bob's side announces a
				// new channel before the message arrives, and the message comes on that new
				// channel.
				second.sendIM("two", ref error);
				NewChannelArgs reopened = bob.Wait<NewChannelArgs>("NewChannel");
				Assert.NotSame(bobChannel, reopened.channel);
				Assert.Same(reopened.channel, bob.Wait<MessageReceivedArgs>("MessageReceived").channel);

				// The media provider exists, but it creates no channel and reports NotImplemented.
				Assert.Null(alice.Net.getChannelProvider(typeof(IMediaMessage)).findOrCreateChannel(alice.User("bob"), ref error));
				Assert.Equal(YCPErrorCode.PELRAREX_NotImplemented, error.errorCode);

				alice.SignOut();
				// Signing out also closes channels that were still open.
				Assert.Equal(ChannelState.Closed, second.state);
			}
		}

		[Fact]
		public void FileTransfer_DeclinedCancelledAndToOfflineUser()
		{
			// A unique temporary folder keeps runs apart; the finally block deletes it with its
			// contents.
			string folder = Path.Combine(Path.GetTempPath(), "bralanex-ft-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				string file = Path.Combine(folder, "a.txt");
				File.WriteAllText(file, "data");
				using (TestServer server = new TestServer())
				using (TestClient alice = new TestClient(server.Port))
				using (TestClient bob = new TestClient(server.Port))
				{
					alice.SignIn("alice");
					bob.SignIn("bob");
					YCPError error = new YCPError();
					IChannelProvider provider = alice.Net.getChannelProvider(typeof(IFileTransferMessage));
					YahooFileTransferChannel toBob = (YahooFileTransferChannel)provider.findOrCreateChannel(alice.User("bob"), ref error);
					// Hook records this channel's sent and received messages. The TestClient
					// constructor hooks only channels announced through NewChannel.
					alice.Hook(toBob);

					// A path that does not exist is refused with fileNotFound before any invite is
					// sent.
					toBob.beginNewFileTransfer(new ArrayList { Path.Combine(folder, "missing") }, ref error);
					Assert.Equal(YCPErrorCode.YCP_fileNotFound, error.errorCode);

					error = new YCPError();
					toBob.beginNewFileTransfer(new ArrayList { file }, ref error);
					// alice's session is taken from her own MessageSent event so that its state
					// can be checked after bob answers.
					IInviteSession declinedSession = ((IFileTransferMessage)alice.Wait<MessageReceivedArgs>("MessageSent").message).session;
					YahooFileTransferChannel fromAlice = (YahooFileTransferChannel)bob.Wait<NewChannelArgs>("NewChannel").channel;
					IFileTransferMessage invite = (IFileTransferMessage)bob.Wait<MessageReceivedArgs>("MessageReceived").message;
					fromAlice.declineInvite(invite, ref error);
					Assert.True(error.Succeeded());
					IFileTransferMessage answer = (IFileTransferMessage)alice.Wait<MessageReceivedArgs>("MessageReceived").message;
					Assert.Equal(InviteMessageType.IMT_DECLINE, answer.inviteMessageType);
					Assert.Equal(InviteSessionState.ISS_DECLINED, declinedSession.inviteSessionState);
					// Once the invite has been declined, accepting it fails.
					fromAlice.acceptInvite(invite, folder, ref error);
					Assert.False(error.Succeeded());

					// Cancelled by the sender before bob answers.
					error = new YCPError();
					toBob.beginNewFileTransfer(new ArrayList { file }, ref error);
					IInviteSession cancelled = ((IFileTransferMessage)alice.Wait<MessageReceivedArgs>("MessageSent").message).session;
					IFileTransferMessage secondInvite = (IFileTransferMessage)bob.Wait<MessageReceivedArgs>("MessageReceived").message;
					// The sender cancels before bob answers. Both alice's session and bob's copy
					// of it end as cancelled, and bob receives a CANCEL message.
					toBob.cancelSession(cancelled, ref error);
					Assert.Equal(InviteSessionState.ISS_CANCELLED, cancelled.inviteSessionState);
					Assert.Equal(InviteMessageType.IMT_CANCEL, ((IFileTransferMessage)bob.Wait<MessageReceivedArgs>("MessageReceived").message).inviteMessageType);
					Assert.Equal(InviteSessionState.ISS_CANCELLED, secondInvite.session.inviteSessionState);

					// carol is signed out: the server cancels at once.
					YahooFileTransferChannel toCarol = (YahooFileTransferChannel)provider.findOrCreateChannel(alice.User("carol"), ref error);
					alice.Hook(toCarol);
					toCarol.beginNewFileTransfer(new ArrayList { file }, ref error);
					// toBob and toCarol record into the same list, so the predicate selects only
					// events from toCarol.
					YahooFileTransferInviteSession offline = (YahooFileTransferInviteSession)((IFileTransferMessage)alice.Wait<MessageReceivedArgs>("MessageSent", e => e.channel == toCarol).message).session;
					// The server's cancel arrives as a received message. The test waits for it
					// before checking the session state and reason.
					alice.Wait<MessageReceivedArgs>("MessageReceived", e => e.channel == toCarol);
					Assert.Equal(InviteSessionState.ISS_CANCELLED, offline.inviteSessionState);
					Assert.Equal("offline", offline.cancelReason);
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
