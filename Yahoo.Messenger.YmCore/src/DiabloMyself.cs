using BralaNex;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The signed-in user: its contact list, its status and its display image.
    /// </summary>
    public class DiabloMyself : DiabloBaseUser
    {
        private DiabloUserCollection _buddies = new DiabloUserCollection();
        private StatusMessage _status;
        private DisplayType _displayType = DisplayType.NOIMAGE;
        private string _customDisplayImageFile;
        private DisplayType? _previewDisplayType;
        private string _previewDisplayImageFile;

        public DiabloMyself( YahooMyself myself )
            : base( myself )
        {
        }

        public DiabloUserCollection Buddies
        {
            get { return _buddies; }
        }

        /// <summary>
        /// Our status; setting it publishes it to our contacts.
        /// </summary>
        public StatusMessage Status
        {
            get
            {
                if ( _status == null )
                {
                    // Signed in invisibly, the status is invisibility, which the idle detector leaves alone.
                    _status = new StatusMessage( ( BaseUser as YahooMyself ).defaultVisibility ? BaseUser.status.status : UserAwayStatus._STEALTH_PERM_OFFLINE );
                }
                return _status;
            }
            set
            {
                _status = value;
                // Invisibility is the visibility setting, not a status the contacts see.
                YahooMyself myself = BaseUser as YahooMyself;
                bool visible = value.Status != UserAwayStatus.Invisible && value.Status != UserAwayStatus._STEALTH_PERM_OFFLINE;
                if ( myself.defaultVisibility != visible )
                {
                    myself.setDefaultVisibility( visible );
                }
                if ( visible )
                {
                    myself.setStatus( value.Status, value.StatusText );
                }
                RaisePropertyChanged( "Status" );
            }
        }

        public DisplayType DisplayType
        {
            get
            {
                return _displayType;
            }
            set
            {
                if ( _displayType != value )
                {
                    _displayType = value;
                    RaisePropertyChanged( "DisplayType" );
                }
            }
        }

        /// <summary>
        /// The image file chosen as display image.
        /// </summary>
        public string CustomDisplayImageFile
        {
            get { return _customDisplayImageFile; }
        }

        /// <summary>
        /// Chooses an image file as display image and shows it (DisplayType DISPLAYIMAGE).
        /// </summary>
        public string DisplayImageFile
        {
            set
            {
                _customDisplayImageFile = value;
                RaisePropertyChanged( "CustomDisplayImageFile" );
                DisplayType = DisplayType.DISPLAYIMAGE;
            }
        }

        /// <summary>
        /// The display type shown while the user tries a choice; null when nothing is previewed.
        /// </summary>
        public DisplayType? PreviewDisplayType
        {
            get
            {
                return _previewDisplayType;
            }
            set
            {
                if ( _previewDisplayType != value )
                {
                    _previewDisplayType = value;
                    RaisePropertyChanged( "PreviewDisplayType" );
                }
            }
        }

        /// <summary>
        /// The image file shown while the user tries a choice; null when nothing is previewed.
        /// </summary>
        public string PreviewDisplayImageFile
        {
            get
            {
                return _previewDisplayImageFile;
            }
            set
            {
                if ( _previewDisplayImageFile != value )
                {
                    _previewDisplayImageFile = value;
                    RaisePropertyChanged( "PreviewDisplayImageFile" );
                }
            }
        }
    }
}
