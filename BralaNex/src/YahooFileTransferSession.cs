/*
 * Wraps a file transfer session so that code can subscribe to property changes, read the
 * recipient, and request cancellation. PropertyChanged subscribers live in one delegate list.
 * Removing the last one disconnects the paired EventConnection if it reports that it is set.
 * Cancel does not act directly; it passes a new command to QueueCommand. Dispose releases the
 * embedded handle and then the connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IMLib2;

namespace BralaNex
{
    public partial class YahooFileTransferSession : IFileTransferSession, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        internal readonly VvNativeHandle m_embeddedp;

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
                // This runs only when Delegate.Remove has emptied the list, for example after the
                // second of two subscribers leaves.
                if (handlers == null && m_PropertyChangedConnection.IsSet())
                {
                    m_PropertyChangedConnection.Disconnect();
                }
            }
        }

        public virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copying to a local keeps the null check and the invocation on the same delegate
            // list.
            PropertyChangedEventHandler handlers = _PropertyChanged;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        #region IFileTransferSession Members


        public string Recipient
        {
            get
            {
                // The recipient is read two Owner levels up from the plugin, as its IMHandle.
                return _plugin.Owner.Owner.IMHandle;
            }
        }

        public void Cancel()
        {
            // Every call queues a new FileTransferCancelCommand, so calling twice queues two
            // commands.
            QueueCommand(new FileTransferCancelCommand());
        }

        #endregion

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure the connection is disposed even when disposing the
                // handle throws.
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
