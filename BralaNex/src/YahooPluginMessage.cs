/*
 * Wraps a plugin invite message with only a PropertyChanged event and disposal: it owns a
 * NativeInviteMessage and an EventConnection and releases them in that order.
 */
namespace BralaNex
{
	public class YahooPluginMessage : IInviteMessage, System.IDisposable
	{
		private System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;
		private readonly EventConnection m_PropertyChangedConnection;
		internal readonly NativeInviteMessage m_embeddedp;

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
				// The cast on null changes only how the comparison is written; it is the same
				// empty-list test as in the other message classes.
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
			// Copied to a local so the checked delegate is the one invoked.
			System.ComponentModel.PropertyChangedEventHandler handler = _PropertyChanged;
			if ((handler != null))
			{
				handler(o, h);
			}
		}

		protected virtual void Dispose(
				[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			// Both members are disposed through IDisposable; the inner finally lets the connection
			// go even when the native object's Dispose throws.
			if (disposing)
			{
				try
				{
				}
				finally
				{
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
