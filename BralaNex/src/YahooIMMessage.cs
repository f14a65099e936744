/*
 * Holds one instant message: its text, the channel, the sender and a time given by the caller, all
 * set once in the constructor and exposed through read-only properties. It owns a NativeIMMessage,
 * which Dispose releases before its PropertyChanged connection. PropertyContainer handles property
 * lookup, XML output and type checks, and both native pointer getters return null.
 */
namespace BralaNex
{
	public class YahooIMMessage : IIMMessage, System.IDisposable
	{
		private System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;
		private readonly EventConnection m_PropertyChangedConnection;
		internal readonly NativeIMMessage m_embeddedp;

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
				// The connection reaches Module1.hge only when the last handler has been removed
				// and IsSet is true.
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
			// With disposing false nothing is released; otherwise the connection's Dispose still
			// runs if the native object's Dispose throws.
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
		private readonly string m_message;

		internal YahooIMMessage(IChannel channel, IUser sender, string message, System.DateTime time)
		{
			m_embeddedp = new NativeIMMessage();
			m_channel = channel;
			m_sender = sender;
			m_message = message;
			// The caller's time is kept as given; the clock is not read here.
			m_timestamp = time;
		}

		public virtual string message { get { return m_message; } }

		private readonly IChannel m_channel;
		private readonly IUser m_sender;
		private System.DateTime m_timestamp;

		public virtual IChannel channel { get { return m_channel; } }
		public virtual IUser sender { get { return m_sender; } }
		public virtual System.DateTime timestamp { get { return m_timestamp; } }

		/// <summary>
		/// Runtime type name, so a subclass reports its own name.
		/// </summary>
		public virtual string getType() { return GetType().Name; }
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool isType(string type) { return PropertyContainer.IsType(this, type); }

		/// <summary>
		/// Returns null for any argument.
		/// </summary>
		public virtual unsafe CountedSlotWz* getNativeIMessagePtr(CountedSlotWz* p0) { return null; }
		public virtual unsafe NativeObject* getNativePtr(NativeObject* p0) { return null; }

		/// <summary>
		/// False by default, so property notifications start enabled.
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
