/*
 * Exposes sign-in, call progress, hold, voice-mail, mute, error and audio-meter notifications as
 * .NET events. Each event has three parts: its own delegate field, a paired EventConnection field,
 * and an empty protected On hook. Code that drives an instance calls a public raise_ method, which
 * runs the On hook first and then whatever subscribers the delegate field holds at that moment.
 * Adding and removing handlers takes a lock on the instance. When a removal leaves an event with
 * no subscribers, that event's connection is disconnected if it is set. Dispose(true) releases the
 * native buffer and then every connection, and keeps going when one of those releases throws.
 */
namespace BralaNex
{
	/// <summary>
	/// All 37 events are virtual, so a subclass can override their add and remove accessors and
	/// skip the locking and disconnect logic written here. Disposing does not clear the delegate
	/// fields, so existing subscribers stay attached and raise_ calls still reach them after
	/// Dispose.
	/// </summary>
	public class YahooVoiceNetwork : IAuthenticationProvider, System.IDisposable
	{
		/// <summary>
		/// Backing delegate for LoggedIn. It is written only inside the lock in the add and remove
		/// accessors, and read without the lock in raise_LoggedIn. Delegate instances are
		/// immutable, so storing a new value never alters a list that a raiser has already copied
		/// into a local.
		/// </summary>
		private System.EventHandler<LoggedInArgs> _LoggedIn;
		/// <summary>
		/// Readonly, so it can't be replaced after construction. The remove accessor disconnects it
		/// when _LoggedIn becomes null, and Dispose(true) disposes it. Each event below has the
		/// same pairing of a delegate field and a connection field.
		/// </summary>
		private readonly EventConnection m_LoggedInConnection;
		private System.EventHandler<LoggedOffArgs> _LoggedOff;
		private readonly EventConnection m_LoggedOffConnection;
		private System.EventHandler<LoginFailedArgs> _LoginFailed;
		private readonly EventConnection m_LoginFailedConnection;
		private System.EventHandler<LogoffFailedArgs> _LogoffFailed;
		private readonly EventConnection m_LogoffFailedConnection;
		/// <summary>
		/// The fields from here through _Error all take YahooVoiceNetworkUserEventArgs, so a single
		/// method with that handler signature can be subscribed to any of them.
		/// </summary>
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _Proceeding;
		private readonly EventConnection m_ProceedingConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _Trying;
		private readonly EventConnection m_TryingConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _Hold;
		private readonly EventConnection m_HoldConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _HoldTimeout;
		private readonly EventConnection m_HoldTimeoutConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _HoldFail;
		private readonly EventConnection m_HoldFailConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _CallResume;
		private readonly EventConnection m_CallResumeConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _VoiceMailInit;
		private readonly EventConnection m_VoiceMailInitConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _VoiceMailGreeting;
		private readonly EventConnection m_VoiceMailGreetingConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _VoiceMailGreetingRecord;
		private readonly EventConnection m_VoiceMailGreetingRecordConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _VoiceMailGreetingRerecord;
		private readonly EventConnection m_VoiceMailGreetingRerecordConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _VoiceMailRecording;
		private readonly EventConnection m_VoiceMailRecordingConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _VoiceMailRerecord;
		private readonly EventConnection m_VoiceMailRerecordConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _VoiceMailRerecordCancel;
		private readonly EventConnection m_VoiceMailRerecordCancelConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _VoiceMailUploading;
		private readonly EventConnection m_VoiceMailUploadingConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _VoiceMailUploadDone;
		private readonly EventConnection m_VoiceMailUploadDoneConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _MicrophoneMuted;
		private readonly EventConnection m_MicrophoneMutedConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _MicrophoneUnmuted;
		private readonly EventConnection m_MicrophoneUnmutedConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _SpeakerMuted;
		private readonly EventConnection m_SpeakerMutedConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _SpeakerUnmuted;
		private readonly EventConnection m_SpeakerUnmutedConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _RingerMuted;
		private readonly EventConnection m_RingerMutedConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _RingerUnmuted;
		private readonly EventConnection m_RingerUnmutedConnection;
		private System.EventHandler<YahooVoiceNetworkUserEventArgs> _Error;
		private readonly EventConnection m_ErrorConnection;
		/// <summary>
		/// These seven events take YahooVoiceNetworkEventArgs rather than the user-event argument
		/// type used by the group above.
		/// </summary>
		private System.EventHandler<YahooVoiceNetworkEventArgs> _ConnectingToVoiceServer;
		private readonly EventConnection m_ConnectingToVoiceServerConnection;
		private System.EventHandler<YahooVoiceNetworkEventArgs> _Calling;
		private readonly EventConnection m_CallingConnection;
		private System.EventHandler<YahooVoiceNetworkEventArgs> _Busy;
		private readonly EventConnection m_BusyConnection;
		private System.EventHandler<YahooVoiceNetworkEventArgs> _CallEstablished;
		private readonly EventConnection m_CallEstablishedConnection;
		private System.EventHandler<YahooVoiceNetworkEventArgs> _CallReleased;
		private readonly EventConnection m_CallReleasedConnection;
		private System.EventHandler<YahooVoiceNetworkEventArgs> _CallDeclined;
		private readonly EventConnection m_CallDeclinedConnection;
		private System.EventHandler<YahooVoiceNetworkEventArgs> _CallFinished;
		private readonly EventConnection m_CallFinishedConnection;
		/// <summary>
		/// IncomingCall is the only event whose arguments are
		/// YahooVoiceNetworkIncomingCallEventArgs.
		/// </summary>
		private System.EventHandler<YahooVoiceNetworkIncomingCallEventArgs> _IncomingCall;
		private readonly EventConnection m_IncomingCallConnection;
		/// <summary>
		/// MicrophoneMeter, SpeakerMeter and SpeakerVolume share YahooVoiceNetworkSpeakerEventArgs.
		/// </summary>
		private System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> _MicrophoneMeter;
		private readonly EventConnection m_MicrophoneMeterConnection;
		private System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> _SpeakerMeter;
		private readonly EventConnection m_SpeakerMeterConnection;
		private System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> _SpeakerVolume;
		private readonly EventConnection m_SpeakerVolumeConnection;
		/// <summary>
		/// The only field the constructor assigns. It is internal, so other types in the assembly
		/// can reach it, and Dispose(true) releases it before any connection.
		/// </summary>
		internal readonly NativeBuffer m_embeddedp;

		/// <summary>
		/// No voice server is reached here; the handle owns no native object, so Dispose has nothing to free.
		/// </summary>
		public YahooVoiceNetwork()
		{
			// Each instance gets its own NativeBuffer. Every event starts with no subscribers, so
			// until a handler is added a raise_ call reaches only the On hook.
			this.m_embeddedp = new NativeBuffer();
		}

		/// <summary>
		/// Empty in this class, so an override does not need to call base. raise_LoggedIn calls it
		/// before any subscriber: an override sees the event first, and if it throws, no subscriber
		/// is called.
		/// </summary>
		protected virtual void OnLoggedIn(LoggedInArgs e)
		{
		}

		/// <summary>
		/// The accessors are written out in full so that removing the last handler can also
		/// disconnect m_LoggedInConnection; a plain field-like event would only update the
		/// delegate.
		/// </summary>
		public virtual event System.EventHandler<LoggedInArgs> LoggedIn
		{
			add
			{
				lock (this)
				{
					// Delegate.Combine(null, value) returns value, and Combine(list, null) returns
					// list unchanged, so adding null is a no-op. Adding the same handler twice
					// makes it run twice per raise. Adding never touches the connection, so a
					// connection disconnected by an earlier remove stays disconnected.
					this._LoggedIn = (System.EventHandler<LoggedInArgs>)System.Delegate.Combine(this._LoggedIn, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<LoggedInArgs> handler;
				// Under the same lock as add, so a concurrent add is not lost.
				lock (this)
				{
					// Delegate.Remove takes out the last occurrence of value and returns the
					// source unchanged when value is not present. Example: with A, B, A
					// subscribed, removing A leaves A, B; removing A again leaves B; removing C
					// then changes nothing.
					handler = (System.EventHandler<LoggedInArgs>)System.Delegate.Remove(this._LoggedIn, value);
					this._LoggedIn = handler;
				}
				// The disconnect decision is made outside the lock, using the local result of this
				// removal. Remove(null, x) returns null, so calling remove on an event with no
				// subscribers also reaches this check.
				if (handler == null)
				{
					connection = this.m_LoggedInConnection;
					// IsSet keeps Disconnect from being called on a connection that is not set.
					// With two subscribers, removing one leaves handler non-null, so this block is
					// skipped entirely.
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		/// <summary>
		/// Public and virtual, so any holder of the instance can raise LoggedIn, and a subclass can
		/// reorder or drop the hook call. The sender o is passed to handlers exactly as given; it
		/// is not replaced with this.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_LoggedIn(object o, LoggedInArgs args)
		{
			this.OnLoggedIn(args);
			// The field is read once into a local. If another thread removes the last handler
			// after the null test, the local still holds the old list, so the call below cannot
			// hit null. A handler removed after this read may still be called once.
			System.EventHandler<LoggedInArgs> eventHandler = this._LoggedIn;
			if (eventHandler != null)
			{
				// Handlers run in subscription order on the raising thread. If one throws, the
				// later handlers in the list are skipped and the exception goes to whoever called
				// raise_LoggedIn.
				eventHandler(o, args);
			}
		}

		/// <summary>
		/// Override point for LoggedOff. It runs before subscribers on every raise, including
		/// raises when nobody is subscribed.
		/// </summary>
		protected virtual void OnLoggedOff(LoggedOffArgs e)
		{
		}

		/// <summary>
		/// Same accessor scheme as LoggedIn, but over _LoggedOff and m_LoggedOffConnection. Each
		/// event has its own pair, so emptying one event never disconnects another.
		/// </summary>
		public virtual event System.EventHandler<LoggedOffArgs> LoggedOff
		{
			add
			{
				lock (this)
				{
					this._LoggedOff = (System.EventHandler<LoggedOffArgs>)System.Delegate.Combine(this._LoggedOff, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<LoggedOffArgs> handler;
				// lock(this) uses the instance itself as the monitor. All 37 events therefore
				// share one lock, and any outside code that locks this instance also blocks
				// subscription changes here.
				lock (this)
				{
					handler = (System.EventHandler<LoggedOffArgs>)System.Delegate.Remove(this._LoggedOff, value);
					this._LoggedOff = handler;
				}
				// Example: A and B are subscribed. Removing A leaves B, which is non-null, so
				// nothing is disconnected. Removing B then leaves null, and m_LoggedOffConnection
				// is disconnected if it is set.
				if (handler == null)
				{
					connection = this.m_LoggedOffConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_LoggedOff(object o, LoggedOffArgs args)
		{
			// The hook runs even when _LoggedOff is null, so an override is called on every raise
			// whether or not anyone is listening.
			this.OnLoggedOff(args);
			System.EventHandler<LoggedOffArgs> eventHandler = this._LoggedOff;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnLoginFailed(LoginFailedArgs e)
		{
		}

		public virtual event System.EventHandler<LoginFailedArgs> LoginFailed
		{
			add
			{
				lock (this)
				{
					// Combine builds a new delegate and leaves the old one intact. A
					// raise_LoginFailed already running keeps its old list, so a handler added
					// during that raise first runs on the next raise.
					this._LoginFailed = (System.EventHandler<LoginFailedArgs>)System.Delegate.Combine(this._LoginFailed, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<LoginFailedArgs> handler;
				lock (this)
				{
					// Removal matches on target and method. A separately written lambda is a
					// different method, so it never matches the one that was added, and that
					// removal leaves the list unchanged.
					handler = (System.EventHandler<LoginFailedArgs>)System.Delegate.Remove(this._LoginFailed, value);
					this._LoginFailed = handler;
				}
				if (handler == null)
				{
					connection = this.m_LoginFailedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_LoginFailed(object o, LoginFailedArgs args)
		{
			// The same args instance goes to OnLoginFailed and then to every handler, so any state
			// the hook or an earlier handler sets on it is visible to later handlers.
			this.OnLoginFailed(args);
			System.EventHandler<LoginFailedArgs> eventHandler = this._LoginFailed;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnLogoffFailed(LogoffFailedArgs e)
		{
		}

		/// <summary>
		/// Last of the four sign-in events. Each of the four has its own argument class instead of
		/// the shared user-event type.
		/// </summary>
		public virtual event System.EventHandler<LogoffFailedArgs> LogoffFailed
		{
			add
			{
				lock (this)
				{
					this._LogoffFailed = (System.EventHandler<LogoffFailedArgs>)System.Delegate.Combine(this._LogoffFailed, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<LogoffFailedArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<LogoffFailedArgs>)System.Delegate.Remove(this._LogoffFailed, value);
					this._LogoffFailed = handler;
				}
				if (handler == null)
				{
					connection = this.m_LogoffFailedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_LogoffFailed(object o, LogoffFailedArgs args)
		{
			// Nothing here checks args, so a null args reaches OnLogoffFailed and every handler as
			// null.
			this.OnLogoffFailed(args);
			System.EventHandler<LogoffFailedArgs> eventHandler = this._LogoffFailed;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnProceeding(YahooVoiceNetworkUserEventArgs e)
		{
		}

		/// <summary>
		/// First event typed with YahooVoiceNetworkUserEventArgs. Its accessors differ from
		/// LoggedIn's only in the field and connection they use.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> Proceeding
		{
			add
			{
				lock (this)
				{
					this._Proceeding = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._Proceeding, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._Proceeding, value);
					this._Proceeding = handler;
				}
				if (handler == null)
				{
					connection = this.m_ProceedingConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_Proceeding(object o, YahooVoiceNetworkUserEventArgs args)
		{
			// raise_Proceeding takes no lock. Raises from several threads are not serialised, and
			// handlers can run while another thread is adding or removing.
			this.OnProceeding(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._Proceeding;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnTrying(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> Trying
		{
			add
			{
				lock (this)
				{
					this._Trying = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._Trying, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					// If value is itself a combined delegate of X then Y, Remove takes out only
					// that exact contiguous X, Y run. Example: with X, Z, Y subscribed, removing
					// X+Y finds no such run and nothing is removed.
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._Trying, value);
					this._Trying = handler;
				}
				if (handler == null)
				{
					connection = this.m_TryingConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_Trying(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnTrying(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._Trying;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnHold(YahooVoiceNetworkUserEventArgs e)
		{
		}

		/// <summary>
		/// Hold, HoldTimeout, HoldFail and CallResume each have their own field and connection.
		/// Subscribers to one of them do nothing to keep another's connection from being
		/// disconnected.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> Hold
		{
			add
			{
				lock (this)
				{
					this._Hold = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._Hold, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._Hold, value);
					this._Hold = handler;
				}
				if (handler == null)
				{
					connection = this.m_HoldConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_Hold(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnHold(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._Hold;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnHoldTimeout(YahooVoiceNetworkUserEventArgs e)
		{
		}

		/// <summary>
		/// Separate from HoldFail, with its own raise_HoldTimeout. Whichever code raises these
		/// chooses which outcome to report; nothing here links the two.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> HoldTimeout
		{
			add
			{
				lock (this)
				{
					this._HoldTimeout = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._HoldTimeout, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._HoldTimeout, value);
					this._HoldTimeout = handler;
				}
				if (handler == null)
				{
					connection = this.m_HoldTimeoutConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_HoldTimeout(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnHoldTimeout(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._HoldTimeout;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnHoldFail(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> HoldFail
		{
			add
			{
				lock (this)
				{
					this._HoldFail = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._HoldFail, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._HoldFail, value);
					this._HoldFail = handler;
				}
				if (handler == null)
				{
					connection = this.m_HoldFailConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_HoldFail(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnHoldFail(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._HoldFail;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnCallResume(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> CallResume
		{
			add
			{
				lock (this)
				{
					this._CallResume = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._CallResume, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._CallResume, value);
					this._CallResume = handler;
				}
				if (handler == null)
				{
					connection = this.m_CallResumeConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_CallResume(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnCallResume(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._CallResume;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnVoiceMailInit(YahooVoiceNetworkUserEventArgs e)
		{
		}

		/// <summary>
		/// First of the nine voice-mail events, Init through UploadDone. Each repeats the same add,
		/// remove and raise pattern with its own field and connection.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> VoiceMailInit
		{
			add
			{
				lock (this)
				{
					this._VoiceMailInit = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._VoiceMailInit, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._VoiceMailInit, value);
					this._VoiceMailInit = handler;
				}
				if (handler == null)
				{
					connection = this.m_VoiceMailInitConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_VoiceMailInit(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnVoiceMailInit(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._VoiceMailInit;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnVoiceMailGreeting(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> VoiceMailGreeting
		{
			add
			{
				lock (this)
				{
					this._VoiceMailGreeting = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._VoiceMailGreeting, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._VoiceMailGreeting, value);
					this._VoiceMailGreeting = handler;
				}
				if (handler == null)
				{
					connection = this.m_VoiceMailGreetingConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_VoiceMailGreeting(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnVoiceMailGreeting(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._VoiceMailGreeting;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnVoiceMailGreetingRecord(YahooVoiceNetworkUserEventArgs e)
		{
		}

		/// <summary>
		/// VoiceMailGreetingRecord and VoiceMailGreetingRerecord are separate events. Raising one
		/// never invokes the other's subscribers.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> VoiceMailGreetingRecord
		{
			add
			{
				lock (this)
				{
					this._VoiceMailGreetingRecord = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._VoiceMailGreetingRecord, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._VoiceMailGreetingRecord, value);
					this._VoiceMailGreetingRecord = handler;
				}
				if (handler == null)
				{
					connection = this.m_VoiceMailGreetingRecordConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_VoiceMailGreetingRecord(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnVoiceMailGreetingRecord(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._VoiceMailGreetingRecord;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnVoiceMailGreetingRerecord(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> VoiceMailGreetingRerecord
		{
			add
			{
				lock (this)
				{
					this._VoiceMailGreetingRerecord = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._VoiceMailGreetingRerecord, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._VoiceMailGreetingRerecord, value);
					this._VoiceMailGreetingRerecord = handler;
				}
				if (handler == null)
				{
					connection = this.m_VoiceMailGreetingRerecordConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_VoiceMailGreetingRerecord(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnVoiceMailGreetingRerecord(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._VoiceMailGreetingRerecord;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnVoiceMailRecording(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> VoiceMailRecording
		{
			add
			{
				lock (this)
				{
					this._VoiceMailRecording = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._VoiceMailRecording, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._VoiceMailRecording, value);
					this._VoiceMailRecording = handler;
				}
				if (handler == null)
				{
					connection = this.m_VoiceMailRecordingConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_VoiceMailRecording(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnVoiceMailRecording(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._VoiceMailRecording;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnVoiceMailRerecord(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> VoiceMailRerecord
		{
			add
			{
				lock (this)
				{
					this._VoiceMailRerecord = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._VoiceMailRerecord, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._VoiceMailRerecord, value);
					this._VoiceMailRerecord = handler;
				}
				if (handler == null)
				{
					connection = this.m_VoiceMailRerecordConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_VoiceMailRerecord(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnVoiceMailRerecord(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._VoiceMailRerecord;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnVoiceMailRerecordCancel(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> VoiceMailRerecordCancel
		{
			add
			{
				lock (this)
				{
					this._VoiceMailRerecordCancel = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._VoiceMailRerecordCancel, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._VoiceMailRerecordCancel, value);
					this._VoiceMailRerecordCancel = handler;
				}
				if (handler == null)
				{
					connection = this.m_VoiceMailRerecordCancelConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_VoiceMailRerecordCancel(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnVoiceMailRerecordCancel(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._VoiceMailRerecordCancel;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnVoiceMailUploading(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> VoiceMailUploading
		{
			add
			{
				lock (this)
				{
					this._VoiceMailUploading = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._VoiceMailUploading, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._VoiceMailUploading, value);
					this._VoiceMailUploading = handler;
				}
				if (handler == null)
				{
					connection = this.m_VoiceMailUploadingConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_VoiceMailUploading(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnVoiceMailUploading(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._VoiceMailUploading;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnVoiceMailUploadDone(YahooVoiceNetworkUserEventArgs e)
		{
		}

		/// <summary>
		/// Nothing in this class enforces that VoiceMailUploadDone follows VoiceMailUploading; each
		/// is raised only when its own raise_ method is called.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> VoiceMailUploadDone
		{
			add
			{
				lock (this)
				{
					this._VoiceMailUploadDone = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._VoiceMailUploadDone, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._VoiceMailUploadDone, value);
					this._VoiceMailUploadDone = handler;
				}
				if (handler == null)
				{
					connection = this.m_VoiceMailUploadDoneConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_VoiceMailUploadDone(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnVoiceMailUploadDone(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._VoiceMailUploadDone;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnMicrophoneMuted(YahooVoiceNetworkUserEventArgs e)
		{
		}

		/// <summary>
		/// The microphone, speaker and ringer mute states each have a Muted event and an Unmuted
		/// event. A subscriber that tracks one of these states has to subscribe to both events of
		/// its pair.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> MicrophoneMuted
		{
			add
			{
				lock (this)
				{
					this._MicrophoneMuted = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._MicrophoneMuted, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._MicrophoneMuted, value);
					this._MicrophoneMuted = handler;
				}
				if (handler == null)
				{
					connection = this.m_MicrophoneMutedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_MicrophoneMuted(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnMicrophoneMuted(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._MicrophoneMuted;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnMicrophoneUnmuted(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> MicrophoneUnmuted
		{
			add
			{
				lock (this)
				{
					this._MicrophoneUnmuted = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._MicrophoneUnmuted, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._MicrophoneUnmuted, value);
					this._MicrophoneUnmuted = handler;
				}
				if (handler == null)
				{
					connection = this.m_MicrophoneUnmutedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_MicrophoneUnmuted(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnMicrophoneUnmuted(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._MicrophoneUnmuted;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnSpeakerMuted(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> SpeakerMuted
		{
			add
			{
				lock (this)
				{
					this._SpeakerMuted = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._SpeakerMuted, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._SpeakerMuted, value);
					this._SpeakerMuted = handler;
				}
				if (handler == null)
				{
					connection = this.m_SpeakerMutedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_SpeakerMuted(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnSpeakerMuted(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._SpeakerMuted;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnSpeakerUnmuted(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> SpeakerUnmuted
		{
			add
			{
				lock (this)
				{
					this._SpeakerUnmuted = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._SpeakerUnmuted, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._SpeakerUnmuted, value);
					this._SpeakerUnmuted = handler;
				}
				if (handler == null)
				{
					connection = this.m_SpeakerUnmutedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_SpeakerUnmuted(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnSpeakerUnmuted(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._SpeakerUnmuted;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnRingerMuted(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> RingerMuted
		{
			add
			{
				lock (this)
				{
					this._RingerMuted = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._RingerMuted, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._RingerMuted, value);
					this._RingerMuted = handler;
				}
				if (handler == null)
				{
					connection = this.m_RingerMutedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_RingerMuted(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnRingerMuted(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._RingerMuted;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnRingerUnmuted(YahooVoiceNetworkUserEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> RingerUnmuted
		{
			add
			{
				lock (this)
				{
					this._RingerUnmuted = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._RingerUnmuted, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._RingerUnmuted, value);
					this._RingerUnmuted = handler;
				}
				if (handler == null)
				{
					connection = this.m_RingerUnmutedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_RingerUnmuted(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnRingerUnmuted(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._RingerUnmuted;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnError(YahooVoiceNetworkUserEventArgs e)
		{
		}

		/// <summary>
		/// Raised like the others. A handler that throws stops the handlers after it, and the
		/// exception goes to the caller of raise_Error; it is not turned into another Error event.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkUserEventArgs> Error
		{
			add
			{
				lock (this)
				{
					this._Error = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Combine(this._Error, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkUserEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkUserEventArgs>)System.Delegate.Remove(this._Error, value);
					this._Error = handler;
				}
				if (handler == null)
				{
					connection = this.m_ErrorConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_Error(object o, YahooVoiceNetworkUserEventArgs args)
		{
			this.OnError(args);
			System.EventHandler<YahooVoiceNetworkUserEventArgs> eventHandler = this._Error;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnConnectingToVoiceServer(YahooVoiceNetworkEventArgs e)
		{
		}

		/// <summary>
		/// First of the seven events with YahooVoiceNetworkEventArgs. Their accessors and raise_
		/// methods follow exactly the same pattern as the user-event group.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkEventArgs> ConnectingToVoiceServer
		{
			add
			{
				lock (this)
				{
					this._ConnectingToVoiceServer = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Combine(this._ConnectingToVoiceServer, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Remove(this._ConnectingToVoiceServer, value);
					this._ConnectingToVoiceServer = handler;
				}
				if (handler == null)
				{
					connection = this.m_ConnectingToVoiceServerConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_ConnectingToVoiceServer(object o, YahooVoiceNetworkEventArgs args)
		{
			this.OnConnectingToVoiceServer(args);
			System.EventHandler<YahooVoiceNetworkEventArgs> eventHandler = this._ConnectingToVoiceServer;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnCalling(YahooVoiceNetworkEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkEventArgs> Calling
		{
			add
			{
				lock (this)
				{
					this._Calling = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Combine(this._Calling, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Remove(this._Calling, value);
					this._Calling = handler;
				}
				if (handler == null)
				{
					connection = this.m_CallingConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_Calling(object o, YahooVoiceNetworkEventArgs args)
		{
			this.OnCalling(args);
			System.EventHandler<YahooVoiceNetworkEventArgs> eventHandler = this._Calling;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnBusy(YahooVoiceNetworkEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkEventArgs> Busy
		{
			add
			{
				lock (this)
				{
					this._Busy = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Combine(this._Busy, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Remove(this._Busy, value);
					this._Busy = handler;
				}
				if (handler == null)
				{
					connection = this.m_BusyConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_Busy(object o, YahooVoiceNetworkEventArgs args)
		{
			this.OnBusy(args);
			System.EventHandler<YahooVoiceNetworkEventArgs> eventHandler = this._Busy;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnCallEstablished(YahooVoiceNetworkEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkEventArgs> CallEstablished
		{
			add
			{
				lock (this)
				{
					this._CallEstablished = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Combine(this._CallEstablished, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Remove(this._CallEstablished, value);
					this._CallEstablished = handler;
				}
				if (handler == null)
				{
					connection = this.m_CallEstablishedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_CallEstablished(object o, YahooVoiceNetworkEventArgs args)
		{
			this.OnCallEstablished(args);
			System.EventHandler<YahooVoiceNetworkEventArgs> eventHandler = this._CallEstablished;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnCallReleased(YahooVoiceNetworkEventArgs e)
		{
		}

		/// <summary>
		/// CallReleased, CallDeclined and CallFinished are independent. Raising CallFinished does
		/// not raise either of the others.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkEventArgs> CallReleased
		{
			add
			{
				lock (this)
				{
					this._CallReleased = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Combine(this._CallReleased, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Remove(this._CallReleased, value);
					this._CallReleased = handler;
				}
				if (handler == null)
				{
					connection = this.m_CallReleasedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_CallReleased(object o, YahooVoiceNetworkEventArgs args)
		{
			this.OnCallReleased(args);
			System.EventHandler<YahooVoiceNetworkEventArgs> eventHandler = this._CallReleased;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnCallDeclined(YahooVoiceNetworkEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkEventArgs> CallDeclined
		{
			add
			{
				lock (this)
				{
					this._CallDeclined = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Combine(this._CallDeclined, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Remove(this._CallDeclined, value);
					this._CallDeclined = handler;
				}
				if (handler == null)
				{
					connection = this.m_CallDeclinedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_CallDeclined(object o, YahooVoiceNetworkEventArgs args)
		{
			this.OnCallDeclined(args);
			System.EventHandler<YahooVoiceNetworkEventArgs> eventHandler = this._CallDeclined;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnCallFinished(YahooVoiceNetworkEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkEventArgs> CallFinished
		{
			add
			{
				lock (this)
				{
					this._CallFinished = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Combine(this._CallFinished, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkEventArgs>)System.Delegate.Remove(this._CallFinished, value);
					this._CallFinished = handler;
				}
				if (handler == null)
				{
					connection = this.m_CallFinishedConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_CallFinished(object o, YahooVoiceNetworkEventArgs args)
		{
			this.OnCallFinished(args);
			System.EventHandler<YahooVoiceNetworkEventArgs> eventHandler = this._CallFinished;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnIncomingCall(YahooVoiceNetworkIncomingCallEventArgs e)
		{
		}

		/// <summary>
		/// Raising IncomingCall with no subscribers still calls OnIncomingCall, so a subclass
		/// override can react to an incoming call even when no handler is attached.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkIncomingCallEventArgs> IncomingCall
		{
			add
			{
				lock (this)
				{
					this._IncomingCall = (System.EventHandler<YahooVoiceNetworkIncomingCallEventArgs>)System.Delegate.Combine(this._IncomingCall, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkIncomingCallEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkIncomingCallEventArgs>)System.Delegate.Remove(this._IncomingCall, value);
					this._IncomingCall = handler;
				}
				if (handler == null)
				{
					connection = this.m_IncomingCallConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_IncomingCall(object o, YahooVoiceNetworkIncomingCallEventArgs args)
		{
			this.OnIncomingCall(args);
			System.EventHandler<YahooVoiceNetworkIncomingCallEventArgs> eventHandler = this._IncomingCall;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnMicrophoneMeter(YahooVoiceNetworkSpeakerEventArgs e)
		{
		}

		/// <summary>
		/// MicrophoneMeter, SpeakerMeter and SpeakerVolume are the last group. They differ from the
		/// earlier events only in their argument type.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> MicrophoneMeter
		{
			add
			{
				lock (this)
				{
					this._MicrophoneMeter = (System.EventHandler<YahooVoiceNetworkSpeakerEventArgs>)System.Delegate.Combine(this._MicrophoneMeter, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkSpeakerEventArgs>)System.Delegate.Remove(this._MicrophoneMeter, value);
					this._MicrophoneMeter = handler;
				}
				if (handler == null)
				{
					connection = this.m_MicrophoneMeterConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_MicrophoneMeter(object o, YahooVoiceNetworkSpeakerEventArgs args)
		{
			this.OnMicrophoneMeter(args);
			System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> eventHandler = this._MicrophoneMeter;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnSpeakerMeter(YahooVoiceNetworkSpeakerEventArgs e)
		{
		}

		public virtual event System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> SpeakerMeter
		{
			add
			{
				lock (this)
				{
					this._SpeakerMeter = (System.EventHandler<YahooVoiceNetworkSpeakerEventArgs>)System.Delegate.Combine(this._SpeakerMeter, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkSpeakerEventArgs>)System.Delegate.Remove(this._SpeakerMeter, value);
					this._SpeakerMeter = handler;
				}
				if (handler == null)
				{
					connection = this.m_SpeakerMeterConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_SpeakerMeter(object o, YahooVoiceNetworkSpeakerEventArgs args)
		{
			this.OnSpeakerMeter(args);
			System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> eventHandler = this._SpeakerMeter;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		protected virtual void OnSpeakerVolume(YahooVoiceNetworkSpeakerEventArgs e)
		{
		}

		/// <summary>
		/// The last event declared, and its connection is the first one Dispose(true) releases.
		/// </summary>
		public virtual event System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> SpeakerVolume
		{
			add
			{
				lock (this)
				{
					this._SpeakerVolume = (System.EventHandler<YahooVoiceNetworkSpeakerEventArgs>)System.Delegate.Combine(this._SpeakerVolume, value);
				}
			}
			remove
			{
				EventConnection connection;
				System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> handler;
				lock (this)
				{
					handler = (System.EventHandler<YahooVoiceNetworkSpeakerEventArgs>)System.Delegate.Remove(this._SpeakerVolume, value);
					this._SpeakerVolume = handler;
				}
				if (handler == null)
				{
					connection = this.m_SpeakerVolumeConnection;
					if (connection.IsSet())
					{
						connection.Disconnect();
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void raise_SpeakerVolume(object o, YahooVoiceNetworkSpeakerEventArgs args)
		{
			this.OnSpeakerVolume(args);
			System.EventHandler<YahooVoiceNetworkSpeakerEventArgs> eventHandler = this._SpeakerVolume;
			if (eventHandler != null)
			{
				eventHandler(o, args);
			}
		}

		/// <summary>
		/// With disposing true, it disposes m_embeddedp and then every connection in reverse
		/// declaration order, SpeakerVolume first and LoggedIn last. The MarshalAs U1 attribute
		/// only affects how the bool is passed across a native boundary; a managed call sees an
		/// ordinary bool.
		/// </summary>
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			// The false branch is empty, so a call with false touches no member.
			if (disposing)
			{
				try
				{
					// Each Dispose sits in a try whose finally holds the next one, so a throw from
					// any of them does not stop the rest. An exception thrown inside a finally
					// replaces the one already in flight, so only the last one escapes. Example:
					// if both m_embeddedp and m_CallingConnection throw, the caller sees only the
					// m_CallingConnection exception.
					this.m_embeddedp.Dispose();
				}
				finally
				{
					try
					{
						// Connections are released whether or not their event still has
						// subscribers. The delegate fields are left as they are.
						this.m_SpeakerVolumeConnection.Dispose();
					}
					finally
					{
						try
						{
							this.m_SpeakerMeterConnection.Dispose();
						}
						finally
						{
							try
							{
								this.m_MicrophoneMeterConnection.Dispose();
							}
							finally
							{
								try
								{
									this.m_IncomingCallConnection.Dispose();
								}
								finally
								{
									try
									{
										this.m_CallFinishedConnection.Dispose();
									}
									finally
									{
										try
										{
											this.m_CallDeclinedConnection.Dispose();
										}
										finally
										{
											try
											{
												this.m_CallReleasedConnection.Dispose();
											}
											finally
											{
												try
												{
													this.m_CallEstablishedConnection.Dispose();
												}
												finally
												{
													try
													{
														this.m_BusyConnection.Dispose();
													}
													finally
													{
														try
														{
															this.m_CallingConnection.Dispose();
														}
														finally
														{
															try
															{
																this.m_ConnectingToVoiceServerConnection.Dispose();
															}
															finally
															{
																try
																{
																	this.m_ErrorConnection.Dispose();
																}
																finally
																{
																	try
																	{
																		this.m_RingerUnmutedConnection.Dispose();
																	}
																	finally
																	{
																		try
																		{
																			this.m_RingerMutedConnection.Dispose();
																		}
																		finally
																		{
																			try
																			{
																				this.m_SpeakerUnmutedConnection.Dispose();
																			}
																			finally
																			{
																				try
																				{
																					this.m_SpeakerMutedConnection.Dispose();
																				}
																				finally
																				{
																					try
																					{
																						this.m_MicrophoneUnmutedConnection.Dispose();
																					}
																					finally
																					{
																						try
																						{
																							this.m_MicrophoneMutedConnection.Dispose();
																						}
																						finally
																						{
																							try
																							{
																								this.m_VoiceMailUploadDoneConnection.Dispose();
																							}
																							finally
																							{
																								try
																								{
																									this.m_VoiceMailUploadingConnection.Dispose();
																								}
																								finally
																								{
																									try
																									{
																										this.m_VoiceMailRerecordCancelConnection.Dispose();
																									}
																									finally
																									{
																										try
																										{
																											this.m_VoiceMailRerecordConnection.Dispose();
																										}
																										finally
																										{
																											try
																											{
																												this.m_VoiceMailRecordingConnection.Dispose();
																											}
																											finally
																											{
																												try
																												{
																													this.m_VoiceMailGreetingRerecordConnection.Dispose();
																												}
																												finally
																												{
																													try
																													{
																														this.m_VoiceMailGreetingRecordConnection.Dispose();
																													}
																													finally
																													{
																														try
																														{
																															this.m_VoiceMailGreetingConnection.Dispose();
																														}
																														finally
																														{
																															try
																															{
																																this.m_VoiceMailInitConnection.Dispose();
																															}
																															finally
																															{
																																try
																																{
																																	this.m_CallResumeConnection.Dispose();
																																}
																																finally
																																{
																																	try
																																	{
																																		this.m_HoldFailConnection.Dispose();
																																	}
																																	finally
																																	{
																																		try
																																		{
																																			this.m_HoldTimeoutConnection.Dispose();
																																		}
																																		finally
																																		{
																																			try
																																			{
																																				this.m_HoldConnection.Dispose();
																																			}
																																			finally
																																			{
																																				try
																																				{
																																					this.m_TryingConnection.Dispose();
																																				}
																																				finally
																																				{
																																					try
																																					{
																																						this.m_ProceedingConnection.Dispose();
																																					}
																																					finally
																																					{
																																						try
																																						{
																																							this.m_LogoffFailedConnection.Dispose();
																																						}
																																						finally
																																						{
																																							try
																																							{
																																								this.m_LoginFailedConnection.Dispose();
																																							}
																																							finally
																																							{
																																								try
																																								{
																																									this.m_LoggedOffConnection.Dispose();
																																								}
																																								finally
																																								{
																																									// Innermost and last step. It runs after every other
																																									// release, even if all of them threw.
																																									this.m_LoggedInConnection.Dispose();
																																								}
																																							}
																																						}
																																					}
																																				}
																																			}
																																		}
																																	}
																																}
																															}
																														}
																													}
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Public, non-virtual entry for IDisposable. A subclass changes cleanup by overriding
		/// Dispose(bool), not this method.
		/// </summary>
		public void Dispose()
		{
			// Member cleanup happens here. Subscribers stay attached afterwards, because the
			// delegate fields are not cleared.
			this.Dispose(true);
			// Tells the garbage collector not to finalise this object. No finalizer is declared in
			// this class, so the call matters only if a subclass adds one.
			System.GC.SuppressFinalize(this);
		}
	}
}
