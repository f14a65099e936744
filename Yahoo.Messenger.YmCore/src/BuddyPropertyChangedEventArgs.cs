using System.ComponentModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A property change of one buddy, relayed by DiabloUserCollection.BuddyPropertyChanged.
    /// </summary>
    public class BuddyPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        private DiabloUser _buddy;

        public BuddyPropertyChangedEventArgs( DiabloUser buddy, string propertyName )
            : base( propertyName )
        {
            _buddy = buddy;
        }

        public DiabloUser Buddy
        {
            get { return _buddy; }
        }
    }
}
