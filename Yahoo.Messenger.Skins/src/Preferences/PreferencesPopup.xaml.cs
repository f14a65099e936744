using System;
using Yahoo.Messenger.YmCore;
using Yahoo.Messenger.YmCore.Preferences;

namespace Yahoo.Messenger.Skins.Preferences
{
    /// <summary>
    /// The sign-in choices and the offline contacts switch; they are saved when the popup closes.
    /// </summary>
    public partial class PreferencesPopup : PopupControl
    {
        public PreferencesPopup()
        {
            InitializeComponent();
            this.Closed += new EventHandler(PreferencesPopup_Closed);
        }

        private void ClosePopup(object sender, EventArgs e)
        {
            this.IsOpen = false;
        }

        private void PreferencesPopup_Closed(object sender, EventArgs e)
        {
            GeneralApplicationPrefs.Instance.Save();
            AppearancePrefs.Instance.Save();
        }
    }
}
