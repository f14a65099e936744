using System.Globalization;
using System.Windows.Markup;

namespace Yahoo.Messenger.YmCore.Preferences
{
    /// <summary>
    /// Where the messenger server is and the country/language settings of the connection.
    /// </summary>
    public class ConnectionPrefs : PreferencesBase
    {
        private static ConnectionPrefs _instance;

        public static ConnectionPrefs Instance
        {
            get
            {
                if ( _instance == null )
                {
                    _instance = new ConnectionPrefs();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Reads the stored connection settings again, so a change made outside the program is
        /// used by the next sign-in.
        /// </summary>
        public void UpdateConfig()
        {
            Load();
        }

        public string ServerHost
        {
            get { return GetValue( "ServerHost", "localhost" ); }
            set { SetValue( "ServerHost", value ); }
        }

        public int ServerPort
        {
            get { return GetValue( "ServerPort", 5101 ); }
            set { SetValue( "ServerPort", value ); }
        }

        /// <summary>
        /// The server the sign-in window pings to see whether the network is back.
        /// </summary>
        public string ServerToPing
        {
            get { return ServerHost; }
        }

        /// <summary>
        /// The country code of the user's pages (lower case), by default that of this computer.
        /// </summary>
        public string IntlCode
        {
            get { return GetValue( "IntlCode", RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLowerInvariant() ); }
            set { SetValue( "IntlCode", value ); }
        }

        /// <summary>
        /// The language of the text the user types (spell checking).
        /// </summary>
        public XmlLanguage XmlLanguage
        {
            get { return XmlLanguage.GetLanguage( CultureInfo.CurrentUICulture.IetfLanguageTag ); }
        }
    }
}
