/*
 * Follows SessionManager through sign-in and sign-out against TestNet's server. It covers the
 * order of events around CurrentUser, a wrong password, a second sign-in as the same user
 * elsewhere, the server stopping, and no server at all. Each test hooks the shared
 * SessionManager.Current and unhooks in finally, so later tests start with no stale handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BralaNex;
using Xunit;
using Yahoo.Messenger.YmCore;

namespace YmCore.Tests
{
	public class SignInTests
	{
		[Fact]
		public void SignInAndOut_RaisesTheEventsInOrderAroundCurrentUser()
		{
			using (TestNet net = new TestNet("alice"))
			{
				SessionManager sm = SessionManager.Current;
				List<string> events = new List<string>();
				// Each handler records what it sees, so the expected list fixes both the order and
				// whether CurrentUser is set at that point.
				EventHandler<MyselfEventArgs> userChanging = (s, e) => events.Add("PreviewCurrentUserChanged " + (e.Myself != null));
				EventHandler<LoginEventArgs> previewOn = (s, e) => events.Add("PreviewLoggedOn " + (e.User == sm.CurrentUser) + " " + sm.Mode);
				EventHandler<LoginEventArgs> on = (s, e) => events.Add("LoggedOn " + (e.User == sm.CurrentUser));
				EventHandler<LoginEventArgs> previewOut = (s, e) => events.Add("PreviewLoggedOut " + (e.User == sm.CurrentUser && e.User != null));
				sm.PreviewCurrentUserChanged += userChanging;
				sm.PreviewLoggedOn += previewOn;
				sm.LoggedOn += on;
				sm.PreviewLoggedOut += previewOut;
				try
				{
					net.SignIn("alice");
					Assert.Equal(TestNet.Uuid("alice"), sm.CurrentUser.UniqueUserId);

					sm.AttemptLogoff();

					Assert.Null(sm.CurrentUser);
					Assert.Equal(SessionManager.LoginMode.LoggedOut, sm.Mode);
					// CurrentUser is set before PreviewLoggedOn and LoggedOn, is still set during
					// PreviewLoggedOut, and is cleared last.
					Assert.Equal(new[]
					{
						"PreviewCurrentUserChanged True", "PreviewLoggedOn True LoggedIn", "LoggedOn True",
						"PreviewLoggedOut True", "PreviewCurrentUserChanged False"
					}, events);
				}
				finally
				{
					sm.PreviewCurrentUserChanged -= userChanging;
					sm.PreviewLoggedOn -= previewOn;
					sm.LoggedOn -= on;
					sm.PreviewLoggedOut -= previewOut;
				}
			}
		}

		[Fact]
		public void WrongPassword_ReachesLoginFailedAndStaysSignedOut()
		{
			using (TestNet net = new TestNet("alice"))
			using (ManualResetEventSlim failed = new ManualResetEventSlim())
			{
				SessionManager sm = SessionManager.Current;
				LoginFailedArgs args = null;
				EventHandler<LoginFailedArgs> handler = (s, e) => { args = e; failed.Set(); };
				sm.LoginFailed += handler;
				try
				{
					TestNet.WithoutContext(() => sm.AttemptLogin("alice", "wrong", true, false));

					// The failure arrives asynchronously through LoginFailed, so it is waited for.
					Assert.True(failed.Wait(TimeSpan.FromSeconds(10)));
					Assert.Equal(YCPErrorCode.PasswordIncorrect, args.error.errorCode);
					// Mode returns to LoggedOut only after the event, so it is polled.
					TestNet.WaitFor(() => sm.Mode == SessionManager.LoginMode.LoggedOut, "LoggedOut");
					Assert.Null(sm.CurrentUser);
				}
				finally
				{
					sm.LoginFailed -= handler;
				}
			}
		}

		[Fact]
		public void SignInElsewhere_SignsOutForcefullyWithTheReason()
		{
			using (TestNet net = new TestNet("alice", "bob"))
			using (ManualResetEventSlim forced = new ManualResetEventSlim())
			{
				SessionManager sm = SessionManager.Current;
				LoginEventArgs args = null;
				bool userStillSet = false;
				EventHandler<LoginEventArgs> handler = (s, e) => { args = e; userStillSet = sm.CurrentUser == e.User; forced.Set(); };
				sm.ForcefullyLoggedOut += handler;
				try
				{
					net.SignIn("alice");
					sm.Conversations.FindOrCreateConversation(sm.FindBuddy(TestNet.Uuid("bob"), true));

					// A second connection as alice forces this one out.
					net.Peer("alice");

					Assert.True(forced.Wait(TimeSpan.FromSeconds(10)));
					// CurrentUser is still set while ForcefullyLoggedOut runs; it and every
					// conversation are cleared afterwards.
					Assert.True(userStillSet);
					Assert.Equal("YMSG.LoginAtOtherPlace", args.FailArgs.error.errorString);
					TestNet.WaitFor(() => sm.Mode == SessionManager.LoginMode.LoggedOut, "LoggedOut");
					Assert.Null(sm.CurrentUser);
					Assert.Empty(sm.Conversations);
				}
				finally
				{
					sm.ForcefullyLoggedOut -= handler;
				}
			}
		}

		[Fact]
		public void ServerGone_SignsOutForcefullyAsNetworkFailure()
		{
			using (TestNet net = new TestNet("alice"))
			using (ManualResetEventSlim forced = new ManualResetEventSlim())
			{
				SessionManager sm = SessionManager.Current;
				LoginEventArgs args = null;
				EventHandler<LoginEventArgs> handler = (s, e) => { args = e; forced.Set(); };
				sm.ForcefullyLoggedOut += handler;
				try
				{
					net.SignIn("alice");

					// Stopping the server drops the connection, which is reported as
					// YMSG.NetworkFailure.
					net.Server.Stop();

					Assert.True(forced.Wait(TimeSpan.FromSeconds(10)));
					Assert.Equal("YMSG.NetworkFailure", args.FailArgs.error.errorString);
					TestNet.WaitFor(() => sm.CurrentUser == null, "CurrentUser null");
				}
				finally
				{
					sm.ForcefullyLoggedOut -= handler;
				}
			}
		}

		[Fact]
		public void NoServer_LoginFailsAndSignOutWhileSignedOutRaisesNothing()
		{
			using (ManualResetEventSlim failed = new ManualResetEventSlim())
			{
				SessionManager sm = SessionManager.Current;
				// The empty using disposes the TestNet at once, leaving no server to connect to.
				using (new TestNet("alice"))
				{
				}
				bool loggedOut = false;
				EventHandler<LoginFailedArgs> handler = (s, e) => failed.Set();
				EventHandler<LoginEventArgs> outHandler = (s, e) => loggedOut = true;
				sm.LoginFailed += handler;
				sm.PreviewLoggedOut += outHandler;
				try
				{
					YCPError error = TestNet.WithoutContext(() => sm.AttemptLogin("alice", TestNet.Password("alice"), true, false));

					// The attempt may fail at once through its returned error or later through
					// LoginFailed; either passes.
					Assert.True(!error.Succeeded() || failed.Wait(TimeSpan.FromSeconds(10)));
					TestNet.WaitFor(() => sm.Mode == SessionManager.LoginMode.LoggedOut, "LoggedOut");
					// Logging off while already signed out must raise no PreviewLoggedOut.
					sm.AttemptLogoff();
					Assert.False(loggedOut);
					Assert.Null(sm.CurrentUser);
				}
				finally
				{
					sm.LoginFailed -= handler;
					sm.PreviewLoggedOut -= outHandler;
				}
			}
		}
	}
}
