using System;

using BralaNex;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A contact. A buddy in several groups has one DiabloUser per group, told apart by GroupName.
    /// </summary>
    public class DiabloUser : DiabloBaseUser
    {
        private string _groupName;

        public DiabloUser( IUser user )
            : base( user )
        {
        }

        /// <summary>
        /// The contact list group of this entry; null for someone who is not a buddy.
        /// </summary>
        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                if ( _groupName != value )
                {
                    _groupName = value;
                    RaisePropertyChanged( "GroupName" );
                }
            }
        }

        /// <summary>
        /// The id of the contact's address book entry.
        /// </summary>
        public string ContactId
        {
            get { return Id; }
        }

        /// <summary>
        /// True when this entry is in the current user's contact list.
        /// </summary>
        public bool IsBuddy
        {
            get
            {
                DiabloMyself me = SessionManager.Current.CurrentUser;
                return me != null && me.Buddies.Contains( this );
            }
        }

        /// <summary>
        /// True when the text is empty or is part of the display text or the id (case is ignored).
        /// </summary>
        public bool IsMatchText( string text )
        {
            if ( String.IsNullOrEmpty( text ) )
            {
                return true;
            }

            return ( DisplayText != null && DisplayText.IndexOf( text, StringComparison.OrdinalIgnoreCase ) >= 0 ) ||
                   ( Id != null && Id.IndexOf( text, StringComparison.OrdinalIgnoreCase ) >= 0 );
        }

        /// <summary>
        /// Our visibility towards this contact: VisibleTo (YVIS_IGNORED) shows us while we are
        /// invisible, InvisibleTo (YVIS_HIDDEN) hides us while we are visible, None follows our
        /// default visibility.
        /// </summary>
        public StealthSetting StealthSetting
        {
            get
            {
                return SessionManager.Current.getStealthSetting( BaseUser );
            }
            set
            {
                SessionManager.Current.setStealthSetting( BaseUser, value );
                RaisePropertyChanged( "StealthSetting" );
                RaisePropertyChanged( "VisibleTo" );
            }
        }

        /// <summary>
        /// True when this contact sees us online.
        /// </summary>
        public bool VisibleTo
        {
            get
            {
                switch ( StealthSetting )
                {
                    case StealthSetting.VisibleTo:
                        return true;
                    case StealthSetting.InvisibleTo:
                        return false;
                    default:
                        return SessionManager.Current.getYahooMyself().defaultVisibility;
                }
            }
        }

        /// <summary>
        /// Makes us appear offline to this contact if it sees us online, and online otherwise.
        /// </summary>
        public void ToggleStealthSetting()
        {
            bool defaultVisibility = SessionManager.Current.getYahooMyself().defaultVisibility;

            if ( VisibleTo )
            {
                StealthSetting = defaultVisibility ? StealthSetting.InvisibleTo : StealthSetting.None;
            }
            else
            {
                StealthSetting = defaultVisibility ? StealthSetting.None : StealthSetting.VisibleTo;
            }
        }

        /// <summary>
        /// True when the contact's client can take part in the given kind of exchange; phones
        /// only take text.
        /// </summary>
        public bool IsCapableOf( Capabilities capability )
        {
            YahooUser user = BaseUser as YahooUser;
            return user != null && user.isCapableOf( capability );
        }

        /// <summary>
        /// The network an id belongs to: Windows Live addresses go to NetworkLive, everything else
        /// to YAHOO.
        /// </summary>
        public static BuddyNetworkID GenerateCloudId( string userId )
        {
            if ( userId != null )
            {
                string id = userId.ToLowerInvariant();
                if ( id.Contains( "@hotmail." ) || id.Contains( "@live." ) || id.Contains( "@msn." ) )
                {
                    return BuddyNetworkID.NetworkLive;
                }
            }
            return BuddyNetworkID.YAHOO;
        }
    }
}
