/*
 * Represents one media invitation message as a fixed record of channel, sender, invitation type,
 * session and creation time, all set in the constructor and read through getters. It carries one
 * PropertyChanged event with the same delegate-and-connection pattern as the other media types,
 * but nothing here changes a value or raises the event itself. Dispose releases the embedded map
 * owner and then the connection.
 */
namespace BralaNex
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Built only inside this assembly through the internal constructor.
    /// </summary>
    public class YahooMediaMessage : IMediaMessage, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        /// <summary>
        /// Created in the constructor and disposed before the connection.
        /// </summary>
        internal readonly NativeMapOwner m_embeddedp;

        public virtual unsafe event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._PropertyChanged = (PropertyChangedEventHandler) Delegate.Combine(this._PropertyChanged, value);
            }
            remove
            {
                // When no handler remains and the connection reports IsSet, it is passed through
                // EventConnection.op_MemberSelection to Module1.hge.
                PropertyChangedEventHandler remaining = (PropertyChangedEventHandler) Delegate.Remove(this._PropertyChanged, value);
                this._PropertyChanged = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_PropertyChangedConnection;
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// The local copy keeps a removal between the null test and the call from leaving a null
        /// delegate to invoke.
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
        /// Connection disposal sits in finally, so it still runs if the map owner's Dispose throws.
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
                    this.m_PropertyChangedConnection.Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region engine
        /// <summary>
        /// The session parameter is the concrete session class, which is what lets mediaSession
        /// cast it back safely.
        /// </summary>
        internal YahooMediaMessage(IChannel channel, IUser sender, InviteMessageType type, YahooMediaSession session)
        {
            m_embeddedp = new NativeMapOwner();
            m_channel = channel;
            m_sender = sender;
            m_type = type;
            m_session = session;
            // DateTime.Now records when this object was built, in local time, and is never updated
            // afterwards.
            m_timestamp = DateTime.Now;
        }

        /// <summary>
        /// The session is stored as IInviteSession but came in as the concrete session class, so
        /// the cast succeeds; a null session simply yields null.
        /// </summary>
        public virtual IMediaSession mediaSession { get { return (IMediaSession)m_session; } }
        public virtual unsafe CountedSlotYj* getNativeIMediaMessagePtr(CountedSlotYj* p0) { return null; }

        private readonly InviteMessageType m_type;
        private readonly IInviteSession m_session;

        public virtual InviteMessageType inviteMessageType { get { return m_type; } }
        public virtual IInviteSession session { get { return m_session; } }
        public virtual unsafe CountedSlotA* getNativeIInviteMessagePtr(CountedSlotA* p0) { return null; }

        private readonly IChannel m_channel;
        private readonly IUser m_sender;
        private DateTime m_timestamp;

        public virtual IChannel channel { get { return m_channel; } }
        public virtual IUser sender { get { return m_sender; } }
        public virtual DateTime timestamp { get { return m_timestamp; } }

        /// <summary>
        /// Returns the runtime class name, so a subclass reports its own name.
        /// </summary>
        public virtual string getType() { return GetType().Name; }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool isType(string type) { return PropertyContainer.IsType(this, type); }

        public virtual unsafe CountedSlotWz* getNativeIMessagePtr(CountedSlotWz* p0) { return null; }
        public virtual unsafe NativeObject* getNativePtr(NativeObject* p0) { return null; }

        /// <summary>
        /// Only getPropertyNotificationsOn reads this; the class has no NotifyPropertyChanged of
        /// its own.
        /// </summary>
        private bool m_notificationsOff;

        public virtual string getStringProperty(string propertyName) { return PropertyContainer.GetStringProperty(this, propertyName); }
        public virtual string toXML() { return PropertyContainer.ToXml(this); }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool getPropertyNotificationsOn() { return !m_notificationsOff; }
        public virtual void disablePropertyNotifications() { m_notificationsOff = true; }
        public virtual void enablePropertyNotifications() { m_notificationsOff = false; }
        #endregion
    }
}
