using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Windows.Threading;

using BralaNex;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Contains the notifications that indicate that a 
    /// message was received from another conversation 
    /// or sent to another conversation.
    /// </summary>
    public class Conversation : INotifyPropertyChangedImpl, IDisposable
    {
        #region static methods
        private DispatcherTimer _userIsTypingTimer = null;
        private ChannelState _conversationState;
        /// <summary>
        /// Raised from ReceiveMessage for every message whose Sender is OtherParty, including
        /// messages that are not put in the list.
        /// </summary>
        private event EventHandler<AnyMessageEventArgs> AnyMessageReceivedEv;

        /// <summary>
        /// Fires when a message is received from another conversation.
        /// This is for cases where you want to receive a notification 
        /// about a message from any conversation, but you don't 
        /// want to subscribe to events for every conversation.
        /// </summary>
        public event EventHandler<AnyMessageEventArgs> AnyMessageReceived
        {
            add
            {
                // Add and remove take the lock on this instance, so subscriptions from several
                // threads do not overwrite each other.
                lock (this)
                {
                    AnyMessageReceivedEv += value;
                }
            }
            remove
            {
                lock (this)
                {
                    AnyMessageReceivedEv -= value;
                }
            }
        }

        /// <summary>
        /// Raised from ReceiveMessage for every message whose Sender is not OtherParty. This is how
        /// messages echoed by the channels' MessageSent events are reported.
        /// </summary>
        private event EventHandler<AnyMessageEventArgs> AnyMessageSentEv;

        /// <summary>
        /// Fires when a message is sent from another conversation.
        /// This is for cases where you want to receive a notification 
        /// about a message from any conversation, but you don't 
        /// want to subscribe to events for every conversation.
        /// </summary>
        public event EventHandler<AnyMessageEventArgs> AnyMessageSent
        {
            add
            {
                lock (this)
                {
                    AnyMessageSentEv += value;
                }
            }
            remove
            {
                lock (this)
                {
                    AnyMessageSentEv -= value;
                }
            }
        }

        /// <summary>
        /// Runs once, before the first use of Conversation, and hooks SessionManager.Current with
        /// no unhook here. The archive is static and shared by every conversation, so it is emptied
        /// when the user switches, not per conversation.
        /// </summary>
        static Conversation()
        {
            SessionManager.Current.PreviewCurrentUserChanged += 
                new EventHandler<MyselfEventArgs>(Current_PreviewCurrentUserChanged);
        }

        static void Current_PreviewCurrentUserChanged(object sender, MyselfEventArgs e)
        {
            // clear the archive when the current user changes
            MessageArchive.Clear();
        }
        #endregion static methods

        #region public methods

        /// <summary>
        /// Sets up the typing indicator and the typing timer, which Close, ReceiveIMessage and the
        /// typing methods use.
        /// </summary>
        public Conversation()
        {
            OtherPartyIsTypingMessage = new IsTypingMessage();
            OtherPartyIsTypingMessage.IsVisible = false;
            // The TimeStamp is set before the PropertyChanged handler is attached, so this first
            // value never runs the reordering handler.
            OtherPartyIsTypingMessage.TimeStamp = DateTime.Now;
            OtherPartyIsTypingMessage.PropertyChanged += 
                new PropertyChangedEventHandler(OtherPartyIsTypingMessage_PropertyChanged);

            // A DispatcherTimer ticks on the dispatcher of the thread running this constructor, so
            // UserIsTypingTimer_Tick and the notice it sends run on that thread.
            _userIsTypingTimer = new DispatcherTimer(DispatcherPriority.Normal);
            _userIsTypingTimer.Tick += 
                new EventHandler(UserIsTypingTimer_Tick);
            // Five seconds without a SendIsTypingMessage call ends the notice: calls at 0, 2 and 4
            // s send one "typing" notice at 0 s, and the tick at 9 s sends "not typing".
            _userIsTypingTimer.Interval = TimeSpan.FromSeconds(5);
        }

        public Conversation( DiabloUser otherParty, bool bInitiatedByOtherParty )
            : this()
        {
            OtherParty = otherParty;
            InitiatedByOtherParty = bInitiatedByOtherParty;
        }

        void OtherPartyIsTypingMessage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TimeStamp")
            {
                // rearrange the is typing message when the timestamp is set.
                // This is because we don't know when we will receive 
                // a typing message or a real message from the server.
                // So we wait for the other party to stop typing (remove 
                // the typing from the list) and then move it to the 
                // end once a message is received.
                if (Messages.Contains(OtherPartyIsTypingMessage))
                {
                    Messages.Remove(OtherPartyIsTypingMessage);
                    Messages.Add(OtherPartyIsTypingMessage);
                }
            }
        }

        public Conversation( DiabloUser otherParty )
            : this( otherParty, false )
        {
        }

        public ChannelState State
        {
            get
            {
                return _conversationState;
            }
            protected set
            {
                if ( _conversationState != value )
                {
                    _conversationState = value;
                    // Closing runs CloseChannels before "State" is raised, so listeners already
                    // see the three channels as null. Setting Closed a second time does nothing.
                    if ( _conversationState == ChannelState.Closed )
                    {
                        CloseChannels();
                    }
                    RaisePropertyChanged( "State" );
                }
            }
        }

        /// <summary>
        /// Gets the IM, FT, and Media Channels from SessionManager if
        /// we don't have them already.
        /// </summary>
        public void GetChannelsAndHookEvents()
        {
            // we need to do this for better control when we get channel state
            // changed events
            GetIMChannelIfNecessary( OtherParty );

            // Media is only possible to Yahoo users. If the user is a Yahoo user, create
            // the other channels. Otherwise, we can skip the extra work.
            if ( ( OtherParty.BaseUser ) is YahooUser )
            {
                GetFTChannelIfNecessary( OtherParty );
                GetMediaChannelIfNecessary( OtherParty );
            }
        }

        /// <summary>
        /// Sets any channels that we may be using to null.
        /// </summary>
        protected void CloseChannels()
        {
            // Each assignment goes through its setter, which closes the old channel and removes
            // this conversation's handlers from it.
            IMChannel = null;
            FileTransferChannel = null;
            MediaChannel = null;
        }

        /// <summary>
        /// Closes the channels and conversations.
        /// </summary>
        public void Close()
        {
            // State changes only once, so a second Close does not close the channels again.
            // OtherParty stays set, so Reopen can still look the user up by UniqueUserId.
            State = ChannelState.Closed;
            if ( OtherParty != null )
            {
                OtherParty.PropertyChanged -= new PropertyChangedEventHandler( OtherParty_PropertyChanged );
            }
            OtherPartyIsTypingMessage.PropertyChanged -=
                new PropertyChangedEventHandler(OtherPartyIsTypingMessage_PropertyChanged);
        }

        /// <summary>
        /// Reopens the conversation after it has been closed. The conversation
        /// may have been closed due to the other party being logged off, 
        /// the text box being empty, or other business rule. If we return
        /// true from this function, the conversation was re-opened.
        /// If false, we couldn't re-open the conversation.
        /// </summary>
        public bool Reopen()
        {
            if ( OtherParty == null )
            {
                return false;
            }

            // The id is read before OtherParty is replaced, because the lookup below needs it.
            string strUniqueUserId = OtherParty.UniqueUserId;

            // the OtherParty property currently may have been invalidated, so
            // we force a FindBuddy to resurrect it.
            OtherParty = SessionManager.Current.FindBuddy( strUniqueUserId, true );

            // Clearing first closes the current channels through the setters. It also gets past
            // the "if necessary" guards, which would otherwise keep any channel that is not
            // Closed.
            IMChannel = null;
            FileTransferChannel = null;
            MediaChannel = null;

            // Unlike GetChannelsAndHookEvents, all three channels are requested whatever the type
            // of BaseUser. A lookup error leaves that channel null.
            GetIMChannelIfNecessary( OtherParty );
            GetFTChannelIfNecessary( OtherParty );
            GetMediaChannelIfNecessary( OtherParty );
            
            // Active is set only after the channels are in place, so a listener reacting to
            // "State" already finds them.
            State = ChannelState.Active;
      
            return true;
        }

        /// <summary>
        /// Gets the appropriate IM channel for the other party.
        /// Only gets a new channel if we have either changed other parties,
        /// or we currently don't have a channel.
        /// </summary>
        private void GetIMChannelIfNecessary( DiabloUser user )
        {
            // don't get the channel if we already
            // have it
            if ( user == null ||
                ( ( IMChannel != null ) && ( IMChannel.state != ChannelState.Closed ) ) )
            {
                return;
            }

            // Reaching here means there is no channel or it is Closed. On a lookup error the
            // property is left as it was. A channel of another type becomes null through the
            // as-cast. The FT and media versions below keep the same rules.
            IChannel channel;
            YCPErrorCode errorCode = SessionManager.Current.FindOrCreateChannel<IIMMessage>(
                user.BaseUser,
                out channel );

            if ( errorCode != YCPErrorCode.NoError )
            {
                return;
            }

            IMChannel = channel as YahooIMChannel;
        }

        /// <summary>
        /// Gets the appropriate FT channel for the other party.
        /// Only gets a new channel if we have either changed other parties,
        /// or we currently don't have a channel.
        /// </summary>
        private void GetFTChannelIfNecessary( DiabloUser user)
        {
            // don't get the channel if we already
            // have it
            if ( user == null ||
                ( ( FileTransferChannel != null ) && 
                  ( FileTransferChannel.state != ChannelState.Closed ) ) )
            {
                return;
            }

            IChannel channel;
            YCPErrorCode errorCode = SessionManager.Current.FindOrCreateChannel<IFileTransferMessage>(
                user.BaseUser,
                out channel );

            if ( errorCode != YCPErrorCode.NoError )
            {
                return;
            }

            FileTransferChannel = channel as YahooFileTransferChannel;
        }

        /// <summary>
        /// Gets the appropriate media channel for the other party.
        /// Only gets a new channel if we have either changed other parties,
        /// or we currently don't have a channel.
        /// </summary>
        private void GetMediaChannelIfNecessary( DiabloUser user )
        {
            // don't get the channel if we already
            // have it
            if ( user == null ||
                ( ( MediaChannel != null ) && ( MediaChannel.state != ChannelState.Closed ) ) )
            {
                return;
            }

            IChannel channel;
            YCPErrorCode errorCode = SessionManager.Current.FindOrCreateChannel<IMediaMessage>(
                user.BaseUser,
                out channel );

            if ( errorCode != YCPErrorCode.NoError )
            {
                return;
            }

            MediaChannel = channel as YahooMediaChannel;
        }
        #endregion public methods

        #region public properties
        private static MessageArchive _messageArchive;
        /// <summary>
        /// The archive for past messages.
        /// </summary>
        public static MessageArchive MessageArchive
        {
            get
            {
                // Created on first read; every Conversation shares this one instance.
                if ( _messageArchive == null )
                {
                    _messageArchive = new MessageArchive();
                }

                return _messageArchive;
            }
        }
        #endregion public properties

        #region messaging channels
        /// <summary>
        /// Used for sending instant messages.
        /// </summary>
        private YahooIMChannel _imChannel;
        /// <summary>
        /// Used for sending voice/webcam/file transfers.
        /// </summary>
        private YahooMediaChannel _mediaChannel;
        private YahooMediaSession _mediaSession;
        /// <summary>
        /// Maintains the current state of the media session.
        /// </summary>
        private InviteSessionState _currentMediaSessionState;
        /// <summary>
        /// Used for sending files.
        /// </summary>
        private YahooFileTransferChannel _fileTransferChannel;

        /// <summary>
        /// The IM channel between the current user and the other party.
        /// </summary>
        public YahooIMChannel IMChannel
        {
            get
            {
                return _imChannel;
            }
            protected set
            {
                // CompareUsingEquals treats two channels that compare Equal as the same one, so
                // re-assigning an equal channel neither closes it nor raises "IMChannel".
                if ( !CompareUsingEquals( _imChannel, value ) )
                {
                    if ( _imChannel != null )
                    {
                        // Replacing or clearing the channel closes the old one and unhooks it
                        // before the new one is hooked. The FT and media setters follow the same
                        // pattern.
                        _imChannel.close();
                        _imChannel.MessageReceived -= new EventHandler<MessageReceivedArgs>( IMChannel_MessageReceived );
                        _imChannel.MessageSent -= new EventHandler<MessageReceivedArgs>( IMChannel_MessageSent );
                    }
                    _imChannel = value;
                    if ( _imChannel != null )
                    {
                        _imChannel.MessageReceived += new EventHandler<MessageReceivedArgs>( IMChannel_MessageReceived );
                        _imChannel.MessageSent += new EventHandler<MessageReceivedArgs>( IMChannel_MessageSent );
                    }
                    RaisePropertyChanged( "IMChannel" );
                }
            }
        }

        void IMChannel_MessageReceived( object sender, MessageReceivedArgs e )
        {
            ReceiveIMessage( e.message );
        }

        /// <summary>
        /// The channel reports our own outgoing IMs here. Text is recorded with the current user as
        /// sender, so ReceiveMessage treats it as sent: it drops the other party's typing indicator
        /// and raises AnyMessageSent.
        /// </summary>
        void IMChannel_MessageSent( object sender, MessageReceivedArgs e )
        {
            if ( e.message is IIMMessage )
            {
                if ( BuzzMessage.IsBuzz( e.message ) )
                {
                    ReceiveMessage( new BuzzMessage() );
                }
                else
                {
                    TextMessage textMessage = new TextMessage( e.message as IIMMessage,
                        SessionManager.Current.CurrentUser,
                        OtherParty );
                    ReceiveMessage( textMessage );
                }
            }
        }

        /// <summary>
        /// The media channel between the current user and the
        /// other party.
        /// </summary>
        public YahooMediaChannel MediaChannel
        {
            get
            {
                return _mediaChannel;
            }
            protected set
            {
                if ( !CompareUsingEquals( _mediaChannel, value ) )
                {
                    if ( _mediaChannel != null )
                    {
                        _mediaChannel.close();
                        _mediaChannel.MessageReceived -= new EventHandler<MessageReceivedArgs>( MediaChannel_MessageReceived );
                        _mediaChannel.MessageSent -= new EventHandler<MessageReceivedArgs>( MediaChannel_MessageSent );
                    }
                    _mediaChannel = value;
                    if ( _mediaChannel != null )
                    {
                        _mediaChannel.MessageReceived += new EventHandler<MessageReceivedArgs>( MediaChannel_MessageReceived );
                        _mediaChannel.MessageSent += new EventHandler<MessageReceivedArgs>( MediaChannel_MessageSent );
                    }
                    RaisePropertyChanged( "MediaChannel" );
                }
            }
        }

        void MediaChannel_MessageReceived( object sender, MessageReceivedArgs e )
        {
            if (e.message is IInviteMessage)
            {
                IInviteMessage message = e.message as IInviteMessage;
                // A received invite makes its session current, and the setter cancels the session
                // it replaces.
                CurrentMediaSession = message.session as YahooMediaSession;
            }
            ReceiveIMessage( e.message );
        }

        void MediaChannel_MessageSent( object sender, MessageReceivedArgs e )
        {
            IMediaMessage message = e.message as IMediaMessage;
            if ( message != null )
            {
                // Every sent media message makes its session current, not only invites; only
                // invites get an entry in Messages.
                CurrentMediaSession = message.session as YahooMediaSession;

                if ( message.inviteMessageType == InviteMessageType.Invite )
                {
                    MediaInviteMessage mediaMessage = new MediaInviteMessage();
                    mediaMessage.TimeStamp = message.timestamp;
                    mediaMessage.Recipient = OtherParty;
                    mediaMessage.Sender = SessionManager.Current.CurrentUser;
                    mediaMessage.OriginalPELRAREXMessage = message;
                    ReceiveMessage( mediaMessage );
                }
            }
        }

        /// <summary>
        /// Null-safe equality. Both null counts as equal, exactly one null counts as unequal, and
        /// otherwise the first object's Equals decides.
        /// </summary>
        private bool CompareUsingEquals( object o, object o2 )
        {
            if ( o == null && o2 == null )
            {
                return true;
            }

            if ( o == null || o2 == null )
            {
                return false;
            }

            return o.Equals( o2 );
        }

        public YahooMediaSession CurrentMediaSession
        {
            get
            {
                return _mediaSession;
            }
            set
            {
                if ( !CompareUsingEquals(_mediaSession, value ))
                {
                    if ( _mediaSession != null )
                    {
                        YCPError error = new YCPError();
                        // Replacing the session cancels the old one on its own channel, and this
                        // also happens when the new value is null.
                        _mediaSession.channel.cancelSession( _mediaSession, ref error );
                        _mediaSession.PropertyChanged -=
                            new PropertyChangedEventHandler( CurrentMediaSession_PropertyChanged );
                    }
                    _mediaSession = value;
                    if ( _mediaSession != null )
                    {
                        _mediaSession.PropertyChanged += 
                            new PropertyChangedEventHandler( CurrentMediaSession_PropertyChanged );
                    }
                    RaisePropertyChanged( "CurrentMediaSession" );
                }
            }
        }

        public void CurrentMediaSession_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( e.PropertyName.Length > 0 )
            {
                // Any property name beginning with currentSpeakerVolume updates
                // CurrentSpeakerVolume. The other names must match exactly, and unmatched names
                // are ignored.
                if ( e.PropertyName.StartsWith( "currentSpeakerVolume" ) )
                {
                    CurrentSpeakerVolume = CurrentMediaSession.currentSpeakerVolume;
                }
                else if ( e.PropertyName == "currentMicrophoneVolume" )
                {
                    CurrentMicrophoneVolume = CurrentMediaSession.currentMicrophoneVolume;
                }
                else if ( e.PropertyName == "inviteSessionState" )
                {
                    // The state is published before the session is dropped, so listeners see
                    // Terminated. Setting the session to null then cancels it and unhooks this
                    // handler.
                    CurrentMediaSessionState = CurrentMediaSession.inviteSessionState;
                    if ( CurrentMediaSession.inviteSessionState == InviteSessionState.Terminated )
                    {
                        CurrentMediaSession = null;
                    }
                }
                else if ( e.PropertyName == "speakerVolume" )
                {
                    // The session holds ten times the volume set here.
                    SpeakerVolume = CurrentMediaSession.speakerVolume / 10;
                }
            }
        }

        /// <summary>
        /// Stores the speaker volume that we want to set, but may not have been
        /// able to set because there is no session yet.
        /// </summary>
        private double _speakerVolume = 50;
        public double SpeakerVolume
        {
            get
            {
                // While a session exists, every read overwrites the stored value with the
                // session's speakerVolume (a tenth of it), so the last value read from a session
                // is what remains after it ends.
                if ( CurrentMediaSession != null )
                {
                    _speakerVolume = CurrentMediaSession.speakerVolume / 10;
                }
                return _speakerVolume;
            }
            // The change test below compares the stored double with the new value truncated to
            // uint. With 50 stored, setting 50.4 is ignored; with 50.4 stored, setting 50.4 again
            // still passes the test.
            set
            {
                // Set the value, whether we have a session or not. 
                // This persists the last value.
                if (_speakerVolume != (uint)value)
                {
                    _speakerVolume = value;
                    RaisePropertyChanged( "SpeakerVolume" );
                    if ( CurrentMediaSession != null )
                    {
                        // The cast binds before the multiplication, so the fraction is dropped
                        // first and the session gets ten times the whole part: 42.9 becomes 42 ×
                        // 10 = 420, and the default 50 becomes 500.
                        CurrentMediaSession.speakerVolume = (uint)value * 10;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the current speaker volume reported by the media session.
        /// </summary>
        private uint _currentSpeakerVolume = 9;
        public uint CurrentSpeakerVolume
        {
            get
            {
                return _currentSpeakerVolume;
            }
            set
            {
                if ( _currentSpeakerVolume != value )
                {
                    _currentSpeakerVolume = value;
                    RaisePropertyChanged( "CurrentSpeakerVolume" );
                }
            }
        }

        /// <summary>
        /// Stores the current microphone volume reported by the media session.
        /// </summary>
        private uint _currentMicrophoneVolume = 9;
        public uint CurrentMicrophoneVolume
        {
            get
            {
                return _currentMicrophoneVolume;
            }
            set
            {
                if ( _currentMicrophoneVolume != value )
                {
                    _currentMicrophoneVolume = value;
                    RaisePropertyChanged( "CurrentMicrophoneVolume" );
                }
            }
        }

        public InviteSessionState CurrentMediaSessionState
        {
            get
            {
                return _currentMediaSessionState;
            }
            set
            {
                if ( _currentMediaSessionState != value )
                {
                    _currentMediaSessionState = value;
                    RaisePropertyChanged( "CurrentMediaSessionState" );
                }
            }
        }

        /// <summary>
        /// The FT channel between the current user and the other party.
        /// </summary>
        public YahooFileTransferChannel FileTransferChannel
        {
            get
            {
                return _fileTransferChannel;
            }
            protected set
            {
                if ( !CompareUsingEquals( _fileTransferChannel, value ) )
                {
                    if ( _fileTransferChannel != null )
                    {
                        _fileTransferChannel.close();
                        _fileTransferChannel.MessageReceived -= new EventHandler<MessageReceivedArgs>( FileTransfer_MessageReceived );
                        _fileTransferChannel.MessageSent -= new EventHandler<MessageReceivedArgs>( FileTransfer_MessageSent );
                    }
                    _fileTransferChannel = value;
                    if ( _fileTransferChannel != null )
                    {
                        _fileTransferChannel.MessageReceived += new EventHandler<MessageReceivedArgs>( FileTransfer_MessageReceived );
                        _fileTransferChannel.MessageSent += new EventHandler<MessageReceivedArgs>( FileTransfer_MessageSent );
                    }
                    RaisePropertyChanged( "FileTransferChannel" );
                }
            }
        }

        void FileTransfer_MessageReceived( object sender, MessageReceivedArgs e )
        {
            ReceiveIMessage( e.message );
        }

        void FileTransfer_MessageSent( object sender, MessageReceivedArgs e )
        {
            // Only invites we sent are recorded, with the current user as sender, so
            // ReceiveMessage reports them through AnyMessageSent.
            BralaNex.IFileTransferMessage message = e.message as BralaNex.IFileTransferMessage;
            if ( message != null && message.inviteMessageType == InviteMessageType.Invite )
            {
                FileTransferMessage ftMessage = new FileTransferMessage();
                ftMessage.TimeStamp = message.timestamp;
                ftMessage.Recipient = OtherParty;
                ftMessage.Sender = SessionManager.Current.CurrentUser;
                ftMessage.OriginalPELRAREXMessage = message;
                ReceiveMessage( ftMessage );
            }
        }
        #endregion messaging channels

        #region connection status
        private DiabloUser _otherParty;
        /// <summary>
        /// Contains the other party in the conversation.
        /// </summary>
        public DiabloUser OtherParty
        {
            get
            {
                return _otherParty;
            }
            set
            {
                // Moves the PropertyChanged subscription from the old user to the new one, so only
                // the current other party drives OtherPartyPropertyChanged.
                if ( _otherParty != value )
                {
                    if ( _otherParty != null )
                    {
                        _otherParty.PropertyChanged -= new PropertyChangedEventHandler( OtherParty_PropertyChanged );
                    }
                    _otherParty = value;
                    if ( _otherParty != null )
                    {
                        _otherParty.PropertyChanged += new PropertyChangedEventHandler( OtherParty_PropertyChanged );
                    }
                    RaisePropertyChanged( "OtherParty" );
                }
            }
        }

        public void OtherParty_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( e.PropertyName.Length > 0 )
            {
                // Any name starting with IsOnline is forwarded as plain "IsOnline". IsMobile is
                // the only other name forwarded; all other changes are dropped.
                if ( e.PropertyName.StartsWith( "IsOnline" ) )
                {
                    OnOtherPartyPropertyChanged( "IsOnline" );
                }
                else if ( e.PropertyName == "IsMobile" )
                {
                    OnOtherPartyPropertyChanged( "IsMobile" );
                }
            }
        }

        public event EventHandler<PropertyChangedEventArgs> OtherPartyPropertyChanged;
        private void OnOtherPartyPropertyChanged( string prop )
        {
            if ( OtherPartyPropertyChanged != null )
            {
                OtherPartyPropertyChanged( this, new PropertyChangedEventArgs( prop ) );
            }
        }

        /// <summary>
        /// Returns the DiabloUser that was on the YahooIMChannel.
        /// </summary>
        public static DiabloUser GetOtherPartyFromChannel( IChannel channel )
        {
            // Returns the first participant that is a YahooUser or PhoneUser, looked up through
            // FindBuddy. Other participant types are skipped. A null channel, or no match, gives
            // null.
            if ( channel != null )
            {
                UserCollection collection = channel.getParticipants();
                for ( int i = 0; i < ( int )collection.count(); i++ )
                {
                    if ( collection[i] is YahooUser )
                    {
                        return SessionManager.Current.FindBuddy( collection[i] as YahooUser, true );
                    }
                    else if ( collection[i] is PhoneUser )
                    {
                        return SessionManager.Current.FindBuddy( collection[i] as PhoneUser, true );
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Indicates whether the conversation was initiated by us or
        /// by the other party.
        /// </summary>
        private bool _bInitiatedByOtherParty = false;
        public bool InitiatedByOtherParty
        {
            get
            {
                return _bInitiatedByOtherParty;
            }
            set
            {
                if ( _bInitiatedByOtherParty != value )
                {
                    _bInitiatedByOtherParty = value;
                    RaisePropertyChanged( "InitiatedByOtherParty" );
                }
            }
        }

        private IsTypingMessage _otherPartyIsTypingMessage;

        protected IsTypingMessage OtherPartyIsTypingMessage
        {
            get
            {
                return _otherPartyIsTypingMessage;
            }
            set
            {
                if ( value != _otherPartyIsTypingMessage )
                {
                    _otherPartyIsTypingMessage = value;
                    RaisePropertyChanged( "OtherPartyIsTypingMessage" );
                }
            }
        }
        #endregion connection status

        #region pending messages
        /// <summary>
        /// Contains the value of the pending message. The model
        /// uses this to communicate that a new message needs to
        /// be displayed, etc.
        /// </summary>
        private string _pendingMessage = "";
        public string PendingMessage
        {
            get
            {
                return _pendingMessage;
            }
            set
            {
                if ( _pendingMessage != value )
                {
                    _pendingMessage = value;
                    RaisePropertyChanged( "PendingMessage" );
                }
            }
        }
        #endregion pending messages

        #region messages
        /// <summary>
        /// Contains all past messages sent between the two
        /// participants of the conversation. They may be of any type
        /// that inherits from Message.
        /// </summary>
        private MessageCollection _messages;

        /// <summary>
        /// A message that is used to indicate that we are at the end
        /// of the offline message section (all messages sent while 
        /// the other party is logged off). Only used if 
        /// ContainsOfflineMessages is true.
        /// </summary>
        OfflineMessagesEndNotification OfflineMessagesEndNotificationMessage =
                    new OfflineMessagesEndNotification();

        /// <summary>
        /// True if we contain an offline message, false otherwise.
        /// This is set to true after we have received at least one offline
        /// message from the channel. This never gets set to false. The idea
        /// is that once you have offline messages, you will never go back to 
        /// having no offline messages.
        /// </summary>
        private bool _bContainsOfflineMessages = false;

        /// <summary>
        /// Contains all past messages sent between the two
        /// participants of the conversation. They may be of any type
        /// that inherits from Message.
        /// 
        /// The messages may not all be valid (previously sent) chat 
        /// messages. The first message may indicate that the messages
        /// after it occurred while the other party was not online.
        /// </summary>
        public MessageCollection Messages
        {
            get
            {
                // Created on first read, so Messages never returns null.
                if ( _messages == null )
                {
                    _messages = new MessageCollection();
                }
                return _messages;
            }
        }

        /// <summary>
        /// True if we contain an offline message, false otherwise.
        /// This is set to true after we have received at least one offline
        /// message from the channel. This never gets set to false. The idea
        /// is that once you have offline messages, you will never go back to 
        /// having no offline messages.
        /// </summary>
        public bool ContainsOfflineMessages
        {
            get
            {
                return _bContainsOfflineMessages;
            }
            set
            {
                _bContainsOfflineMessages = value;
            }
        }
        #endregion messages

        #region photo sharing

        private PhotoSharingMessage _photoShare = null;
        /// <summary>
        /// Contains photos shared between the current user and the other party.
        /// </summary>
        public PhotoSharingMessage PhotoShare
        {
            get
            {
                // The getter never returns null. The first read creates an Invalid-state share
                // through the setter, which hooks its PropertyChanged and raises "PhotoShare" from
                // inside this getter.
                if (_photoShare == null)
                {
                    PhotoSharingMessage message = new PhotoSharingMessage();
                    message.State = PhotoSharingMessageState.Invalid;
                    PhotoShare = message;
                }

                return _photoShare;
            }
            protected set
            {
                if (_photoShare != value)
                {
                    if (_photoShare != null)
                    {
                        _photoShare.PropertyChanged -= new PropertyChangedEventHandler(OnPhotoSharePropertyChanged);
                    }
                    _photoShare = value;
                    if (_photoShare != null)
                    {
                        _photoShare.PropertyChanged += new PropertyChangedEventHandler(OnPhotoSharePropertyChanged);
                    }
                    RaisePropertyChanged("PhotoShare");
                }
            }
        }

        private void OnPhotoSharePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both a State change and a Photos change are passed on as "Photos"; other names are
            // ignored.
            switch (e.PropertyName)
            {
                case "State":
                case "Photos":
                    RaisePropertyChanged("Photos");
                    break;
            }
        }

        /// <summary>
        /// True if we are currently engaged in a photo sharing session.
        /// </summary>
        public bool IsPhotoSharingEnabled
        {
            get
            {
                return PhotoShare != null && PhotoShare.IsAccepted;
            }
        }

        /// <summary>
        /// The photos the other party wants to share.
        /// </summary>
        public PhotoSharingMessageDataCollection Photos
        {
            get
            {
                return PhotoShare.Photos;
            }
        }

        /// <summary>
        /// Adds photos to the final list of photos to send to the 
        /// remote party (makes "pending" photos "final").
        /// </summary>
        public void CommitPendingPhotos()
        {
            if ( Photos != null )
            {
                List<PhotoSharingMessage> messages = new List<PhotoSharingMessage>();
                foreach ( PhotoSharingMessageData photo in Photos )
                {
                    // A new message is built for each photo, so each pending photo goes out in its
                    // own message: 5 photos with 3 pending give 3 messages. Photos that are not
                    // pending give none.
                    PhotoSharingMessage message = new PhotoSharingMessage();
                    message.State = PhotoSharingMessageState.None;
                    if ( photo.IsPending )
                    {
                        photo.IsPending = false;
                        message.Photos.Add( photo );
                    }
                    if ( message.Photos.Count > 0 )
                    {
                        messages.Add( message );
                    }
                }

                // Messages are handed to SendMessage only after the loop ends, so nothing done
                // while sending runs during the enumeration of Photos.
                foreach ( PhotoSharingMessage message in messages )
                {
                    SendMessage( message );
                }
            }
        }

        /// <summary>
        /// Removes all "pending" photos from the final list of
        /// photos to send to the other party.
        /// </summary>
        public void ClearPendingPhotos()
        {
            if ( Photos != null )
            {
                List<PhotoSharingMessageData> pendingPhotos = new List<PhotoSharingMessageData>();
                foreach ( PhotoSharingMessageData photo in Photos )
                {
                    if ( photo.IsPending )
                    {
                        pendingPhotos.Add( photo );
                    }
                }
                // Removal is a second pass because removing items inside the first foreach would
                // change the collection under its enumerator.
                foreach ( PhotoSharingMessageData photo in pendingPhotos )
                {
                    Photos.Remove( photo );
                }
            }
        }

        /// <summary>
        /// Called when we decide to accept photos from the other party.
        /// </summary>
        public void AcceptPhotoSharing()
        {
            if ( PhotoShare != null )
            {
                // The local share takes the new state first; the outgoing message carries only
                // that state and no photos. Decline, Cancel and End follow the same pattern.
                PhotoShare.State = PhotoSharingMessageState.Accepted;
                PhotoSharingMessage acceptMessage = new PhotoSharingMessage();
                acceptMessage.State = PhotoSharingMessageState.Accepted;
                SendMessage( acceptMessage );
            }
        }

        /// <summary>
        /// Called when we decide not to accept photos from the other party.
        /// </summary>
        public void DeclinePhotoSharing()
        {
            if ( PhotoShare != null )
            {
                PhotoShare.State = PhotoSharingMessageState.Declined;
                PhotoSharingMessage declineMessage = new PhotoSharingMessage();
                declineMessage.State = PhotoSharingMessageState.Declined;
                SendMessage( declineMessage );
            }
        }

        /// <summary>
        /// Called when we want to stop the photo sharing session we invited
        /// the other party to, or that they invited us to.
        /// </summary>
        public void CancelPhotoSharing()
        {
            if ( PhotoShare != null )
            {
                PhotoShare.State = PhotoSharingMessageState.Canceled;
                PhotoSharingMessage cancelMessage = new PhotoSharingMessage();
                cancelMessage.State = PhotoSharingMessageState.Canceled;
                SendMessage( cancelMessage );
            }
        }

        /// <summary>
        /// Called when we wish to stop having the other party view our
        /// photos.
        /// </summary>
        public void EndPhotoSharing()
        {
            if ( PhotoShare != null )
            {
                PhotoShare.State = PhotoSharingMessageState.Ended;
                PhotoSharingMessage endMessage = new PhotoSharingMessage();
                endMessage.State = PhotoSharingMessageState.Ended;
                SendMessage( endMessage );
            }
        }

        /// <summary>
        /// A share restarts (state Invited, photos cleared, entry moved to the end of Messages) in
        /// three cases: the share is still Invalid, the message is an invitation, or the message
        /// carries None while the share is neither Accepted nor Invited. Any other incoming state
        /// is copied to the share.
        /// </summary>
        private void HandlePhotoSharingMessage( PhotoSharingMessage psm, bool isSource)
        {
            if ( psm == null )
            {
                return;
            }

            bool isNewState = true;
            if ( PhotoShare.State != PhotoSharingMessageState.Invalid &&
                 psm.State != PhotoSharingMessageState.Invited )
            {
                if ( psm.State == PhotoSharingMessageState.None )
                {
                    // We have been accepted or invited. No other
                    // states count as new states in this case.
                    if ( PhotoShare.State == PhotoSharingMessageState.Accepted ||
                         PhotoShare.State == PhotoSharingMessageState.Invited )
                    {
                        isNewState = false;
                    }
                }
                else
                {
                    PhotoShare.State = psm.State;
                    isNewState = false;
                }
            }

            if ( isNewState )
            {
                PhotoShare.State = PhotoSharingMessageState.Invited;
                PhotoShare.IsSource = isSource;
                PhotoShare.Photos.Clear();
                // Moving rather than adding keeps a single PhotoShare entry in the list: at index
                // 2 of 6 it goes to index 5.
                int index = Messages.IndexOf( PhotoShare );
                if ( index >= 0 )
                {
                    // Move the photo share message to the end
                    Messages.Move( index, Messages.Count - 1 );
                }
                else
                {
                    Messages.Add(PhotoShare);
                }
                // Fire the event again because the photos are empty and conversation control needs to update
                RaisePropertyChanged("Photos");
            }
            // Photos are added only when the share ends up Accepted or Invited. A Declined or
            // Ended message changes the state but adds none of its photos.
            if ( PhotoShare.State == PhotoSharingMessageState.Accepted ||
                 PhotoShare.State == PhotoSharingMessageState.Invited )
            {
                PhotoShare.AddPhotos( psm.Photos );
            }
        }
        #endregion photo sharing

        #region message activity
        /// <summary>
        /// Indicates that we received a message from the other party over
        /// a channel.
        /// </summary>
        public void ReceiveMessage( Message message )
        {
            // With a null message or no other party, nothing is recorded and no event fires.
            if ( OtherParty == null || message == null )
            {
                return;
            }

            if ( message is PhotoSharingMessage )
            {
                // Photo-sharing messages never enter the list themselves; they update the single
                // PhotoShare entry.
                HandlePhotoSharingMessage( message as PhotoSharingMessage, false );
            }
            else if ( message.IsAllowedInMessageList )
            {
                // See description of ContainsOfflineMessages
                if ( message.OriginalPELRAREXMessage is YahooIMOfflineMessage )
                {
                    if ( !ContainsOfflineMessages )
                    {
                        ContainsOfflineMessages = true;
                        // The first offline message adds three entries at the end of the list, in
                        // this order: start marker, the message, end marker.
                        OfflineMessagesStartNotification firstMessageNotification =
                            new OfflineMessagesStartNotification();
                        firstMessageNotification.TimeStamp = message.TimeStamp - TimeSpan.FromSeconds( 1 ); // before all the offline messages
                        Messages.Add( firstMessageNotification );
                        Messages.Add( message );
                        Messages.Add( OfflineMessagesEndNotificationMessage );
                    }
                    else
                    {
                        // Each later offline message goes just before the end marker, so offline
                        // messages stay together, in arrival order, between the two markers. If
                        // the end marker is no longer in Messages, the message is not listed,
                        // though one of the events below still fires.
                        int index = Messages.IndexOf( OfflineMessagesEndNotificationMessage );
                        if ( index != -1 )
                        {
                            Messages.Insert( index, message );
                        }
                    }
                }
                else
                {
                    Messages.Add( message );
                    // When this TimeStamp change is reported,
                    // OtherPartyIsTypingMessage_PropertyChanged moves the indicator, if it is
                    // listed, behind the message just added.
                    OtherPartyIsTypingMessage.TimeStamp = DateTime.Now;
                }
            }

            // This is a message from the other party. Check to see if we have
            // any subscribers and then indicate any notification.
            if ( message.Sender == OtherParty )
            {
                // Messages are classed by Sender alone. Every message that passed the null check
                // raises exactly one of the two events, whether it was listed or not.
                if ( AnyMessageReceivedEv != null )
                {
                    AnyMessageReceivedEv( this, new AnyMessageEventArgs( this, message ) );
                }
            }
            else
            {
                // Remove the other party's typing indicator when we
                // send a message.
                Messages.Remove( OtherPartyIsTypingMessage );
                // This is a message from us. Check to see if we have any 
                // subscribers and then indicate any notification.
                if ( AnyMessageSentEv != null )
                {
                    AnyMessageSentEv( this, new AnyMessageEventArgs( this, message ) );
                }
            }
        }

        private YahooTypingMessage _pelrarexYahooTypingMessage;

        /// <summary>
        /// Holds the last typing message from the channel so that its later isTyping changes can
        /// drive the indicator. Replacing or clearing it moves the PropertyChanged hook.
        /// </summary>
        private YahooTypingMessage PELRAREXYahooTypingMessage
        {
            get
            {
                return _pelrarexYahooTypingMessage;
            }
            set
            {
                if ( _pelrarexYahooTypingMessage != value )
                {
                    if ( _pelrarexYahooTypingMessage != null )
                    {
                        _pelrarexYahooTypingMessage.PropertyChanged -=
                            new PropertyChangedEventHandler( YahooTypingMessage_PropertyChanged );
                    }
                    _pelrarexYahooTypingMessage = value;
                    if ( _pelrarexYahooTypingMessage != null )
                    {
                        _pelrarexYahooTypingMessage.PropertyChanged +=
                            new PropertyChangedEventHandler( YahooTypingMessage_PropertyChanged );
                    }
                }
            }
        }

        /// <summary>
        /// Indicates that we received a raw BralaNex message from some channel.
        /// </summary>
        public void ReceiveIMessage( IMessage msg )
        {
            if ( msg is IIMMessage )
            {
                // special case for yahoo messenger system messages
                if ( msg is BralaNex.YahooIMSystemMessage )
                {
                    // System messages leave the typing indicator as it is; only text and buzz
                    // clear it below.
                    YahooSystemMessage message = new YahooSystemMessage();
                    message.OriginalPELRAREXMessage = msg;
                    message.TimeStamp = DateTime.Now;
                    message.Sender = OtherParty;
                    ReceiveMessage( message );
                }
                else
                {
                    // other text message
                    if ( BuzzMessage.IsBuzz( msg ) )
                    {
                        BuzzMessage message = new BuzzMessage();
                        message.TimeStamp = DateTime.Now;
                        message.Sender = OtherParty;
                        message.OriginalPELRAREXMessage = msg;
                        ReceiveMessage( message );
                    }
                    else
                    {
                        TextMessage message = new TextMessage( msg as IIMMessage,
                                                           OtherParty,
                                                           SessionManager.Current.CurrentUser );
                        // special case for offline messages
                        if ( msg is BralaNex.YahooIMOfflineMessage )
                        {
                            // With a server timestamp T the message lands at T − 15 s; if it is
                            // the first offline message, ReceiveMessage puts the start marker one
                            // second earlier still, at T − 16 s.
                            message.TimeStamp = msg.timestamp - TimeSpan.FromSeconds( 15 ); // 15 seconds earlier b/c it is set to when they came
                            // online not when the offline message was sent. This allows us to not worry
                            // about the maximum time that a message can be delayed by the server.
                        }
                        else
                        {
                            message.TimeStamp = DateTime.Now;
                        }
                        message.OriginalPELRAREXMessage = msg;
                        ReceiveMessage( message );
                    }
                    // The indicator is removed before its TimeStamp is reset, so the TimeStamp
                    // handler finds it absent and does not put it back at the end of the list.
                    Messages.Remove( OtherPartyIsTypingMessage );
                    OtherPartyIsTypingMessage.IsVisible = false;
                    OtherPartyIsTypingMessage.TimeStamp = DateTime.Now;
                }
            }
            else if ( msg is BralaNex.YahooTypingMessage )
            {
                // Refreshing the TimeStamp moves an already-listed indicator to the end. If it is
                // not listed, it is added once, below.
                PELRAREXYahooTypingMessage = msg as BralaNex.YahooTypingMessage;
                OtherPartyIsTypingMessage.TimeStamp = DateTime.Now;
                OtherPartyIsTypingMessage.IsHistorical = false; // if we receive a typing
                // message, this message is no longer historical.
                if ( !Messages.Contains( OtherPartyIsTypingMessage ) )
                {
                    Messages.Add( OtherPartyIsTypingMessage );
                }
                OtherPartyIsTypingMessage.IsVisible = true;
            }
            else if ( msg is BralaNex.IFileTransferMessage )
            {
                BralaNex.IFileTransferMessage ftMessage = msg as BralaNex.IFileTransferMessage;
                // Only invitations are recorded; other FT and media messages that arrive here are
                // ignored. The media branch below follows the same rule.
                if ( ftMessage != null && ftMessage.inviteMessageType == InviteMessageType.Invite )
                {
                    FileTransferMessage message = new FileTransferMessage();
                    message.TimeStamp = DateTime.Now;
                    message.Sender = OtherParty;
                    message.Recipient = SessionManager.Current.CurrentUser;
                    message.OriginalPELRAREXMessage = ftMessage;
                    ReceiveMessage( message );
                }
            }
            else if ( msg is BralaNex.IMediaMessage )
            {
                BralaNex.IMediaMessage mediaMessage = msg as BralaNex.IMediaMessage;
                if ( mediaMessage != null && mediaMessage.inviteMessageType == InviteMessageType.Invite )
                {
                    MediaInviteMessage message = new MediaInviteMessage();
                    message.TimeStamp = DateTime.Now;
                    message.Sender = OtherParty;
                    message.Recipient = SessionManager.Current.CurrentUser;
                    message.OriginalPELRAREXMessage = mediaMessage;
                    ReceiveMessage( message );
                }
            }
        }

        void YahooTypingMessage_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            BralaNex.YahooTypingMessage msg = sender as BralaNex.YahooTypingMessage;
            // Visibility follows isTyping on any property change. When isTyping turns false the
            // indicator stays in the list, hidden.
            OtherPartyIsTypingMessage.IsVisible = msg.isTyping;
            OtherPartyIsTypingMessage.IsHistorical = false;

            if ( ( OtherPartyIsTypingMessage.IsVisible ) && ( !Messages.Contains( OtherPartyIsTypingMessage ) ) )
            {
                Messages.Add( OtherPartyIsTypingMessage );
            }

            // The "hack" below makes sure the message "timer" is set to
            // Now each time a new typing notification is received, since
            // PropertyChanged is not always raised for it.

            // Update other party timestamp
            // Re-ordering messages if a new message arrives
            if ( e.PropertyName == "isTyping" )
            {
                if ( msg.isTyping )
                {
                    OtherPartyIsTypingMessage.IsVisible = true;
                    OtherPartyIsTypingMessage.TimeStamp = DateTime.Now;
                }
            }
        }
        #endregion message activity

        #region sending messages
        /// <summary>
        /// Sends the pending message.
        /// </summary>
        public int SendMessage()
        {
            int nLength = 0;

            // With nothing pending this returns 0 and does not touch the channel. Otherwise the
            // pending text is cleared whatever SendMessage(string) returns, negative codes
            // included.
            if ( PendingMessage.Length > 0 )
            {
                nLength = SendMessage( PendingMessage );
                PendingMessage = "";
            }

            return nLength;
        }

        /// <summary>
        /// Counts UTF-8 bytes, not characters, against a 930-byte ceiling: 465 two-byte characters
        /// such as é make 930 and pass, while 311 three-byte CJK characters make 933 and give -1.
        /// Null text throws ArgumentNullException from GetByteCount.
        /// </summary>
        public static int CheckIMLength( string text )
        {
            int length = new UTF8Encoding().GetByteCount( text );

            if ( length > 930 )
            {
                return -1;
            }
            return length;
        }

        /// <summary>
        /// Sends the text specified in the text argument.
        /// </summary>
        public int SendMessage( string text )
        {
            // Returns -1 for empty text or no IM channel, -2 for text over the limit and -3 when
            // sendIM reports an error. Otherwise it returns the UTF-8 byte count from
            // CheckIMLength. The length is checked before anything is sent.
            if ( String.IsNullOrEmpty( text ) || IMChannel == null )
            {
                return -1;
            }

            BralaNex.YCPError error = new BralaNex.YCPError();

            int nLength = CheckIMLength( text );
            if ( nLength < 0 )
            {
                return -2;
            }

            IMChannel.sendIM( text, ref error );
            if ( !error.Succeeded() )
            {
                return -3;
            }

            return nLength;
        }

        /// <summary>
        /// Sends the message specified in the msg argument.
        /// </summary>
        public bool SendMessage( Message msg )
        {
            if ( OtherParty == null || msg == null )
            {
                return false;
            }

            if ( msg is TextMessage || msg is BuzzMessage )
            {
                return SendMessage( msg.ToString() ) >= 0;
            }

            return false;
        }

        /// <summary>
        /// Clear the Is Typing message when the timer has been stopped, normally after a
        /// message has been sent by the User - or after 5 seconds of no typing
        /// </summary>
        private void UserIsTypingTimer_Tick( object sender, EventArgs e )
        {
            ClearIsTypingMessage();
        }

        /// <summary>
        /// Sends an "is typing message", but not the pending message to the 
        /// other person in the conversation.
        /// </summary>
        public void SendIsTypingMessage()
        {
            // only send the typing notification if the typing timer is off.
            // This keeps us from sending a bunch of typing notifications
            // when the user types a lot. Then when they have not typed any
            // thing for a while (5 seconds), clear the typing notification.
            if ( !_userIsTypingTimer.IsEnabled )
            {
                // OtherParty must be set, because its BaseUser is read below.
                BralaNex.YCPError error = new BralaNex.YCPError();
                // Is typing messages only work for Yahoo users. If the user is not a yahoo user, skip this step.
                if ( ( OtherParty.BaseUser ) is YahooUser && IMChannel != null )
                {
                    IMChannel.sendTypingNotification( true, ref error );
                }
            }

            // Starts the timer, stopping any
            // other timers
            _userIsTypingTimer.Start();
        }

        public void ClearIsTypingMessage()
        {
            // Stopping first means the next SendIsTypingMessage sends a fresh "typing" notice.
            _userIsTypingTimer.Stop();

            BralaNex.YCPError error = new BralaNex.YCPError();
            // "Not typing" goes only to Yahoo users with an IM channel, matching
            // SendIsTypingMessage. OtherParty must be non-null.
            if ( IMChannel != null && OtherParty.BaseUser is YahooUser )
            {
                IMChannel.sendTypingNotification( false, ref error );
            }
        }
        #endregion sending messages

        #region IDisposable Members
        private bool __disposed;

        ~Conversation()
        {
            // From the finalizer no managed members are touched, since they may already have been
            // finalized; only the flag is set.
            Dispose( false );
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        protected virtual void Dispose( bool bDisposing )
        {
            // The flag makes a repeated Dispose do nothing.
            if ( !__disposed )
            {
                // The media session is canceled, the three channels are closed through their
                // setters and the typing-message hook is released.
                if ( bDisposing )
                {
                    CurrentMediaSession = null;
                    IMChannel = null;
                    FileTransferChannel = null;
                    MediaChannel = null;
                    PELRAREXYahooTypingMessage = null;
                }
                __disposed = true;
            }
        }
        #endregion
    }
}
