/*
 * PhoneUser models a contact known only by a telephone number: it reports an identity, a display
 * name, a domain and a status, and is always offline. Subscribers to PropertyChanged are kept in
 * one multicast delegate. Removing the last one unbinds the stored event connection through
 * Module1. Disposing releases the embedded resource handle and then that connection. Property
 * lookups and XML output go through PropertyContainer, and a flag records whether property
 * notifications are on.
 */
namespace BralaNex {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.VisualC;
    
    
    public class PhoneUser : IUser, System.IDisposable {
        private System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;

        private readonly EventConnection m_PropertyChangedConnection;

        internal readonly ResourceHandle m_embeddedp;

        private void InstantiateMembers() {
        }

        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                this._PropertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this._PropertyChanged, value)));
            }
            remove {
                EventConnection connection;
                // Delegate.Remove gives null once the last subscriber is gone, and only then is
                // the connection unbound, if it is set. Adding a handler never touches the
                // connection.
                System.ComponentModel.PropertyChangedEventHandler handler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this._PropertyChanged, value)));
                this._PropertyChanged = handler;
                if ((handler == null)) {
                    connection = this.m_PropertyChangedConnection;
                    if (connection.IsSet()) {
                        Module1.UnbindPropertyChanged(EventConnection.op_MemberSelection(connection));
                    }
                }
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void raise_PropertyChanged(object o, System.ComponentModel.PropertyChangedEventArgs e) {
            // The field is copied to a local before the null check so that a remove running
            // between the check and the call cannot leave a null delegate to invoke.
            System.ComponentModel.PropertyChangedEventHandler handler = this._PropertyChanged;
            if ((handler != null)) {
                handler(o, e);
            }
        }
        
        /// <summary>
        /// Only an explicit dispose (disposing true) releases anything. A call with false does
        /// nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                {
                    try {
                    }
                    finally {
                        // The nested finally blocks make the connection dispose even if disposing
                        // the resource handle throws.
                        try {
                            this.m_embeddedp.Dispose();
                        }
                        finally {
                            this.m_PropertyChangedConnection.Dispose();
                        }
                    }
                }
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #region engine
        private readonly IUserDomain m_domain;
        private readonly string m_number;
        private readonly YahooStatus m_status;

        internal PhoneUser(IUserDomain domain, string number)
        {
            m_embeddedp = new ResourceHandle();
            m_domain = domain;
            m_number = number;
            // The status object is built last and is given this user, so it can refer back to a
            // fully set-up instance.
            m_status = new YahooStatus(this);
        }

        /// <summary>
        /// The id is the number with a "phone/" prefix, so the number "123" gives "phone/123".
        /// </summary>
        public virtual string uniqueUserId { get { return "phone/" + m_number; } }
        public virtual string displayName { get { return m_number; } }
        public virtual IUserDomain userDomain { get { return m_domain; } }
        /// <summary>
        /// A telephone number has no presence.
        /// </summary>
        public virtual bool isOnline { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return false; } }
        public virtual IStatus status { get { return m_status; } }

        /// <summary>
        /// This returns the runtime type name, so a subclass reports its own name rather than
        /// "PhoneUser".
        /// </summary>
        public virtual string getType() { return GetType().Name; }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool isType(string type) { return PropertyContainer.IsType(this, type); }

        /// <summary>
        /// Both native pointer getters ignore their argument and always return null.
        /// </summary>
        public virtual unsafe NativeUser* getNativeIUserPtr(NativeUser* p0) { return null; }
        public virtual unsafe NativeObject* getNativePtr(NativeObject* p0) { return null; }

        /// <summary>
        /// The flag starts as false, so notifications are on until disablePropertyNotifications is
        /// called.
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
