namespace BralaNex
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Wraps a media session handle. PropertyChanged subscribers are held in a managed delegate
    /// list paired with one event connection.
    /// </summary>
    public class YahooMediaSession : IMediaSession, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        internal readonly MediaSessionHandle m_embeddedp;

        public virtual unsafe event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._PropertyChanged = (PropertyChangedEventHandler) Delegate.Combine(this._PropertyChanged, value);
            }
            remove
            {
                PropertyChangedEventHandler remaining = (PropertyChangedEventHandler) Delegate.Remove(this._PropertyChanged, value);
                this._PropertyChanged = remaining;
                // Delegate.Remove returns null only when no handler is left. Removing from an
                // already empty list also returns null, so this branch can run more than once.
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

        public virtual void raise_PropertyChanged(object o, PropertyChangedEventArgs h)
        {
            // Reading the field once means a removal between the check and the call cannot leave a
            // null to invoke.
            PropertyChangedEventHandler propertyChangedEvent = this._PropertyChanged;
            if (propertyChangedEvent != null)
            {
                propertyChangedEvent(o, h);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handle goes first. The finally still disposes the connection if that throws.
                try
                {
                    ((IDisposable) this.m_embeddedp).Dispose();
                }
                finally
                {
                    ((IDisposable) this.m_PropertyChangedConnection).Dispose();
                }
            }
        }

        /// <summary>
        /// Dispose(false) releases nothing, so the owned objects are released only through this
        /// call.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
