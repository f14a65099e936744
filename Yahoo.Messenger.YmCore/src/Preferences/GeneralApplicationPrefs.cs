/*
 * Holds the sign-in choices as one shared instance created on first use, whose flags and last user
 * id are read and written as text through the base store. The list of earlier ids is parsed once
 * from comma-separated text, cached, and joined back into that text on Save. Reset drops the cache
 * so the list is read again.
 */
using System;
using System.Collections;

namespace Yahoo.Messenger.YmCore.Preferences
{
    /// <summary>
    /// Sign-in choices: the last user, the users signed in before and how to sign in.
    /// </summary>
    public class GeneralApplicationPrefs : PreferencesBase
    {
        private static GeneralApplicationPrefs _instance;
        /// <summary>
        /// Null until LastUsers is first read after loading or Reset.
        /// </summary>
        private ArrayList _lastUsers;

        public static GeneralApplicationPrefs Instance
        {
            get
            {
                if ( _instance == null )
                {
                    _instance = new GeneralApplicationPrefs();
                }
                return _instance;
            }
        }

        public string LastUserId
        {
            get { return GetValue<string>( "LastUserId", "" ); }
            set { SetValue( "LastUserId", value ); }
        }

        public bool RememberMyPassword
        {
            get { return GetValue( "RememberMyPassword", false ); }
            set { SetValue( "RememberMyPassword", value ); }
        }

        public bool SigninAutomatically
        {
            get { return GetValue( "SigninAutomatically", false ); }
            set { SetValue( "SigninAutomatically", value ); }
        }

        public bool SigninInvisibly
        {
            get { return GetValue( "SigninInvisibly", false ); }
            set { SetValue( "SigninInvisibly", value ); }
        }

        /// <summary>
        /// The ids signed in with before, oldest first. Callers change the list itself; Save
        /// stores it.
        /// </summary>
        public ArrayList LastUsers
        {
            get
            {
                if ( _lastUsers == null )
                {
                    string users = GetValue<string>( "LastUsers", "" );
                    // Empty parts are dropped: "a,,b" gives a and b, and an empty value gives an
                    // empty list.
                    _lastUsers = new ArrayList( users.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) );
                }
                return _lastUsers;
            }
        }

        public override void Save()
        {
            if ( _lastUsers != null )
            {
                // Runs only once the list has been read, and every element must be a string. For
                // example, a and b are stored as "a,b".
                SetValue( "LastUsers", String.Join( ",", ( string[] )_lastUsers.ToArray( typeof( string ) ) ) );
            }
            base.Save();
        }

        public override void Reset()
        {
            // Cleared before the base reset so that SettingsReset handlers reading LastUsers parse
            // the cleared value.
            _lastUsers = null;
            base.Reset();
        }
    }
}
