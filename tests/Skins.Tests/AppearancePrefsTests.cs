using System;
using System.ComponentModel;
using System.Windows;
using Xunit;
using Yahoo.Messenger.Skins.Preferences;
using Yahoo.Messenger.YmCore.Preferences;

namespace Skins.Tests
{
	public class AppearancePrefsTests
	{
		[Fact]
		public void SavedAppearance_IsReadBackByTheNextStart()
		{
			AppearancePrefs prefs = AppearancePrefs.Instance;
			prefs.ContactWindowPoint = new Point(40, 60);
			prefs.ContactWindowSize = new Size(300, 640);
			prefs.ShowOfflineContacts = false;
			prefs.MainWindowZoomLevel = 3.5;
			prefs.SetExpandedForGroup("Friends", false);
			prefs.Save();

			AppearancePrefs loaded = new AppearancePrefs();

			Assert.Equal(new Point(40, 60), loaded.ContactWindowPoint);
			Assert.Equal(new Size(300, 640), loaded.ContactWindowSize);
			Assert.False(loaded.ShowOfflineContacts);
			Assert.Equal(3.5, loaded.MainWindowZoomLevel);
			Assert.False(loaded.GetExpandedForGroup("Friends"));
			Assert.True(loaded.GetExpandedForGroup("Family"));
		}

		[Fact]
		public void ResetAllPreferences_ResetsAppearanceAndTellsTheContactList()
		{
			AppearancePrefs prefs = AppearancePrefs.Instance;
			int resets = 0;
			string changed = "";
			EventHandler onReset = (s, e) => resets++;
			PropertyChangedEventHandler onChanged = (s, e) => changed += e.PropertyName + ";";
			prefs.ShowOfflineContacts = false;
			prefs.SetExpandedForGroup("Friends", false);
			prefs.SettingsReset += onReset;
			prefs.PropertyChanged += onChanged;
			try
			{
				PreferencesController.ResetAllPreferences();

				Assert.Equal(1, resets);
				Assert.Contains("ShowOfflineContacts;", changed);
				Assert.Contains("MainWindowZoomLevel;", changed);
				Assert.True(prefs.ShowOfflineContacts);
				Assert.True(prefs.GetExpandedForGroup("Friends"));
				Assert.Equal(2.0, prefs.MainWindowZoomLevel);
			}
			finally
			{
				prefs.SettingsReset -= onReset;
				prefs.PropertyChanged -= onChanged;
			}
		}
	}
}
