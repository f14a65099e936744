/*
 * Adapts a native channel provider handle to IChannelProvider and exposes two events, one for
 * newly found channels and one for failures while fetching them. Each raise_ method first calls a
 * protected virtual hook, which does nothing here, and then calls the subscribed handlers.
 * Removing the last handler disconnects the matching native connection. Interface calls forward to
 * the class's own methods, and disposal releases the handle and then both connections.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace BralaNex {
    public partial class YahooMediaChannelProvider : IChannelProvider, IDisposable {
        /// <summary>
        /// Handler list for NewChannel; null means there is no subscriber.
        /// </summary>
        private EventHandler<NewChannelArgs> _NewChannel;
        private readonly EventConnection m_NewChannelConnection;
        private EventHandler<NewChannelErrorArgs> _NewChannelError;
        private readonly EventConnection m_NewChannelErrorConnection;
        internal readonly ChannelProviderHandle m_embeddedp;

        /// <summary>
        /// Empty hook that derived classes can override; raise_NewChannel calls it before any
        /// handler, even when none is subscribed.
        /// </summary>
        protected virtual void OnNewChannel(NewChannelArgs args) {
        }

        public virtual event EventHandler<NewChannelArgs> NewChannel {
            add {
                _NewChannel = (EventHandler<NewChannelArgs>)Delegate.Combine(_NewChannel, value);
            }
            remove {
                EventHandler<NewChannelArgs> handlers = (EventHandler<NewChannelArgs>)Delegate.Remove(_NewChannel, value);
                _NewChannel = handlers;
                if (handlers == null) {
                    EventConnection connection = m_NewChannelConnection;
                    if (connection.IsSet()) {
                        NativeEvents.Disconnect(connection.Target);
                    }
                }
            }
        }

        /// <summary>
        /// The hook runs first and the handlers second, so an override sees the arguments before
        /// any subscriber does.
        /// </summary>
        public virtual void raise_NewChannel(object sender, NewChannelArgs args) {
            OnNewChannel(args);
            EventHandler<NewChannelArgs> handlers = _NewChannel;
            if (handlers != null) {
                handlers(sender, args);
            }
        }

        protected virtual void OnNewChannelError(NewChannelErrorArgs args) {
        }

        public virtual event EventHandler<NewChannelErrorArgs> NewChannelError {
            add {
                _NewChannelError = (EventHandler<NewChannelErrorArgs>)Delegate.Combine(_NewChannelError, value);
            }
            remove {
                EventHandler<NewChannelErrorArgs> handlers = (EventHandler<NewChannelErrorArgs>)Delegate.Remove(_NewChannelError, value);
                _NewChannelError = handlers;
                // Only the error event's own connection is disconnected here; the NewChannel
                // connection is left as it is.
                if (handlers == null) {
                    EventConnection connection = m_NewChannelErrorConnection;
                    if (connection.IsSet()) {
                        NativeEvents.Disconnect(connection.Target);
                    }
                }
            }
        }

        public virtual void raise_NewChannelError(object sender, NewChannelErrorArgs args) {
            OnNewChannelError(args);
            EventHandler<NewChannelErrorArgs> handlers = _NewChannelError;
            if (handlers != null) {
                handlers(sender, args);
            }
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                try {
                    m_embeddedp.Dispose();
                } finally {
                    // The nested finally blocks make each connection's Dispose run even if an
                    // earlier step throws; if several throw, only the last exception reaches the
                    // caller.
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

        #region IChannelProvider Members

        bool IChannelProvider.GetChannelList() {
            return this.GetChannelList();
        }

        bool IChannelProvider.GetProgramList(String channelId) {
            return this.GetProgramList(channelId);
        }

        /// <summary>
        /// The callback is passed through unchanged to the class's own
        /// GetProgramPlaybackInformation.
        /// </summary>
        bool IChannelProvider.GetProgramPlaybackInformation(String programId, GetProgramPlaybackInformationCallback callback) {
            return this.GetProgramPlaybackInformation(programId, callback);
        }

        IChannel IChannelProvider.GetChannelDetails(String channelId) {
            return this.GetChannelDetails(channelId);
        }

        #endregion
    }
}
