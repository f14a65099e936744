/*
 * Adapts a photo-sharing channel to .NET events. It keeps six handler lists (property changes,
 * messages received, sent and failed to send, and participants added and removed), each paired
 * with an EventConnection. Subscribers attach through the add accessors, and callers fire each
 * event through its raise_ method. For every event except PropertyChanged, that method first runs
 * an overridable On hook and then the handlers. Removing handlers so that a list ends up empty
 * releases that event's connection if it is set, and Dispose tears down the embedded
 * NativeQueueOwner before every connection.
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

    public class YahooPhotoSharingChannel : IPhotoSharingChannel, IDisposable {
        #region PropertyChanged implementation
        /// <summary>
        /// Every event in this class uses this pattern. For example, adding handler h twice leaves
        /// two entries, so the first remove leaves one, and only the second brings the field to
        /// null and triggers Release.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged {
            add {
                // Combine with a null list returns value itself, so the first subscription needs
                // no special case.
                _PropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(_PropertyChanged, value);
            }
            remove {
                // Delegate.Remove drops the last occurrence of value and leaves the list unchanged
                // if value was never added.
                _PropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(_PropertyChanged, value);
                // The check runs after every removal, including removal of a handler that was
                // never added. So it fires whenever the list ends up empty while the connection
                // reports being set.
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
            // Copying the field to a local before the null test means a handler removed on another
            // thread between the test and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = this._PropertyChanged;
            if (null != handler)
                handler(o, h);
        }
        #endregion

        #region MessageReceived implementation
        /// <summary>
        /// Subclasses may override this hook. raise_MessageReceived calls it before any subscriber,
        /// so an override sees the args first.
        /// </summary>
        protected virtual void OnMessageReceived(MessageReceivedArgs args) {
            // No default processing.
        }

        public virtual event EventHandler<MessageReceivedArgs> MessageReceived {
            add {
                _MessageReceived = (EventHandler<MessageReceivedArgs>)Delegate.Combine(_MessageReceived, value);
            }
            remove {
                _MessageReceived = (EventHandler<MessageReceivedArgs>)Delegate.Remove(_MessageReceived, value);
                if (_MessageReceived == null && m_MessageReceivedConnection.IsSet()) {
                    EventConnection _tmp = m_MessageReceivedConnection;
                    _tmp.Release();
                }
            }
        }
        private EventHandler<MessageReceivedArgs> _MessageReceived;
        private readonly EventConnection m_MessageReceivedConnection;

        [SpecialName]
        public virtual void raise_MessageReceived(Object o, MessageReceivedArgs args) {
            // The hook runs even when no handler is subscribed.
            OnMessageReceived(args);

            EventHandler<MessageReceivedArgs> handler = this._MessageReceived;
            if (null != handler)
                handler(o, args);
        }
        #endregion

        #region MessageSentError implementation
        protected virtual void OnMessageSentError(MessageSentErrorArgs args) {
            // No default processing.
        }

        public virtual event EventHandler<MessageSentErrorArgs> MessageSentError {
            add {
                _MessageSentError = (EventHandler<MessageSentErrorArgs>)Delegate.Combine(_MessageSentError, value);
            }
            remove {
                _MessageSentError = (EventHandler<MessageSentErrorArgs>)Delegate.Remove(_MessageSentError, value);
                if (_MessageSentError == null && m_MessageSentErrorConnection.IsSet()) {
                    EventConnection _tmp = m_MessageSentErrorConnection;
                    _tmp.Release();
                }
            }
        }
        private EventHandler<MessageSentErrorArgs> _MessageSentError;
        private readonly EventConnection m_MessageSentErrorConnection;

        [SpecialName]
        public virtual void raise_MessageSentError(Object o, MessageSentErrorArgs argss) {
            OnMessageSentError(argss);

            EventHandler<MessageSentErrorArgs> handler = this._MessageSentError;
            if (null != handler)
                handler(o, argss);
        }
        #endregion

        #region MessageSent implementation
        /// <summary>
        /// The hook and event for a sent message reuse MessageReceivedArgs, the same argument type
        /// as MessageReceived.
        /// </summary>
        protected virtual void OnMessageSent(MessageReceivedArgs args) {
            // No default processing.
        }

        public virtual event EventHandler<MessageReceivedArgs> MessageSent {
            add {
                _MessageSent = (EventHandler<MessageReceivedArgs>)Delegate.Combine(_MessageSent, value);
            }
            remove {
                _MessageSent = (EventHandler<MessageReceivedArgs>)Delegate.Remove(_MessageSent, value);
                if (_MessageSent == null && m_MessageSentConnection.IsSet()) {
                    EventConnection _tmp = m_MessageSentConnection;
                    _tmp.Release();
                }
            }
        }
        private EventHandler<MessageReceivedArgs> _MessageSent;
        private readonly EventConnection m_MessageSentConnection;

        [SpecialName]
        public virtual void raise_MessageSent(Object o, MessageReceivedArgs argss) {
            // As with the other raise_ methods, the hook sees the args before the subscribers do.
            OnMessageSent(argss);

            EventHandler<MessageReceivedArgs> handler = this._MessageSent;
            if (null != handler)
                handler(o, argss);
        }
        #endregion

        #region ParticipantAdded implementation
        protected virtual void OnParticipantAdded(ParticipantChangedArgs args) {
            // No default processing.
        }

        public virtual event EventHandler<ParticipantChangedArgs> ParticipantAdded {
            add {
                _ParticipantAdded = (EventHandler<ParticipantChangedArgs>)Delegate.Combine(_ParticipantAdded, value);
            }
            remove {
                _ParticipantAdded = (EventHandler<ParticipantChangedArgs>)Delegate.Remove(_ParticipantAdded, value);
                if (_ParticipantAdded == null && m_ParticipantAddedConnection.IsSet()) {
                    EventConnection _tmp = m_ParticipantAddedConnection;
                    _tmp.Release();
                }
            }
        }
        private EventHandler<ParticipantChangedArgs> _ParticipantAdded;
        private readonly EventConnection m_ParticipantAddedConnection;

        [SpecialName]
        public virtual void raise_ParticipantAdded(Object o, ParticipantChangedArgs argss) {
            OnParticipantAdded(argss);

            EventHandler<ParticipantChangedArgs> handler = this._ParticipantAdded;
            if (null != handler)
                handler(o, argss);
        }
        #endregion

        #region ParticipantRemoved implementation
        protected virtual void OnParticipantRemoved(ParticipantChangedArgs args) {
            // No default processing.
        }

        public virtual event EventHandler<ParticipantChangedArgs> ParticipantRemoved {
            add {
                _ParticipantRemoved = (EventHandler<ParticipantChangedArgs>)Delegate.Combine(_ParticipantRemoved, value);
            }
            remove {
                _ParticipantRemoved = (EventHandler<ParticipantChangedArgs>)Delegate.Remove(_ParticipantRemoved, value);
                if (_ParticipantRemoved == null && m_ParticipantRemovedConnection.IsSet()) {
                    EventConnection _tmp = m_ParticipantRemovedConnection;
                    _tmp.Release();
                }
            }
        }
        private EventHandler<ParticipantChangedArgs> _ParticipantRemoved;
        private readonly EventConnection m_ParticipantRemovedConnection;

        [SpecialName]
        public virtual void raise_ParticipantRemoved(Object o, ParticipantChangedArgs argss) {
            OnParticipantRemoved(argss);

            EventHandler<ParticipantChangedArgs> handler = this._ParticipantRemoved;
            if (null != handler)
                handler(o, argss);
        }
        #endregion

        /// <summary>
        /// Embedded NativeQueueOwner held by this instance; Dispose(true) disposes it before any
        /// connection.
        /// </summary>
        internal readonly NativeQueueOwner m_embeddedp;

        /// <summary>
        /// Nested try/finally blocks make each Dispose call run even if an earlier one throws. The
        /// order is the embedded object, then the connections from ParticipantRemoved back to
        /// PropertyChanged. If more than one throws, the exception from the last to throw is the
        /// one that propagates. With disposing false, nothing is released.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try {
                    m_embeddedp.Dispose();
                }
                finally {
                    try {
                        m_ParticipantRemovedConnection.Dispose();
                    }
                    finally {
                        try {
                            m_ParticipantAddedConnection.Dispose();
                        }
                        finally {
                            try {
                                m_MessageSentConnection.Dispose();
                            }
                            finally {
                                try {
                                    m_MessageSentErrorConnection.Dispose();
                                }
                                finally {
                                    try {
                                        m_MessageReceivedConnection.Dispose();
                                    }
                                    finally {
                                        m_PropertyChangedConnection.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #region IDisposable Members
        /// <summary>
        /// Public entry point: runs the full release path, then tells the garbage collector not to
        /// call a finalizer for this object.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }

    #endregion

}
