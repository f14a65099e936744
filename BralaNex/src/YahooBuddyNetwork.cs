/*
 * Exposes a buddy-list messenger client as an IBuddyNetwork. Most public methods, from login and
 * logoff to buddy, group and stealth changes, forward to a ClientEngine made in the constructor,
 * and results come back through 23 events. Each event keeps a private delegate list and a paired
 * EventConnection. Subscribing only extends the list; removing an event's last handler passes its
 * connection to NativeMethods.Unadvise when the connection is set. The public raise_ methods run
 * the matching protected On hook first and then the subscribers. Dispose releases m_embeddedp and
 * then every connection, carrying on past any one that throws.
 */
namespace BralaNex
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// The usual order of use is to create an instance, subscribe, call login, and call Dispose at
    /// the end. raise_ only reaches handlers attached at the moment it runs, so a handler added
    /// after login can miss events raised before it was attached.
    /// </summary>
    public class YahooBuddyNetwork : IBuddyNetwork, IDisposable
    {
        /// <summary>
        /// Every event is backed by two fields: the delegate list kept by its add and remove
        /// accessors, and a readonly EventConnection. The remove accessor checks that connection
        /// once the list is empty, and Dispose releases it.
        /// </summary>
        private EventHandler<UserPropertyChangedArgs> _UserPropertyChanged;
        private readonly EventConnection m_UserPropertyChangedConnection;
        private EventHandler<BuddyAddedArgs> _BuddyAdded;
        private readonly EventConnection m_BuddyAddedConnection;
        private EventHandler<BuddyAddErrorArgs> _BuddyAddError;
        private readonly EventConnection m_BuddyAddErrorConnection;
        private EventHandler<BuddyRemovedArgs> _BuddyRemoved;
        private readonly EventConnection m_BuddyRemovedConnection;
        private EventHandler<BuddyRemoveErrorArgs> _BuddyRemoveError;
        private readonly EventConnection m_BuddyRemoveErrorConnection;
        private EventHandler<BuddyMovedArgs> _BuddyMoved;
        private readonly EventConnection m_BuddyMovedConnection;
        private EventHandler<AddedToIgnoreListArgs> _AddedToIgnoreList;
        private readonly EventConnection m_AddedToIgnoreListConnection;
        private EventHandler<RemovedFromIgnoreListArgs> _RemovedFromIgnoreList;
        private readonly EventConnection m_RemovedFromIgnoreListConnection;
        private EventHandler<LoggedInArgs> _LoggedIn;
        private readonly EventConnection m_LoggedInConnection;
        private EventHandler<LoggedOffArgs> _LoggedOff;
        private readonly EventConnection m_LoggedOffConnection;
        private EventHandler<LoginFailedArgs> _LoginFailed;
        private readonly EventConnection m_LoginFailedConnection;
        private EventHandler<LogoffFailedArgs> _LogoffFailed;
        private readonly EventConnection m_LogoffFailedConnection;
        /// <summary>
        /// BeforeLoggedIn reuses LoggedInArgs, so one handler method can be attached to both
        /// BeforeLoggedIn and LoggedIn.
        /// </summary>
        private EventHandler<LoggedInArgs> _BeforeLoggedIn;
        private readonly EventConnection m_BeforeLoggedInConnection;
        private EventHandler<IMReceivedArgs> _IMReceived;
        private readonly EventConnection m_IMReceivedConnection;
        private EventHandler<OfflineIMReceivedArgs> _OfflineIMReceived;
        private readonly EventConnection m_OfflineIMReceivedConnection;
        private EventHandler<BuddyAddRequestedArgs> _BuddyAddRequested;
        private readonly EventConnection m_BuddyAddRequestedConnection;
        private EventHandler<BuddyAddDeniedArgs> _BuddyAddDenied;
        private readonly EventConnection m_BuddyAddDeniedConnection;
        private EventHandler<BuddyAddAcceptedArgs> _BuddyAddAccepted;
        private readonly EventConnection m_BuddyAddAcceptedConnection;
        private EventHandler<MingleDataArgs> _MingleData;
        private readonly EventConnection m_MingleDataConnection;
        /// <summary>
        /// MingleUpdate shares MingleDataArgs with MingleData, so one handler method fits both
        /// events.
        /// </summary>
        private EventHandler<MingleDataArgs> _MingleUpdate;
        private readonly EventConnection m_MingleUpdateConnection;
        private EventHandler<GenericAlertArgs> _GenericAlert;
        private readonly EventConnection m_GenericAlertConnection;
        private EventHandler<MailAlertArgs> _MailAlert;
        private readonly EventConnection m_MailAlertConnection;
        private EventHandler<AddressBookChangedArgs> _AddressBookChanged;
        private readonly EventConnection m_AddressBookChangedConnection;
        /// <summary>
        /// This handle is created first in the constructor and disposed first in Dispose, ahead of
        /// all 23 event connections.
        /// </summary>
        internal readonly NativeAlertHandle m_embeddedp;

        /// <summary>
        /// Subclass hook with an empty body here. raise_AddedToIgnoreList calls it before any
        /// subscriber and also when no handler is attached, so an override sees every raise.
        /// </summary>
        protected virtual void OnAddedToIgnoreList(AddedToIgnoreListArgs e)
        {
        }

        public virtual unsafe event EventHandler<AddedToIgnoreListArgs> AddedToIgnoreList
        {
            // Only extends the delegate list; nothing native happens on add. Adding the same
            // handler twice makes it run twice per raise.
            add
            {
                this._AddedToIgnoreList = (EventHandler<AddedToIgnoreListArgs>) Delegate.Combine(this._AddedToIgnoreList, value);
            }
            remove
            {
                EventConnection connection;
                // Delegate.Remove drops the last occurrence of value and returns the list
                // unchanged if value is not in it. For example, after adding h twice and removing
                // it once, h is still listed, the result is non-null, and the connection is left
                // alone.
                EventHandler<AddedToIgnoreListArgs> handler = (EventHandler<AddedToIgnoreListArgs>) Delegate.Remove(this._AddedToIgnoreList, value);
                this._AddedToIgnoreList = handler;
                // The connection is touched only once the list is empty, so removing one of
                // several handlers has no native effect.
                if (handler == null)
                {
                    connection = this.m_AddedToIgnoreListConnection;
                    // A connection for which IsSet reports false is skipped, so nothing beyond the
                    // list update happens when removing the last handler.
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnAddressBookChanged(AddressBookChangedArgs e)
        {
        }

        public virtual unsafe event EventHandler<AddressBookChangedArgs> AddressBookChanged
        {
            add
            {
                this._AddressBookChanged = (EventHandler<AddressBookChangedArgs>) Delegate.Combine(this._AddressBookChanged, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<AddressBookChangedArgs> handler = (EventHandler<AddressBookChangedArgs>) Delegate.Remove(this._AddressBookChanged, value);
                this._AddressBookChanged = handler;
                // Same rule as AddedToIgnoreList: when the last AddressBookChanged handler is
                // removed, m_AddressBookChangedConnection goes to NativeMethods.Unadvise if it is
                // set.
                if (handler == null)
                {
                    connection = this.m_AddressBookChangedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnBeforeLoggedIn(LoggedInArgs e)
        {
        }

        public virtual unsafe event EventHandler<LoggedInArgs> BeforeLoggedIn
        {
            add
            {
                this._BeforeLoggedIn = (EventHandler<LoggedInArgs>) Delegate.Combine(this._BeforeLoggedIn, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<LoggedInArgs> handler = (EventHandler<LoggedInArgs>) Delegate.Remove(this._BeforeLoggedIn, value);
                this._BeforeLoggedIn = handler;
                // When the BeforeLoggedIn list empties, its own connection is released; the
                // LoggedIn connection is unaffected even though both events share the args type.
                if (handler == null)
                {
                    connection = this.m_BeforeLoggedInConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnBuddyAdded(BuddyAddedArgs e)
        {
        }

        public virtual unsafe event EventHandler<BuddyAddedArgs> BuddyAdded
        {
            add
            {
                this._BuddyAdded = (EventHandler<BuddyAddedArgs>) Delegate.Combine(this._BuddyAdded, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<BuddyAddedArgs> handler = (EventHandler<BuddyAddedArgs>) Delegate.Remove(this._BuddyAdded, value);
                this._BuddyAdded = handler;
                // When the last BuddyAdded handler is removed, m_BuddyAddedConnection is passed to
                // Unadvise, provided IsSet is true.
                if (handler == null)
                {
                    connection = this.m_BuddyAddedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnBuddyAddAccepted(BuddyAddAcceptedArgs e)
        {
        }

        public virtual unsafe event EventHandler<BuddyAddAcceptedArgs> BuddyAddAccepted
        {
            add
            {
                this._BuddyAddAccepted = (EventHandler<BuddyAddAcceptedArgs>) Delegate.Combine(this._BuddyAddAccepted, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<BuddyAddAcceptedArgs> handler = (EventHandler<BuddyAddAcceptedArgs>) Delegate.Remove(this._BuddyAddAccepted, value);
                this._BuddyAddAccepted = handler;
                // An empty BuddyAddAccepted list releases only m_BuddyAddAcceptedConnection; the
                // sibling BuddyAddDenied and BuddyAddRequested connections stay as they are.
                if (handler == null)
                {
                    connection = this.m_BuddyAddAcceptedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnBuddyAddDenied(BuddyAddDeniedArgs e)
        {
        }

        public virtual unsafe event EventHandler<BuddyAddDeniedArgs> BuddyAddDenied
        {
            add
            {
                this._BuddyAddDenied = (EventHandler<BuddyAddDeniedArgs>) Delegate.Combine(this._BuddyAddDenied, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<BuddyAddDeniedArgs> handler = (EventHandler<BuddyAddDeniedArgs>) Delegate.Remove(this._BuddyAddDenied, value);
                this._BuddyAddDenied = handler;
                // An empty BuddyAddDenied list triggers Unadvise on m_BuddyAddDeniedConnection
                // when that connection is set.
                if (handler == null)
                {
                    connection = this.m_BuddyAddDeniedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnBuddyAddError(BuddyAddErrorArgs e)
        {
        }

        public virtual unsafe event EventHandler<BuddyAddErrorArgs> BuddyAddError
        {
            add
            {
                this._BuddyAddError = (EventHandler<BuddyAddErrorArgs>) Delegate.Combine(this._BuddyAddError, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<BuddyAddErrorArgs> handler = (EventHandler<BuddyAddErrorArgs>) Delegate.Remove(this._BuddyAddError, value);
                this._BuddyAddError = handler;
                // Removing the final BuddyAddError handler releases m_BuddyAddErrorConnection;
                // BuddyAdded keeps its own connection.
                if (handler == null)
                {
                    connection = this.m_BuddyAddErrorConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnBuddyAddRequested(BuddyAddRequestedArgs e)
        {
        }

        public virtual unsafe event EventHandler<BuddyAddRequestedArgs> BuddyAddRequested
        {
            add
            {
                this._BuddyAddRequested = (EventHandler<BuddyAddRequestedArgs>) Delegate.Combine(this._BuddyAddRequested, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<BuddyAddRequestedArgs> handler = (EventHandler<BuddyAddRequestedArgs>) Delegate.Remove(this._BuddyAddRequested, value);
                this._BuddyAddRequested = handler;
                // With no BuddyAddRequested handlers left, m_BuddyAddRequestedConnection is
                // unadvised if set.
                if (handler == null)
                {
                    connection = this.m_BuddyAddRequestedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnBuddyMoved(BuddyMovedArgs e)
        {
        }

        public virtual unsafe event EventHandler<BuddyMovedArgs> BuddyMoved
        {
            add
            {
                this._BuddyMoved = (EventHandler<BuddyMovedArgs>) Delegate.Combine(this._BuddyMoved, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<BuddyMovedArgs> handler = (EventHandler<BuddyMovedArgs>) Delegate.Remove(this._BuddyMoved, value);
                this._BuddyMoved = handler;
                // The BuddyMoved list reaching null is the only point where m_BuddyMovedConnection
                // is passed to Unadvise.
                if (handler == null)
                {
                    connection = this.m_BuddyMovedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnBuddyRemoved(BuddyRemovedArgs e)
        {
        }

        public virtual unsafe event EventHandler<BuddyRemovedArgs> BuddyRemoved
        {
            add
            {
                this._BuddyRemoved = (EventHandler<BuddyRemovedArgs>) Delegate.Combine(this._BuddyRemoved, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<BuddyRemovedArgs> handler = (EventHandler<BuddyRemovedArgs>) Delegate.Remove(this._BuddyRemoved, value);
                this._BuddyRemoved = handler;
                // When the last BuddyRemoved handler is removed, m_BuddyRemovedConnection goes to
                // Unadvise if IsSet is true.
                if (handler == null)
                {
                    connection = this.m_BuddyRemovedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnBuddyRemoveError(BuddyRemoveErrorArgs e)
        {
        }

        public virtual unsafe event EventHandler<BuddyRemoveErrorArgs> BuddyRemoveError
        {
            add
            {
                this._BuddyRemoveError = (EventHandler<BuddyRemoveErrorArgs>) Delegate.Combine(this._BuddyRemoveError, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<BuddyRemoveErrorArgs> handler = (EventHandler<BuddyRemoveErrorArgs>) Delegate.Remove(this._BuddyRemoveError, value);
                this._BuddyRemoveError = handler;
                // When the BuddyRemoveError list empties, m_BuddyRemoveErrorConnection is
                // released; BuddyRemoved keeps its own.
                if (handler == null)
                {
                    connection = this.m_BuddyRemoveErrorConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Releases resources only when disposing is true; a call with false returns without
        /// touching any field. MarshalAs U1 makes the flag marshal as one byte in interop calls.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // m_embeddedp comes first, then the 23 connections in the reverse of their field
                // order, so AddressBookChanged, the last declared, goes first and
                // UserPropertyChanged last. Any object left out of this array is never disposed by
                // this class.
                IDisposable[] parts = new IDisposable[]
                {
                    this.m_embeddedp,
                    this.m_AddressBookChangedConnection,
                    this.m_MailAlertConnection,
                    this.m_GenericAlertConnection,
                    this.m_MingleUpdateConnection,
                    this.m_MingleDataConnection,
                    this.m_BuddyAddAcceptedConnection,
                    this.m_BuddyAddDeniedConnection,
                    this.m_BuddyAddRequestedConnection,
                    this.m_OfflineIMReceivedConnection,
                    this.m_IMReceivedConnection,
                    this.m_BeforeLoggedInConnection,
                    this.m_LogoffFailedConnection,
                    this.m_LoginFailedConnection,
                    this.m_LoggedOffConnection,
                    this.m_LoggedInConnection,
                    this.m_RemovedFromIgnoreListConnection,
                    this.m_AddedToIgnoreListConnection,
                    this.m_BuddyMovedConnection,
                    this.m_BuddyRemoveErrorConnection,
                    this.m_BuddyRemovedConnection,
                    this.m_BuddyAddErrorConnection,
                    this.m_BuddyAddedConnection,
                    this.m_UserPropertyChangedConnection
                };
                // Starts the chain at index 0; DisposeInOrder handles failures.
                DisposeInOrder(parts, 0);
            }
        }

        /// <summary>
        /// Disposes parts[index], then recurses to index + 1 in a finally block, so a throwing part
        /// never stops the later ones. With 24 parts, if part 3 throws, parts 4 to 23 are still
        /// disposed. The exception from part 3 surfaces once the recursion unwinds, unless a later
        /// part also throws, in which case that later exception replaces it.
        /// </summary>
        private static void DisposeInOrder(IDisposable[] parts, int index)
        {
            // Ends the recursion when index equals parts.Length (24 here); an empty array disposes
            // nothing.
            if (index < parts.Length)
            {
                try
                {
                    parts[index].Dispose();
                }
                finally
                {
                    DisposeInOrder(parts, index + 1);
                }
            }
        }

        internal void HookEvents()
        {
        }

        protected virtual void OnGenericAlert(GenericAlertArgs e)
        {
        }

        /// <summary>
        /// GenericAlert follows the same add and remove pattern as every other event in this class.
        /// </summary>
        public virtual unsafe event EventHandler<GenericAlertArgs> GenericAlert
        {
            add
            {
                this._GenericAlert = (EventHandler<GenericAlertArgs>) Delegate.Combine(this._GenericAlert, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<GenericAlertArgs> handler = (EventHandler<GenericAlertArgs>) Delegate.Remove(this._GenericAlert, value);
                this._GenericAlert = handler;
                // When the last GenericAlert handler is removed, m_GenericAlertConnection is
                // passed to Unadvise if it is set.
                if (handler == null)
                {
                    connection = this.m_GenericAlertConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnIMReceived(IMReceivedArgs e)
        {
        }

        public virtual unsafe event EventHandler<IMReceivedArgs> IMReceived
        {
            add
            {
                this._IMReceived = (EventHandler<IMReceivedArgs>) Delegate.Combine(this._IMReceived, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<IMReceivedArgs> handler = (EventHandler<IMReceivedArgs>) Delegate.Remove(this._IMReceived, value);
                this._IMReceived = handler;
                // With no IMReceived handlers left, m_IMReceivedConnection is released;
                // OfflineIMReceived has a separate connection and is not affected.
                if (handler == null)
                {
                    connection = this.m_IMReceivedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnLoggedIn(LoggedInArgs e)
        {
        }

        public virtual unsafe event EventHandler<LoggedInArgs> LoggedIn
        {
            add
            {
                this._LoggedIn = (EventHandler<LoggedInArgs>) Delegate.Combine(this._LoggedIn, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<LoggedInArgs> handler = (EventHandler<LoggedInArgs>) Delegate.Remove(this._LoggedIn, value);
                this._LoggedIn = handler;
                // Emptying the LoggedIn list releases m_LoggedInConnection only; handlers on
                // BeforeLoggedIn keep their connection.
                if (handler == null)
                {
                    connection = this.m_LoggedInConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnLoggedOff(LoggedOffArgs e)
        {
        }

        public virtual unsafe event EventHandler<LoggedOffArgs> LoggedOff
        {
            add
            {
                this._LoggedOff = (EventHandler<LoggedOffArgs>) Delegate.Combine(this._LoggedOff, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<LoggedOffArgs> handler = (EventHandler<LoggedOffArgs>) Delegate.Remove(this._LoggedOff, value);
                this._LoggedOff = handler;
                // When the last LoggedOff handler is removed, m_LoggedOffConnection goes to
                // Unadvise if set.
                if (handler == null)
                {
                    connection = this.m_LoggedOffConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnLoginFailed(LoginFailedArgs e)
        {
        }

        public virtual unsafe event EventHandler<LoginFailedArgs> LoginFailed
        {
            add
            {
                this._LoginFailed = (EventHandler<LoginFailedArgs>) Delegate.Combine(this._LoginFailed, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<LoginFailedArgs> handler = (EventHandler<LoginFailedArgs>) Delegate.Remove(this._LoginFailed, value);
                this._LoginFailed = handler;
                // When the LoginFailed list becomes null, m_LoginFailedConnection is unadvised,
                // provided IsSet is true.
                if (handler == null)
                {
                    connection = this.m_LoginFailedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnLogoffFailed(LogoffFailedArgs e)
        {
        }

        public virtual unsafe event EventHandler<LogoffFailedArgs> LogoffFailed
        {
            add
            {
                this._LogoffFailed = (EventHandler<LogoffFailedArgs>) Delegate.Combine(this._LogoffFailed, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<LogoffFailedArgs> handler = (EventHandler<LogoffFailedArgs>) Delegate.Remove(this._LogoffFailed, value);
                this._LogoffFailed = handler;
                // When the last LogoffFailed handler is removed, m_LogoffFailedConnection is
                // released if set.
                if (handler == null)
                {
                    connection = this.m_LogoffFailedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnMailAlert(MailAlertArgs e)
        {
        }

        public virtual unsafe event EventHandler<MailAlertArgs> MailAlert
        {
            add
            {
                this._MailAlert = (EventHandler<MailAlertArgs>) Delegate.Combine(this._MailAlert, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<MailAlertArgs> handler = (EventHandler<MailAlertArgs>) Delegate.Remove(this._MailAlert, value);
                this._MailAlert = handler;
                // When the MailAlert list empties, m_MailAlertConnection goes to Unadvise;
                // GenericAlert is unaffected.
                if (handler == null)
                {
                    connection = this.m_MailAlertConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnMingleData(MingleDataArgs e)
        {
        }

        public virtual unsafe event EventHandler<MingleDataArgs> MingleData
        {
            add
            {
                this._MingleData = (EventHandler<MingleDataArgs>) Delegate.Combine(this._MingleData, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<MingleDataArgs> handler = (EventHandler<MingleDataArgs>) Delegate.Remove(this._MingleData, value);
                this._MingleData = handler;
                // When the MingleData list empties, m_MingleDataConnection is released even if
                // MingleUpdate still has handlers.
                if (handler == null)
                {
                    connection = this.m_MingleDataConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnMingleUpdate(MingleDataArgs e)
        {
        }

        public virtual unsafe event EventHandler<MingleDataArgs> MingleUpdate
        {
            add
            {
                this._MingleUpdate = (EventHandler<MingleDataArgs>) Delegate.Combine(this._MingleUpdate, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<MingleDataArgs> handler = (EventHandler<MingleDataArgs>) Delegate.Remove(this._MingleUpdate, value);
                this._MingleUpdate = handler;
                // When the MingleUpdate list empties, only m_MingleUpdateConnection is unadvised,
                // independent of MingleData.
                if (handler == null)
                {
                    connection = this.m_MingleUpdateConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnOfflineIMReceived(OfflineIMReceivedArgs e)
        {
        }

        public virtual unsafe event EventHandler<OfflineIMReceivedArgs> OfflineIMReceived
        {
            add
            {
                this._OfflineIMReceived = (EventHandler<OfflineIMReceivedArgs>) Delegate.Combine(this._OfflineIMReceived, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<OfflineIMReceivedArgs> handler = (EventHandler<OfflineIMReceivedArgs>) Delegate.Remove(this._OfflineIMReceived, value);
                this._OfflineIMReceived = handler;
                // When no OfflineIMReceived handlers remain, m_OfflineIMReceivedConnection is
                // passed to Unadvise if set.
                if (handler == null)
                {
                    connection = this.m_OfflineIMReceivedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        protected virtual void OnRemovedFromIgnoreList(RemovedFromIgnoreListArgs e)
        {
        }

        public virtual unsafe event EventHandler<RemovedFromIgnoreListArgs> RemovedFromIgnoreList
        {
            add
            {
                this._RemovedFromIgnoreList = (EventHandler<RemovedFromIgnoreListArgs>) Delegate.Combine(this._RemovedFromIgnoreList, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<RemovedFromIgnoreListArgs> handler = (EventHandler<RemovedFromIgnoreListArgs>) Delegate.Remove(this._RemovedFromIgnoreList, value);
                this._RemovedFromIgnoreList = handler;
                // When the RemovedFromIgnoreList list becomes null,
                // m_RemovedFromIgnoreListConnection is released; AddedToIgnoreList keeps its own.
                if (handler == null)
                {
                    connection = this.m_RemovedFromIgnoreListConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// The sender o is passed to handlers unchanged, so handlers may see a sender other than
        /// this. The On hook runs first, even when nobody is subscribed.
        /// </summary>
        public virtual void raise_AddedToIgnoreList(object o, AddedToIgnoreListArgs args)
        {
            this.OnAddedToIgnoreList(args);
            // The list is copied to a local before the null check, so a handler removed on another
            // thread between the check and the call cannot leave a null delegate to invoke.
            EventHandler<AddedToIgnoreListArgs> handler = this._AddedToIgnoreList;
            if (handler != null)
            {
                // If one handler throws, later handlers in the list do not run, and the exception
                // reaches the caller of raise_.
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnAddressBookChanged, then the current AddressBookChanged subscribers from a local
        /// copy.
        /// </summary>
        public virtual void raise_AddressBookChanged(object o, AddressBookChangedArgs args)
        {
            this.OnAddressBookChanged(args);
            EventHandler<AddressBookChangedArgs> handler = this._AddressBookChanged;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnBeforeLoggedIn, then the _BeforeLoggedIn handlers; these are separate from the
        /// LoggedIn handlers despite the shared args type.
        /// </summary>
        public virtual void raise_BeforeLoggedIn(object o, LoggedInArgs args)
        {
            this.OnBeforeLoggedIn(args);
            EventHandler<LoggedInArgs> handler = this._BeforeLoggedIn;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs the OnBuddyAdded hook, then the BuddyAdded handlers, passing sender and args
        /// through unchanged.
        /// </summary>
        public virtual void raise_BuddyAdded(object o, BuddyAddedArgs args)
        {
            this.OnBuddyAdded(args);
            EventHandler<BuddyAddedArgs> handler = this._BuddyAdded;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnBuddyAddAccepted, then any BuddyAddAccepted subscribers.
        /// </summary>
        public virtual void raise_BuddyAddAccepted(object o, BuddyAddAcceptedArgs args)
        {
            this.OnBuddyAddAccepted(args);
            EventHandler<BuddyAddAcceptedArgs> handler = this._BuddyAddAccepted;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnBuddyAddDenied, then any BuddyAddDenied subscribers from a snapshot of the list.
        /// </summary>
        public virtual void raise_BuddyAddDenied(object o, BuddyAddDeniedArgs args)
        {
            this.OnBuddyAddDenied(args);
            EventHandler<BuddyAddDeniedArgs> handler = this._BuddyAddDenied;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnBuddyAddError, then the BuddyAddError handlers; with none attached, only the hook
        /// runs.
        /// </summary>
        public virtual void raise_BuddyAddError(object o, BuddyAddErrorArgs args)
        {
            this.OnBuddyAddError(args);
            EventHandler<BuddyAddErrorArgs> handler = this._BuddyAddError;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnBuddyAddRequested, then the BuddyAddRequested handlers.
        /// </summary>
        public virtual void raise_BuddyAddRequested(object o, BuddyAddRequestedArgs args)
        {
            this.OnBuddyAddRequested(args);
            EventHandler<BuddyAddRequestedArgs> handler = this._BuddyAddRequested;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnBuddyMoved, then the current BuddyMoved subscribers.
        /// </summary>
        public virtual void raise_BuddyMoved(object o, BuddyMovedArgs args)
        {
            this.OnBuddyMoved(args);
            EventHandler<BuddyMovedArgs> handler = this._BuddyMoved;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnBuddyRemoved, then the BuddyRemoved handlers.
        /// </summary>
        public virtual void raise_BuddyRemoved(object o, BuddyRemovedArgs args)
        {
            this.OnBuddyRemoved(args);
            EventHandler<BuddyRemovedArgs> handler = this._BuddyRemoved;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnBuddyRemoveError, then the BuddyRemoveError handlers.
        /// </summary>
        public virtual void raise_BuddyRemoveError(object o, BuddyRemoveErrorArgs args)
        {
            this.OnBuddyRemoveError(args);
            EventHandler<BuddyRemoveErrorArgs> handler = this._BuddyRemoveError;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnGenericAlert, then the GenericAlert subscribers.
        /// </summary>
        public virtual void raise_GenericAlert(object o, GenericAlertArgs args)
        {
            this.OnGenericAlert(args);
            EventHandler<GenericAlertArgs> handler = this._GenericAlert;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnIMReceived, then the IMReceived handlers; offline messages use
        /// raise_OfflineIMReceived instead.
        /// </summary>
        public virtual void raise_IMReceived(object o, IMReceivedArgs args)
        {
            this.OnIMReceived(args);
            EventHandler<IMReceivedArgs> handler = this._IMReceived;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnLoggedIn, then the LoggedIn handlers; the BeforeLoggedIn handlers are not called
        /// from here.
        /// </summary>
        public virtual void raise_LoggedIn(object o, LoggedInArgs args)
        {
            this.OnLoggedIn(args);
            EventHandler<LoggedInArgs> handler = this._LoggedIn;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnLoggedOff, then the LoggedOff subscribers.
        /// </summary>
        public virtual void raise_LoggedOff(object o, LoggedOffArgs args)
        {
            this.OnLoggedOff(args);
            EventHandler<LoggedOffArgs> handler = this._LoggedOff;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnLoginFailed, then the LoginFailed handlers.
        /// </summary>
        public virtual void raise_LoginFailed(object o, LoginFailedArgs args)
        {
            this.OnLoginFailed(args);
            EventHandler<LoginFailedArgs> handler = this._LoginFailed;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnLogoffFailed, then the LogoffFailed handlers.
        /// </summary>
        public virtual void raise_LogoffFailed(object o, LogoffFailedArgs args)
        {
            this.OnLogoffFailed(args);
            EventHandler<LogoffFailedArgs> handler = this._LogoffFailed;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnMailAlert, then the MailAlert subscribers.
        /// </summary>
        public virtual void raise_MailAlert(object o, MailAlertArgs args)
        {
            this.OnMailAlert(args);
            EventHandler<MailAlertArgs> handler = this._MailAlert;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnMingleData, then only the MingleData handlers, not the MingleUpdate ones.
        /// </summary>
        public virtual void raise_MingleData(object o, MingleDataArgs args)
        {
            this.OnMingleData(args);
            EventHandler<MingleDataArgs> handler = this._MingleData;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnMingleUpdate, then only the MingleUpdate handlers.
        /// </summary>
        public virtual void raise_MingleUpdate(object o, MingleDataArgs args)
        {
            this.OnMingleUpdate(args);
            EventHandler<MingleDataArgs> handler = this._MingleUpdate;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnOfflineIMReceived, then the OfflineIMReceived subscribers.
        /// </summary>
        public virtual void raise_OfflineIMReceived(object o, OfflineIMReceivedArgs args)
        {
            this.OnOfflineIMReceived(args);
            EventHandler<OfflineIMReceivedArgs> handler = this._OfflineIMReceived;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnRemovedFromIgnoreList, then the RemovedFromIgnoreList handlers.
        /// </summary>
        public virtual void raise_RemovedFromIgnoreList(object o, RemovedFromIgnoreListArgs args)
        {
            this.OnRemovedFromIgnoreList(args);
            EventHandler<RemovedFromIgnoreListArgs> handler = this._RemovedFromIgnoreList;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        /// <summary>
        /// Runs OnUserPropertyChanged, then the UserPropertyChanged handlers. The connection field
        /// it pairs with is the last entry in Dispose's array.
        /// </summary>
        public virtual void raise_UserPropertyChanged(object o, UserPropertyChangedArgs args)
        {
            this.OnUserPropertyChanged(args);
            EventHandler<UserPropertyChangedArgs> handler = this._UserPropertyChanged;
            if (handler != null)
            {
                handler(o, args);
            }
        }

        protected virtual void OnUserPropertyChanged(UserPropertyChangedArgs e)
        {
        }

        public virtual unsafe event EventHandler<UserPropertyChangedArgs> UserPropertyChanged
        {
            add
            {
                this._UserPropertyChanged = (EventHandler<UserPropertyChangedArgs>) Delegate.Combine(this._UserPropertyChanged, value);
            }
            remove
            {
                EventConnection connection;
                EventHandler<UserPropertyChangedArgs> handler = (EventHandler<UserPropertyChangedArgs>) Delegate.Remove(this._UserPropertyChanged, value);
                this._UserPropertyChanged = handler;
                // When the last UserPropertyChanged handler is removed,
                // m_UserPropertyChangedConnection goes to Unadvise if set.
                if (handler == null)
                {
                    connection = this.m_UserPropertyChangedConnection;
                    if (connection.IsSet())
                    {
                        NativeMethods.Unadvise(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        internal void UnhookEvents()
        {
        }

        public void Dispose()
        {
            // A second call builds the array again and calls Dispose on every part once more; each
            // part's own Dispose decides what that does.
            this.Dispose(true);
            // Runs after Dispose(true), so if a subclass declares a finalizer, it does not also
            // run for an object already disposed.
            GC.SuppressFinalize(this);
        }

        #region engine
        /// <summary>
        /// Assigned once, in the constructor. The buddy, group, login, token and channel calls
        /// below all go through it.
        /// </summary>
        internal readonly ClientEngine m_engine;

        /// <summary>
        /// Nothing connects before login; ServerHost and ServerPort say where to.
        /// </summary>
        public YahooBuddyNetwork()
        {
            // Created before anything else, so it exists for every later step; it is also the
            // first object Dispose releases.
            this.m_embeddedp = new NativeAlertHandle();
            this.ServerHost = "localhost";
            this.ServerPort = WireProtocol.DefaultPort;
            // Created last, after host and port hold their defaults, and given this object, so
            // anything the engine reads from it during construction sees those defaults.
            this.m_engine = new ClientEngine(this);
        }

        /// <summary>
        /// Host name of the messenger server.
        /// </summary>
        public string ServerHost { get; set; }
        /// <summary>
        /// Port used with ServerHost; it starts at WireProtocol.DefaultPort and may be changed
        /// before login.
        /// </summary>
        public int ServerPort { get; set; }

        /// <summary>
        /// Starts signing in and returns at once: BeforeLoggedIn and LoggedIn follow, or LoginFailed. A
        /// null password signs in with the token stored for userId by an earlier login with remember set.
        /// Events come on the SynchronizationContext current here, or on the engine's thread when none.
        /// </summary>
        public virtual YCPError login(string userId, string password, [MarshalAs(UnmanagedType.U1)] bool visible, [MarshalAs(UnmanagedType.U1)] bool remember)
        {
            // Passes the engine's immediate YCPError back; the outcome of the sign-in is reported
            // only through the events.
            return this.m_engine.Login(userId, password, visible, remember);
        }

        /// <summary>
        /// Stops a login that has not completed; LoginFailed follows.
        /// </summary>
        public virtual void cancelLogin()
        {
            // Forwards to the engine with no state check here.
            this.m_engine.CancelLogin();
        }

        /// <summary>
        /// LoggedOff follows. A sign-out that nobody asked for raises LogoffFailed instead.
        /// </summary>
        public virtual YCPError logoff()
        {
            // Returns the engine's YCPError unchanged; the event, not this value, marks the end of
            // the session.
            return this.m_engine.Logoff();
        }

        /// <summary>
        /// The stored remember-password token of the user, or null.
        /// </summary>
        public virtual string getTokenCredentials(string userId)
        {
            // Reads the engine's token store directly, with userId as the key.
            return this.m_engine.m_tokens.Get(userId);
        }

        public virtual BuddyGroupCollection getBuddyGroups()
        {
            // Returns the engine's m_groups as it is, without copying it here.
            return this.m_engine.m_groups;
        }

        /// <summary>
        /// The group of that name, or null. A group emptied in this session keeps its object, which is
        /// then not in getBuddyGroups().
        /// </summary>
        public virtual IBuddyGroup getBuddyGroupObject(string name)
        {
            // Both group lookups share engine.FindGroup; this one returns the result typed as the
            // interface.
            return this.m_engine.FindGroup(name);
        }

        public virtual YahooBuddyGroup getYahooBuddyGroupObject(string name)
        {
            // Same lookup as getBuddyGroupObject, returned as the concrete YahooBuddyGroup for
            // callers that need its members.
            return this.m_engine.FindGroup(name);
        }

        /// <summary>
        /// The signed-in user; null while signed out.
        /// </summary>
        public virtual YahooMyself getYahooMyself()
        {
            // Reads the engine field on every call, so a reference kept from an earlier session
            // may differ from the current value.
            return this.m_engine.m_myself;
        }

        /// <summary>
        /// The user of a uuid made by YahooUser.GenerateUUID, also when not a buddy; always the same object.
        /// </summary>
        public virtual IUser getUserObject(string uniqueUserId)
        {
            // Lookup and creation both happen in the engine; this method only forwards the uuid.
            return this.m_engine.GetUserObject(uniqueUserId);
        }

        public virtual string getUserDomainId()
        {
            // Fixed domain id, the same for every instance of this class.
            return "yahoo";
        }

        /// <summary>
        /// BuddyAdded or BuddyAddError follows; the user's answer later comes as BuddyAddAccepted or
        /// BuddyAddDenied.
        /// </summary>
        public virtual YCPError addBuddy(string userId, string groupName, string message)
        {
            // Forwards userId, groupName and message unchanged; any null handling is left to the
            // engine.
            return this.m_engine.AddBuddy(userId, groupName, message);
        }

        public virtual YCPError removeBuddy(IUser user, IBuddyGroup group)
        {
            // Returns the engine's YCPError for the removal unchanged.
            return this.m_engine.RemoveBuddy(user, group);
        }

        public virtual YCPError moveBuddy(IUser user, IBuddyGroup fromGroup, IBuddyGroup toGroup)
        {
            // Reduces toGroup to its name so both overloads end in the same engine call; a null
            // toGroup becomes a null name instead of throwing here.
            return this.m_engine.MoveBuddy(user, fromGroup, toGroup == null ? null : toGroup.GroupName);
        }

        /// <summary>
        /// Moves into a group by name, also one that has no object yet (an empty group of the caller).
        /// </summary>
        public virtual YCPError moveBuddy(IUser user, IBuddyGroup fromGroup, string toGroupName)
        {
            // The name is passed through as given; fromGroup is still passed as an object.
            return this.m_engine.MoveBuddy(user, fromGroup, toGroupName);
        }

        /// <summary>
        /// When the server has renamed it, the group raises PropertyChanged("GroupName").
        /// </summary>
        public virtual YCPError renameGroup(IBuddyGroup group, string newName)
        {
            // Returns the engine's result immediately; the group's name changes only later, when
            // the server answers.
            return this.m_engine.RenameGroup(group, newName);
        }

        public virtual void acceptBuddyRequest(YahooUser user)
        {
            // Sends the Accept command with the user's id and returns nothing, so the caller gets
            // no error code. A null user throws here when yahooUserId is read.
            this.m_engine.Send(WireProtocol.Accept, user.yahooUserId);
        }

        public virtual void declineBuddyRequest(YahooUser user, string reason)
        {
            // A null reason is sent as an empty string, so the reason argument is never null when
            // it reaches Send.
            this.m_engine.Send(WireProtocol.Decline, user.yahooUserId, reason ?? string.Empty);
        }

        /// <summary>
        /// How we show ourselves to that user: VisibleTo (always online), InvisibleTo (never) or None
        /// (as defaultVisibility says).
        /// </summary>
        public virtual StealthSetting getStealthSetting(IUser user)
        {
            // Reads the setting stored on the user object, with no call to the engine or server; a
            // null user, or one that is not a YahooUser, gives None.
            YahooUser buddy = user as YahooUser;
            return buddy == null ? StealthSetting.None : buddy.m_stealth;
        }

        public virtual YCPError setStealthSetting(IUser user, StealthSetting setting)
        {
            // This method does not write m_stealth itself, so getStealthSetting shows a new value
            // only once something else has updated that field.
            return this.m_engine.SetStealth(user, setting);
        }

        /// <summary>
        /// The provider of channels for typeof(IIMMessage), typeof(IFileTransferMessage) or
        /// typeof(IMediaMessage) (which answers that media is not available); null for other types.
        /// </summary>
        public virtual IChannelProvider getChannelProvider(Type messageType)
        {
            // Compares exact Type objects, so a type that implements or extends IIMMessage, rather
            // than IIMMessage itself, falls through to null.
            if (messageType == typeof(IIMMessage))
            {
                return this.m_engine.m_imProvider;
            }
            if (messageType == typeof(IFileTransferMessage))
            {
                return this.m_engine.m_ftProvider;
            }
            if (messageType == typeof(IMediaMessage))
            {
                return this.m_engine.m_mediaProvider;
            }
            // Any other type reaches this line, including a null messageType, because null never
            // equals a typeof result.
            return null;
        }

        public virtual unsafe NativeObject* getNativePtr(NativeObject* p0)
        {
            // Returns a null pointer whatever p0 is; p0 is not read.
            return null;
        }

        public virtual unsafe NativeUserDomain* getNativeIUserDomainPtr(NativeUserDomain* p0)
        {
            // Like getNativePtr, returns a null pointer and ignores p0.
            return null;
        }
        #endregion
    }
}
