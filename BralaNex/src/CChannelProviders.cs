/*
 * Four channel providers share one pattern. Each keeps its own NewChannel and NewChannelError
 * handler lists, runs an overridable hook before calling subscribers, and owns a native handle
 * plus two event connections that it releases on Dispose. When the last subscriber leaves either
 * event and that event's connection is set, the connection is cut through Module1.DisconnectEvent.
 * The IM and file transfer providers forward findOrCreateChannel to the ClientEngine given at
 * construction. The photo sharing and plugin providers hold no engine and always answer with a
 * NotImplemented error and null. Events reach subscribers only through the raise_ methods, which
 * other code must call.
 */
using System;

namespace BralaNex {
    /// <summary>
    /// Hands out instant message channels by delegating to the engine; NewChannel and
    /// NewChannelError fire only when some other code calls raise_NewChannel or
    /// raise_NewChannelError.
    /// </summary>
    public class YahooIMChannelProvider : IChannelProvider, IDisposable {
        /// <summary>
        /// Multicast list of NewChannel subscribers; it is null when nobody listens, which
        /// raise_NewChannel checks before invoking.
        /// </summary>
        private EventHandler<NewChannelArgs> _NewChannel;
        /// <summary>
        /// Link to the NewChannel event source. The remove accessor disconnects it only when it is
        /// set, and Dispose releases it last.
        /// </summary>
        private readonly EventConnection m_NewChannelConnection;
        private EventHandler<NewChannelErrorArgs> _NewChannelError;
        private readonly EventConnection m_NewChannelErrorConnection;
        /// <summary>
        /// Native handle owned by this provider, created in the constructor and disposed first in
        /// Dispose.
        /// </summary>
        internal readonly NativeChannelErrorHandle m_embeddedp;
        
        /// <summary>
        /// Empty hook for subclasses. raise_NewChannel calls it before any subscriber, so an
        /// override sees every raised event even with no handlers attached.
        /// </summary>
        protected virtual void OnNewChannel(NewChannelArgs e) {
        }
        public virtual event EventHandler<NewChannelArgs> NewChannel {
            add {
                // Delegate.Combine builds a new list, so adding the same handler twice makes it
                // run twice per raise.
                _NewChannel = (EventHandler<NewChannelArgs>)Delegate.Combine(_NewChannel, value);
            }
            remove {
                // Delegate.Remove drops the last matching occurrence. A handler not in the list
                // leaves it unchanged, and removing the only handler yields null.
                EventHandler<NewChannelArgs> handlers = (EventHandler<NewChannelArgs>)Delegate.Remove(_NewChannel, value);
                _NewChannel = handlers;
                // The connection is cut only once no subscriber remains, so earlier removals keep
                // the source linked.
                if(handlers == null && m_NewChannelConnection.IsSet()) {
                    Module1.DisconnectEvent(EventConnection.op_MemberSelection(m_NewChannelConnection));
                }
            }
        }
        public virtual void raise_NewChannel(object o, NewChannelArgs args) {
            OnNewChannel(args);
            // Copying the field first means a removal during the call, or on another thread,
            // cannot turn the list null between the check and the invocation.
            EventHandler<NewChannelArgs> handlers = _NewChannel;
            if(handlers != null) {
                // Handlers run in subscription order; an exception from one skips the rest and
                // propagates to the caller.
                handlers(o, args);
            }
        }
        
        protected virtual void OnNewChannelError(NewChannelErrorArgs e) {
        }
        public virtual event EventHandler<NewChannelErrorArgs> NewChannelError {
            add {
                _NewChannelError = (EventHandler<NewChannelErrorArgs>)Delegate.Combine(_NewChannelError, value);
            }
            remove {
                EventHandler<NewChannelErrorArgs> handlers = (EventHandler<NewChannelErrorArgs>)Delegate.Remove(_NewChannelError, value);
                _NewChannelError = handlers;
                // Same rule as for NewChannel: the error connection is disconnected only when its
                // last handler leaves and the connection is set.
                if(handlers == null && m_NewChannelErrorConnection.IsSet()) {
                    Module1.DisconnectEvent(EventConnection.op_MemberSelection(m_NewChannelErrorConnection));
                }
            }
        }
        public virtual void raise_NewChannelError(object o, NewChannelErrorArgs args) {
            // The hook runs first, as in raise_NewChannel, and then a snapshot of the handlers is
            // invoked.
            OnNewChannelError(args);
            EventHandler<NewChannelErrorArgs> handlers = _NewChannelError;
            if(handlers != null) {
                handlers(o, args);
            }
        }
        
        /// <summary>
        /// A call with disposing false releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(disposing) {
                // Nested finally blocks give each of the three resources its Dispose call even if
                // an earlier one throws. The order is handle, then error connection, then new
                // channel connection.
                try {
                    m_embeddedp.Dispose();
                } finally {
                    try {
                        m_NewChannelErrorConnection.Dispose();
                    } finally {
                        m_NewChannelConnection.Dispose();
                    }
                }
            }
        }
        
        public void Dispose() {
            Dispose(true);
            // Suppresses finalization for this instance once its resources are released.
            GC.SuppressFinalize(this);
        }

        #region engine
        private readonly ClientEngine m_engine;

        /// <summary>
        /// The engine is stored without a null check, so a null engine only shows up when
        /// findOrCreateChannel runs.
        /// </summary>
        internal YahooIMChannelProvider(ClientEngine engine) {
            m_embeddedp = new NativeChannelErrorHandle();
            m_engine = engine;
        }

        /// <summary>
        /// The open channel with participant, or a new one. Channels that the other party opens are
        /// announced through NewChannel before their first message.
        /// </summary>
        public virtual IChannel findOrCreateChannel(IUser participant, ref YCPError error) {
            // The engine does the lookup and any creation and reports failures through error. The
            // third argument is passed as false.
            return m_engine.FindOrCreateIMChannel(participant, ref error, false);
        }
        #endregion
    };
    
    /// <summary>
    /// Same event and disposal handling as the IM provider, but its channels come from the engine's
    /// file transfer lookup.
    /// </summary>
    public class YahooFileTransferChannelProvider : IChannelProvider, IDisposable {
        private EventHandler<NewChannelArgs> _NewChannel;
        private readonly EventConnection m_NewChannelConnection;
        private EventHandler<NewChannelErrorArgs> _NewChannelError;
        private readonly EventConnection m_NewChannelErrorConnection;
        /// <summary>
        /// Native handle owned by this provider and disposed first in Dispose.
        /// </summary>
        internal readonly NativeIMHandle m_embeddedp;
        
        protected virtual void OnNewChannel(NewChannelArgs e) {
        }
        public virtual event EventHandler<NewChannelArgs> NewChannel {
            add {
                _NewChannel = (EventHandler<NewChannelArgs>)Delegate.Combine(_NewChannel, value);
            }
            remove {
                EventHandler<NewChannelArgs> handlers = (EventHandler<NewChannelArgs>)Delegate.Remove(_NewChannel, value);
                _NewChannel = handlers;
                // As in the other providers, the NewChannel connection is released only after the
                // last subscriber leaves.
                if(handlers == null && m_NewChannelConnection.IsSet()) {
                    Module1.DisconnectEvent(EventConnection.op_MemberSelection(m_NewChannelConnection));
                }
            }
        }
        public virtual void raise_NewChannel(object o, NewChannelArgs args) {
            // The subclass hook runs before subscribers, and the handler list is read once into a
            // local before the null check.
            OnNewChannel(args);
            EventHandler<NewChannelArgs> handlers = _NewChannel;
            if(handlers != null) {
                handlers(o, args);
            }
        }
        
        protected virtual void OnNewChannelError(NewChannelErrorArgs e) {
        }
        public virtual event EventHandler<NewChannelErrorArgs> NewChannelError {
            add {
                _NewChannelError = (EventHandler<NewChannelErrorArgs>)Delegate.Combine(_NewChannelError, value);
            }
            remove {
                EventHandler<NewChannelErrorArgs> handlers = (EventHandler<NewChannelErrorArgs>)Delegate.Remove(_NewChannelError, value);
                _NewChannelError = handlers;
                // The error connection is cut only when its list becomes null and the connection
                // is set.
                if(handlers == null && m_NewChannelErrorConnection.IsSet()) {
                    Module1.DisconnectEvent(EventConnection.op_MemberSelection(m_NewChannelErrorConnection));
                }
            }
        }
        public virtual void raise_NewChannelError(object o, NewChannelErrorArgs args) {
            OnNewChannelError(args);
            EventHandler<NewChannelErrorArgs> handlers = _NewChannelError;
            if(handlers != null) {
                handlers(o, args);
            }
        }
        
        protected virtual void Dispose(bool disposing) {
            if(disposing) {
                // Disposal order matches the IM provider: handle, then the error connection, then
                // the new channel connection, each guarded by finally.
                try {
                    m_embeddedp.Dispose();
                } finally {
                    try {
                        m_NewChannelErrorConnection.Dispose();
                    } finally {
                        m_NewChannelConnection.Dispose();
                    }
                }
            }
        }
        
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region engine
        private readonly ClientEngine m_engine;

        /// <summary>
        /// Keeps the engine that findOrCreateChannel forwards to; it is not checked for null here.
        /// </summary>
        internal YahooFileTransferChannelProvider(ClientEngine engine) {
            m_embeddedp = new NativeIMHandle();
            m_engine = engine;
        }

        /// <summary>
        /// The open channel with participant, or a new one. Channels that the other party opens are
        /// announced through NewChannel before their first message.
        /// </summary>
        public virtual IChannel findOrCreateChannel(IUser participant, ref YCPError error) {
            // Forwards to the engine's file transfer lookup with false as the third argument. The
            // result and error come straight from the engine.
            return m_engine.FindOrCreateFileTransferChannel(participant, ref error, false);
        }
        #endregion
    };
    
    /// <summary>
    /// Carries the same events and disposal as the other providers but holds no engine, so it never
    /// creates a channel.
    /// </summary>
    public class YahooPhotoSharingChannelProvider : IChannelProvider, IDisposable {
        private EventHandler<NewChannelArgs> _NewChannel;
        private readonly EventConnection m_NewChannelConnection;
        private EventHandler<NewChannelErrorArgs> _NewChannelError;
        private readonly EventConnection m_NewChannelErrorConnection;
        internal readonly NativeBuddyHandle m_embeddedp;
        
        protected virtual void OnNewChannel(NewChannelArgs e) {
        }
        public virtual event EventHandler<NewChannelArgs> NewChannel {
            add {
                _NewChannel = (EventHandler<NewChannelArgs>)Delegate.Combine(_NewChannel, value);
            }
            remove {
                EventHandler<NewChannelArgs> handlers = (EventHandler<NewChannelArgs>)Delegate.Remove(_NewChannel, value);
                _NewChannel = handlers;
                // Disconnection happens only when the list empties and the connection is set.
                if(handlers == null && m_NewChannelConnection.IsSet()) {
                    Module1.DisconnectEvent(EventConnection.op_MemberSelection(m_NewChannelConnection));
                }
            }
        }
        public virtual void raise_NewChannel(object o, NewChannelArgs args) {
            // The hook runs even when no handler is subscribed.
            OnNewChannel(args);
            EventHandler<NewChannelArgs> handlers = _NewChannel;
            if(handlers != null) {
                handlers(o, args);
            }
        }
        
        protected virtual void OnNewChannelError(NewChannelErrorArgs e) {
        }
        public virtual event EventHandler<NewChannelErrorArgs> NewChannelError {
            add {
                _NewChannelError = (EventHandler<NewChannelErrorArgs>)Delegate.Combine(_NewChannelError, value);
            }
            remove {
                EventHandler<NewChannelErrorArgs> handlers = (EventHandler<NewChannelErrorArgs>)Delegate.Remove(_NewChannelError, value);
                _NewChannelError = handlers;
                if(handlers == null && m_NewChannelErrorConnection.IsSet()) {
                    Module1.DisconnectEvent(EventConnection.op_MemberSelection(m_NewChannelErrorConnection));
                }
            }
        }
        public virtual void raise_NewChannelError(object o, NewChannelErrorArgs args) {
            OnNewChannelError(args);
            EventHandler<NewChannelErrorArgs> handlers = _NewChannelError;
            if(handlers != null) {
                handlers(o, args);
            }
        }
        
        protected virtual void Dispose(bool disposing) {
            if(disposing) {
                // Same guarded order as the other providers, so a throwing handle still lets both
                // connections be disposed.
                try {
                    m_embeddedp.Dispose();
                } finally {
                    try {
                        m_NewChannelErrorConnection.Dispose();
                    } finally {
                        m_NewChannelConnection.Dispose();
                    }
                }
            }
        }
        
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region engine
        /// <summary>
        /// Takes no engine; only the native handle is created.
        /// </summary>
        internal YahooPhotoSharingChannelProvider() {
            m_embeddedp = new NativeBuddyHandle();
        }

        /// <summary>
        /// The engine carries no photo sharing, so no channel is handed out.
        /// </summary>
        public virtual IChannel findOrCreateChannel(IUser participant, ref YCPError error) {
            // Overwrites whatever error the caller passed in, every time. Callers must test for
            // the null return before using the channel.
            error = new YCPError(YCPErrorCode.PELRAREX_NotImplemented, "YMSG.NotAvailable");
            return null;
        }
        #endregion
    };
    
    /// <summary>
    /// Same event and disposal pattern as the photo sharing provider, and like it, holds no engine
    /// and hands out no channel.
    /// </summary>
    public class YahooPluginChannelProvider : IChannelProvider, IDisposable {
        private EventHandler<NewChannelArgs> _NewChannel;
        private readonly EventConnection m_NewChannelConnection;
        private EventHandler<NewChannelErrorArgs> _NewChannelError;
        private readonly EventConnection m_NewChannelErrorConnection;
        internal readonly NativeGroupHandle m_embeddedp;
        
        protected virtual void OnNewChannel(NewChannelArgs e) {
        }
        public virtual event EventHandler<NewChannelArgs> NewChannel {
            add {
                _NewChannel = (EventHandler<NewChannelArgs>)Delegate.Combine(_NewChannel, value);
            }
            remove {
                EventHandler<NewChannelArgs> handlers = (EventHandler<NewChannelArgs>)Delegate.Remove(_NewChannel, value);
                _NewChannel = handlers;
                // The NewChannel connection is released only after the last handler is removed.
                if(handlers == null && m_NewChannelConnection.IsSet()) {
                    Module1.DisconnectEvent(EventConnection.op_MemberSelection(m_NewChannelConnection));
                }
            }
        }
        public virtual void raise_NewChannel(object o, NewChannelArgs args) {
            // The hook precedes subscribers; the local copy keeps the invocation stable while
            // handlers are removed.
            OnNewChannel(args);
            EventHandler<NewChannelArgs> handlers = _NewChannel;
            if(handlers != null) {
                handlers(o, args);
            }
        }
        
        protected virtual void OnNewChannelError(NewChannelErrorArgs e) {
        }
        public virtual event EventHandler<NewChannelErrorArgs> NewChannelError {
            add {
                _NewChannelError = (EventHandler<NewChannelErrorArgs>)Delegate.Combine(_NewChannelError, value);
            }
            remove {
                EventHandler<NewChannelErrorArgs> handlers = (EventHandler<NewChannelErrorArgs>)Delegate.Remove(_NewChannelError, value);
                _NewChannelError = handlers;
                if(handlers == null && m_NewChannelErrorConnection.IsSet()) {
                    Module1.DisconnectEvent(EventConnection.op_MemberSelection(m_NewChannelErrorConnection));
                }
            }
        }
        public virtual void raise_NewChannelError(object o, NewChannelErrorArgs args) {
            OnNewChannelError(args);
            EventHandler<NewChannelErrorArgs> handlers = _NewChannelError;
            if(handlers != null) {
                handlers(o, args);
            }
        }
        
        protected virtual void Dispose(bool disposing) {
            if(disposing) {
                // Each later Dispose call sits in a finally block, so all three run even if an
                // earlier one throws.
                try {
                    m_embeddedp.Dispose();
                } finally {
                    try {
                        m_NewChannelErrorConnection.Dispose();
                    } finally {
                        m_NewChannelConnection.Dispose();
                    }
                }
            }
        }
        
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region engine
        /// <summary>
        /// No engine is involved; the constructor only creates the native handle.
        /// </summary>
        internal YahooPluginChannelProvider() {
            m_embeddedp = new NativeGroupHandle();
        }

        /// <summary>
        /// The engine carries no plugins, so no channel is handed out.
        /// </summary>
        public virtual IChannel findOrCreateChannel(IUser participant, ref YCPError error) {
            // Always sets the NotImplemented error and returns null, whatever participant is
            // given, including null.
            error = new YCPError(YCPErrorCode.PELRAREX_NotImplemented, "YMSG.NotAvailable");
            return null;
        }
        #endregion
    };
}
