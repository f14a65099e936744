/*
 * Models a voice session whose state lives only in managed fields: speaker volume, hold flag and
 * microphone mute. Setters and setOnHoldAsync compare before storing, and only a real change goes
 * through NotifyPropertyChanged, which checks the notification switch before raising
 * PropertyChanged. Charge, meter and statistics members return fixed zero or empty values,
 * sendDtmf does nothing, and the native pointer getters return null. Dispose releases the session
 * handle and then the PropertyChanged connection.
 */
namespace BralaNex
{
    using System;
    using System.ComponentModel;

    public class YahooMediaSession : IMediaSession, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        /// <summary>
        /// Created in the constructor and disposed first in Dispose(bool).
        /// </summary>
        internal readonly MediaSessionHandle m_embeddedp;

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

        /// <summary>
        /// Ignores the notification switch; only NotifyPropertyChanged checks it.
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
        /// The connection is disposed in finally, so it still runs if the handle's Dispose throws.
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
        private readonly IChannelWithInvitation m_channel;
        private readonly IUser m_sender;
        private readonly string m_sessionId;
        /// <summary>
        /// The constructor leaves this at the enum's default value; inviteSessionState and
        /// mediaSessionState both read it.
        /// </summary>
        private InviteSessionState m_state;
        /// <summary>
        /// Starts at 0; only the speakerVolume setter changes it, with no range check, so any uint
        /// is stored.
        /// </summary>
        private uint m_speakerVolume;
        private bool m_onHold;
        private bool m_microphoneMuted;

        /// <summary>
        /// sessionId is stored as given, without checks for null or duplicates.
        /// </summary>
        internal YahooMediaSession(IChannelWithInvitation channel, IUser sender, string sessionId)
        {
            m_embeddedp = new MediaSessionHandle();
            m_channel = channel;
            m_sender = sender;
            m_sessionId = sessionId;
        }

        public virtual IUser sender { get { return m_sender; } }
        public virtual string sessionId { get { return m_sessionId; } }
        public virtual InviteSessionState inviteSessionState { get { return m_state; } }
        public virtual IChannelWithInvitation channel { get { return m_channel; } }
        /// <summary>
        /// Hold wins: while m_onHold is true the result is MSS_ONHOLD whatever m_state holds;
        /// otherwise m_state is cast by number, so the two enums must line up value for value.
        /// </summary>
        public virtual MediaSessionState mediaSessionState { get { return m_onHold ? MediaSessionState.MSS_ONHOLD : (MediaSessionState)m_state; } }

        /// <summary>
        /// Calls go between messenger users only, never to a charged telephone line.
        /// </summary>
        public virtual uint PSTNChargeRate { get { return 0; } }
        /// <summary>
        /// Constant false, and the uint members around it are constant 0, so no caller ever sees a
        /// charge.
        /// </summary>
        public virtual bool PSTNIsCallCharged { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return false; } }
        public virtual uint PSTNMinutesRemaining { get { return 0; } }
        public virtual uint PSTNSessionLimit { get { return 0; } }

        public virtual uint speakerVolume
        {
            get { return m_speakerVolume; }
            // Setting the current value, say 50 when it already holds 50, is a no-op with no
            // event; changing 50 to 60 stores 60 and raises "speakerVolume".
            set
            {
                if (m_speakerVolume != value)
                {
                    m_speakerVolume = value;
                    NotifyPropertyChanged("speakerVolume");
                }
            }
        }

        /// <summary>
        /// The volume is kept here, so the answer comes at once.
        /// </summary>
        public virtual void getSpeakerVolumeAsync()
        {
            // Raises the event even though nothing changed, so handlers re-read speakerVolume;
            // with notifications off nothing happens.
            NotifyPropertyChanged("speakerVolume");
        }

        /// <summary>
        /// No audio device is open, so the meters stay at zero.
        /// </summary>
        public virtual uint currentMicrophoneVolume { get { return 0; } }
        public virtual uint currentSpeakerVolume { get { return 0; } }
        /// <summary>
        /// Empty string rather than null, so callers need no null check.
        /// </summary>
        public virtual string callStats { get { return string.Empty; } }

        /// <summary>
        /// Completes before returning: the flag is stored and "isOnHold" raised at once, and only
        /// when the value differs.
        /// </summary>
        public virtual void setOnHoldAsync([param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool onHold)
        {
            if (m_onHold != onHold)
            {
                m_onHold = onHold;
                NotifyPropertyChanged("isOnHold");
            }
        }

        public virtual bool isOnHold { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_onHold; } }

        public virtual bool isMicrophoneMuted
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_microphoneMuted; }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] set
            {
                // Same compare-first rule: only a real change raises "isMicrophoneMuted".
                if (m_microphoneMuted != value)
                {
                    m_microphoneMuted = value;
                    NotifyPropertyChanged("isMicrophoneMuted");
                }
            }
        }

        /// <summary>
        /// Tones go over the call's audio, which no session here has.
        /// </summary>
        public virtual void sendDtmf(DtmfKey key)
        {
        }

        /// <summary>
        /// All three native pointer accessors ignore their argument and return null.
        /// </summary>
        public virtual unsafe HandleTi* getNativeIInviteSessionPtr(HandleTi* p0) { return null; }
        public virtual unsafe CountedSlotTj* getNativeIMediaSessionPtr(CountedSlotTj* p0) { return null; }
        public virtual unsafe NativeObject* getNativePtr(NativeObject* p0) { return null; }

        private bool m_notificationsOff;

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
            // Suppressed notifications are dropped; a later enablePropertyNotifications does not
            // resend them.
            if (!m_notificationsOff)
            {
                raise_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
