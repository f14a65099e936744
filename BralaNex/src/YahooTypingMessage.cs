/*
 * Represents a typing indicator for one sender in one channel. The constructor records the initial
 * flag and the local time; SetTyping refreshes the time on every call but raises
 * PropertyChanged("isTyping") only when the flag flips, through NotifyPropertyChanged and its
 * notification switch. PropertyContainer serves property lookup, type checks and XML, and Dispose
 * frees the set owner and then the PropertyChanged connection.
 */
namespace BralaNex
{
    using System;
    using System.ComponentModel;

    public class YahooTypingMessage : IMessage, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        /// <summary>
        /// Created in the constructor and disposed before the connection.
        /// </summary>
        internal readonly NativeSetOwner m_embeddedp;

        public virtual unsafe event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._PropertyChanged = (PropertyChangedEventHandler) Delegate.Combine(this._PropertyChanged, value);
            }
            remove
            {
                // When no handler remains and the connection reports IsSet, it is handed to
                // Module1.hge.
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

        public virtual void raise_PropertyChanged(object o, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler propertyChangedEvent = this._PropertyChanged;
            if (propertyChangedEvent != null)
            {
                propertyChangedEvent(o, e);
            }
        }

        /// <summary>
        /// The connection is disposed in finally, so it still runs if the owner's Dispose throws.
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
        /// Changed only through SetTyping after construction.
        /// </summary>
        private bool m_isTyping;

        /// <summary>
        /// No event is raised here; the initial flag is simply stored along with the current local
        /// time.
        /// </summary>
        internal YahooTypingMessage(IChannel channel, IUser sender, bool typing)
        {
            m_embeddedp = new NativeSetOwner();
            m_channel = channel;
            m_sender = sender;
            m_isTyping = typing;
            m_timestamp = DateTime.Now;
        }

        /// <summary>
        /// Whether the other party is typing now; PropertyChanged("isTyping") tells each change.
        /// </summary>
        public virtual bool isTyping { get { return m_isTyping; } }

        internal void SetTyping(bool typing)
        {
            // The time is updated before the comparison: starting from false, SetTyping(true)
            // moves timestamp and raises "isTyping" once, and a second SetTyping(true) only moves
            // timestamp.
            m_timestamp = DateTime.Now;
            if (m_isTyping != typing)
            {
                m_isTyping = typing;
                NotifyPropertyChanged("isTyping");
            }
        }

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
        /// False by default, so a new message sends notifications.
        /// </summary>
        private bool m_notificationsOff;

        /// <summary>
        /// Property lookup and XML output go to PropertyContainer with this message as the subject.
        /// </summary>
        public virtual string getStringProperty(string propertyName) { return PropertyContainer.GetStringProperty(this, propertyName); }
        public virtual string toXML() { return PropertyContainer.ToXml(this); }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool getPropertyNotificationsOn() { return !m_notificationsOff; }
        public virtual void disablePropertyNotifications() { m_notificationsOff = true; }
        public virtual void enablePropertyNotifications() { m_notificationsOff = false; }

        /// <summary>
        /// Raises PropertyChanged unless notifications are disabled.
        /// </summary>
        internal void NotifyPropertyChanged(string name)
        {
            // While notifications are off a flip of isTyping is dropped, not queued; the timestamp
            // still updates.
            if (!m_notificationsOff)
            {
                raise_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
