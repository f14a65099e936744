using System.ComponentModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// This is property changed event argument delegate for
    /// the CurrentUser.
    /// </summary>
    public class CurrentUserPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        private DiabloMyself _user;

        /// <summary>
        /// Constructor
        /// </summary>
        public CurrentUserPropertyChangedEventArgs(DiabloMyself user, string prop)
            : base(prop)
        {
            // The property name goes to the base PropertyChangedEventArgs; User is read-only and
            // fixed here.
            _user = user;
        }

        /// <summary>
        /// Current User
        /// </summary>
        public DiabloMyself User
        {
            get { return _user; }
        }
    }
}
