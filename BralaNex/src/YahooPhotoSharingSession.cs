/*
 * Provides the event surface of a photo sharing session: PropertyChanged plus five photo events
 * (added, removed, selected, selected remotely and abuse reported), each kept as a backing
 * delegate beside its own EventConnection. Add accessors combine handlers, and remove accessors
 * hand a connection that reports IsSet to Module1.hge once the list is empty. Each raise_ method
 * other than raise_PropertyChanged calls a protected virtual On hook before invoking subscribers.
 * Dispose frees the stream owner and then each connection in a nested finally chain, so one
 * failure does not skip the rest.
 */
namespace BralaNex
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Holds no photo list of its own; photos reach subscribers only through the PhotoEventArgs
    /// given to the raise_ methods.
    /// </summary>
    public class YahooPhotoSharingSession : IPhotoSharingSession, IDisposable
    {
        /// <summary>
        /// Backing delegate for PropertyChanged; null means no handler is attached.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;
        private readonly EventConnection m_PropertyChangedConnection;
        /// <summary>
        /// Four of the five photo events share PhotoEventArgs; AbuseReported uses
        /// ReportPhotoAbuseEventArgs.
        /// </summary>
        private EventHandler<PhotoEventArgs> _PhotoAdded;
        private readonly EventConnection m_PhotoAddedConnection;
        private EventHandler<PhotoEventArgs> _PhotoRemoved;
        private readonly EventConnection m_PhotoRemovedConnection;
        private EventHandler<PhotoEventArgs> _PhotoSelected;
        private readonly EventConnection m_PhotoSelectedConnection;
        private EventHandler<PhotoEventArgs> _PhotoSelectedRemotely;
        private readonly EventConnection m_PhotoSelectedRemotelyConnection;
        private EventHandler<ReportPhotoAbuseEventArgs> _AbuseReported;
        private readonly EventConnection m_AbuseReportedConnection;
        /// <summary>
        /// Disposed first in Dispose(bool), before any connection.
        /// </summary>
        internal readonly NativeStreamOwner m_embeddedp;

        /// <summary>
        /// Combine appends, so a handler added twice is called twice and needs two removals before
        /// the list empties.
        /// </summary>
        public virtual unsafe event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._PropertyChanged = (PropertyChangedEventHandler) Delegate.Combine(this._PropertyChanged, value);
            }
            remove
            {
                // Delegate.Remove drops the last matching occurrence; a null result means no
                // handler remains.
                PropertyChangedEventHandler remaining = (PropertyChangedEventHandler) Delegate.Remove(this._PropertyChanged, value);
                this._PropertyChanged = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_PropertyChangedConnection;
                    // IsSet guards the call, so Module1.hge only receives a connection that
                    // reports itself set.
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Same combine and remove pattern, over _PhotoAdded and m_PhotoAddedConnection.
        /// </summary>
        public virtual unsafe event EventHandler<PhotoEventArgs> PhotoAdded
        {
            add
            {
                this._PhotoAdded = (EventHandler<PhotoEventArgs>) Delegate.Combine(this._PhotoAdded, value);
            }
            remove
            {
                EventHandler<PhotoEventArgs> remaining = (EventHandler<PhotoEventArgs>) Delegate.Remove(this._PhotoAdded, value);
                this._PhotoAdded = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_PhotoAddedConnection;
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, over _PhotoRemoved and its own connection.
        /// </summary>
        public virtual unsafe event EventHandler<PhotoEventArgs> PhotoRemoved
        {
            add
            {
                this._PhotoRemoved = (EventHandler<PhotoEventArgs>) Delegate.Combine(this._PhotoRemoved, value);
            }
            remove
            {
                EventHandler<PhotoEventArgs> remaining = (EventHandler<PhotoEventArgs>) Delegate.Remove(this._PhotoRemoved, value);
                this._PhotoRemoved = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_PhotoRemovedConnection;
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, over _PhotoSelected and its own connection.
        /// </summary>
        public virtual unsafe event EventHandler<PhotoEventArgs> PhotoSelected
        {
            add
            {
                this._PhotoSelected = (EventHandler<PhotoEventArgs>) Delegate.Combine(this._PhotoSelected, value);
            }
            remove
            {
                EventHandler<PhotoEventArgs> remaining = (EventHandler<PhotoEventArgs>) Delegate.Remove(this._PhotoSelected, value);
                this._PhotoSelected = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_PhotoSelectedConnection;
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, over _PhotoSelectedRemotely; it is a separate list from PhotoSelected, so
        /// a handler on one does not hear the other.
        /// </summary>
        public virtual unsafe event EventHandler<PhotoEventArgs> PhotoSelectedRemotely
        {
            add
            {
                this._PhotoSelectedRemotely = (EventHandler<PhotoEventArgs>) Delegate.Combine(this._PhotoSelectedRemotely, value);
            }
            remove
            {
                EventHandler<PhotoEventArgs> remaining = (EventHandler<PhotoEventArgs>) Delegate.Remove(this._PhotoSelectedRemotely, value);
                this._PhotoSelectedRemotely = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_PhotoSelectedRemotelyConnection;
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, over _AbuseReported with ReportPhotoAbuseEventArgs.
        /// </summary>
        public virtual unsafe event EventHandler<ReportPhotoAbuseEventArgs> AbuseReported
        {
            add
            {
                this._AbuseReported = (EventHandler<ReportPhotoAbuseEventArgs>) Delegate.Combine(this._AbuseReported, value);
            }
            remove
            {
                EventHandler<ReportPhotoAbuseEventArgs> remaining = (EventHandler<ReportPhotoAbuseEventArgs>) Delegate.Remove(this._AbuseReported, value);
                this._AbuseReported = remaining;
                if (remaining == null)
                {
                    EventConnection connection = this.m_AbuseReportedConnection;
                    if (connection.IsSet())
                    {
                        Module1.hge(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }

        /// <summary>
        /// The hook receives only the args, not the sender o, which goes to subscribers unchanged;
        /// the hook runs even with no subscribers.
        /// </summary>
        public virtual void raise_AbuseReported(object o, ReportPhotoAbuseEventArgs argss)
        {
            this.OnAbuseReported(argss);
            // The local copy keeps a removal between the null test and the call from leaving a
            // null delegate to invoke.
            EventHandler<ReportPhotoAbuseEventArgs> abuseReportedEvent = this._AbuseReported;
            if (abuseReportedEvent != null)
            {
                abuseReportedEvent(o, argss);
            }
        }

        /// <summary>
        /// Hook first, then subscribers of PhotoAdded.
        /// </summary>
        public virtual void raise_PhotoAdded(object o, PhotoEventArgs argss)
        {
            this.OnPhotoAdded(argss);
            EventHandler<PhotoEventArgs> photoAddedEvent = this._PhotoAdded;
            if (photoAddedEvent != null)
            {
                photoAddedEvent(o, argss);
            }
        }

        /// <summary>
        /// Hook first, then subscribers of PhotoRemoved.
        /// </summary>
        public virtual void raise_PhotoRemoved(object o, PhotoEventArgs argss)
        {
            this.OnPhotoRemoved(argss);
            EventHandler<PhotoEventArgs> photoRemovedEvent = this._PhotoRemoved;
            if (photoRemovedEvent != null)
            {
                photoRemovedEvent(o, argss);
            }
        }

        /// <summary>
        /// Hook first, then subscribers of PhotoSelected.
        /// </summary>
        public virtual void raise_PhotoSelected(object o, PhotoEventArgs argss)
        {
            this.OnPhotoSelected(argss);
            EventHandler<PhotoEventArgs> photoSelectedEvent = this._PhotoSelected;
            if (photoSelectedEvent != null)
            {
                photoSelectedEvent(o, argss);
            }
        }

        /// <summary>
        /// Hook first, then subscribers of PhotoSelectedRemotely only; PhotoSelected handlers are
        /// not called here.
        /// </summary>
        public virtual void raise_PhotoSelectedRemotely(object o, PhotoEventArgs argss)
        {
            this.OnPhotoSelectedRemotely(argss);
            EventHandler<PhotoEventArgs> photoSelectedRemotelyEvent = this._PhotoSelectedRemotely;
            if (photoSelectedRemotelyEvent != null)
            {
                photoSelectedRemotelyEvent(o, argss);
            }
        }

        /// <summary>
        /// No On hook and no notification switch: any call reaches the current handlers.
        /// </summary>
        public virtual void raise_PropertyChanged(object o, PropertyChangedEventArgs h)
        {
            PropertyChangedEventHandler propertyChangedEvent = this._PropertyChanged;
            if (propertyChangedEvent != null)
            {
                propertyChangedEvent(o, h);
            }
        }

        /// <summary>
        /// The order is stream owner, then AbuseReported, PhotoSelectedRemotely, PhotoSelected,
        /// PhotoRemoved, PhotoAdded and PropertyChanged last; each sits in the finally of the one
        /// before, so all are attempted even if earlier ones throw, and the last exception thrown
        /// is the one that escapes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ((IDisposable) this.m_embeddedp).Dispose();
                }
                finally
                {
                    try
                    {
                        ((IDisposable) this.m_AbuseReportedConnection).Dispose();
                    }
                    finally
                    {
                        try
                        {
                            ((IDisposable) this.m_PhotoSelectedRemotelyConnection).Dispose();
                        }
                        finally
                        {
                            try
                            {
                                ((IDisposable) this.m_PhotoSelectedConnection).Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    ((IDisposable) this.m_PhotoRemovedConnection).Dispose();
                                }
                                finally
                                {
                                    try
                                    {
                                        ((IDisposable) this.m_PhotoAddedConnection).Dispose();
                                    }
                                    finally
                                    {
                                        ((IDisposable) this.m_PropertyChangedConnection).Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the disposing path and then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty hooks called by the matching raise_ methods before subscribers; a subclass
        /// overrides them to react first.
        /// </summary>
        protected virtual void OnAbuseReported(ReportPhotoAbuseEventArgs args)
        {
        }

        protected virtual void OnPhotoAdded(PhotoEventArgs args)
        {
        }

        protected virtual void OnPhotoRemoved(PhotoEventArgs args)
        {
        }

        protected virtual void OnPhotoSelected(PhotoEventArgs args)
        {
        }

        protected virtual void OnPhotoSelectedRemotely(PhotoEventArgs args)
        {
        }
    }
}
