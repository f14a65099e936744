namespace Yahoo.Messenger.YmCore.Preferences
{
    /// <summary>
    /// Addresses of the web pages the program opens.
    /// </summary>
    public class YUrlConfig : PreferencesBase
    {
        private static YUrlConfig _instance;

        public static YUrlConfig Instance
        {
            get
            {
                if ( _instance == null )
                {
                    _instance = new YUrlConfig();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The contact editing page; {0} is the contact id, {1} the country code.
        /// </summary>
        public string EditContact
        {
            get { return GetValue( "EditContact", "http://localhost/contacts/edit?id={0}&intl={1}" ); }
            set { SetValue( "EditContact", value ); }
        }

        /// <summary>
        /// The abuse report page; {0} is the escaped id of the reported user.
        /// </summary>
        public string ReportAbuse
        {
            get { return GetValue( "ReportAbuse", "http://localhost/abuse/report?id={0}" ); }
            set { SetValue( "ReportAbuse", value ); }
        }
    }
}
