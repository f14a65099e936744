using System.ComponentModel;

using BralaNex;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A person of the messenger network as the windows see it: a contact or the signed-in user.
    /// Wraps the BralaNex user and passes on its changes under the names of these properties.
    /// </summary>
    public class DiabloBaseUser : INotifyPropertyChangedImpl
    {
        /// <summary>
        /// The longest text message to a mobile phone.
        /// </summary>
        public const int MaxMobileTextMessageLength = 160;

        private IUser _baseUser;

        public DiabloBaseUser( IUser baseUser )
        {
            _baseUser = baseUser;
            if ( _baseUser != null )
            {
                _baseUser.PropertyChanged += new PropertyChangedEventHandler( BaseUser_PropertyChanged );
            }
        }

        void BaseUser_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            switch ( e.PropertyName )
            {
                case "isOnline":
                    RaisePropertyChanged( "IsOnline" );
                    break;
                case "displayName":
                    RaisePropertyChanged( "DisplayName" );
                    RaisePropertyChanged( "DisplayText" );
                    break;
                default:
                    RaisePropertyChanged( e.PropertyName );
                    break;
            }
        }

        public IUser BaseUser
        {
            get { return _baseUser; }
        }

        public string UniqueUserId
        {
            get { return _baseUser.uniqueUserId; }
        }

        /// <summary>
        /// The id the user signs in with.
        /// </summary>
        public string Id
        {
            get
            {
                YahooUser yahooUser = _baseUser as YahooUser;
                if ( yahooUser != null )
                {
                    return yahooUser.yahooUserId;
                }
                YahooMyself myself = _baseUser as YahooMyself;
                return myself != null ? myself.yahooUserId : _baseUser.uniqueUserId;
            }
        }

        public string DisplayName
        {
            get { return _baseUser.displayName; }
        }

        /// <summary>
        /// The display name, or the id when there is none.
        /// </summary>
        public string DisplayText
        {
            get
            {
                string name = DisplayName;
                return string.IsNullOrEmpty( name ) ? Id : name;
            }
        }

        public bool IsOnline
        {
            get { return _baseUser.isOnline; }
        }

        public bool IsMobile
        {
            get { return _baseUser is PhoneUser; }
        }

        /// <summary>
        /// How many characters one message may hold.
        /// </summary>
        public int MaxMessageLength
        {
            get { return IsMobile ? MaxMobileTextMessageLength : 930; }
        }
    }
}
