using System.Collections.Generic;

namespace Yahoo.Messenger.YmCore.Preferences
{
    /// <summary>
    /// Knows every preference set that has been loaded.
    /// </summary>
    public static class PreferencesController
    {
        private static List<PreferencesBase> _preferences = new List<PreferencesBase>();

        internal static void Register( PreferencesBase preferences )
        {
            _preferences.Add( preferences );
        }

        /// <summary>
        /// Puts all preferences back to their defaults, window positions and sign-in choices
        /// included.
        /// </summary>
        public static void ResetAllPreferences()
        {
            // Loading the sets of this assembly registers the ones not used yet.
            PreferencesBase[] own = { GeneralApplicationPrefs.Instance, ConnectionPrefs.Instance, YUrlConfig.Instance };

            foreach ( PreferencesBase preferences in _preferences.ToArray() )
            {
                preferences.Reset();
            }
        }
    }
}
