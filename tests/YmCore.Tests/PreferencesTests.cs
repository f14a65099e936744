/*
 * Checks that resetting all preferences restores defaults on the shared singletons and raises
 * SettingsReset once, and that ConnectionPrefs reads back what it saved but falls back to defaults
 * when its file is not XML.
 */
using System;
using Xunit;
using Yahoo.Messenger.YmCore.Preferences;

namespace YmCore.Tests
{
	public class PreferencesTests
	{
		[Fact]
		public void ResetAllPreferences_RestoresDefaultsSavesAndRaisesSettingsReset()
		{
			GeneralApplicationPrefs prefs = GeneralApplicationPrefs.Instance;
			int resets = 0;
			EventHandler handler = (s, e) => resets++;
			prefs.SettingsReset += handler;
			try
			{
				prefs.LastUserId = "alice";
				prefs.RememberMyPassword = true;
				prefs.LastUsers.Add("alice");
				// Saved first, so the reset has to replace stored values as well as in-memory
				// ones.
				prefs.Save();

				PreferencesController.ResetAllPreferences();

				Assert.Equal(1, resets);
				Assert.Equal("", prefs.LastUserId);
				Assert.False(prefs.RememberMyPassword);
				Assert.Empty(prefs.LastUsers);
				Assert.Equal("localhost", ConnectionPrefs.Instance.ServerHost);
				Assert.Equal(5101, ConnectionPrefs.Instance.ServerPort);
			}
			finally
			{
				prefs.SettingsReset -= handler;
			}
		}

		[Fact]
		public void SavedPreferences_AreReadBackAndAnUnreadableFileGivesDefaults()
		{
			ConnectionPrefs prefs = ConnectionPrefs.Instance;
			prefs.ServerHost = "messenger.test";
			prefs.ServerPort = 6000;
			prefs.Save();
			prefs.ServerHost = "changed";

			// UpdateConfig rereads the saved file and replaces the unsaved "changed" host.
			prefs.UpdateConfig();

			Assert.Equal("messenger.test", prefs.ServerHost);
			Assert.Equal(6000, prefs.ServerPort);

			string file = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "ConnectionPrefs.xml");
			// Overwrites the file UpdateConfig reads, so the unreadable content gives the default
			// host.
			System.IO.File.WriteAllText(file, "not xml");
			prefs.UpdateConfig();
			Assert.Equal("localhost", prefs.ServerHost);
			// Puts the shared instance back to defaults for later tests.
			prefs.Reset();
		}
	}
}
