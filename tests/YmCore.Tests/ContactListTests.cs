/*
 * Drives SessionManager's contact list through real sign-ins on TestNet. It covers the list and
 * groups loaded at sign-in, presence changes, the accept, deny and error paths of adding a
 * contact, group move, rename and remove, locally stored empty groups, and status and stealth as a
 * buddy sees them. Buddies are set up either beforehand from a second alice connection that signs
 * off before the tested sign-in, or through SessionManager.AddBuddy as the dialog does. A buddy in
 * two groups has a separate row in each, so Row looks rows up per group.
 */
using System;
using System.Linq;
using System.Threading;
using BralaNex;
using Xunit;
using Yahoo.Messenger.YmCore;

namespace YmCore.Tests
{
	public class ContactListTests
	{
		private static DiabloUser Row(string id, string group)
		{
			// Returns null when the buddy has no row in that group, which the WaitFor checks rely
			// on.
			return SessionManager.Current.FindBuddyInGroup(TestNet.Uuid(id), group, false);
		}

		/// <summary>
		/// Adds a buddy as the add-contact dialog does and waits for its row.
		/// </summary>
		private static void Add(string id, string group)
		{
			// Passes the cloud id generated from the id as a string.
			SessionManager.Current.AddBuddy(id, DiabloUser.GenerateCloudId(id).ToString(), group, "hi", null, null);
			// The add completes asynchronously, so the row is polled for.
			TestNet.WaitFor(() => Row(id, group) != null, id + " in " + group);
		}

		[Fact]
		public void ContactList_AtSignInHasBuddiesAndGroupsAndRelaysPresence()
		{
			using (TestNet net = new TestNet("alice", "bob", "carol"))
			{
				YahooBuddyNetwork bob = net.Peer("bob");
				// bob accepts every request, so both of his rows become buddies.
				bob.BuddyAddRequested += (s, e) => bob.acceptBuddyRequest(e.user);
				YahooBuddyNetwork aliceElsewhere = net.Peer("alice");
				// bob goes in two groups and carol in Work; carol has no connection, so her
				// request stays unanswered.
				aliceElsewhere.addBuddy("bob", "Friends", "hi");
				aliceElsewhere.addBuddy("bob", "Work", "hi");
				aliceElsewhere.addBuddy("carol", "Work", "hi");
				IUser bobSeenElsewhere = aliceElsewhere.getUserObject(TestNet.Uuid("bob"));
				// Waits for bob's accept and for Work to hold two buddies, so the whole list is
				// stored before this connection signs off.
				TestNet.WaitFor(() => bobSeenElsewhere.isOnline && aliceElsewhere.getBuddyGroupObject("Work") != null
					&& aliceElsewhere.getBuddyGroupObject("Work").getBuddiesInGroup().count() == 2, "list stored and accepted");
				aliceElsewhere.logoff();

				net.SignIn("alice");
				SessionManager sm = SessionManager.Current;

				// Three entries: bob's two rows and carol's one.
				Assert.Equal(3, sm.CurrentUser.Buddies.Count);
				Assert.Equal(new[] { "Friends", "Work" }, sm.GroupNames.OrderBy(n => n).ToArray());
				DiabloUser bobInFriends = Row("bob", "Friends");
				Assert.NotSame(bobInFriends, Row("bob", "Work"));
				// For a listed buddy, FindBuddy returns the same object for either flag value.
				Assert.Same(sm.FindBuddy(TestNet.Uuid("bob"), false), sm.FindBuddy(TestNet.Uuid("bob"), true));
				Assert.True(bobInFriends.IsBuddy);
				Assert.True(bobInFriends.IsOnline);

				using (ManualResetEventSlim wentOffline = new ManualResetEventSlim())
				{
					// Hooked before bob signs off so the change cannot be missed; only the Friends
					// row going offline counts.
					sm.CurrentUser.Buddies.BuddyPropertyChanged += (s, e) =>
					{
						if (e.PropertyName == "IsOnline" && e.Buddy == bobInFriends && !e.Buddy.IsOnline)
						{
							wentOffline.Set();
						}
					};

					bob.logoff();

					// A false result after ten seconds fails the test instead of hanging it.
					Assert.True(wentOffline.Wait(TimeSpan.FromSeconds(10)));
				}
			}
		}

		[Fact]
		public void AddContact_AcceptedRequestShowsTheBuddyADeniedOneRemovesTheRow()
		{
			using (TestNet net = new TestNet("alice", "bob", "carol"))
			using (ManualResetEventSlim requested = new ManualResetEventSlim())
			using (ManualResetEventSlim denied = new ManualResetEventSlim())
			{
				YahooBuddyNetwork bob = net.Peer("bob");
				YahooUser requester = null;
				// bob does not accept at once: the request is held so alice's pending row can be
				// checked first.
				bob.BuddyAddRequested += (s, e) => { requester = e.user; requested.Set(); };
				YahooBuddyNetwork carol = net.Peer("carol");
				// carol declines every request with a message that must reach BuddyAddDenied.
				carol.BuddyAddRequested += (s, e) => carol.declineBuddyRequest(e.user, "no thanks");
				net.SignIn("alice");
				SessionManager sm = SessionManager.Current;
				BuddyAddDeniedArgs deniedArgs = null;
				EventHandler<BuddyAddDeniedArgs> handler = (s, e) => { deniedArgs = e; denied.Set(); };
				// The handler is kept in a variable so finally can remove it from the shared
				// SessionManager.
				sm.BuddyAddDenied += handler;
				try
				{
					Add("bob", "Friends");
					TestNet.WaitFor(() => sm.GroupNames.Contains("Friends"), "group listed");
					// The row exists but stays offline until bob accepts.
					Assert.False(Row("bob", "Friends").IsOnline);

					Assert.True(requested.Wait(TimeSpan.FromSeconds(10)));
					bob.acceptBuddyRequest(requester);

					TestNet.WaitFor(() => Row("bob", "Friends").IsOnline, "bob online");

					Add("carol", "Friends");
					Assert.True(denied.Wait(TimeSpan.FromSeconds(10)));
					Assert.Equal("no thanks", deniedArgs.message);
					// A denied add removes its row; bob's row in the same group stays.
					TestNet.WaitFor(() => Row("carol", "Friends") == null, "carol's row removed");
					Assert.NotNull(Row("bob", "Friends"));
				}
				finally
				{
					sm.BuddyAddDenied -= handler;
				}
			}
		}

		[Fact]
		public void AddContact_UnknownIdOrNoGroupReachesBuddyAddErrorWithoutARow()
		{
			using (TestNet net = new TestNet("alice"))
			using (ManualResetEventSlim failed = new ManualResetEventSlim())
			{
				net.SignIn("alice");
				SessionManager sm = SessionManager.Current;
				EventHandler<BuddyAddErrorArgs> handler = (s, e) => failed.Set();
				sm.BuddyAddError += handler;
				try
				{
					// The add-contact dialog with its group box emptied.
					sm.AddBuddy("gina", "YAHOO", "", "hi", null, null);
					// With an empty group the error is raised before AddBuddy returns, so IsSet is
					// checked without waiting.
					Assert.True(failed.IsSet);
					// Reset so the next wait sees only the second failure.
					failed.Reset();

					// nobody is not among the users this TestNet was created with, so the add
					// fails asynchronously.
					sm.AddBuddy("nobody", "YAHOO", "Friends", "hi", null, null);

					Assert.True(failed.Wait(TimeSpan.FromSeconds(10)));
					// No row is left, and the group named only by the failed add is not listed.
					Assert.False(sm.CurrentUser.Buddies.ContainsUUID(TestNet.Uuid("nobody")));
					Assert.False(sm.GroupNames.Contains("Friends"));
				}
				finally
				{
					sm.BuddyAddError -= handler;
				}
			}
		}

		[Fact]
		public void Groups_MoveRenameAndRemoveKeepRowsAndGroupNamesInStep()
		{
			using (TestNet net = new TestNet("alice", "bob", "carol"))
			{
				net.SignIn("alice");
				SessionManager sm = SessionManager.Current;
				Add("bob", "Friends");
				Add("carol", "Work");
				DiabloUser bob = Row("bob", "Friends");

				// bob is the only member of Friends, so moving him out drops Friends from
				// GroupNames; the same row object moves to Work.
				sm.AttemptBuddyMove(bob, sm.getBuddyGroupObject("Friends"), sm.getBuddyGroupObject("Work"));
				TestNet.WaitFor(() => bob.GroupName == "Work" && !sm.GroupNames.Contains("Friends"), "bob moved, Friends gone");
				Assert.Same(bob, Row("bob", "Work"));

				sm.AttemptBuddyRemove(Row("carol", "Work"));
				TestNet.WaitFor(() => !sm.CurrentUser.Buddies.ContainsUUID(TestNet.Uuid("carol")), "carol removed");
				// Work stays listed after carol goes, because bob is now in it.
				Assert.True(sm.GroupNames.Contains("Work"));

				// renameGroup reports success at once; the new name shows only after the server
				// answers.
				Assert.True(sm.renameGroup(sm.getBuddyGroupObject("Work"), "Job").Succeeded());
				TestNet.WaitFor(() => sm.getBuddyGroupObject("Job") != null && sm.getBuddyGroupObject("Work") == null, "group renamed");
			}
		}

		[Fact]
		public void EmptyGroup_IsListedUntilRemovedOrFilledByAnAddOrAMove()
		{
			using (TestNet net = new TestNet("alice", "bob"))
			{
				net.SignIn("alice");
				SessionManager sm = SessionManager.Current;

				// StoreEmptyGroup is static; the group exists only on this side until a buddy is
				// put in it.
				SessionManager.StoreEmptyGroup("Later");
				SessionManager.StoreEmptyGroup("Empty");
				Assert.True(SessionManager.IsEmptyGroup("Later"));
				// Stored empty groups are listed in GroupNames along with the network's groups.
				Assert.True(sm.GroupNames.Contains("Empty"));

				SessionManager.RemoveEmptyGroup("Empty");
				Assert.False(sm.GroupNames.Contains("Empty"));
				// Add in the Add Group popup before a name is typed, or with a blank one.
				SessionManager.StoreEmptyGroup(null);
				// The exact GroupNames check below fails if a null or blank name had been stored.
				SessionManager.StoreEmptyGroup(" ");

				Add("bob", "Later");
				// An add into the empty group makes it a real group and takes it off the empty
				// list.
				TestNet.WaitFor(() => !SessionManager.IsEmptyGroup("Later"), "group filled");
				Assert.Equal(new[] { "Later" }, sm.GroupNames.ToArray());

				// The network has no group object for an empty group: the move goes by its name.
				SessionManager.StoreEmptyGroup("New");
				sm.AttemptBuddyMove(Row("bob", "Later"), sm.getBuddyGroupObject("Later"), "New");
				TestNet.WaitFor(() => Row("bob", "New") != null && !SessionManager.IsEmptyGroup("New"), "bob moved into the empty group");
			}
		}

		[Fact]
		public void Status_InvisibilityAndStealthSetByTheUserAreSeenByABuddy()
		{
			using (TestNet net = new TestNet("alice", "bob"))
			using (ManualResetEventSlim requested = new ManualResetEventSlim())
			{
				// Signed in with false as the second argument, alice starts with status
				// _STEALTH_PERM_OFFLINE.
				net.SignIn("alice", false);
				SessionManager sm = SessionManager.Current;
				Assert.Equal(UserAwayStatus._STEALTH_PERM_OFFLINE, sm.CurrentUser.Status.Status);
				YahooUser requester = null;
				EventHandler<BuddyAddRequestedArgs> handler = (s, e) => { requester = e.user; requested.Set(); };
				sm.BuddyAddRequested += handler;
				try
				{
					YahooBuddyNetwork bob = net.Peer("bob");
					bob.addBuddy("alice", "Friends", "hi");
					Assert.True(requested.Wait(TimeSpan.FromSeconds(10)));
					// Once alice accepts bob's request, bob's connection tracks her presence.
					sm.acceptBuddyRequest(requester);
					IUser aliceSeenByBob = bob.getUserObject(TestNet.Uuid("alice"));

					sm.CurrentUser.Status = new StatusMessage(UserAwayStatus.Busy);
					TestNet.WaitFor(() => aliceSeenByBob.isOnline && aliceSeenByBob.status.status == UserAwayStatus.Busy, "busy seen");

					// Custom text with "busy" is seen by bob as status Custom carrying that text.
					sm.CurrentUser.Status = new StatusMessage("Out for a walk", "busy");
					TestNet.WaitFor(() => aliceSeenByBob.status.statusText == "Out for a walk", "custom text seen");
					Assert.Equal(UserAwayStatus.Custom, aliceSeenByBob.status.status);

					sm.CurrentUser.Status = new StatusMessage(UserAwayStatus.Invisible);
					TestNet.WaitFor(() => !aliceSeenByBob.isOnline, "invisible");

					// Online to bob alone while invisible; then, visible to all, offline to bob alone.
					DiabloUser bobRow = sm.FindBuddy(TestNet.Uuid("bob"), true);
					bobRow.ToggleStealthSetting();
					Assert.Equal(StealthSetting.VisibleTo, bobRow.StealthSetting);
					TestNet.WaitFor(() => aliceSeenByBob.isOnline, "online to bob alone");
					sm.CurrentUser.Status = new StatusMessage(UserAwayStatus.Available);
					bobRow.ToggleStealthSetting();
					TestNet.WaitFor(() => !aliceSeenByBob.isOnline, "offline to bob alone");
				}
				finally
				{
					sm.BuddyAddRequested -= handler;
				}
			}
		}
	}
}
