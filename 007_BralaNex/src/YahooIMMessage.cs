namespace BralaNex
{
	/// <summary>
	/// Wraps a native instant message and keeps a single PropertyChanged connection.
	/// </summary>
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
				// The connection is passed on only once the handler list becomes null and the
				// connection is set. Removing from an empty list reaches this check again.
				if ((delegateRemove == ((System.ComponentModel.PropertyChangedEventHandler)(null))))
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
		public virtual void raise_PropertyChanged(object o, System.ComponentModel.PropertyChangedEventArgs h)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = _PropertyChanged;
			if ((handler != null))
			{
				handler(o, h);
			}
		}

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
					// The native object is disposed first. The finally makes sure the connection
					// is disposed even if that call throws.
					try
					{
						((System.IDisposable)(m_embeddedp)).Dispose();
					}
					finally
					{
						((System.IDisposable)(m_PropertyChangedConnection)).Dispose();
					}
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
