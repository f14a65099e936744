using System;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// This class extends the event args.
    /// </summary>
    public class MyselfEventArgs : EventArgs
    {
        private DiabloMyself _myself;

        /// <summary>
        /// Constructor
        /// </summary>
        public MyselfEventArgs(DiabloMyself myself)
        {
            // Set once here; outside code can read Myself but not replace it.
            Myself = myself;
        }

        /// <summary>
        /// Buddy in question.
        /// </summary>
        public DiabloMyself Myself
        {
            get
            {
                return _myself;
            }
            // Only this class or a subclass may assign, so the profile seen by handlers stays
            // fixed.
            protected set
            {
                _myself = value;
            }
        }
    }
}
