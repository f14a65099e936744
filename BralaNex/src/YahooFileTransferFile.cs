/*
 * Wraps a file transfer object so that code can subscribe to its property-change notifications and
 * reach its owning transfer session. Subscribers are held in one delegate list, and
 * raise_PropertyChanged calls them in order. When the last subscriber is removed, the linked
 * EventConnection is disconnected if it reports that it is set. Dispose releases the embedded
 * handle and then the connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IMLib2;

namespace BralaNex
{
    public partial class YahooFileTransferFile : IFileTransferFile, IDisposable
    {
        /// <summary>
        /// Multicast list behind PropertyChanged; it is null while nobody is subscribed.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        internal readonly TuNativeHandle m_embeddedp;

        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(_PropertyChanged, value);
            }
            remove
            {
                PropertyChangedEventHandler handlers = (PropertyChangedEventHandler)Delegate.Remove(_PropertyChanged, value);
                _PropertyChanged = handlers;
                // Delegate.Remove returns null only when the list becomes empty, so the connection
                // is dropped only after the final subscriber leaves. Removing a handler that was
                // never added leaves the list unchanged.
                if (handlers == null && m_PropertyChangedConnection.IsSet())
                {
                    m_PropertyChangedConnection.Disconnect();
                }
            }
        }

        public virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The null check and the call both use this local copy, so a subscriber removed in
            // between cannot cause a call on null.
            PropertyChangedEventHandler handlers = _PropertyChanged;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        public IFileTransferSession Session
        {
            get
            {
                // Builds the session from the plugin's FT value on every read, not from a stored
                // field.
                return YahooFileTransferSession.FromNativeObj(_plugin.FT);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ((IDisposable)m_embeddedp).Dispose();
                }
                finally
                {
                    ((IDisposable)m_PropertyChangedConnection).Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
