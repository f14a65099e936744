/*
 * Tests conversations between alice, signed in through SessionManager, and bob, driven through his
 * own YahooBuddyNetwork connection. ChannelToAlice finds or creates bob's IM channel to alice, and
 * SendIM sends on it; both assert success through their YCPError. The tests cover sending and
 * receiving with typing notices, a conversation opened by an incoming IM, offline messages
 * delivered at sign-in, history carried from a closed conversation into the next one, and the
 * texts SendMessage refuses.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using BralaNex;
using Xunit;
using Yahoo.Messenger.YmCore;

namespace YmCore.Tests
{
	public class ConversationTests
	{
		/// <summary>
		/// The other party's side: the IM channel to alice that bob's engine opens or announces.
		/// </summary>
		private static YahooIMChannel ChannelToAlice(YahooBuddyNetwork bob)
		{
			YCPError error = new YCPError();
			// Success is read from the ref error before the channel is cast to YahooIMChannel.
			IChannel channel = bob.getChannelProvider(typeof(IIMMessage)).findOrCreateChannel(bob.getUserObject(TestNet.Uuid("alice")), ref error);
			Assert.True(error.Succeeded());
			return (YahooIMChannel)channel;
		}

		private static void SendIM(YahooIMChannel channel, string text)
		{
			YCPError error = new YCPError();
			channel.sendIM(text, ref error);
			Assert.True(error.Succeeded());
		}

		[Fact]
		public void Conversation_SendsAndReceivesIMsWithTypingIndicator()
		{
			using (TestNet net = new TestNet("alice", "bob"))
			{
				YahooBuddyNetwork bob = net.Peer("bob");
				List<string> bobGot = new List<string>();
				YahooIMChannel bobChannel = ChannelToAlice(bob);
				// The handler runs on a network thread, so the list is locked here and in the
				// polling check.
				bobChannel.MessageReceived += (s, e) =>
				{
					IIMMessage im = e.message as IIMMessage;
					if (im != null)
					{
						lock (bobGot) bobGot.Add(im.message);
					}
				};
				net.SignIn("alice");
				SessionManager sm = SessionManager.Current;
				Conversation c = sm.Conversations.FindOrCreateConversation(sm.FindBuddy(TestNet.Uuid("bob"), true));
				List<AnyMessageEventArgs> sent = new List<AnyMessageEventArgs>();
				List<AnyMessageEventArgs> received = new List<AnyMessageEventArgs>();
				c.AnyMessageSent += (s, e) => sent.Add(e);
				c.AnyMessageReceived += (s, e) => received.Add(e);

				// An accepted message returns its length: "hello bob" has 9 characters.
				Assert.Equal(9, c.SendMessage("hello bob"));

				TestNet.WaitFor(() => { lock (bobGot) return bobGot.Contains("hello bob"); }, "bob got the IM");
				TestNet.WaitFor(() => sent.Count == 1, "AnyMessageSent");
				TextMessage mine = (TextMessage)sent[0].Message;
				Assert.Equal("hello bob", mine.ToString());
				Assert.Same(sm.CurrentUser, mine.Sender);
				// The sent message is alice's own TextMessage and is added to the conversation's
				// list.
				Assert.Contains(mine, c.Messages);

				YCPError error = new YCPError();
				bobChannel.sendTypingNotification(true, ref error);
				// bob's typing notice shows as a visible IsTypingMessage in the list.
				TestNet.WaitFor(() => c.Messages.OfType<IsTypingMessage>().Any(m => m.IsVisible), "typing shown");

				SendIM(bobChannel, "hi alice");
				TestNet.WaitFor(() => received.Count == 1, "AnyMessageReceived");
				TextMessage theirs = (TextMessage)received[0].Message;
				Assert.Equal("hi alice", theirs.ToString());
				Assert.Same(c.OtherParty, theirs.Sender);
				Assert.Same(c, received[0].Conversation);
				Assert.Same(theirs, c.Messages.Last());
				// The arriving IM replaces the typing notice: it is last and no IsTypingMessage
				// remains.
				Assert.DoesNotContain(c.Messages, m => m is IsTypingMessage);
			}
		}

		[Fact]
		public void IncomingIM_OpensAConversationBeforeItsFirstMessageArrives()
		{
			using (TestNet net = new TestNet("alice", "bob"))
			{
				net.SignIn("alice");
				SessionManager sm = SessionManager.Current;
				List<Message> received = new List<Message>();
				// Subscribes to each conversation as it is added, so the first message is caught
				// even though the incoming IM creates the conversation.
				NotifyCollectionChangedEventHandler hook = (s, e) =>
				{
					if (e.NewItems != null)
					{
						foreach (Conversation c in e.NewItems)
						{
							c.AnyMessageReceived += (s2, e2) => received.Add(e2.Message);
						}
					}
				};
				sm.Conversations.CollectionChanged += hook;
				try
				{
					YahooBuddyNetwork bob = net.Peer("bob");
					SendIM(ChannelToAlice(bob), "are you there?");

					TestNet.WaitFor(() => received.Count == 1, "first message seen through Conversations");
					Conversation conversation = sm.Conversations.Single();
					// The conversation was started by bob, not by alice.
					Assert.True(conversation.InitiatedByOtherParty);
					Assert.Equal(TestNet.Uuid("bob"), conversation.OtherParty.UniqueUserId);
					Assert.Equal("are you there?", received[0].ToString());
				}
				finally
				{
					sm.Conversations.CollectionChanged -= hook;
				}
			}
		}

		[Fact]
		public void OfflineMessages_ArriveAtSignInBetweenMarkers()
		{
			using (TestNet net = new TestNet("alice", "bob"))
			{
				YahooBuddyNetwork bob = net.Peer("bob");
				YahooIMChannel channel = ChannelToAlice(bob);
				// bob sends while alice is signed out, so the server stores both IMs.
				SendIM(channel, "first");
				SendIM(channel, "second");
				// The server answers bob's packets in order: once this add is answered, both IMs are stored.
				using (ManualResetEventSlim added = new ManualResetEventSlim())
				{
					bob.BuddyAdded += (s, e) => added.Set();
					bob.addBuddy("alice", "Friends", "");
					Assert.True(added.Wait(TimeSpan.FromSeconds(10)));
				}

				net.SignIn("alice");
				SessionManager sm = SessionManager.Current;

				// Four entries: start marker, the two IMs in order, end marker.
				TestNet.WaitFor(() => sm.Conversations.Count == 1 && sm.Conversations[0].Messages.Count == 4, "offline messages listed");
				Message[] messages = sm.Conversations[0].Messages.ToArray();
				Assert.IsType<OfflineMessagesStartNotification>(messages[0]);
				Assert.Equal(new[] { "first", "second" }, messages.Skip(1).Take(2).Select(m => m.ToString()).ToArray());
				Assert.True(((TextMessage)messages[1]).IsOfflineMessage);
				Assert.IsType<OfflineMessagesEndNotification>(messages[3]);
			}
		}

		[Fact]
		public void ClosedConversation_KeepsItsMessagesForTheNextOne()
		{
			using (TestNet net = new TestNet("alice", "bob"))
			{
				net.SignIn("alice");
				SessionManager sm = SessionManager.Current;
				DiabloUser bob = sm.FindBuddy(TestNet.Uuid("bob"), true);
				Conversation first = sm.Conversations.FindOrCreateConversation(bob);
				// A second lookup returns the open conversation instead of a new one.
				Assert.Same(first, sm.Conversations.FindOrCreateConversation(bob));
				first.SendMessage("one");
				first.SendMessage("two");
				TestNet.WaitFor(() => first.Messages.Count == 2, "both sent");

				// Removing the conversation from Conversations closes it and empties its list.
				sm.Conversations.Remove(first);

				Assert.Equal(ChannelState.Closed, first.State);
				Assert.Empty(first.Messages);
				Conversation second = sm.Conversations.FindOrCreateConversation(bob);
				Assert.NotSame(first, second);
				// A new conversation with the same user gets the old messages back, each marked
				// IsHistorical.
				Assert.Equal(new[] { "one", "two" }, second.Messages.Select(m => m.ToString()).ToArray());
				Assert.True(second.Messages.All(m => m.IsHistorical));
			}
		}

		[Fact]
		public void SendMessage_RefusesEmptyAndOverlongTextAndAConversationWithoutUser()
		{
			using (TestNet net = new TestNet("alice", "bob"))
			{
				net.SignIn("alice");
				SessionManager sm = SessionManager.Current;
				Conversation c = sm.Conversations.FindOrCreateConversation(sm.FindBuddy(TestNet.Uuid("bob"), true));

				// Empty text returns -1 and 931 characters returns -2; neither is added to
				// Messages.
				Assert.Equal(-1, c.SendMessage(""));
				Assert.Equal(-2, c.SendMessage(new string('x', 931)));
				Assert.Empty(c.Messages);

				// A Conversation made without a user can still be closed.
				Conversation empty = new Conversation();
				empty.Close();
				Assert.Equal(ChannelState.Closed, empty.State);
			}
		}
	}
}
