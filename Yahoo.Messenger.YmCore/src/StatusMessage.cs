/*
 * Builds status menu entries and maps between an away status, its display text and its indicator
 * key through GetText and GetIndicator. The status-only constructor chains to the two-argument
 * one, which fills the text from GetText. The text constructor works the other way, scanning the
 * enum for a standard status whose text matches exactly. The comparison is case-sensitive, so
 * "Busy" yields Busy while "busy" stays Custom. Status is fixed once built. StatusText and
 * StatusIndicator can change later and notify only on a real change.
 */
using System;

using BralaNex;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// One status of the status menu: the away status, the text shown for it and the key of its
    /// indicator icon. Setting DiabloMyself.Status to one publishes it.
    /// </summary>
    public class StatusMessage : INotifyPropertyChangedImpl
    {
        private UserAwayStatus _status;
        private string _statusText;
        private string _statusIndicator;

        /// <summary>
        /// For example, Idle gets indicator "idle" and text "Idle". The Offline that
        /// SignOutStatusMessage passes gets "offline" and "Offline".
        /// </summary>
        public StatusMessage( UserAwayStatus status )
            : this( status, GetIndicator( status ) )
        {
        }

        public StatusMessage( UserAwayStatus status, string statusIndicator )
        {
            _status = status;
            _statusText = GetText( status );
            _statusIndicator = statusIndicator;
        }

        /// <summary>
        /// A text that is the text of a standard status stands for that status; any other text is
        /// a custom status.
        /// </summary>
        public StatusMessage( string statusText, string statusIndicator )
        {
            // Custom stays when no match is found. Offline and _NO_REAL_STATUS share the text
            // "Offline", so that text becomes whichever of the two Enum.GetValues lists first.
            _status = UserAwayStatus.Custom;
            foreach ( UserAwayStatus status in Enum.GetValues( typeof( UserAwayStatus ) ) )
            {
                if ( status != UserAwayStatus.Custom && GetText( status ) == statusText )
                {
                    _status = status;
                    break;
                }
            }
            _statusText = statusText;
            _statusIndicator = statusIndicator;
        }

        public UserAwayStatus Status
        {
            get { return _status; }
        }

        public string StatusText
        {
            get
            {
                return _statusText;
            }
            set
            {
                // Skipping equal values keeps bindings from refreshing when nothing changed.
                if ( _statusText != value )
                {
                    _statusText = value;
                    RaisePropertyChanged( "StatusText" );
                }
            }
        }

        public string StatusIndicator
        {
            get
            {
                return _statusIndicator;
            }
            set
            {
                if ( _statusIndicator != value )
                {
                    _statusIndicator = value;
                    RaisePropertyChanged( "StatusIndicator" );
                }
            }
        }

        /// <summary>
        /// Lets templates and the status menu tell the kinds of entries apart.
        /// </summary>
        public string DataTypeLabel
        {
            // This gives the full type name, so a SignOutStatusMessage reports
            // "Yahoo.Messenger.YmCore.SignOutStatusMessage" and a base entry reports
            // "Yahoo.Messenger.YmCore.StatusMessage".
            get { return GetType().ToString(); }
        }

        /// <summary>
        /// Several statuses share a key. Every status without its own case, such as OutToLunch or
        /// OnVacation, falls to "busy".
        /// </summary>
        private static string GetIndicator( UserAwayStatus status )
        {
            switch ( status )
            {
                case UserAwayStatus.Available:
                case UserAwayStatus.Custom:
                    return "available";
                case UserAwayStatus.Idle:
                    return "idle";
                case UserAwayStatus.Invisible:
                case UserAwayStatus.Offline:
                case UserAwayStatus._NO_REAL_STATUS:
                    return "offline";
                default:
                    return "busy";
            }
        }

        /// <summary>
        /// Custom has no case and returns "", so an entry built from Custom alone has empty text
        /// until StatusText is set.
        /// </summary>
        private static string GetText( UserAwayStatus status )
        {
            switch ( status )
            {
                case UserAwayStatus.Available:
                    return "Available";
                case UserAwayStatus.BeRightBack:
                    return "Be Right Back";
                case UserAwayStatus.Busy:
                    return "Busy";
                case UserAwayStatus.NotAtHome:
                    return "Not at Home";
                case UserAwayStatus.NotAtMyDesk:
                    return "Not at My Desk";
                case UserAwayStatus.NotInTheOffice:
                    return "Not in the Office";
                case UserAwayStatus.OnThePhone:
                    return "On the Phone";
                case UserAwayStatus.OnVacation:
                    return "On Vacation";
                case UserAwayStatus.OutToLunch:
                    return "Out to Lunch";
                case UserAwayStatus.SteppedOut:
                    return "Stepped Out";
                case UserAwayStatus.Invisible:
                    return "Invisible";
                case UserAwayStatus.Idle:
                    return "Idle";
                case UserAwayStatus.Offline:
                case UserAwayStatus._NO_REAL_STATUS:
                    return "Offline";
                case UserAwayStatus._WORK:
                    return "At Work";
                case UserAwayStatus._MEETING:
                    return "In a Meeting";
                case UserAwayStatus._GAMING_OR_OTHER_GROUP:
                    return "Gaming";
                case UserAwayStatus._STEALTH_PERM_OFFLINE:
                    return "Invisible to Everyone";
                default:
                    return "";
            }
        }
    }
}
