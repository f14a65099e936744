/*
 * Wraps one file transfer channel to a single remote user. It keeps a NativeFileTransfer, the
 * channel state and the participant list, and hands every start, accept, decline and cancel
 * request to the ClientEngine that built it. Each of the six events has its own delegate field and
 * EventConnection; when the last handler is removed, remove passes that connection to Module1.hge.
 * Every raise_ method except raise_PropertyChanged runs an overridable On hook first and then the
 * handlers. close() marks the channel Closed, tells the engine and raises PropertyChanged for
 * "state"; Dispose releases the native object and then each connection.
 */
namespace BralaNex
{
	public class YahooFileTransferChannel : IFileTransferChannel, System.IDisposable
	{
		/// <summary>
		/// Handler list behind PropertyChanged; it is null when nobody listens, and
		/// raise_PropertyChanged and the remove accessor both test for that.
		/// </summary>
		private System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;
		/// <summary>
		/// Used only when the last PropertyChanged handler is removed and in Dispose(bool).
		/// </summary>
		private readonly EventConnection m_PropertyChangedConnection;
		private System.EventHandler<MessageReceivedArgs> _MessageReceived;
		private readonly EventConnection m_MessageReceivedConnection;
		private System.EventHandler<MessageSentErrorArgs> _MessageSentError;
		private readonly EventConnection m_MessageSentErrorConnection;
		/// <summary>
		/// MessageSent reuses MessageReceivedArgs, so sent and received messages reach handlers as
		/// the same argument type.
		/// </summary>
		private System.EventHandler<MessageReceivedArgs> _MessageSent;
		private readonly EventConnection m_MessageSentConnection;
		private System.EventHandler<ParticipantChangedArgs> _ParticipantAdded;
		private readonly EventConnection m_ParticipantAddedConnection;
		private System.EventHandler<ParticipantChangedArgs> _ParticipantRemoved;
		private readonly EventConnection m_ParticipantRemovedConnection;
		/// <summary>
		/// Native object owned by this channel, built in the constructor and disposed first in
		/// Dispose(bool).
		/// </summary>
		internal readonly NativeFileTransfer m_embeddedp;

		public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Delegate.Combine appends the handler; adding the same handler twice makes it run
				// twice on each raise.
				_PropertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(_PropertyChanged, value)));
			}
			remove
			{
				EventConnection connection;
				// Delegate.Remove drops the last matching occurrence of value; removing a handler
				// that was never added leaves the list as it was.
				System.ComponentModel.PropertyChangedEventHandler delegateRemove = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(_PropertyChanged, value)));
				_PropertyChanged = delegateRemove;
				// The connection is handed to Module1.hge only once the list is empty, and only if
				// IsSet reports it as set.
				if (delegateRemove == null)
				{
					connection = m_PropertyChangedConnection;
					if (connection.IsSet())
					{
						Module1.hge(EventConnection.op_MemberSelection(connection));
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_PropertyChanged(object o, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The field is copied to a local so the null check and the call use the same delegate,
			// even if a handler is removed in between.
			System.ComponentModel.PropertyChangedEventHandler handler = _PropertyChanged;
			if ((handler != null))
			{
				handler(o, e);
			}
		}

		/// <summary>
		/// Hook that runs before the MessageReceived handlers; it does nothing here and is there
		/// for subclasses to override.
		/// </summary>
		protected virtual void OnMessageReceived(MessageReceivedArgs args)
		{
			return;
		}

		public virtual event System.EventHandler<MessageReceivedArgs> MessageReceived
		{
			add
			{
				_MessageReceived = ((System.EventHandler<MessageReceivedArgs>)(System.Delegate.Combine(_MessageReceived, value)));
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<MessageReceivedArgs> delegateRemove = ((System.EventHandler<MessageReceivedArgs>)(System.Delegate.Remove(_MessageReceived, value)));
				_MessageReceived = delegateRemove;
				if (delegateRemove == null)
				{
					connection = m_MessageReceivedConnection;
					if (connection.IsSet())
					{
						Module1.hge(EventConnection.op_MemberSelection(connection));
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_MessageReceived(object o, MessageReceivedArgs args)
		{
			// The hook runs first, so an override sees every message even when no handler is
			// attached.
			OnMessageReceived(args);
			System.EventHandler<MessageReceivedArgs> handler = _MessageReceived;
			if ((handler != null))
			{
				handler(o, args);
			}
		}

		protected virtual void OnMessageSentError(MessageSentErrorArgs args)
		{
			return;
		}

		public virtual event System.EventHandler<MessageSentErrorArgs> MessageSentError
		{
			add
			{
				_MessageSentError = ((System.EventHandler<MessageSentErrorArgs>)(System.Delegate.Combine(_MessageSentError, value)));
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<MessageSentErrorArgs> delegateRemove = ((System.EventHandler<MessageSentErrorArgs>)(System.Delegate.Remove(_MessageSentError, value)));
				_MessageSentError = delegateRemove;
				if (delegateRemove == null)
				{
					connection = m_MessageSentErrorConnection;
					if (connection.IsSet())
					{
						Module1.hge(EventConnection.op_MemberSelection(connection));
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_MessageSentError(object o, MessageSentErrorArgs args)
		{
			// An override of OnMessageSentError runs before any handler sees the error.
			OnMessageSentError(args);
			System.EventHandler<MessageSentErrorArgs> handler = _MessageSentError;
			if ((handler != null))
			{
				handler(o, args);
			}
		}

		protected virtual void OnMessageSent(MessageReceivedArgs args)
		{
			return;
		}

		public virtual event System.EventHandler<MessageReceivedArgs> MessageSent
		{
			add
			{
				_MessageSent = ((System.EventHandler<MessageReceivedArgs>)(System.Delegate.Combine(_MessageSent, value)));
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<MessageReceivedArgs> delegateRemove = ((System.EventHandler<MessageReceivedArgs>)(System.Delegate.Remove(_MessageSent, value)));
				_MessageSent = delegateRemove;
				if (delegateRemove == null)
				{
					connection = m_MessageSentConnection;
					if (connection.IsSet())
					{
						Module1.hge(EventConnection.op_MemberSelection(connection));
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_MessageSent(object o, MessageReceivedArgs args)
		{
			// Same order as the other raise_ methods: the hook runs first, then the handlers, with
			// o as the sender.
			OnMessageSent(args);
			System.EventHandler<MessageReceivedArgs> handler = _MessageSent;
			if ((handler != null))
			{
				handler(o, args);
			}
		}

		protected virtual void OnParticipantAdded(ParticipantChangedArgs args)
		{
			return;
		}

		public virtual event System.EventHandler<ParticipantChangedArgs> ParticipantAdded
		{
			add
			{
				_ParticipantAdded = ((System.EventHandler<ParticipantChangedArgs>)(System.Delegate.Combine(_ParticipantAdded, value)));
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<ParticipantChangedArgs> delegateRemove = ((System.EventHandler<ParticipantChangedArgs>)(System.Delegate.Remove(_ParticipantAdded, value)));
				_ParticipantAdded = delegateRemove;
				if (delegateRemove == null)
				{
					connection = m_ParticipantAddedConnection;
					if (connection.IsSet())
					{
						Module1.hge(EventConnection.op_MemberSelection(connection));
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_ParticipantAdded(object o, ParticipantChangedArgs args)
		{
			OnParticipantAdded(args);
			System.EventHandler<ParticipantChangedArgs> handler = _ParticipantAdded;
			if ((handler != null))
			{
				handler(o, args);
			}
		}

		protected virtual void OnParticipantRemoved(ParticipantChangedArgs args)
		{
			return;
		}

		public virtual event System.EventHandler<ParticipantChangedArgs> ParticipantRemoved
		{
			add
			{
				_ParticipantRemoved = ((System.EventHandler<ParticipantChangedArgs>)(System.Delegate.Combine(_ParticipantRemoved, value)));
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<ParticipantChangedArgs> delegateRemove = ((System.EventHandler<ParticipantChangedArgs>)(System.Delegate.Remove(_ParticipantRemoved, value)));
				_ParticipantRemoved = delegateRemove;
				if (delegateRemove == null)
				{
					connection = m_ParticipantRemovedConnection;
					if (connection.IsSet())
					{
						Module1.hge(EventConnection.op_MemberSelection(connection));
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_ParticipantRemoved(object o, ParticipantChangedArgs args)
		{
			OnParticipantRemoved(args);
			System.EventHandler<ParticipantChangedArgs> handler = _ParticipantRemoved;
			if ((handler != null))
			{
				handler(o, args);
			}
		}

		/// <summary>
		/// With disposing false nothing is released. Otherwise the native object goes first, then
		/// the six connections in reverse of declaration order. Each step sits in a finally block,
		/// so a throw from one Dispose still lets the rest run; an exception from a later step
		/// replaces an earlier one.
		/// </summary>
		protected virtual void Dispose(
				[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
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
		}

		public void Dispose()
		{
			Dispose(true);
			// SuppressFinalize keeps the garbage collector from finalizing this object once
			// everything has been released.
			System.GC.SuppressFinalize(this);
		}

		#region engine
		/// <summary>
		/// Engine that created the channel; it gets every transfer request and the close notice.
		/// </summary>
		internal readonly ClientEngine m_engine;
		/// <summary>
		/// The single remote user this channel talks to; it is also the first entry of
		/// m_participants.
		/// </summary>
		internal readonly YahooUser m_participant;
		private readonly UserCollection m_participants = new UserCollection();
		/// <summary>
		/// Starts Active; close() is the only code here that changes it.
		/// </summary>
		private ChannelState m_state = ChannelState.Active;

		internal YahooFileTransferChannel(ClientEngine engine, YahooUser participant)
		{
			m_embeddedp = new NativeFileTransfer();
			m_engine = engine;
			m_participant = participant;
			// The remote user goes into the list at construction, so getParticipants holds that
			// user from the start.
			m_participants.AddItem(participant);
		}

		public virtual ChannelState state { get { return m_state; } }
		/// <summary>
		/// Returns the field itself, not a copy, so callers see and can change the same collection.
		/// </summary>
		public virtual UserCollection getParticipants() { return m_participants; }

		/// <summary>
		/// The channel carries nothing more; the provider hands out a new one for this user on next use.
		/// </summary>
		public virtual void close()
		{
			// A second close() finds the state already Closed and does nothing, so the engine is
			// told once and the notification is raised once.
			if (m_state != ChannelState.Closed)
			{
				// The state changes before the engine call, so it already reads Closed while
				// ChannelClosed runs and when listeners are notified.
				m_state = ChannelState.Closed;
				m_engine.ChannelClosed(this);
				// The state still changes when property notifications are disabled; only the event
				// is skipped.
				NotifyPropertyChanged("state");
			}
		}

		/// <summary>
		/// Invites the other party to take the files; MessageSent brings the invite back. The files go
		/// once the other party accepts; the invite's session reports progress and the end.
		/// </summary>
		public virtual void beginNewFileTransfer(System.Collections.ArrayList filePaths, ref YCPError error)
		{
			// On a closed channel, error is set to PELRAREX_InvalidState and the engine is never
			// called; otherwise error is whatever the engine leaves in it.
			if (m_state == ChannelState.Closed)
			{
				error = new YCPError(YCPErrorCode.PELRAREX_InvalidState, "YMSG.ChannelClosed");
				return;
			}
			m_engine.BeginFileTransfer(this, filePaths, ref error);
		}

		/// <summary>
		/// Takes the files of an incoming invite into folder (created if missing).
		/// </summary>
		public virtual void acceptInvite(IFileTransferMessage invite, string folder, ref YCPError error)
		{
			// Unlike beginNewFileTransfer, there is no closed-state check here; whether the invite
			// can be taken is left to the engine.
			m_engine.AcceptInvite(this, invite, folder, ref error);
		}

		public virtual void declineInvite(IFileTransferMessage invite, ref YCPError error)
		{
			m_engine.DeclineInvite(this, invite, ref error);
		}

		/// <summary>
		/// Stops a transfer in any state before its end, on either side.
		/// </summary>
		public virtual void cancelSession(IInviteSession session, ref YCPError error)
		{
			// Goes straight to the engine with this channel, also without a state check.
			m_engine.CancelTransfer(this, session, ref error);
		}

		/// <summary>
		/// False by default, so notifications start enabled; the methods below only read or flip
		/// it.
		/// </summary>
		private bool m_notificationsOff;

		/// <summary>
		/// PropertyContainer does the property lookup and XML output for this object.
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
			if (!m_notificationsOff)
			{
				// The channel itself is the sender, and name is the property that changed, such as
				// "state" from close().
				raise_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}
		#endregion
	}
}
