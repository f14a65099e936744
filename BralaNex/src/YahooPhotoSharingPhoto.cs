/*
 * Wraps a photo object that offers only PropertyChanged and disposal. Handlers are combined into
 * one delegate, removing the last one hands a connection that reports IsSet to Module1.hge, and
 * raise_PropertyChanged invokes the current handlers with the caller's sender. Dispose frees the
 * tree owner and then the connection.
 */
namespace BralaNex
{
    using System;
    using System.ComponentModel;

    public class YahooPhotoSharingPhoto : IPhotoSharingPhoto, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        internal readonly NativeTreeOwner m_embeddedp;

        public virtual unsafe event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._PropertyChanged = (PropertyChangedEventHandler) Delegate.Combine(this._PropertyChanged, value);
            }
            remove
            {
                // Removing a handler that is not present leaves the list as it was; only an empty
                // result reaches the connection check.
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
        /// The delegate is copied to a local so a removal between the null test and the call cannot
        /// leave a null to invoke.
        /// </summary>
        public virtual void raise_PropertyChanged(object o, PropertyChangedEventArgs h)
        {
            PropertyChangedEventHandler propertyChangedEvent = this._PropertyChanged;
            if (propertyChangedEvent != null)
            {
                propertyChangedEvent(o, h);
            }
        }

        /// <summary>
        /// Both members are cast to IDisposable before the call; the connection is still disposed
        /// if the owner's Dispose throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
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
        /// Runs the disposing path and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
