/*
 * Wraps a conversation channel that supports invitations, exposing six events, conversation
 * details, and invitation data. Each event has its own delegate list and its own EventConnection.
 * When an event's last subscriber is removed, that connection is disconnected if it reports that
 * it is set. Each raise_ method except raise_PropertyChanged first calls a protected virtual On
 * hook, which is empty here, and then calls the subscribers. The conversation name, inviter name,
 * inviter message and participant list are all read from the plugin's CookieA to CookieD values.
 * Dispose releases the embedded handle and then all six connections, each in its own finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IMLib2;

namespace BralaNex
{
    public partial class YahooPluginChannel : IChannelWithInvitation, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        /// <summary>
        /// Each event below uses the same pairing: a delegate list that is null when empty, plus a
        /// connection that is dropped once that list empties.
        /// </summary>
        private EventHandler<MessageReceivedArgs> _MessageReceived;
        private readonly EventConnection m_MessageReceivedConnection;
        private EventHandler<MessageSentErrorArgs> _MessageSentError;
        private readonly EventConnection m_MessageSentErrorConnection;
        /// <summary>
        /// Sent messages are reported with MessageReceivedArgs, the same argument type that
        /// MessageReceived uses.
        /// </summary>
        private EventHandler<MessageReceivedArgs> _MessageSent;
        private readonly EventConnection m_MessageSentConnection;
        private EventHandler<ParticipantChangedArgs> _ParticipantAdded;
        private readonly EventConnection m_ParticipantAddedConnection;
        private EventHandler<ParticipantChangedArgs> _ParticipantRemoved;
        private readonly EventConnection m_ParticipantRemovedConnection;
        internal readonly UdNativeHandle m_embeddedp;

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
                // The connection is checked with IsSet first, so removing the last handler when no
                // connection was made does not call Disconnect.
                if (handlers == null && m_PropertyChangedConnection.IsSet())
                {
                    m_PropertyChangedConnection.Disconnect();
                }
            }
        }

        public virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handlers = _PropertyChanged;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        /// <summary>
        /// This empty hook lets a subclass react before subscribers are called, because
        /// raise_MessageReceived calls it first.
        /// </summary>
        protected virtual void OnMessageReceived(MessageReceivedArgs e)
        {
        }

        public virtual event EventHandler<MessageReceivedArgs> MessageReceived
        {
            add
            {
                _MessageReceived = (EventHandler<MessageReceivedArgs>)Delegate.Combine(_MessageReceived, value);
            }
            remove
            {
                // Delegate.Remove returns null only when no handlers remain. Removing an unknown
                // handler returns the list unchanged, so the connection stays up.
                EventHandler<MessageReceivedArgs> handlers = (EventHandler<MessageReceivedArgs>)Delegate.Remove(_MessageReceived, value);
                _MessageReceived = handlers;
                if (handlers == null && m_MessageReceivedConnection.IsSet())
                {
                    m_MessageReceivedConnection.Disconnect();
                }
            }
        }

        public virtual void raise_MessageReceived(object sender, MessageReceivedArgs e)
        {
            // The hook runs even when there are no subscribers, because it is called before the
            // null check.
            OnMessageReceived(e);
            // The list is read once into a local, so a subscriber removed during the call cannot
            // make this invoke null.
            EventHandler<MessageReceivedArgs> handlers = _MessageReceived;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        protected virtual void OnMessageSentError(MessageSentErrorArgs e)
        {
        }

        public virtual event EventHandler<MessageSentErrorArgs> MessageSentError
        {
            add
            {
                _MessageSentError = (EventHandler<MessageSentErrorArgs>)Delegate.Combine(_MessageSentError, value);
            }
            remove
            {
                EventHandler<MessageSentErrorArgs> handlers = (EventHandler<MessageSentErrorArgs>)Delegate.Remove(_MessageSentError, value);
                _MessageSentError = handlers;
                if (handlers == null && m_MessageSentErrorConnection.IsSet())
                {
                    m_MessageSentErrorConnection.Disconnect();
                }
            }
        }

        public virtual void raise_MessageSentError(object sender, MessageSentErrorArgs e)
        {
            // The same order applies here: the hook runs first, then the subscribers receive the
            // same args object.
            OnMessageSentError(e);
            EventHandler<MessageSentErrorArgs> handlers = _MessageSentError;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        protected virtual void OnMessageSent(MessageReceivedArgs e)
        {
        }

        public virtual event EventHandler<MessageReceivedArgs> MessageSent
        {
            add
            {
                _MessageSent = (EventHandler<MessageReceivedArgs>)Delegate.Combine(_MessageSent, value);
            }
            remove
            {
                EventHandler<MessageReceivedArgs> handlers = (EventHandler<MessageReceivedArgs>)Delegate.Remove(_MessageSent, value);
                _MessageSent = handlers;
                if (handlers == null && m_MessageSentConnection.IsSet())
                {
                    m_MessageSentConnection.Disconnect();
                }
            }
        }

        public virtual void raise_MessageSent(object sender, MessageReceivedArgs e)
        {
            // The hook receives the same MessageReceivedArgs object that is then passed to
            // MessageSent subscribers.
            OnMessageSent(e);
            EventHandler<MessageReceivedArgs> handlers = _MessageSent;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        protected virtual void OnParticipantAdded(ParticipantChangedArgs e)
        {
        }

        public virtual event EventHandler<ParticipantChangedArgs> ParticipantAdded
        {
            add
            {
                _ParticipantAdded = (EventHandler<ParticipantChangedArgs>)Delegate.Combine(_ParticipantAdded, value);
            }
            remove
            {
                EventHandler<ParticipantChangedArgs> handlers = (EventHandler<ParticipantChangedArgs>)Delegate.Remove(_ParticipantAdded, value);
                _ParticipantAdded = handlers;
                // This is the same pattern for participant additions: the connection is dropped
                // only when the last handler is gone.
                if (handlers == null && m_ParticipantAddedConnection.IsSet())
                {
                    m_ParticipantAddedConnection.Disconnect();
                }
            }
        }

        public virtual void raise_ParticipantAdded(object sender, ParticipantChangedArgs e)
        {
            // An override of OnParticipantAdded sees each addition before any subscriber does.
            OnParticipantAdded(e);
            EventHandler<ParticipantChangedArgs> handlers = _ParticipantAdded;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        protected virtual void OnParticipantRemoved(ParticipantChangedArgs e)
        {
        }

        public virtual event EventHandler<ParticipantChangedArgs> ParticipantRemoved
        {
            add
            {
                _ParticipantRemoved = (EventHandler<ParticipantChangedArgs>)Delegate.Combine(_ParticipantRemoved, value);
            }
            remove
            {
                EventHandler<ParticipantChangedArgs> handlers = (EventHandler<ParticipantChangedArgs>)Delegate.Remove(_ParticipantRemoved, value);
                _ParticipantRemoved = handlers;
                if (handlers == null && m_ParticipantRemovedConnection.IsSet())
                {
                    m_ParticipantRemovedConnection.Disconnect();
                }
            }
        }

        public virtual void raise_ParticipantRemoved(object sender, ParticipantChangedArgs e)
        {
            // Removal events follow the same order: the virtual hook first, then the delegate list
            // copied to a local.
            OnParticipantRemoved(e);
            EventHandler<ParticipantChangedArgs> handlers = _ParticipantRemoved;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        public string ConversationName
        {
            get
            {
                // The conversation name is CookieA itself. Nothing is stored on the channel.
                return _plugin.CookieA;
            }
        }


        // Aborts an outstanding invitation.
        public void CancelInvite()
        {
            // A new RejectInvitationCommand is queued on each call rather than the invitation
            // being ended here.
            QueueCommand(new RejectInvitationCommand());
        }

        // The contact name of the person inviting this user to join the conversation.
        public string InviterName
        {
            get
            {
                return _plugin.CookieB;
            }
            set
            {
                // The setter writes straight through to CookieB, so the getter returns exactly
                // what was last set.
                _plugin.CookieB = value;
            }
        }

        // If this is an incoming invitation, the message accompanying that invitation.
        public string InviterMessage
        {
            get
            {
                return _plugin.CookieC;
            }
            set
            {
                // As with InviterName, CookieC is the only storage for this value.
                _plugin.CookieC = value;
            }
        }

        public IList<string> Participants
        {
            get
            {
                // CookieD is split on commas, so "a,b" gives ["a", "b"] and "a,,b" gives three
                // entries with an empty middle one. An empty CookieD gives one empty entry, and a
                // null CookieD throws NullReferenceException.
                List<string> participants = new List<string>(_plugin.CookieD.Split(new char[]{','}));
                // Each read builds a fresh list, so the read-only wrapper reflects CookieD at the
                // time of the call only.
                return participants.AsReadOnly();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each nested finally makes sure the later connections are disposed even if an
                // earlier Dispose throws. The connections are disposed in reverse order of their
                // declaration.
                try
                {
                    ((IDisposable)m_embeddedp).Dispose();
                }
                finally
                {
                    try
                    {
                        ((IDisposable)m_ParticipantRemovedConnection).Dispose();
                    }
                    finally
                    {
                        try
                        {
                            ((IDisposable)m_ParticipantAddedConnection).Dispose();
                        }
                        finally
                        {
                            try
                            {
                                ((IDisposable)m_MessageSentConnection).Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    ((IDisposable)m_MessageSentErrorConnection).Dispose();
                                }
                                finally
                                {
                                    // The PropertyChanged connection, declared first, is disposed
                                    // last, inside the innermost finally.
                                    try
                                    {
                                        ((IDisposable)m_MessageReceivedConnection).Dispose();
                                    }
                                    finally
                                    {
                                        ((IDisposable)m_PropertyChangedConnection).Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            // SuppressFinalize tells the runtime not to run a finalizer for this object once it
            // has been disposed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
