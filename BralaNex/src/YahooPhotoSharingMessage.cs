/*
 * Wraps a NativeMessage in a disposable object that raises PropertyChanged, using the same
 * subscribe, raise and release scheme as YahooPhotoSharingChannel. Removing the last handler
 * releases the event's connection when it is set, and Dispose frees the message before the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows;

namespace BralaNex {
    #region Object Adaptor

    public class YahooPhotoSharingMessage: IPhotoSharingMessage, IDisposable {

        #region PropertyChanged implementation
        public virtual event PropertyChangedEventHandler PropertyChanged {
            add {
                _PropertyChanged = (PropertyChangedEventHandler) Delegate.Combine(_PropertyChanged, value);
            }
            remove {
                _PropertyChanged = (PropertyChangedEventHandler) Delegate.Remove(_PropertyChanged, value);
                // Runs after every removal, so an event left with no handlers while the connection
                // is set releases it.
                if (_PropertyChanged == null && m_PropertyChangedConnection.IsSet()) {
                    EventConnection _tmp = m_PropertyChangedConnection;
                    _tmp.Release();
                }
            }
        }
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;

        [SpecialName]
        public virtual void raise_PropertyChanged(Object o, PropertyChangedEventArgs h) {
            // The local copy keeps the null check and the call on the same handler list even if
            // another thread removes a handler in between.
            PropertyChangedEventHandler handler = this._PropertyChanged;
            if (null != handler)
                handler(o, h);
        }
        #endregion

        internal readonly NativeMessage m_embeddedp;

        /// <summary>
        /// The finally block makes the connection dispose even if disposing the embedded message
        /// throws; with disposing false, nothing is released.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try {
                    m_embeddedp.Dispose();
                }
                finally {
                    m_PropertyChangedConnection.Dispose();
                }
            }
        }
        #region IDisposable Members
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }

    #endregion
}
