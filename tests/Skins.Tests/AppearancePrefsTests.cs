/*
 * Checks that resetting all preferences raises PropertyChanged on the shared AppearancePrefs
 * instance and restores ShowOfflineContacts to true.
 */
using System.ComponentModel;
using Xunit;
using Yahoo.Messenger.Skins.Preferences;
using Yahoo.Messenger.YmCore.Preferences;

namespace Skins.Tests
{
	public class AppearancePrefsTests
	{
		[Fact]
		public void ResetAllPreferences_TellsTheContactList()
		{
			AppearancePrefs prefs = AppearancePrefs.Instance;
			string changed = "";
			PropertyChangedEventHandler onChanged = (s, e) => changed += e.PropertyName + ";";
			// The value is set to false before subscribing, so the reset has a change to report
			// and the handler sees only the reset's events.
			prefs.ShowOfflineContacts = false;
			prefs.PropertyChanged += onChanged;
			try
			{
				PreferencesController.ResetAllPreferences();

				Assert.Contains("ShowOfflineContacts;", changed);
				Assert.Contains("MainWindowZoomLevel;", changed);
				Assert.True(prefs.ShowOfflineContacts);
			}
			finally
			{
				// Instance is shared across tests, so the handler is removed in any case.
				prefs.PropertyChanged -= onChanged;
			}
		}
	}
}
