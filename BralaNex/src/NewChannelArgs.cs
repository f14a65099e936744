/*
 * Defines five handle classes, each owning one native pointer (channel, message, participant, new
 * channel or channel error), together with the event argument classes for channel traffic. Every
 * handle uses the same pattern: Release calls a type-specific Module1 function, then
 * Module1.delete, then nulls the pointer. It is reached from Dispose or from the finalizer, so
 * each pointer is freed at most once. The argument classes store their constructor values in
 * internal fields and expose them through read-only properties.
 */
using System;

namespace BralaNex
{
	internal class NativeChannelHandle : IDisposable
	{
		private unsafe NativeChannel* m_pointer;

		private unsafe void Release()
		{
			// Copying the field to a local and nulling it after delete makes repeated Release
			// calls no-ops.
			NativeChannel* pointer = m_pointer;
			if (pointer != null)
			{
				Module1.cmx(pointer);
				Module1.delete(pointer);
				m_pointer = null;
			}
		}

		/// <summary>
		/// Safety net for handles that were never disposed; Dispose calls GC.SuppressFinalize, so
		/// this does not run after explicit disposal.
		/// </summary>
		~NativeChannelHandle()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			Release();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	};

	internal class NativeMessageHandle : IDisposable
	{
		private unsafe NativeMessage* m_pointer;

		private unsafe void Release()
		{
			NativeMessage* pointer = m_pointer;
			if (pointer != null)
			{
				// Same order as the other handles: the type-specific Module1 call runs before
				// delete and the pointer is cleared last.
				Module1.cne(pointer);
				Module1.delete(pointer);
				m_pointer = null;
			}
		}

		~NativeMessageHandle()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			Release();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	};

	internal class NativeParticipantHandle : IDisposable
	{
		private unsafe NativeParticipant* m_pointer;

		private unsafe void Release()
		{
			NativeParticipant* pointer = m_pointer;
			if (pointer != null)
			{
				Module1.cnl(pointer);
				Module1.delete(pointer);
				m_pointer = null;
			}
		}

		~NativeParticipantHandle()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			Release();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	};

	internal class NativeNewChannelHandle : IDisposable
	{
		private unsafe NativeNewChannel* m_pointer;

		private unsafe void Release()
		{
			NativeNewChannel* pointer = m_pointer;
			if (pointer != null)
			{
				Module1.cnu(pointer);
				Module1.delete(pointer);
				m_pointer = null;
			}
		}

		~NativeNewChannelHandle()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			Release();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	};

	/// <summary>
	/// Pairs the channel a message arrived on with the message itself; both are stored as given,
	/// including null.
	/// </summary>
	public class MessageReceivedArgs : EventArgs
	{
		internal MessageReceivedArgs( IChannel channelIn, IMessage messageIn)
		{
			m_channel = channelIn;
			m_message = messageIn;
		}
		internal IChannel m_channel;
		internal IMessage m_message;
		
		public IChannel channel
		{
			get { return m_channel; }
		}
		public IMessage message
		{
			get { return m_message; }
		}
			
	};
	public class ParticipantChangedArgs : EventArgs
	{
		internal ParticipantChangedArgs( IChannel channelIn, IUser userIn)
		{
			m_channel = channelIn;
			m_user = userIn;
		}
		
		internal IChannel m_channel;
		internal IUser m_user;
		
		public IChannel channel
		{
			get { return m_channel; }
		}
		public IUser user
		{
			get { return m_user; }
		}
	};
	public class MessageSentErrorArgs : EventArgs
	{
		/// <summary>
		/// The error is carried as text rather than a numeric code, unlike the buddy error
		/// arguments.
		/// </summary>
		internal MessageSentErrorArgs( IChannel channelIn, IUser userIn, String errorMessage)
		{
			m_channel = channelIn;
			m_user = userIn;
			m_errorMessage = errorMessage;
		}
		internal IChannel m_channel;
		internal IUser m_user;
		internal String m_errorMessage;
	
		public IChannel channel
		{
			get { return m_channel; }
		}
		public IUser user
		{
			get { return m_user; }
		}
		public String errorMessage
		{
			get { return m_errorMessage; }
		}
	};
	
	public class NewChannelArgs : EventArgs
	{
		/// <summary>
		/// isIncoming is stored exactly as passed and lets a handler distinguish the two channel
		/// directions without inspecting the channel.
		/// </summary>
		internal NewChannelArgs( IChannelProvider channelProviderIn, IChannel channelIn, bool isIncoming)
		{
			m_provider = channelProviderIn;
			m_channel = channelIn;
			m_isIncoming = isIncoming;
		}
		internal IChannelProvider m_provider;
		internal IChannel m_channel;
		internal bool m_isIncoming;
		
		public IChannelProvider channelProvider
		{
			get { return m_provider; }
		}
		public IChannel channel
		{
			get { return m_channel; }
		}
		public bool isIncoming
		{
			get { return m_isIncoming; }
		}
	};
	public class NewChannelErrorArgs : EventArgs
	{
		/// <summary>
		/// The error is typed as ValueType, so any struct value is boxed when stored; the getter
		/// returns that boxed object, and null is also accepted.
		/// </summary>
		internal NewChannelErrorArgs( IChannelProvider channelProviderIn, ValueType errorIn, String descriptionIn, bool isIncoming)
		{
			m_provider = channelProviderIn;
			m_error = errorIn;
			m_description = descriptionIn;
			m_isIncoming = isIncoming;
		}
		internal IChannelProvider m_provider;
		internal ValueType m_error;
		internal String m_description;
		internal bool m_isIncoming;
	
		public IChannelProvider channelProvider
		{
			get { return m_provider; }
		}
		public String description
		{
			get { return m_description; }
		}
		public ValueType error
		{
			get { return m_error; }
		}
		public bool isIncoming
		{
			get { return m_isIncoming; }
		}
	};	

	/// <summary>
	/// Frees its NativeChannelError pointer with Module1.cob and then delete, once only.
	/// </summary>
	internal class NativeChannelErrorHandle : IDisposable
	{
		private unsafe NativeChannelError* m_pointer;

		private unsafe void Release()
		{
			NativeChannelError* pointer = m_pointer;
			if (pointer != null)
			{
				Module1.cob(pointer);
				Module1.delete(pointer);
				m_pointer = null;
			}
		}

		~NativeChannelErrorHandle()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			Release();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	};
	
}
