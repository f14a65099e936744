/*
 * Models a one-to-one IM channel with a single participant, sending text and typing notices
 * through a ClientEngine and exposing events for property changes, received and sent messages,
 * send errors and participant changes. Each event keeps its own delegate list, and removing the
 * last handler disconnects that event's connection when the connection is set. The raise_ methods,
 * apart from raise_PropertyChanged, call a protected On hook first and then the handlers. The
 * channel starts Active; close moves it to Closed once, tells the engine, and raises
 * PropertyChanged unless notifications are disabled, after which both send methods return an
 * invalid-state error without sending. Dispose(true) releases the embedded channel and then every
 * connection.
 */
using System;
using System.ComponentModel;

namespace BralaNex{   
    public class YahooIMChannel : IChannel , System.IDisposable
    {
        /// <summary>
        /// Created in the constructor and disposed first in Dispose(true).
        /// </summary>
        internal readonly EmbeddedChannel m_embeddedp;

        #region Events
        /// <summary>
        /// Backing delegate list for PropertyChanged; null while no handler is attached.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        /// <summary>
        /// Event triggered when a property has changed
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Delegate.Combine appends, so adding the same handler twice makes it run twice
                // per raise.
                _PropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(_PropertyChanged, value);
            }
            remove
            {
                // Delegate.Remove drops the last matching occurrence and yields null once the list
                // is empty.
                PropertyChangedEventHandler handler = (PropertyChangedEventHandler)Delegate.Remove(_PropertyChanged, value);
                _PropertyChanged = handler;
                // Removing a handler that is not attached leaves the list unchanged. If the list
                // was already empty, handler is still null and the disconnect check runs again,
                // guarded only by IsSet.
                if (handler == null)
                {
                    EventConnection connection = m_PropertyChangedConnection;
                    if (connection.IsSet())
                    {
                        Module1.Disconnect(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Copying the field to a local first means a handler removed between the null check and
        /// the call cannot leave a null delegate to invoke.
        /// </summary>
        public virtual void raise_PropertyChanged(object o, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler propertyChanged = _PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(o, e);
            }
        }

        private EventHandler<MessageReceivedArgs> _MessageReceived;
        private readonly EventConnection m_MessageReceivedConnection;
        /// <summary>
        /// Event triggered when a message was received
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
                // Same removal pattern as PropertyChanged: the connection is disconnected only
                // when the list becomes empty.
                EventHandler<MessageReceivedArgs> handler = (EventHandler<MessageReceivedArgs>)Delegate.Remove(_MessageReceived, value);
                _MessageReceived = handler;
                if (handler == null)
                {
                    EventConnection connection = m_MessageReceivedConnection;
                    if (connection.IsSet())
                    {
                        Module1.Disconnect(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }
        /// <summary>
        /// OnMessageReceived runs before any subscriber, so an override in a subclass sees the args
        /// first; the base hook does nothing.
        /// </summary>
        public virtual void raise_MessageReceived(object o, MessageReceivedArgs args)
        {
            OnMessageReceived(args);
            EventHandler<MessageReceivedArgs> messageReceived = _MessageReceived;
            if (messageReceived != null)
            {
                messageReceived(o, args);
            }
        }

        private EventHandler<MessageSentErrorArgs> _MessageSentError;
        private readonly EventConnection m_MessageSentErrorConnection;
        /// <summary>
        /// Event triggered when message sending was failed
        /// </summary>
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
                EventHandler<MessageSentErrorArgs> handler = (EventHandler<MessageSentErrorArgs>)Delegate.Remove(_MessageSentError, value);
                _MessageSentError = handler;
                if (handler == null)
                {
                    EventConnection connection = m_MessageSentErrorConnection;
                    if (connection.IsSet())
                    {
                        Module1.Disconnect(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }
        public virtual void raise_MessageSentError(object o, MessageSentErrorArgs args)
        {
            OnMessageSentError(args);
            EventHandler<MessageSentErrorArgs> messageSentError = _MessageSentError;
            if (messageSentError != null)
            {
                messageSentError(o, args);
            }
        }

        /// <summary>
        /// MessageSent reuses MessageReceivedArgs, so a sent message reaches handlers in the same
        /// shape as a received one.
        /// </summary>
        private EventHandler<MessageReceivedArgs> _MessageSent;
        private readonly EventConnection m_MessageSentConnection;
        /// <summary>
        /// Event triggered when message sending was successful
        /// </summary>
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
                EventHandler<MessageReceivedArgs> handler = (EventHandler<MessageReceivedArgs>)Delegate.Remove(_MessageSent, value);
                _MessageSent = handler;
                if (handler == null)
                {
                    EventConnection connection = m_MessageSentConnection;
                    if (connection.IsSet())
                    {
                        Module1.Disconnect(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }
        /// <summary>
        /// sendIM calls this only after the engine reports success.
        /// </summary>
        public virtual void raise_MessageSent(object o, MessageReceivedArgs args)
        {
            OnMessageSent(args);
            EventHandler<MessageReceivedArgs> eventHandler = _MessageSent;
            if (eventHandler != null)
            {
                eventHandler(o, args);
            }
        }

        /// <summary>
        /// The participant events follow the same add, remove and raise pattern as the message
        /// events.
        /// </summary>
        private EventHandler<ParticipantChangedArgs> _ParticipantAdded;
        private readonly EventConnection m_ParticipantAddedConnection;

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
                EventHandler<ParticipantChangedArgs> handler = (EventHandler<ParticipantChangedArgs>)Delegate.Remove(_ParticipantAdded, value);
                _ParticipantAdded = handler;
                if (handler == null)
                {
                    EventConnection connection = m_ParticipantAddedConnection;
                    if (connection.IsSet())
                    {
                        Module1.Disconnect(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }
        public virtual void raise_ParticipantAdded(object o, ParticipantChangedArgs args)
        {
            OnParticipantAdded(args);
            EventHandler<ParticipantChangedArgs> participantAdded = _ParticipantAdded;
            if (participantAdded != null)
            {
                participantAdded(o, args);
            }
        }

        private EventHandler<ParticipantChangedArgs> _ParticipantRemoved;
        private readonly EventConnection m_ParticipantRemovedConnection;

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
                EventHandler<ParticipantChangedArgs> handler = (EventHandler<ParticipantChangedArgs>)Delegate.Remove(_ParticipantRemoved, value);
                _ParticipantRemoved = handler;
                if (handler == null)
                {
                    EventConnection connection = m_ParticipantRemovedConnection;
                    if (connection.IsSet())
                    {
                        Module1.Disconnect(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }
        public virtual void raise_ParticipantRemoved(object o, ParticipantChangedArgs args)
        {
            OnParticipantRemoved(args);
            EventHandler<ParticipantChangedArgs> participantRemoved = _ParticipantRemoved;
            if (participantRemoved != null)
            {
                participantRemoved(o, args);
            }
        }
        #endregion

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// When disposing is false nothing is released.
			if (disposing)
			{
				// Each Dispose sits in the finally of the one before, so every later Dispose still
				// runs if an earlier one throws; if several throw, the exception from the last one
				// replaces the earlier ones.
				try
				{
					m_embeddedp.Dispose();
				}
				finally
				{
					try
					{
						m_ParticipantRemovedConnection.Dispose();
					}
					finally
					{
						try
						{
							m_ParticipantAddedConnection.Dispose();
						}
						finally
						{
							try
							{
								m_MessageSentConnection.Dispose();
							}
							finally
							{
								try
								{
									m_MessageSentErrorConnection.Dispose();
								}
								finally
								{
									try
									{
										m_MessageReceivedConnection.Dispose();
									}
									finally
									{
										m_PropertyChangedConnection.Dispose();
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
            Dispose(true);
            // Dispose(true) has already released everything, so finalization is not needed.
            GC.SuppressFinalize(this);
        }

		#region engine
		internal readonly ClientEngine m_engine;
		internal readonly YahooUser m_participant;
		/// <summary>
		/// Holds the one participant added in the constructor; getParticipants returns this same
		/// instance, so callers see later changes to it.
		/// </summary>
		private readonly UserCollection m_participants = new UserCollection();
		private ChannelState m_state = ChannelState.Active;

		internal YahooIMChannel(ClientEngine engine, YahooUser participant)
		{
			m_embeddedp = new EmbeddedChannel();
			m_engine = engine;
			m_participant = participant;
			// The participant is added to the collection as well as stored on its own, so
			// m_participant and the collection start out in step.
			m_participants.AddItem(participant);
		}

		public virtual ChannelState state { get { return m_state; } }
		public virtual UserCollection getParticipants() { return m_participants; }

		/// <summary>
		/// The channel carries nothing more; the provider hands out a new one for this user on next use.
		/// </summary>
		public virtual void close()
		{
			// The guard makes close safe to call repeatedly: a second call neither notifies the
			// engine again nor raises PropertyChanged.
			if (m_state != ChannelState.Closed)
			{
				m_state = ChannelState.Closed;
				// The engine is told before PropertyChanged fires, so handlers see state already
				// Closed and the engine already updated.
				m_engine.ChannelClosed(this);
				NotifyPropertyChanged("state");
			}
		}

		/// <summary>
		/// The typing message delivered on this channel; later notices flip its isTyping.
		/// </summary>
		internal YahooTypingMessage m_typingMessage;

		/// <summary>
		/// Sends text to the other party; on success MessageSent brings it back as our own IIMMessage.
		/// </summary>
		public virtual void sendIM(string text, ref YCPError error)
		{
			// A closed channel sets error to an invalid-state code and sends nothing.
			if (m_state == ChannelState.Closed)
			{
				error = new YCPError(YCPErrorCode.PELRAREX_InvalidState, "YMSG.ChannelClosed");
				return;
			}
			// A null text goes out as an empty string, and the engine's result replaces whatever
			// error value the caller passed in.
			error = m_engine.Send(WireProtocol.IM, m_participant.yahooUserId, text ?? string.Empty);
			// On failure only error reports it; this method does not raise MessageSentError.
			if (error.Succeeded())
			{
				// The echoed message is authored by the engine's own user and stamped with local
				// time at sending; text is coalesced again so a null becomes an empty string here
				// too.
				raise_MessageSent(this, new MessageReceivedArgs(this, new YahooIMMessage(this, m_engine.m_myself, text ?? string.Empty, DateTime.Now)));
			}
		}

		/// <summary>
		/// MarshalAs U1 makes the bool cross interop as a single byte.
		/// </summary>
		public virtual void sendTypingNotification([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool typing, ref YCPError error)
		{
			if (m_state == ChannelState.Closed)
			{
				error = new YCPError(YCPErrorCode.PELRAREX_InvalidState, "YMSG.ChannelClosed");
				return;
			}
			// The flag is encoded by WireProtocol.Bool and sent; no local event is raised for it.
			error = m_engine.Send(WireProtocol.Typing, m_participant.yahooUserId, WireProtocol.Bool(typing));
		}

		/// <summary>
		/// Defaults to false, so property notifications start enabled.
		/// </summary>
		private bool m_notificationsOff;

		/// <summary>
		/// Property reads and XML output are delegated to PropertyContainer with this channel as
		/// the source.
		/// </summary>
		public virtual string getStringProperty(string propertyName) { return PropertyContainer.GetStringProperty(this, propertyName); }
		public virtual string toXML() { return PropertyContainer.ToXml(this); }
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool getPropertyNotificationsOn() { return !m_notificationsOff; }
		public virtual void disablePropertyNotifications() { m_notificationsOff = true; }
		public virtual void enablePropertyNotifications() { m_notificationsOff = false; }

		/// <summary>
		/// Raises PropertyChanged unless notifications are disabled.
		/// </summary>
		internal void NotifyPropertyChanged(string name)
		{
			// While disabled, changes such as close still take effect but no PropertyChanged is
			// raised, and nothing is replayed when notifications are enabled again.
			if (!m_notificationsOff)
			{
				raise_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}
		#endregion
	}
}
