using System;
using BralaNex;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// This is the event argument that is sent
    /// for logon and logoff.
    /// </summary>
    public class LoginEventArgs : EventArgs
    {
        /// <summary>
        /// Shared by logon and logoff events, so the same type covers success and a failed
        /// sign-out.
        /// </summary>
        private DiabloMyself _user;
        private LogoffFailedArgs _args;

        /// <summary>
        /// Constructor 
        /// </summary>
        public LoginEventArgs(DiabloMyself user)
        {
            // FailArgs stays null here; a null FailArgs means no logoff failure was reported.
            this.User = user;
        }

        /// <summary>
        /// constructor
        /// </summary>
        public LoginEventArgs(DiabloMyself user, LogoffFailedArgs args)
        {
            this.User = user;
            // Either argument may be null; nothing here checks them, so handlers must.
            this.FailArgs = args;
        }

        /// <summary>
        /// Gets or sets the user property
        /// </summary>
        public DiabloMyself User
        {
            get { return _user; }
            set { _user = value; }
        }

        /// <summary>
        /// Logoff failed arguments.
        /// </summary>
        public LogoffFailedArgs FailArgs
        {
            get { return _args; }
            set { _args = value; }
        }

    }
}
