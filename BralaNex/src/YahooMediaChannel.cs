/*
 * Implements a media channel that keeps its participant list and an open/closed state in managed
 * fields and answers every voice request with a not-implemented error. Six events are stored as
 * multicast delegate fields, each paired with an EventConnection; removing the last handler of an
 * event passes that connection to Module1.hge when IsSet() holds. Except for PropertyChanged, each
 * raise_ method first calls a protected virtual On hook and then invokes the stored delegate.
 * close feeds state changes into NotifyPropertyChanged, which checks the notification switch
 * before raising PropertyChanged. Dispose releases the embedded buffer owner and then every
 * connection in a fixed chain.
 */
namespace BralaNex
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The only constructor is internal and the class is not partial, so instances are built only
    /// inside this assembly.
    /// </summary>
    public class YahooMediaChannel : IMediaChannel, IDisposable
    {
        /// <summary>
        /// Backing delegate for PropertyChanged; null means no handler is attached, which both the
        /// remove accessor and raise_PropertyChanged test for.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;
        /// <summary>
        /// Paired with PropertyChanged; in this class it is read only when the last handler is
        /// removed and during Dispose.
        /// </summary>
        private readonly EventConnection m_PropertyChangedConnection;
        /// <summary>
        /// The pairs below follow the same delegate-plus-connection pattern, one pair per event;
        /// MessageSent reuses MessageReceivedArgs as its argument type.
        /// </summary>
        private EventHandler<MessageReceivedArgs> _MessageReceived;
        private readonly EventConnection m_MessageReceivedConnection;
        private EventHandler<MessageSentErrorArgs> _MessageSentError;
        private readonly EventConnection m_MessageSentErrorConnection;
        private EventHandler<MessageReceivedArgs> _MessageSent;
        private readonly EventConnection m_MessageSentConnection;
        private EventHandler<ParticipantChangedArgs> _ParticipantAdded;
        private readonly EventConnection m_ParticipantAddedConnection;
        private EventHandler<ParticipantChangedArgs> _ParticipantRemoved;
        private readonly EventConnection m_ParticipantRemovedConnection;
        /// <summary>
        /// Native-side owner created in the constructor and disposed first in Dispose(bool), before
        /// any connection.
        /// </summary>
        internal readonly NativeBufferOwner m_embeddedp;

        /// <summary>
        /// The add accessor appends with Delegate.Combine, so the same handler added twice runs
        /// twice and needs two removals before the list is empty.
        /// </summary>
        public virtual unsafe event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._PropertyChanged = (PropertyChangedEventHandler) Delegate.Combine(this._PropertyChanged, value);
            }
            remove
            {
                // Delegate.Remove drops the last matching occurrence; removing a handler that was
                // never added leaves the list unchanged, and removing from a null list gives null.
                PropertyChangedEventHandler remaining = (PropertyChangedEventHandler) Delegate.Remove(this._PropertyChanged, value);
                this._PropertyChanged = remaining;
                // Only an empty list goes on to the connection: with two handlers attached, the
                // first removal leaves one and skips this block, and the second removal reaches
                // it.
                if (remaining == null)
                {
                    EventConnection connection = this.m_PropertyChangedConnection;
                    // The IsSet test means Module1.hge only ever receives a connection that
                    // reports itself set; removing again from an already empty list reaches this
                    // test again.
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Same combine and remove pattern as PropertyChanged, over _MessageReceived and
        /// m_MessageReceivedConnection.
        /// </summary>
        public virtual unsafe event EventHandler<MessageReceivedArgs> MessageReceived
        {
            add
            {
                this._MessageReceived = (EventHandler<MessageReceivedArgs>) Delegate.Combine(this._MessageReceived, value);
            }
            remove
            {
                EventHandler<MessageReceivedArgs> remaining = (EventHandler<MessageReceivedArgs>) Delegate.Remove(this._MessageReceived, value);
                this._MessageReceived = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_MessageReceivedConnection;
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, over _MessageSentError and its own connection.
        /// </summary>
        public virtual unsafe event EventHandler<MessageSentErrorArgs> MessageSentError
        {
            add
            {
                this._MessageSentError = (EventHandler<MessageSentErrorArgs>) Delegate.Combine(this._MessageSentError, value);
            }
            remove
            {
                EventHandler<MessageSentErrorArgs> remaining = (EventHandler<MessageSentErrorArgs>) Delegate.Remove(this._MessageSentError, value);
                this._MessageSentError = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_MessageSentErrorConnection;
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern; the handler type takes MessageReceivedArgs, matching raise_MessageSent.
        /// </summary>
        public virtual unsafe event EventHandler<MessageReceivedArgs> MessageSent
        {
            add
            {
                this._MessageSent = (EventHandler<MessageReceivedArgs>) Delegate.Combine(this._MessageSent, value);
            }
            remove
            {
                EventHandler<MessageReceivedArgs> remaining = (EventHandler<MessageReceivedArgs>) Delegate.Remove(this._MessageSent, value);
                this._MessageSent = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_MessageSentConnection;
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, over _ParticipantAdded and its own connection.
        /// </summary>
        public virtual unsafe event EventHandler<ParticipantChangedArgs> ParticipantAdded
        {
            add
            {
                this._ParticipantAdded = (EventHandler<ParticipantChangedArgs>) Delegate.Combine(this._ParticipantAdded, value);
            }
            remove
            {
                EventHandler<ParticipantChangedArgs> remaining = (EventHandler<ParticipantChangedArgs>) Delegate.Remove(this._ParticipantAdded, value);
                this._ParticipantAdded = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_ParticipantAddedConnection;
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, over _ParticipantRemoved and its own connection.
        /// </summary>
        public virtual unsafe event EventHandler<ParticipantChangedArgs> ParticipantRemoved
        {
            add
            {
                this._ParticipantRemoved = (EventHandler<ParticipantChangedArgs>) Delegate.Combine(this._ParticipantRemoved, value);
            }
            remove
            {
                EventHandler<ParticipantChangedArgs> remaining = (EventHandler<ParticipantChangedArgs>) Delegate.Remove(this._ParticipantRemoved, value);
                this._ParticipantRemoved = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_ParticipantRemovedConnection;
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Calls the OnMessageReceived hook before any subscriber, so an override sees the args
        /// first; the hook runs even when no handler is attached.
        /// </summary>
        public virtual void raise_MessageReceived(object o, MessageReceivedArgs args)
        {
            this.OnMessageReceived(args);
            // Copying the field to a local means a handler removed between the null test and the
            // call cannot leave a null delegate to invoke.
            EventHandler<MessageReceivedArgs> messageReceivedEvent = this._MessageReceived;
            if (messageReceivedEvent != null)
            {
                // The sender o is forwarded as given, not replaced with this.
                messageReceivedEvent(o, args);
            }
        }

        /// <summary>
        /// Hook first, then subscribers, using the same local-copy guard as raise_MessageReceived.
        /// </summary>
        public virtual void raise_MessageSent(object o, MessageReceivedArgs args)
        {
            this.OnMessageSent(args);
            EventHandler<MessageReceivedArgs> messageSentEvent = this._MessageSent;
            if (messageSentEvent != null)
            {
                messageSentEvent(o, args);
            }
        }

        /// <summary>
        /// Hook first, then subscribers of MessageSentError.
        /// </summary>
        public virtual void raise_MessageSentError(object o, MessageSentErrorArgs args)
        {
            this.OnMessageSentError(args);
            EventHandler<MessageSentErrorArgs> messageSentErrorEvent = this._MessageSentError;
            if (messageSentErrorEvent != null)
            {
                messageSentErrorEvent(o, args);
            }
        }

        /// <summary>
        /// Hook first, then subscribers of ParticipantAdded; it does not add anything to
        /// m_participants itself.
        /// </summary>
        public virtual void raise_ParticipantAdded(object o, ParticipantChangedArgs args)
        {
            this.OnParticipantAdded(args);
            EventHandler<ParticipantChangedArgs> participantAddedEvent = this._ParticipantAdded;
            if (participantAddedEvent != null)
            {
                participantAddedEvent(o, args);
            }
        }

        /// <summary>
        /// Hook first, then subscribers of ParticipantRemoved; m_participants is left as it is.
        /// </summary>
        public virtual void raise_ParticipantRemoved(object o, ParticipantChangedArgs args)
        {
            this.OnParticipantRemoved(args);
            EventHandler<ParticipantChangedArgs> participantRemovedEvent = this._ParticipantRemoved;
            if (participantRemovedEvent != null)
            {
                participantRemovedEvent(o, args);
            }
        }

        /// <summary>
        /// Has no On hook and ignores the notification switch; NotifyPropertyChanged does that
        /// check before it calls here.
        /// </summary>
        public virtual void raise_PropertyChanged(object o, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler propertyChangedEvent = this._PropertyChanged;
            if (propertyChangedEvent != null)
            {
                propertyChangedEvent(o, e);
            }
        }

        /// <summary>
        /// Only the disposing path does work: the buffer owner goes first and each connection
        /// follows in its own finally, ending with the PropertyChanged connection, so an exception
        /// from one Dispose still lets the rest run, and the last exception thrown is the one that
        /// escapes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.m_embeddedp.Dispose();
                }
                finally
                {
                    try
                    {
                        this.m_ParticipantRemovedConnection.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            this.m_ParticipantAddedConnection.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                this.m_MessageSentConnection.Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    this.m_MessageSentErrorConnection.Dispose();
                                }
                                finally
                                {
                                    try
                                    {
                                        this.m_MessageReceivedConnection.Dispose();
                                    }
                                    finally
                                    {
                                        this.m_PropertyChangedConnection.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the disposing path and then tells the GC not to finalize this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty hooks called by the matching raise_ methods before subscribers; a subclass
        /// overrides them to react first.
        /// </summary>
        protected virtual void OnMessageReceived(MessageReceivedArgs args)
        {
        }

        protected virtual void OnMessageSent(MessageReceivedArgs args)
        {
        }

        protected virtual void OnMessageSentError(MessageSentErrorArgs args)
        {
        }

        protected virtual void OnParticipantAdded(ParticipantChangedArgs args)
        {
        }

        protected virtual void OnParticipantRemoved(ParticipantChangedArgs args)
        {
        }

        #region engine
        /// <summary>
        /// Seeded with the single user given to the constructor; getParticipants returns this same
        /// instance, not a copy.
        /// </summary>
        private readonly UserCollection m_participants = new UserCollection();
        /// <summary>
        /// Starts as Active; close is the only member here that changes it.
        /// </summary>
        private ChannelState m_state = ChannelState.Active;

        /// <summary>
        /// Creates the native owner and adds the one participant passed in.
        /// </summary>
        internal YahooMediaChannel(IUser participant)
        {
            m_embeddedp = new NativeBufferOwner();
            m_participants.AddItem(participant);
        }

        /// <summary>
        /// Read-only view of m_state; close announces its change under the name "state", matching
        /// this property.
        /// </summary>
        public virtual ChannelState state { get { return m_state; } }
        public virtual UserCollection getParticipants() { return m_participants; }

        /// <summary>
        /// Idempotent: the first call sets Closed and notifies "state", and later calls find Closed
        /// and do nothing, so listeners hear one change; participants and events are left
        /// untouched.
        /// </summary>
        public virtual void close()
        {
            if (m_state != ChannelState.Closed)
            {
                m_state = ChannelState.Closed;
                NotifyPropertyChanged("state");
            }
        }

        /// <summary>
        /// There is no voice server to reach, so no call starts (see MediaUnavailableChannelProvider).
        /// </summary>
        public virtual IMediaSession beginVoiceSession(IUser user, ref YCPError error)
        {
            // Always fails: error is overwritten with a not-implemented error and null is
            // returned, so callers must check error before using the result.
            error = new YCPError(YCPErrorCode.PELRAREX_NotImplemented, "YMSG.MediaNotAvailable");
            return null;
        }

        /// <summary>
        /// Sets the same fixed error as beginVoiceSession; the session argument is not read.
        /// </summary>
        public virtual void cancelSession(IInviteSession session, ref YCPError error)
        {
            error = new YCPError(YCPErrorCode.PELRAREX_NotImplemented, "YMSG.MediaNotAvailable");
        }

        /// <summary>
        /// Both native pointer accessors ignore their argument and return null.
        /// </summary>
        public virtual unsafe HandleTd* getNativeIMediaChannelPtr(HandleTd* p0) { return null; }
        public virtual unsafe NativeObject* getNativePtr(NativeObject* p0) { return null; }

        /// <summary>
        /// False by default, so notifications are on for a new channel.
        /// </summary>
        private bool m_notificationsOff;

        /// <summary>
        /// Property lookup and XML output go to PropertyContainer with this channel as the subject.
        /// </summary>
        public virtual string getStringProperty(string propertyName) { return PropertyContainer.GetStringProperty(this, propertyName); }
        public virtual string toXML() { return PropertyContainer.ToXml(this); }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool getPropertyNotificationsOn() { return !m_notificationsOff; }
        /// <summary>
        /// The switch affects only NotifyPropertyChanged; direct calls to raise_PropertyChanged
        /// still reach handlers.
        /// </summary>
        public virtual void disablePropertyNotifications() { m_notificationsOff = true; }
        public virtual void enablePropertyNotifications() { m_notificationsOff = false; }

        /// <summary>
        /// Raises PropertyChanged unless notifications are disabled.
        /// </summary>
        internal void NotifyPropertyChanged(string name)
        {
            // While notifications are off the change is dropped, not queued, so enabling them
            // later does not replay it.
            if (!m_notificationsOff)
            {
                raise_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
