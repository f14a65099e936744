using System;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// This class contains event arguments for Buddy.
    /// </summary>
    public class BuddyEventArgs : EventArgs
    {
        private DiabloUser _buddy;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="buddy">Buddy which has some event attached</param>
        public BuddyEventArgs(DiabloUser buddy)
        {
            // Setter is protected, so after construction only this class or a subclass can change
            // the buddy.
            Buddy = buddy;
        }

        /// <summary>
        /// Buddy object.
        /// </summary>
        public DiabloUser Buddy
        {
            get
            {
                return _buddy;
            }
            // Protected keeps handlers from swapping the buddy between subscribers of one event.
            protected set
            {
                _buddy = value;
            }
        }
    }
}
