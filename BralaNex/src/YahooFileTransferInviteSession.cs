using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BralaNex
{
	/// <summary>
	/// One file transfer between us and the other party of a YahooFileTransferChannel: the files,
	/// the state and the progress. PropertyChanged names inviteSessionState and bytesTransferred.
	/// </summary>
	public class YahooFileTransferInviteSession : IInviteSession
	{
		private PropertyChangedEventHandler _PropertyChanged;
		private bool m_notificationsOff;
		internal readonly YahooFileTransferChannel m_channel;
		internal readonly IUser m_sender;
		internal readonly YahooUser m_peer;
		private readonly String m_sessionId;
		private readonly bool m_isIncoming;
		private readonly String[] m_fileNames;
		private long m_totalBytes;
		private long m_bytesTransferred;
		private InviteSessionState m_state;
		internal String m_reason = String.Empty;
		/// <summary>
		/// The sender's source files, or the receiver's target files once accepted.
		/// </summary>
		internal String[] m_filePaths;
		internal FileStream m_stream;
		internal int m_streamIndex;

		/// <summary>
		/// invite is the FT_INVITE packet: names and sizes start at index 3.
		/// </summary>
		internal YahooFileTransferInviteSession(YahooFileTransferChannel channel, IUser sender, String sessionId, bool isIncoming, String[] invite)
		{
			m_channel = channel;
			m_sender = sender;
			m_peer = channel.m_participant;
			m_sessionId = sessionId;
			m_isIncoming = isIncoming;
			int count = (invite.Length - 3) / 2;
			m_fileNames = new String[count];
			for (int i = 0; i < count; i++)
			{
				m_fileNames[i] = invite[3 + 2 * i];
				m_totalBytes += long.Parse(invite[4 + 2 * i]);
			}
		}

		public virtual event PropertyChangedEventHandler PropertyChanged
		{
			add { _PropertyChanged += value; }
			remove { _PropertyChanged -= value; }
		}

		[SpecialName]
		public virtual void raise_PropertyChanged(object o, PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = _PropertyChanged;
			if (handler != null)
			{
				handler(o, e);
			}
		}

		public IUser sender { get { return m_sender; } }
		public String sessionId { get { return m_sessionId; } }
		public InviteSessionState inviteSessionState { get { return m_state; } }
		public IChannelWithInvitation channel { get { return m_channel; } }
		/// <summary>
		/// True on the receiving side.
		/// </summary>
		public bool isIncoming { get { return m_isIncoming; } }
		/// <summary>
		/// File names without folder, in invite order.
		/// </summary>
		public String[] fileNames { get { return m_fileNames; } }
		public long totalBytes { get { return m_totalBytes; } }
		public long bytesTransferred { get { return m_bytesTransferred; } }
		/// <summary>
		/// Full paths: the files sent, or where the received files are written (null until accepted).
		/// </summary>
		public String[] filePaths { get { return m_filePaths == null ? null : (String[])m_filePaths.Clone(); } }
		/// <summary>
		/// Why the other side or the server cancelled ("offline" when the other party is signed out).
		/// </summary>
		public String cancelReason { get { return m_reason; } }

		internal void SetState(InviteSessionState state)
		{
			if (m_state != state)
			{
				m_state = state;
				NotifyPropertyChanged("inviteSessionState");
			}
		}

		internal void AddProgress(long count)
		{
			m_bytesTransferred += count;
			NotifyPropertyChanged("bytesTransferred");
		}

		internal void CloseStream()
		{
			if (m_stream != null)
			{
				m_stream.Close();
				m_stream = null;
			}
		}

		internal void NotifyPropertyChanged(String name)
		{
			if (!m_notificationsOff)
			{
				raise_PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		public virtual String getStringProperty(String propertyName) { return PropertyContainer.GetStringProperty(this, propertyName); }
		public virtual String toXML() { return PropertyContainer.ToXml(this); }
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool getPropertyNotificationsOn() { return !m_notificationsOff; }
		public virtual void disablePropertyNotifications() { m_notificationsOff = true; }
		public virtual void enablePropertyNotifications() { m_notificationsOff = false; }
		public virtual unsafe HandleTi* getNativeIInviteSessionPtr(HandleTi* p0) { return null; }
		public virtual unsafe NativeObject* getNativePtr(NativeObject* p0) { return null; }
	}
}
