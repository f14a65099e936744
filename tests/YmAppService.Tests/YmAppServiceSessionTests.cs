/*
 * Exercises YmAppServiceSession against a real sign-in on TestNet's server, with FakeGadget in
 * place of the client callback channel. A session opened before sign-in is sent the current user
 * at sign-in and null at sign-out. Register and Unregister choose which buddies' property changes
 * reach the gadget, and a single Unregister stops a buddy that was registered twice. ToBuddyData
 * output must survive both BinaryFormatter and DataContractSerializer. A gadget whose callbacks
 * throw CommunicationObjectAbortedException is dropped at the next broadcast.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using BralaNex;
using Xunit;
using Yahoo.Messenger.YmAppServices;
using Yahoo.Messenger.YmCore;
using Yahoo.Messenger.YmDataTransfer;
using YmCore.Tests;

namespace YmAppService.Tests
{
    /// <summary>
    /// The app service's client rules, driven by a real sign-in against the stand-in server, with a
    /// fake gadget as the client. The WCF host and the UI-thread hops of YmAppService are not run
    /// here; its sessions are used as YmAppService uses them.
    /// </summary>
    public class YmAppServiceSessionTests
    {
        /// <summary>
        /// Callbacks arrive on other threads while the test reads, so additions and ChangesOf lock
        /// the gadget. Setting Gone makes every callback throw CommunicationObjectAbortedException.
        /// </summary>
        private class FakeGadget : IYmAppServiceCallback
        {
            public readonly List<BuddyDataObject> CurrentUsers = new List<BuddyDataObject>();
            public readonly List<BuddyPropertyChangedDataEventArgs> Changes = new List<BuddyPropertyChangedDataEventArgs>();
            public bool Gone;

            public void SetCurrentUser(BuddyDataObject info) { Check(); lock (this) { CurrentUsers.Add(info); } }
            public void SetBuddy(BuddyDataObject buddyInfo) { Check(); }
            public void BuddyPropertyChanged(BuddyPropertyChangedDataEventArgs args) { Check(); lock (this) { Changes.Add(args); } }

            private void Check()
            {
                if (Gone)
                {
                    throw new CommunicationObjectAbortedException("the gadget is gone");
                }
            }

            /// <summary>
            /// Copies the matches under the lock, so WaitFor can poll while callbacks keep
            /// appending.
            /// </summary>
            public BuddyPropertyChangedDataEventArgs[] ChangesOf(string uuid, string property)
            {
                lock (this)
                {
                    return Changes.Where(c => c.UniqueUserId == uuid && c.PropertyName == property).ToArray();
                }
            }
        }

        /// <summary>
        /// bob becomes alice's buddy on the server before alice signs in here.
        /// </summary>
        private static YahooBuddyNetwork BobAsBuddyOfAlice(TestNet net)
        {
            YahooBuddyNetwork bob = net.Peer("bob");
            // bob accepts any request, so the server stores him as alice's buddy.
            bob.BuddyAddRequested += (s, e) => bob.acceptBuddyRequest(e.user);
            YahooBuddyNetwork aliceElsewhere = net.Peer("alice");
            aliceElsewhere.addBuddy("bob", "Friends", "hi");
            IUser bobSeen = aliceElsewhere.getUserObject(TestNet.Uuid("bob"));
            // Seeing bob online from alice's other connection shows the accept went through before
            // that connection signs off.
            TestNet.WaitFor(() => bobSeen.isOnline, "bob accepted");
            // Signing off leaves the session under test as the only alice connection.
            aliceElsewhere.logoff();
            return bob;
        }

        [Fact]
        public void Gadget_GetsTheUserAtSignInFollowsTheContactAndHearsTheSignOut()
        {
            using (TestNet net = new TestNet("alice", "bob"))
            {
                YahooBuddyNetwork bob = BobAsBuddyOfAlice(net);
                FakeGadget gadget = new FakeGadget();
                YmAppServiceSession session = new YmAppServiceSession(gadget);
                // Opened before sign-in, so the session is listening when the user is sent.
                session.Open();
                try
                {
                    net.SignIn("alice");
                    TestNet.WaitFor(() => gadget.CurrentUsers.Count == 1, "user sent at sign-in");
                    Assert.Equal(TestNet.Uuid("alice"), gadget.CurrentUsers[0].UniqueUserId);

                    string bobId = TestNet.Uuid("bob");
                    // Registered twice on purpose for the Unregister check below.
                    session.Register(bobId);
                    session.Register(bobId);
                    bob.getYahooMyself().setStatus(UserAwayStatus.Custom, "Out for a walk");
                    // A registered buddy's custom status text reaches the gadget under the
                    // property name StatusText.
                    TestNet.WaitFor(() => gadget.ChangesOf(bobId, "StatusText").Any(c => (string)c.NewValue == "Out for a walk"), "contact status");

                    // Registered twice, unregistered once: nothing of bob follows. A probe hooked
                    // after the session's handler marks when bob's next change was handled.
                    session.Unregister(bobId);
                    int before = gadget.Changes.Count;
                    DiabloUser bobRow = SessionManager.Current.FindBuddy(bobId, false);
                    bool probed = false;
                    bobRow.PropertyChanged += (s, e) => probed |= e.PropertyName == "status";
                    bob.getYahooMyself().setStatus(UserAwayStatus.Custom, "Back");
                    TestNet.WaitFor(() => probed, "second status change handled");
                    Assert.Equal(before, gadget.Changes.Count);

                    // Signing off sends null as the second current user.
                    SessionManager.Current.AttemptLogoff();
                    TestNet.WaitFor(() => gadget.CurrentUsers.Count == 2, "sign-out sent");
                    Assert.Null(gadget.CurrentUsers[1]);
                }
                finally
                {
                    // Closed in finally so a failed assertion leaves no session hearing later
                    // tests' broadcasts.
                    session.Close();
                }
            }
        }

        [Fact]
        public void DisplayImage_ReachesTheGadgetAndTheUserSurvivesBothSerializers()
        {
            using (TestNet net = new TestNet("alice"))
            {
                FakeGadget gadget = new FakeGadget();
                YmAppServiceSession session = new YmAppServiceSession(gadget);
                session.Open();
                try
                {
                    net.SignIn("alice");
                    string aliceId = TestNet.Uuid("alice");
                    // Registering alice's own id makes her own property changes reach the gadget.
                    session.Register(aliceId);

                    // The assertions below read the changes without waiting, so setting the file
                    // must deliver them before it returns.
                    SessionManager.Current.CurrentUser.DisplayImageFile = "/tmp/alice.png";

                    // Exactly one DisplayType change, to CustomImage, and exactly one file change
                    // are expected.
                    Assert.Equal(XferDisplayType.CustomImage, gadget.ChangesOf(aliceId, "DisplayType").Single().NewValue);
                    Assert.Equal("/tmp/alice.png", gadget.ChangesOf(aliceId, "CustomDisplayImageFile").Single().NewValue);

                    // The same object goes through each serializer, and every copy read back must
                    // keep id, display type, file and status text.
                    BuddyDataObject data = YmAppServiceSession.ToBuddyData(SessionManager.Current.CurrentUser);
                    BinaryFormatter formatter = new BinaryFormatter();
                    DataContractSerializer contract = new DataContractSerializer(typeof(BuddyDataObject));
                    using (MemoryStream drag = new MemoryStream())
                    using (MemoryStream wire = new MemoryStream())
                    {
                        formatter.Serialize(drag, data);
                        contract.WriteObject(wire, data);
                        // Both streams are rewound before they are read back.
                        drag.Position = 0;
                        wire.Position = 0;
                        foreach (BuddyDataObject copy in new[] { (BuddyDataObject)formatter.Deserialize(drag), (BuddyDataObject)contract.ReadObject(wire) })
                        {
                            Assert.Equal(aliceId, copy.UniqueUserId);
                            Assert.Equal(XferDisplayType.CustomImage, copy.DisplayType);
                            Assert.Equal("/tmp/alice.png", copy.DisplayImageFile);
                            Assert.Equal(data.StatusText, copy.StatusText);
                        }
                    }
                }
                finally
                {
                    session.Close();
                }
            }
        }

        [Fact]
        public void GoneGadget_IsDroppedAtTheNextBroadcast()
        {
            FakeGadget gadget = new FakeGadget();
            YmAppServiceSession session = new YmAppServiceSession(gadget);
            session.Open();
            gadget.Gone = true;
            // With no sign-in, OnLoginFailed is called directly as a broadcast while the gadget
            // throws.
            YmAppServiceSession.OnLoginFailed(SessionManager.Current, null);

            gadget.Gone = false;
            // The gadget works again, yet nothing arrives: a session still listed would record a
            // current user, so the empty list shows the first broadcast dropped it.
            YmAppServiceSession.OnLoginFailed(SessionManager.Current, null);

            Assert.Empty(gadget.CurrentUsers);
        }
    }
}
