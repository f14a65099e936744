namespace BralaNex
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Wraps a media message. Its single PropertyChanged list is paired with one connection.
    /// </summary>
    public class YahooMediaMessage : IMediaMessage, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        internal readonly NativeMapOwner m_embeddedp;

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
                // Null only when the last handler is gone. Removing from an empty list also yields
                // null and comes back here.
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
            // The local copy means a concurrent removal cannot null the delegate between the check
            // and the call.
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
                // The map owner goes first. The finally still disposes the connection if that
                // throws.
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
        /// Dispose(false) releases nothing, so the owned objects are released only by this call.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
