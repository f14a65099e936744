/*
 * Wraps a native media device handle and exposes it through IMediaDevice, with explicit interface
 * members that forward to the class's own methods and properties. Writable interface properties
 * store the value and then raise a change notification named after that property. PropertyChanged
 * keeps a managed delegate list and disconnects the native event connection once the last handler
 * is removed. Disposal releases the handle before the connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BralaNex {
    public partial class MediaDevice : IMediaDevice, IDisposable {
        /// <summary>
        /// Multicast list of change handlers; it is null whenever no handler is subscribed.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        internal readonly MediaDeviceHandle m_embeddedp;

        public virtual event PropertyChangedEventHandler PropertyChanged {
            add {
                _PropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(_PropertyChanged, value);
            }
            remove {
                PropertyChangedEventHandler handlers = (PropertyChangedEventHandler)Delegate.Remove(_PropertyChanged, value);
                _PropertyChanged = handlers;
                // Delegate.Remove returns null once the last handler is gone, so this branch runs
                // only then; removing from an already empty list also ends up here.
                if (handlers == null) {
                    EventConnection connection = m_PropertyChangedConnection;
                    if (connection.IsSet()) {
                        NativeEvents.Disconnect(connection.Target);
                    }
                }
            }
        }

        public virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs args) {
            // The field is read once into a local, so a handler removed on another thread between
            // the null check and the call cannot make the invocation hit null.
            PropertyChangedEventHandler handlers = _PropertyChanged;
            if (handlers != null) {
                handlers(sender, args);
            }
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                // The finally makes sure the connection is disposed even if releasing the handle
                // throws; that exception then propagates after it.
                try {
                    m_embeddedp.Dispose();
                } finally {
                    m_PropertyChangedConnection.Dispose();
                }
            }
        }

        public void Dispose() {
            Dispose(true);
            // Explicit disposal has already released everything, so finalization of this object is
            // suppressed.
            GC.SuppressFinalize(this);
        }

        #region IMediaDevice Members

        bool IMediaDevice.DownloadChannelDefinitionFile(String filename, UInt32 cacheage) {
            return this.DownloadChannelDefinitionFile(filename, cacheage);
        }

        System.Collections.Generic.IEnumerable<Object> IMediaDevice.ciReceivers {
            get { return this.ciReceivers; }
        }

        IProgram IMediaDevice.ciCurrentProgram {
            get { return this.ciCurrentProgram; }
            // The notification follows the store with no equality check, so assigning the same
            // program again still raises PropertyChanged with this name.
            set { this.ciCurrentProgram = value; OnPropertyChanged("ciCurrentProgram"); }
        }

        MEDIA_STATE IMediaDevice.ciState {
            get { return this.ciState; }
            set { this.ciState = value; OnPropertyChanged("ciState"); }
        }

        void IMediaDevice.Use(uint cookie) {
            this.Use(cookie);
        }

        System.Collections.Generic.IEnumerable<Object> IMediaDevice.ciSenders {
            get { return this.ciSenders; }
        }

        System.Xml.Linq.XElement IMediaDevice.ciInformation {
            get { return this.ciInformation; }
            set { this.ciInformation = value; OnPropertyChanged("ciInformation"); }
        }

        bool IMediaDevice.Close() {
            return this.Close();
        }

        IEnumerable<IDevice> IMediaDevice.ciDevices {
            get { return this.ciDevices; }
        }

        bool IMediaDevice.Open() {
            return this.Open();
        }

        string IMediaDevice.ciDeviceId {
            get { return this.ciDeviceId; }
            set { this.ciDeviceId = value; OnPropertyChanged("ciDeviceId"); }
        }

        /// <summary>
        /// This property is read-only through the interface, so no notification is raised for it
        /// here.
        /// </summary>
        OPEN_MODE IMediaDevice.ciMode {
            get { return this.ciMode; }
        }

        void IMediaDevice.AddDevice(BralaNex.IDevice device) {
            this.AddDevice(device);
        }

        #endregion
    }
}
