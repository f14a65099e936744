using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Threading;

using BralaNex;
using Yahoo.Messenger.YmCore.Preferences;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The messenger session of the program: signs the user in and out and keeps the signed-in
    /// user, the contact list, the group names and the open conversations in step with the
    /// network. Its events come on the thread that called AttemptLogin.
    /// </summary>
    public class SessionManager : YahooBuddyNetwork, INotifyPropertyChanged
    {
        public enum LoginMode
        {
            LoggedOut,
            LoggingIn,
            LoggedIn,
            LoggingOut
        }

        /// <summary>
        /// Minutes without keyboard or mouse input after which the status turns Idle.
        /// </summary>
        private const int IdleMinutes = 10;

        private static SessionManager _current;

        /// <summary>
        /// Groups created by the user that have no buddy yet; the network keeps no empty groups.
        /// </summary>
        private static List<string> _emptyGroups = new List<string>();

        private LoginMode _mode = LoginMode.LoggedOut;
        private DiabloMyself _currentUser;
        private ConversationCollection _conversations = new ConversationCollection();
        private GroupNameManager _groupNames = new GroupNameManager();
        private StatusMessages _defaultStatusItems;
        private List<StatusSortGroup> _statusSortGroupItems = new List<StatusSortGroup>();

        /// <summary>
        /// Wrappers of users who are not buddies, so FindBuddy gives the same object each time.
        /// </summary>
        private Dictionary<string, DiabloUser> _otherUsers = new Dictionary<string, DiabloUser>();

        private DispatcherTimer _idleTimer;
        private StatusMessage _statusBeforeIdle;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<MyselfEventArgs> PreviewCurrentUserChanged;
        public event EventHandler<CurrentUserPropertyChangedEventArgs> CurrentUserPropertyChanged;
        public event EventHandler<LoginEventArgs> PreviewLoggedOn;
        public event EventHandler<LoginEventArgs> LoggedOn;
        public event EventHandler<LoginEventArgs> PreviewLoggedOut;
        public event EventHandler<LoginEventArgs> ForcefullyLoggedOut;

        /// <summary>
        /// Raised before and after a change of many contact list entries at once; always paired
        /// with BatchOperationComplete.
        /// </summary>
        public event EventHandler BatchOperationPending;
        public event EventHandler BatchOperationComplete;

        private SessionManager()
        {
            StatusSortGroup sortGroup = new StatusSortGroup();
            sortGroup.SortDescriptions.Add( new SortDescription( "IsOnline", ListSortDirection.Descending ) );
            sortGroup.SortDescriptions.Add( new SortDescription( "DisplayText", ListSortDirection.Ascending ) );
            _statusSortGroupItems.Add( sortGroup );

            LoggedIn += new EventHandler<LoggedInArgs>( OnLoggedIn );
            LoggedOff += new EventHandler<LoggedOffArgs>( OnLoggedOff );
            LoginFailed += new EventHandler<LoginFailedArgs>( OnLoginFailed );
            LogoffFailed += new EventHandler<LogoffFailedArgs>( OnLogoffFailed );
            BuddyAdded += delegate( object sender, BuddyAddedArgs e ) { UpdateBuddy( e.user ); };
            BuddyAddAccepted += delegate( object sender, BuddyAddAcceptedArgs e ) { UpdateBuddy( e.user ); };
            BuddyRemoved += delegate( object sender, BuddyRemovedArgs e ) { UpdateBuddy( e.user ); };
            BuddyMoved += delegate( object sender, BuddyMovedArgs e ) { UpdateBuddy( e.user ); };
            getChannelProvider( typeof( IIMMessage ) ).NewChannel += new EventHandler<NewChannelArgs>( OnNewChannel );
            getChannelProvider( typeof( IFileTransferMessage ) ).NewChannel += new EventHandler<NewChannelArgs>( OnNewChannel );
        }

        public static SessionManager Current
        {
            get
            {
                if ( _current == null )
                {
                    _current = new SessionManager();
                }
                return _current;
            }
        }

        #region properties
        public LoginMode Mode
        {
            get
            {
                return _mode;
            }
            private set
            {
                if ( _mode != value )
                {
                    _mode = value;
                    RaisePropertyChanged( "Mode" );
                }
            }
        }

        /// <summary>
        /// The signed-in user, null while signed out.
        /// </summary>
        public DiabloMyself CurrentUser
        {
            get
            {
                return _currentUser;
            }
            set
            {
                if ( _currentUser != value )
                {
                    if ( PreviewCurrentUserChanged != null )
                    {
                        PreviewCurrentUserChanged( this, new MyselfEventArgs( value ) );
                    }
                    if ( _currentUser != null )
                    {
                        _currentUser.PropertyChanged -= new PropertyChangedEventHandler( CurrentUser_PropertyChanged );
                    }
                    _currentUser = value;
                    if ( _currentUser != null )
                    {
                        _currentUser.PropertyChanged += new PropertyChangedEventHandler( CurrentUser_PropertyChanged );
                    }
                    RaisePropertyChanged( "CurrentUser" );
                }
            }
        }

        void CurrentUser_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( CurrentUserPropertyChanged != null )
            {
                CurrentUserPropertyChanged( this, new CurrentUserPropertyChangedEventArgs( sender as DiabloMyself, e.PropertyName ) );
            }
        }

        public ConversationCollection Conversations
        {
            get { return _conversations; }
        }

        /// <summary>
        /// The names of the groups of the contact list, empty groups included.
        /// </summary>
        public GroupNameManager GroupNames
        {
            get { return _groupNames; }
        }

        public StatusMessages DefaultStatusItems
        {
            get { return _defaultStatusItems; }
            set { _defaultStatusItems = value; }
        }

        public IList<StatusSortGroup> StatusSortGroupItems
        {
            get { return _statusSortGroupItems; }
        }
        #endregion properties

        #region sign in and out
        /// <summary>
        /// Starts signing in to the server named by ConnectionPrefs; a null password uses the
        /// remembered credentials. The result tells only whether the attempt could start: the
        /// outcome comes as PreviewLoggedOn/LoggedOn or LoginFailed.
        /// </summary>
        public YCPError AttemptLogin( string userId, string password, bool visible, bool rememberPassword )
        {
            ServerHost = ConnectionPrefs.Instance.ServerHost;
            ServerPort = ConnectionPrefs.Instance.ServerPort;

            // An attempt refused while another session is on leaves that session's mode alone.
            bool bStarting = Mode == LoginMode.LoggedOut;
            if ( bStarting )
            {
                Mode = LoginMode.LoggingIn;
            }
            YCPError error = login( userId, password, visible, rememberPassword );
            if ( !error.Succeeded() && bStarting )
            {
                Mode = LoginMode.LoggedOut;
            }
            return error;
        }

        /// <summary>
        /// Signs out: PreviewLoggedOut with the user still set, then the conversations are closed
        /// and CurrentUser becomes null. The session ends before the network is told, so the
        /// LoggedOff that follows finds no user and is not taken for a forced sign-out.
        /// </summary>
        public void AttemptLogoff()
        {
            if ( CurrentUser != null )
            {
                Mode = LoginMode.LoggingOut;
            }
            EndSession( null, false );
            logoff();
        }

        void OnLoggedIn( object sender, LoggedInArgs e )
        {
            OnBatchOperationPending();

            DiabloMyself myself = new DiabloMyself( getYahooMyself() );
            foreach ( IBuddyGroup group in getBuddyGroups() )
            {
                foreach ( IUser user in group.getBuddiesInGroup() )
                {
                    DiabloUser buddy = new DiabloUser( user );
                    buddy.GroupName = group.GroupName;
                    myself.Buddies.Add( buddy );
                }
            }
            CurrentUser = myself;
            UpdateGroupNames();
            Mode = LoginMode.LoggedIn;

            OnBatchOperationComplete();

            LoginEventArgs args = new LoginEventArgs( myself );
            if ( PreviewLoggedOn != null )
            {
                PreviewLoggedOn( this, args );
            }
            if ( LoggedOn != null )
            {
                LoggedOn( this, args );
            }
        }

        void OnLoginFailed( object sender, LoginFailedArgs e )
        {
            if ( CurrentUser == null )
            {
                Mode = LoginMode.LoggedOut;
            }
        }

        /// <summary>
        /// A sign-out we did not ask for (after AttemptLogoff there is no user any more).
        /// </summary>
        void OnLoggedOff( object sender, LoggedOffArgs e )
        {
            EndSession( null, true );
        }

        void OnLogoffFailed( object sender, LogoffFailedArgs e )
        {
            EndSession( e, true );
        }

        private void EndSession( LogoffFailedArgs failArgs, bool bForced )
        {
            DiabloMyself myself = CurrentUser;
            if ( myself != null )
            {
                LoginEventArgs args = new LoginEventArgs( myself, failArgs );
                EventHandler<LoginEventArgs> handler = bForced ? ForcefullyLoggedOut : PreviewLoggedOut;
                if ( handler != null )
                {
                    handler( this, args );
                }

                Conversations.Clear();
                _otherUsers.Clear();
                _emptyGroups.Clear();
                GroupNames.Clear();
                RaisePropertyChanged( "GroupNames" );
                CurrentUser = null;
            }
            Mode = LoginMode.LoggedOut;
        }
        #endregion sign in and out

        #region contacts
        /// <summary>
        /// The contact list entry of a user, else (create) a wrapper of the user that stays the
        /// same object; null when there is neither.
        /// </summary>
        public DiabloUser FindBuddy( string uniqueUserId, bool create )
        {
            if ( CurrentUser != null )
            {
                foreach ( DiabloUser buddy in CurrentUser.Buddies )
                {
                    if ( buddy.UniqueUserId == uniqueUserId )
                    {
                        return buddy;
                    }
                }
            }

            DiabloUser user;
            if ( !_otherUsers.TryGetValue( uniqueUserId, out user ) && create )
            {
                user = new DiabloUser( getUserObject( uniqueUserId ) );
                _otherUsers[uniqueUserId] = user;
            }
            return user;
        }

        public DiabloUser FindBuddy( IUser user, bool create )
        {
            return FindBuddy( user.uniqueUserId, create );
        }

        /// <summary>
        /// The contact list entry of a user in one group; create makes a wrapper when there is
        /// none.
        /// </summary>
        public DiabloUser FindBuddyInGroup( string uniqueUserId, string groupName, bool create )
        {
            if ( CurrentUser != null )
            {
                foreach ( DiabloUser buddy in CurrentUser.Buddies )
                {
                    if ( buddy.UniqueUserId == uniqueUserId && buddy.GroupName == groupName )
                    {
                        return buddy;
                    }
                }
            }

            return create ? FindBuddy( uniqueUserId, true ) : null;
        }

        /// <summary>
        /// The open channel of kind T (IIMMessage, IFileTransferMessage, IMediaMessage) to the
        /// user, or a new one.
        /// </summary>
        public YCPErrorCode FindOrCreateChannel<T>( IUser user, out IChannel channel ) where T : IMessage
        {
            YCPError error = new YCPError();
            channel = getChannelProvider( typeof( T ) ).findOrCreateChannel( user, ref error );
            return error.errorCode;
        }

        /// <summary>
        /// Asks the network to add a buddy; the answer comes as BuddyAdded or BuddyAddError. Only
        /// the Yahoo network is served, so the network and target arguments are not used.
        /// </summary>
        public void AddBuddy( string userId, string cloudId, string groupName, string message, string targetContact, string targetNetwork )
        {
            addBuddy( userId, groupName, message );
        }

        public void AttemptBuddyRemove( DiabloUser buddy )
        {
            removeBuddy( buddy.BaseUser, getBuddyGroupObject( buddy.GroupName ) );
        }

        public void AttemptBuddyMove( DiabloUser buddy, IBuddyGroup fromGroup, IBuddyGroup toGroup )
        {
            moveBuddy( buddy.BaseUser, fromGroup, toGroup );
        }

        /// <summary>
        /// Moves by group name, so also into an empty group kept here, which the network has no
        /// group object for yet.
        /// </summary>
        public void AttemptBuddyMove( DiabloUser buddy, IBuddyGroup fromGroup, string toGroupName )
        {
            moveBuddy( buddy.BaseUser, fromGroup, toGroupName );
        }

        /// <summary>
        /// Brings the contact list entries of a user in line with the user's groups: an entry
        /// whose group is gone takes a new group of the user or is removed.
        /// </summary>
        private void UpdateBuddy( IUser user )
        {
            if ( CurrentUser == null )
            {
                return;
            }

            OnBatchOperationPending();

            List<string> groups = new List<string>();
            foreach ( IBuddyGroup group in ( user as YahooUser ).groups )
            {
                groups.Add( group.GroupName );
            }

            DiabloUserCollection buddies = CurrentUser.Buddies;
            List<DiabloUser> stale = new List<DiabloUser>();
            foreach ( DiabloUser buddy in buddies )
            {
                if ( buddy.UniqueUserId == user.uniqueUserId )
                {
                    if ( !groups.Remove( buddy.GroupName ) )
                    {
                        stale.Add( buddy );
                    }
                }
            }

            foreach ( string groupName in groups )
            {
                if ( stale.Count > 0 )
                {
                    stale[0].GroupName = groupName;
                    stale.RemoveAt( 0 );
                }
                else
                {
                    DiabloUser buddy = new DiabloUser( user );
                    buddy.GroupName = groupName;
                    buddies.Add( buddy );
                }
            }

            foreach ( DiabloUser buddy in stale )
            {
                buddies.Remove( buddy );
            }

            UpdateGroupNames();

            OnBatchOperationComplete();
        }

        private void OnBatchOperationPending()
        {
            if ( BatchOperationPending != null )
            {
                BatchOperationPending( this, EventArgs.Empty );
            }
        }

        private void OnBatchOperationComplete()
        {
            if ( BatchOperationComplete != null )
            {
                BatchOperationComplete( this, EventArgs.Empty );
            }
        }
        #endregion contacts

        #region groups
        /// <summary>
        /// Sets GroupNames to the groups of the network plus the stored empty groups. An empty group
        /// that the network now has is no longer stored.
        /// </summary>
        private void UpdateGroupNames()
        {
            List<string> names = new List<string>();
            foreach ( IBuddyGroup group in getBuddyGroups() )
            {
                names.Add( group.GroupName );
            }
            _emptyGroups.RemoveAll( names.Contains );
            names.AddRange( _emptyGroups );

            for ( int i = GroupNames.Count - 1; i >= 0; i-- )
            {
                if ( !names.Contains( GroupNames[i] ) )
                {
                    GroupNames.RemoveAt( i );
                }
            }
            foreach ( string name in names )
            {
                GroupNames.Add( name );
            }
            RaisePropertyChanged( "GroupNames" );
        }

        /// <summary>
        /// Keeps a new group that has no buddy yet; a null or blank name is not a group.
        /// </summary>
        public static void StoreEmptyGroup( string groupName )
        {
            if ( string.IsNullOrWhiteSpace( groupName ) )
            {
                return;
            }
            if ( !_emptyGroups.Contains( groupName ) )
            {
                _emptyGroups.Add( groupName );
            }
            Current.UpdateGroupNames();
        }

        public static bool IsEmptyGroup( string groupName )
        {
            return _emptyGroups.Contains( groupName );
        }

        public static void RemoveEmptyGroup( string groupName )
        {
            RemoveGroup( groupName, true );
        }

        /// <summary>
        /// Drops a group whose buddies have been removed or moved away. With bUpdateGroupNames the
        /// name leaves GroupNames at once; otherwise it goes when the network drops the group.
        /// </summary>
        public static void RemoveGroup( string groupName, bool bUpdateGroupNames )
        {
            _emptyGroups.Remove( groupName );
            if ( bUpdateGroupNames )
            {
                Current.GroupNames.Remove( groupName );
                Current.RaisePropertyChanged( "GroupNames" );
            }
        }
        #endregion groups

        #region conversations
        /// <summary>
        /// A channel opened by the other party becomes a conversation in Conversations before its
        /// first message arrives, so listeners of Conversations see that message.
        /// </summary>
        void OnNewChannel( object sender, NewChannelArgs e )
        {
            if ( e.isIncoming && CurrentUser != null )
            {
                DiabloUser user = Conversation.GetOtherPartyFromChannel( e.channel );
                if ( user != null )
                {
                    Conversations.FindOrCreateConversation( user, true ).GetChannelsAndHookEvents();
                }
            }
        }
        #endregion conversations

        #region idle detection
        [StructLayout( LayoutKind.Sequential )]
        private struct LASTINPUTINFO
        {
            public int cbSize;
            public uint dwTime;
        }

        [DllImport( "user32.dll" )]
        private static extern bool GetLastInputInfo( ref LASTINPUTINFO plii );

        /// <summary>
        /// Sets the status to Idle after IdleMinutes without input and back to the previous
        /// status on the next input. Runs on the calling (UI) thread.
        /// </summary>
        public static void StartIdleDetector()
        {
            SessionManager session = Current;
            if ( session._idleTimer == null )
            {
                session._idleTimer = new DispatcherTimer();
                session._idleTimer.Interval = TimeSpan.FromSeconds( 30 );
                session._idleTimer.Tick += new EventHandler( session.IdleTimer_Tick );
            }
            session._statusBeforeIdle = null;
            session._idleTimer.Start();
        }

        public static void StopIdleDetector()
        {
            SessionManager session = Current;
            if ( session._idleTimer != null )
            {
                session._idleTimer.Stop();
            }
            session._statusBeforeIdle = null;
        }

        void IdleTimer_Tick( object sender, EventArgs e )
        {
            if ( CurrentUser == null )
            {
                return;
            }

            LASTINPUTINFO info = new LASTINPUTINFO();
            info.cbSize = Marshal.SizeOf( info );
            if ( !GetLastInputInfo( ref info ) )
            {
                return;
            }
            bool bIdle = unchecked( ( uint )Environment.TickCount - info.dwTime ) >= IdleMinutes * 60 * 1000;

            if ( bIdle && _statusBeforeIdle == null && CurrentUser.Status.Status == UserAwayStatus.Available )
            {
                _statusBeforeIdle = CurrentUser.Status;
                CurrentUser.Status = new StatusMessage( UserAwayStatus.Idle );
            }
            else if ( !bIdle && _statusBeforeIdle != null )
            {
                // A status the user chose since coming back stays.
                if ( CurrentUser.Status.Status == UserAwayStatus.Idle )
                {
                    CurrentUser.Status = _statusBeforeIdle;
                }
                _statusBeforeIdle = null;
            }
        }
        #endregion idle detection

        private void RaisePropertyChanged( string propertyName )
        {
            if ( PropertyChanged != null )
            {
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }
    }
}
