using System;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// This class extends the event args.
    /// </summary>
    public class MyselfEventArgs : EventArgs
    {
        private DiabloMyself _buddy;

        /// <summary>
        /// Constructor
        /// </summary>
        public MyselfEventArgs(DiabloMyself b)
        {
            // Set once here; outside code can read Myself but not replace it.
            Myself = b;
        }

        /// <summary>
        /// Buddy in question.
        /// </summary>
        public DiabloMyself Myself
        {
            get
            {
                return _buddy;
            }
            // Only this class or a subclass may assign, so the profile seen by handlers stays
            // fixed.
            protected set
            {
                _buddy = value;
            }
        }
    }
}
