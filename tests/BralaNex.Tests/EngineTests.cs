using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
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
		/// a adds b to group; b accepts.
		/// </summary>
		private static void MakeBuddies(TestClient a, TestClient b, string group)
		{
			string bId = b.Net.getYahooMyself().yahooUserId;
			Assert.True(a.Net.addBuddy(bId, group, "hi").Succeeded());
			a.Wait<BuddyAddedArgs>("BuddyAdded");
			BuddyAddRequestedArgs request = b.Wait<BuddyAddRequestedArgs>("BuddyAddRequested");
			b.Net.acceptBuddyRequest(request.user);
			a.Wait<BuddyAddAcceptedArgs>("BuddyAddAccepted");
			a.WaitUntil(() => a.User(bId).isOnline, bId + " online");
		}

		[Fact]
		public void SignInAndOut_WrongPasswordRefused()
		{
			using (TestServer server = new TestServer())
			using (TestClient alice = new TestClient(server.Port))
			{
				Assert.True(alice.Login("Alice@yahoo.com", "alice123").Succeeded());
				LoggedInArgs signedIn = alice.Wait<LoggedInArgs>("LoggedIn");
				Assert.Same(alice.Net.getYahooMyself(), signedIn.user);
				Assert.Equal("alice", alice.Net.getYahooMyself().yahooUserId);
				Assert.True(alice.Net.getYahooMyself().isOnline);

				alice.SignOut();
				Assert.Null(alice.Net.getYahooMyself());

				Assert.True(alice.Login("alice", "wrong").Succeeded());
				LoginFailedArgs failed = alice.Wait<LoginFailedArgs>("LoginFailed");
				Assert.Equal(YCPErrorCode.PasswordIncorrect, failed.error.errorCode);
				Assert.False(failed.error.Succeeded());
			}
		}

		/// <summary>
		/// The caller's thread as the WPF dispatcher would be: one thread running what is posted to it.
		/// </summary>
		private class QueueContext : SynchronizationContext
		{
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
				Thread.IsBackground = true;
				Thread.Start();
			}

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
				alice.Net.LoggedIn += (s, e) => alice.Record("LoggedInOn", Thread.CurrentThread);
				SynchronizationContext.SetSynchronizationContext(context);
				try
				{
					Assert.True(alice.Net.login("alice", "alice123", true, false).Succeeded());
				}
				finally
				{
					SynchronizationContext.SetSynchronizationContext(null);
				}
				Assert.Same(context.Thread, alice.Wait<Thread>("LoggedInOn"));
			}
		}

		[Fact]
		public void ContactListWithPresence_AfterBothSignIn()
		{
			using (TestServer server = new TestServer())
			using (TestClient alice = new TestClient(server.Port))
			using (TestClient bob = new TestClient(server.Port))
			{
				alice.SignIn("alice");
				bob.SignIn("bob");
				MakeBuddies(alice, bob, "Friends");
				alice.SignOut();
				bob.SignOut();

				alice.SignIn("alice");
				BuddyGroupCollection groups = alice.Net.getBuddyGroups();
				Assert.Equal(1, groups.Count);
				IBuddyGroup friends = groups[0];
				Assert.Equal("Friends", friends.GroupName);
				Assert.Same(friends, alice.Net.getBuddyGroupObject("Friends"));
				YahooUser buddy = (YahooUser)friends.getBuddiesInGroup()[0];
				Assert.Equal(YahooUser.GenerateUUID("BOB", "yahoo"), buddy.uniqueUserId);
				Assert.False(buddy.isOnline);
				Assert.Equal(UserAwayStatus.Offline, buddy.status.status);
				Assert.True((buddy.groups as System.Collections.Generic.ICollection<IBuddyGroup>).Contains(friends));
				string changed = null;
				buddy.PropertyChanged += (s, e) => { if (e.PropertyName == "isOnline") changed = e.PropertyName; };

				bob.SignIn("bob");
				alice.Wait<UserPropertyChangedArgs>("UserPropertyChanged", e => e.user == buddy && e.propName == "isOnline");
				Assert.True(buddy.isOnline);
				Assert.Equal("isOnline", changed);
				Assert.Equal(UserAwayStatus.Available, buddy.status.status);
			}
		}

		[Fact]
		public void AddContact_OneAcceptedOneDenied()
		{
			using (TestServer server = new TestServer())
			using (TestClient alice = new TestClient(server.Port))
			using (TestClient bob = new TestClient(server.Port))
			using (TestClient carol = new TestClient(server.Port))
			{
				alice.SignIn("alice");
				bob.SignIn("bob");
				Assert.True(alice.Net.addBuddy("bob", "Friends", "add me").Succeeded());
				Assert.Equal("bob", ((YahooUser)alice.Wait<BuddyAddedArgs>("BuddyAdded").user).yahooUserId);
				BuddyAddRequestedArgs request = bob.Wait<BuddyAddRequestedArgs>("BuddyAddRequested");
				Assert.Equal("alice", request.user.yahooUserId);
				Assert.Equal("add me", request.message);
				bob.Net.acceptBuddyRequest(request.user);
				Assert.Equal("bob", alice.Wait<BuddyAddAcceptedArgs>("BuddyAddAccepted").user.yahooUserId);
				alice.WaitUntil(() => alice.User("bob").isOnline, "bob online");

				// carol is signed out: the request waits for her next sign-in.
				Assert.True(alice.Net.addBuddy("carol", "Friends", "and me").Succeeded());
				alice.Wait<BuddyAddedArgs>("BuddyAdded", e => ((YahooUser)e.user).yahooUserId == "carol");
				Assert.Equal(2, alice.Net.getBuddyGroupObject("Friends").getBuddiesInGroup().Count);
				carol.SignIn("carol");
				BuddyAddRequestedArgs carolRequest = carol.Wait<BuddyAddRequestedArgs>("BuddyAddRequested");
				Assert.Equal("and me", carolRequest.message);
				carol.Net.declineBuddyRequest(carolRequest.user, "no thanks");
				BuddyAddDeniedArgs denied = alice.Wait<BuddyAddDeniedArgs>("BuddyAddDenied");
				Assert.Equal("carol", denied.user.yahooUserId);
				Assert.Equal("no thanks", denied.message);
				Assert.Equal(0, denied.user.groups.Count);
				Assert.Equal(1, alice.Net.getBuddyGroupObject("Friends").getBuddiesInGroup().Count);
			}
		}

		[Fact]
		public void MoveRenameRemove()
		{
			using (TestServer server = new TestServer())
			using (TestClient alice = new TestClient(server.Port))
			using (TestClient bob = new TestClient(server.Port))
			{
				alice.SignIn("alice");
				bob.SignIn("bob");
				MakeBuddies(alice, bob, "Friends");
				YahooUser buddy = alice.User("bob");

				Assert.True(alice.Net.moveBuddy(buddy, alice.Net.getBuddyGroupObject("Friends"), "Work").Succeeded());
				Assert.Equal("Work", alice.Wait<BuddyMovedArgs>("BuddyMoved").group.GroupName);
				Assert.Equal(new[] { "Work" }, buddy.groups.Cast<IBuddyGroup>().Select(g => g.GroupName).ToArray());
				Assert.Equal(1, alice.Net.getBuddyGroups().Count);

				IBuddyGroup work = alice.Net.getBuddyGroupObject("Work");
				string renamed = null;
				work.PropertyChanged += (s, e) => { renamed = e.PropertyName; alice.Record("GroupChanged", e); };
				Assert.True(alice.Net.renameGroup(work, "Colleagues").Succeeded());
				alice.Wait<PropertyChangedEventArgs>("GroupChanged");
				Assert.Equal("GroupName", renamed);
				Assert.Equal("Colleagues", ((YahooBuddyGroup)buddy.groups[0]).GroupName);
				Assert.Same(work, alice.Net.getYahooBuddyGroupObject("Colleagues"));

				Assert.True(alice.Net.removeBuddy(buddy, work).Succeeded());
				Assert.Same(buddy, alice.Wait<BuddyRemovedArgs>("BuddyRemoved").user);
				Assert.Equal(0, buddy.groups.Count);
				Assert.Equal(0, alice.Net.getBuddyGroups().Count);
			}
		}

		[Fact]
		public void StatusInvisibilityAndStealth_SeenByBuddy()
		{
			using (TestServer server = new TestServer())
			using (TestClient alice = new TestClient(server.Port))
			using (TestClient bob = new TestClient(server.Port))
			{
				alice.SignIn("alice");
				bob.SignIn("bob");
				MakeBuddies(alice, bob, "Friends");
				YahooUser seen = alice.User("bob");
				YahooMyself me = bob.Net.getYahooMyself();

				Assert.True(me.setStatus(UserAwayStatus.Custom, "at lunch").Succeeded());
				alice.WaitUntil(() => seen.status.status == UserAwayStatus.Custom && seen.status.statusText == "at lunch", "custom status seen");
				Assert.Equal(UserAwayStatus.Custom, me.status.status);

				Assert.True(me.setDefaultVisibility(false).Succeeded());
				Assert.False(me.defaultVisibility);
				alice.WaitUntil(() => !seen.isOnline, "bob invisible");

				// Visible to alice alone while invisible to everyone else.
				YahooUser aliceAtBob = bob.User("alice");
				Assert.True(bob.Net.setStealthSetting(aliceAtBob, StealthSetting.YVIS_IGNORED).Succeeded());
				Assert.Equal(StealthSetting.VisibleTo, bob.Net.getStealthSetting(aliceAtBob));
				alice.WaitUntil(() => seen.isOnline, "bob visible to alice");

				Assert.True(bob.Net.setStealthSetting(aliceAtBob, StealthSetting.InvisibleTo).Succeeded());
				Assert.True(me.setDefaultVisibility(true).Succeeded());
				alice.WaitUntil(() => !seen.isOnline, "bob invisible to alice");
			}
		}

		[Fact]
		public void InstantMessagesBothWays_WithTyping()
		{
			using (TestServer server = new TestServer())
			using (TestClient alice = new TestClient(server.Port))
			using (TestClient bob = new TestClient(server.Port))
			{
				alice.SignIn("alice");
				bob.SignIn("bob");
				YCPError error = new YCPError();
				YahooIMChannel toBob = (YahooIMChannel)alice.Net.getChannelProvider(typeof(IIMMessage)).findOrCreateChannel(alice.User("bob"), ref error);
				Assert.True(error.Succeeded());
				Assert.Same(toBob, alice.Net.getChannelProvider(typeof(IIMMessage)).findOrCreateChannel(alice.User("bob"), ref error));
				alice.Hook(toBob);

				toBob.sendTypingNotification(true, ref error);
				Assert.True(error.Succeeded());
				NewChannelArgs incoming = bob.Wait<NewChannelArgs>("NewChannel");
				Assert.True(incoming.isIncoming);
				YahooIMChannel fromAlice = (YahooIMChannel)incoming.channel;
				Assert.Same(bob.User("alice"), fromAlice.getParticipants()[0]);
				YahooTypingMessage typing = (YahooTypingMessage)bob.Wait<MessageReceivedArgs>("MessageReceived").message;
				Assert.True(typing.isTyping);
				typing.PropertyChanged += (s, e) => bob.Record("TypingChanged", e);

				toBob.sendIM("hello bob", ref error);
				Assert.True(error.Succeeded());
				IIMMessage echo = (IIMMessage)alice.Wait<MessageReceivedArgs>("MessageSent").message;
				Assert.Equal("hello bob", echo.message);
				Assert.Same(alice.Net.getYahooMyself(), echo.sender);
				IIMMessage received = (IIMMessage)bob.Wait<MessageReceivedArgs>("MessageReceived").message;
				Assert.IsType<YahooIMMessage>(received);
				Assert.Equal("hello bob", received.message);
				Assert.Same(fromAlice, received.channel);
				Assert.Equal("hello bob", bob.Wait<IMReceivedArgs>("IMReceived").message);

				toBob.sendTypingNotification(false, ref error);
				Assert.Equal("isTyping", bob.Wait<PropertyChangedEventArgs>("TypingChanged").PropertyName);
				Assert.False(typing.isTyping);

				fromAlice.sendIM("hi alice", ref error);
				MessageReceivedArgs reply = alice.Wait<MessageReceivedArgs>("MessageReceived");
				Assert.Same(toBob, reply.channel);
				Assert.Equal("hi alice", ((IIMMessage)reply.message).message);
				Assert.False(alice.Has("NewChannel"));
			}
		}

		[Fact]
		public void OfflineMessage_DeliveredAtNextSignIn()
		{
			using (TestServer server = new TestServer())
			using (TestClient alice = new TestClient(server.Port))
			using (TestClient bob = new TestClient(server.Port))
			{
				alice.SignIn("alice");
				YCPError error = new YCPError();
				YahooIMChannel toBob = (YahooIMChannel)alice.Net.getChannelProvider(typeof(IIMMessage)).findOrCreateChannel(alice.User("bob"), ref error);
				DateTime sent = DateTime.Now;
				toBob.sendIM("while you were out", ref error);
				toBob.sendIM("and again", ref error);
				Assert.True(error.Succeeded());
				// Signing out is answered after the server has taken both messages.
				alice.SignOut();

				bob.SignIn("bob");
				bob.Wait<NewChannelArgs>("NewChannel");
				YahooIMOfflineMessage first = (YahooIMOfflineMessage)bob.Wait<MessageReceivedArgs>("MessageReceived").message;
				Assert.Equal("while you were out", first.message);
				Assert.InRange(first.timestamp, sent.AddSeconds(-2), DateTime.Now.AddSeconds(1));
				OfflineIMReceivedArgs firstArgs = bob.Wait<OfflineIMReceivedArgs>("OfflineIMReceived");
				Assert.True(firstArgs.expectMore);
				Assert.False(bob.Wait<OfflineIMReceivedArgs>("OfflineIMReceived", e => e.message == "and again").expectMore);
			}
		}

		[Fact]
		public void FileTransferOfTwoFiles_ArrivesByteEqual()
		{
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
					byte[] bigBytes = new byte[130 * 1024];
					new Random(7).NextBytes(bigBytes);
					File.WriteAllBytes(big, bigBytes);
					File.WriteAllText(small, "five!");
					alice.SignIn("alice");
					bob.SignIn("bob");

					YCPError error = new YCPError();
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
					Assert.Equal(bigBytes.Length + 5, incoming.totalBytes);

					string target = Path.Combine(folder, "in");
					fromAlice.acceptInvite(received, target, ref error);
					Assert.True(error.Succeeded());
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

		[Fact]
		public void SecondLoginElsewhere_SignsFirstOut()
		{
			using (TestServer server = new TestServer())
			using (TestClient first = new TestClient(server.Port))
			using (TestClient second = new TestClient(server.Port))
			{
				first.SignIn("alice");
				YCPError error = new YCPError();
				IChannel channel = first.Net.getChannelProvider(typeof(IIMMessage)).findOrCreateChannel(first.User("bob"), ref error);

				second.SignIn("alice");
				LogoffFailedArgs kicked = first.Wait<LogoffFailedArgs>("LogoffFailed");
				Assert.Equal("YMSG.LoginAtOtherPlace", kicked.error.errorString);
				Assert.Equal(ChannelState.Closed, channel.state);
				Assert.Null(first.Net.getYahooMyself());
				Assert.NotNull(second.Net.getYahooMyself());
			}
		}
	}
}
