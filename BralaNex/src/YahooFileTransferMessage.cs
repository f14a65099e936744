/*
 * Holds one file transfer invite message: the channel it belongs to, the sender, the invite type
 * and the session it opens, plus a timestamp read from the clock at construction. It owns a
 * NativeFileMessage, which Dispose releases before its PropertyChanged connection.
 * PropertyContainer handles property lookup, XML output and type checks, and every native pointer
 * getter returns null. Nothing in the class calls raise_PropertyChanged, so the notification
 * switch only changes what getPropertyNotificationsOn reports.
 */
namespace BralaNex
{
	public class YahooFileTransferMessage : IFileTransferMessage, System.IDisposable
	{
		private System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;
		private readonly EventConnection m_PropertyChangedConnection;
		internal readonly NativeFileMessage m_embeddedp;

		public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				_PropertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(_PropertyChanged, value)));
			}
			remove
			{
				EventConnection connection;
				System.ComponentModel.PropertyChangedEventHandler delegateRemove = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(_PropertyChanged, value)));
				_PropertyChanged = delegateRemove;
				// As in the channel, the connection goes to Module1.hge only once the handler list
				// is empty and IsSet is true.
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
			System.ComponentModel.PropertyChangedEventHandler handler = _PropertyChanged;
			if ((handler != null))
			{
				handler(o, e);
			}
		}

		protected virtual void Dispose(
				[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			// With disposing false nothing happens. Otherwise the native object is released first
			// and the connection second; the inner finally lets the connection go even if the
			// first Dispose throws.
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
						m_PropertyChangedConnection.Dispose();
					}
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		#region engine
		internal YahooFileTransferMessage(IChannel channel, IUser sender, InviteMessageType type, IInviteSession session)
		{
			m_embeddedp = new NativeFileMessage();
			m_channel = channel;
			m_sender = sender;
			m_type = type;
			m_session = session;
			// The timestamp is the local clock at construction, unlike YahooIMMessage, which keeps
			// a time passed in by the caller.
			m_timestamp = System.DateTime.Now;
		}

		private readonly InviteMessageType m_type;
		/// <summary>
		/// Session this invite belongs to, fixed at construction and exposed as session.
		/// </summary>
		private readonly IInviteSession m_session;

		public virtual InviteMessageType inviteMessageType { get { return m_type; } }
		public virtual IInviteSession session { get { return m_session; } }
		/// <summary>
		/// Returns null whatever pointer is passed in, as do the other two native getters below.
		/// </summary>
		public virtual unsafe CountedSlotA* getNativeIInviteMessagePtr(CountedSlotA* p0) { return null; }

		private readonly IChannel m_channel;
		private readonly IUser m_sender;
		private System.DateTime m_timestamp;

		public virtual IChannel channel { get { return m_channel; } }
		public virtual IUser sender { get { return m_sender; } }
		public virtual System.DateTime timestamp { get { return m_timestamp; } }

		/// <summary>
		/// Gives the runtime type name, so a subclass reports its own name rather than
		/// YahooFileTransferMessage.
		/// </summary>
		public virtual string getType() { return GetType().Name; }
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool isType(string type) { return PropertyContainer.IsType(this, type); }

		public virtual unsafe CountedSlotWz* getNativeIMessagePtr(CountedSlotWz* p0) { return null; }
		public virtual unsafe NativeObject* getNativePtr(NativeObject* p0) { return null; }

		/// <summary>
		/// False by default, so getPropertyNotificationsOn starts out returning true.
		/// </summary>
		private bool m_notificationsOff;

		public virtual string getStringProperty(string propertyName) { return PropertyContainer.GetStringProperty(this, propertyName); }
		public virtual string toXML() { return PropertyContainer.ToXml(this); }
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool getPropertyNotificationsOn() { return !m_notificationsOff; }
		public virtual void disablePropertyNotifications() { m_notificationsOff = true; }
		public virtual void enablePropertyNotifications() { m_notificationsOff = false; }
		#endregion
	}
}
