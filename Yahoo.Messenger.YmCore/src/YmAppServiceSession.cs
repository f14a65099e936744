using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using BralaNex;
using Yahoo.Messenger.YmCore;
using Yahoo.Messenger.YmDataTransfer;
using Yahoo.Shared;

namespace Yahoo.Messenger.YmAppServices
{
    /// <summary>
    /// One connected client of the app service and the rules for talking to it, without WPF:
    /// which users it registered for, the callbacks on sign-in and sign-out (to every live
    /// session) and on changes of registered users, and the conversion of users to
    /// BuddyDataObjects. Its methods run on the UI thread; YmAppService takes them there.
    /// </summary>
    public class YmAppServiceSession
    {
        /// <summary>
        /// Core property name -> BuddyDataObject properties it changes.
        /// </summary>
        private static readonly Dictionary<string, string[]> MappedProperties = new Dictionary<string, string[]>();

        private static readonly List<YmAppServiceSession> _sessions = new List<YmAppServiceSession>();
        private static SessionManager _hookedSession = null;

        private IYmAppServiceCallback _callback;
        private List<string> _registered = new List<string>();
        private Dictionary<string, DiabloBaseUser> _attached = new Dictionary<string, DiabloBaseUser>();

        static YmAppServiceSession()
        {
            MappedProperties["DisplayName"] = new string[] { "DisplayName" };
            MappedProperties["Status"] = new string[] { "StatusText" };
            MappedProperties["status"] = new string[] { "StatusText" };
            MappedProperties["DisplayType"] = new string[] { "DisplayType" };
            MappedProperties["CustomDisplayImageFile"] = new string[] { "CustomDisplayImageFile" };
        }

        public YmAppServiceSession(IYmAppServiceCallback callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Finds the user of a unique user id: the signed-in user or one of its buddies; null
        /// when signed out or unknown.
        /// </summary>
        private static DiabloBaseUser FindUserInSession(string uniqueUserId)
        {
            SessionManager session = SessionManager.Current;
            if (session.CurrentUser == null || uniqueUserId == null)
            {
                return null;
            }
            if (session.CurrentUser.UniqueUserId == uniqueUserId)
            {
                return session.CurrentUser;
            }
            return session.FindBuddy(uniqueUserId, false);
        }

        #region conversion

        public static XferDisplayType ToXferDisplayType(DisplayType displayType)
        {
            switch (displayType)
            {
                case DisplayType.BUDDYICON:
                    return XferDisplayType.Avatar;
                case DisplayType.DISPLAYIMAGE:
                    return XferDisplayType.CustomImage;
                default:
                    return XferDisplayType.None;
            }
        }

        /// <summary>
        /// The user as other processes see it; null for no user.
        /// </summary>
        public static BuddyDataObject ToBuddyData(DiabloBaseUser user)
        {
            if (user == null)
            {
                return null;
            }

            BuddyDataObject data = new BuddyDataObject();
            data.UniqueUserId = user.UniqueUserId;
            data.DisplayName = user.DisplayText;

            DiabloMyself myself = user as DiabloMyself;
            if (myself != null)
            {
                data.StatusText = myself.Status.StatusText;
                data.DisplayType = ToXferDisplayType(myself.DisplayType);
                data.CustomDisplayImageFile = myself.CustomDisplayImageFile;
            }
            else if (user.BaseUser != null && user.BaseUser.status != null)
            {
                data.StatusText = user.BaseUser.status.statusText;
            }
            return data;
        }

        #endregion

        #region session life

        /// <summary>
        /// Makes the session live: it gets the sign-in and sign-out broadcasts from now on.
        /// </summary>
        public void Open()
        {
            lock (_sessions)
            {
                if (!_sessions.Contains(this))
                {
                    _sessions.Add(this);
                }
            }
            HookSessionEvents();
        }

        /// <summary>
        /// Drops the session and every registration it made.
        /// </summary>
        public void Close()
        {
            DetachAll();
            _registered.Clear();
            lock (_sessions)
            {
                _sessions.Remove(this);
            }
        }

        private static void HookSessionEvents()
        {
            SessionManager session = SessionManager.Current;
            if (_hookedSession == session)
            {
                return;
            }
            _hookedSession = session;
            session.LoggedOn += OnLoggedOn;
            session.PreviewLoggedOut += OnLoggedOut;
            session.ForcefullyLoggedOut += OnLoggedOut;
            session.LoginFailed += OnLoginFailed;
            session.CurrentUserPropertyChanged += OnCurrentUserPropertyChanged;
        }

        private static List<YmAppServiceSession> LiveSessions()
        {
            lock (_sessions)
            {
                return new List<YmAppServiceSession>(_sessions);
            }
        }

        #endregion

        #region registration

        /// <summary>
        /// Changes of this user go to the client from now on; a second call changes nothing.
        /// </summary>
        public void Register(string uniqueUserId)
        {
            if (string.IsNullOrEmpty(uniqueUserId))
            {
                return;
            }
            if (!_registered.Contains(uniqueUserId))
            {
                _registered.Add(uniqueUserId);
            }
            Attach(uniqueUserId);
        }

        public void Unregister(string uniqueUserId)
        {
            _registered.Remove(uniqueUserId);
            Detach(uniqueUserId);
        }

        /// <summary>
        /// Follows a registered user while it can be found (signed in). The signed-in user's
        /// changes come through CurrentUserPropertyChanged, so it is noted but not hooked.
        /// </summary>
        private void Attach(string uniqueUserId)
        {
            if (_attached.ContainsKey(uniqueUserId))
            {
                return;
            }
            DiabloBaseUser user = FindUserInSession(uniqueUserId);
            if (user == null)
            {
                return;
            }
            _attached[uniqueUserId] = user;
            if (!(user is DiabloMyself))
            {
                user.PropertyChanged += User_PropertyChanged;
            }
        }

        private void Detach(string uniqueUserId)
        {
            DiabloBaseUser user;
            if (_attached.TryGetValue(uniqueUserId, out user))
            {
                user.PropertyChanged -= User_PropertyChanged;
                _attached.Remove(uniqueUserId);
            }
        }

        private void AttachAll()
        {
            foreach (string uniqueUserId in _registered)
            {
                Attach(uniqueUserId);
            }
        }

        private void DetachAll()
        {
            foreach (string uniqueUserId in new List<string>(_attached.Keys))
            {
                Detach(uniqueUserId);
            }
        }

        #endregion

        #region events

        public static void OnLoggedOn(object sender, LoginEventArgs e)
        {
            BuddyDataObject data = ToBuddyData(e.User);
            foreach (YmAppServiceSession s in LiveSessions())
            {
                s.AttachAll();
                s.Send(delegate(IYmAppServiceCallback cb) { cb.SetCurrentUser(data); });
            }
        }

        public static void OnLoggedOut(object sender, LoginEventArgs e)
        {
            SignedOut();
        }

        public static void OnLoginFailed(object sender, LoginFailedArgs e)
        {
            SignedOut();
        }

        private static void SignedOut()
        {
            foreach (YmAppServiceSession s in LiveSessions())
            {
                s.DetachAll();
                s.Send(delegate(IYmAppServiceCallback cb) { cb.SetCurrentUser(null); });
            }
        }

        public static void OnCurrentUserPropertyChanged(object sender, CurrentUserPropertyChangedEventArgs e)
        {
            if (e.User == null)
            {
                return;
            }
            foreach (YmAppServiceSession s in LiveSessions())
            {
                if (s._attached.ContainsKey(e.User.UniqueUserId))
                {
                    s.SendChange(e.User, e.PropertyName);
                }
            }
        }

        private void User_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SendChange(sender as DiabloBaseUser, e.PropertyName);
        }

        /// <summary>
        /// Sends the BuddyDataObject properties that a change of the core property touches, with
        /// their new values.
        /// </summary>
        private void SendChange(DiabloBaseUser user, string propertyName)
        {
            string[] names;
            if (user == null || propertyName == null || !MappedProperties.TryGetValue(propertyName, out names))
            {
                return;
            }

            BuddyDataObject data = ToBuddyData(user);
            foreach (string name in names)
            {
                BuddyPropertyChangedDataEventArgs args = new BuddyPropertyChangedDataEventArgs(data.UniqueUserId, name,
                    typeof(BuddyDataObject).GetProperty(name).GetValue(data, null));
                Send(delegate(IYmAppServiceCallback cb) { cb.BuddyPropertyChanged(args); });
            }
        }

        /// <summary>
        /// Calls the client; a client that is gone ends the session.
        /// </summary>
        private void Send(Action<IYmAppServiceCallback> call)
        {
            try
            {
                call(_callback);
            }
            catch (Exception ex)
            {
                if (ex is CommunicationException || ex is TimeoutException || ex is ObjectDisposedException)
                {
                    Trace.WriteLineIf(OSUtils.TraceSwitch.TraceWarning, string.Format("app service client gone: {0}", ex.Message));
                    Close();
                }
                else
                {
                    throw;
                }
            }
        }

        #endregion
    }
}
