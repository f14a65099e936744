/*
 * Wraps an invite-capable conversation session. It accepts participant additions and outgoing
 * messages by passing new command objects to QueueCommand. PropertyChanged subscribers live in one
 * delegate list, and the paired EventConnection is disconnected when the last one leaves, if it
 * reports that it is set. Participants exposes the internal list read-only. Disconnect stops the
 * session and clears IsChannelActive. Dispose releases the embedded handle and then the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IMLib2;

namespace BralaNex
{
    public partial class YahooPluginSession : IInviteSession, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        internal readonly UcNativeHandle m_embeddedp;

        /// <summary>
        /// Backing list for Participants. Callers get only a read-only view of it.
        /// </summary>
        private List<string> _Participants;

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
                // This disconnects only when Delegate.Remove has left no handlers and the
                // connection reports that it is set.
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

        public IList<string> Participants 
        { 
            get 
            {
                // AsReadOnly wraps this same list rather than copying it, so later changes to
                // _Participants show through the returned view.
                return _Participants.AsReadOnly();
            } 
        }

        public string ProtocolName 
        { 
            get 
            { 
                return "Yahoo"; 
            } 
        }


        public bool CanAddParticipant(string participant)
        {
            // Every participant is accepted, including null or empty names.
            return true;
        }


        public void AddParticipant(string contact)
        {
            // The contact is added later through a queued AddParticipantCommand, not here.
            QueueCommand(new AddParticipantCommand(contact));
        }

        public void SendMessage(IMLib2.Message message)
        {
            QueueCommand(new SendMessageCommand(message));
        }

        // Disconnect or leave the conversation.
        // Sets IsChannelActive to false
        public void Disconnect()
        {
            // StartStop(false) is called before IsChannelActive is cleared.
            StartStop(false);
            IsChannelActive = false;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure the connection is disposed even if disposing the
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
