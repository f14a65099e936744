using System.Windows;
using Yahoo.Messenger.YmCore.Preferences;

namespace Yahoo.Messenger.Skins.Preferences
{
    /// <summary>
    /// How the default skin looks: the contact window's place and size, whether offline contacts
    /// are shown, the contact list zoom and which groups are expanded. Reset by
    /// PreferencesController.ResetAllPreferences like the core's preference sets.
    /// </summary>
    public class AppearancePrefs : PreferencesBase
    {
        private static AppearancePrefs _instance;

        public static AppearancePrefs Instance
        {
            get
            {
                if ( _instance == null )
                {
                    _instance = new AppearancePrefs();
                }
                return _instance;
            }
        }

        public Point ContactWindowPoint
        {
            get { return GetValue( "ContactWindowPoint", new Point( 100, 100 ) ); }
            set { SetValue( "ContactWindowPoint", value ); }
        }

        public Size ContactWindowSize
        {
            get { return GetValue( "ContactWindowSize", new Size( 280, 560 ) ); }
            set { SetValue( "ContactWindowSize", value ); }
        }

        public bool ShowOfflineContacts
        {
            get { return GetValue( "ShowOfflineContacts", true ); }
            set { SetValue( "ShowOfflineContacts", value ); }
        }

        /// <summary>
        /// The contact list zoom, 2.0 (MainWindow.DEFAULT_ZOOM_LEVEL) unless changed.
        /// </summary>
        public double MainWindowZoomLevel
        {
            get { return GetValue( "MainWindowZoomLevel", 2.0 ); }
            set { SetValue( "MainWindowZoomLevel", value ); }
        }

        /// <summary>
        /// Groups are expanded unless the user collapsed them.
        /// </summary>
        public bool GetExpandedForGroup( string groupName )
        {
            return GetValue( "Expanded." + groupName, true );
        }

        public void SetExpandedForGroup( string groupName, bool expanded )
        {
            SetValue( "Expanded." + groupName, expanded );
        }

        /// <summary>
        /// After the reset the contact list and its zoom binding read the defaults again.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            RaisePropertyChanged( "ShowOfflineContacts" );
            RaisePropertyChanged( "MainWindowZoomLevel" );
        }
    }
}
