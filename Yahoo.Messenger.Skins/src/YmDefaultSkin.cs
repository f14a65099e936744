using System;
using System.Windows;
using Yahoo.Messenger.Skins.Preferences;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// The default skin. Loading it merges its resource dictionary into the application's
    /// resources; ShowUI creates the one ApplicationWindow, which is the application's main window.
    /// </summary>
    public class YmDefaultSkin : SkinBase
    {
        /// <summary>
        /// Set once the user has approved a shutdown, just before the application shuts down.
        /// </summary>
        public static bool ShuttingDown = false;

        private ResourceDictionary _resources;
        private ApplicationWindow _applicationWindow;

        public YmDefaultSkin()
        {
        }

        public override void Load()
        {
            if (_resources == null)
            {
                _resources = new ResourceDictionary();
                _resources.Source = new Uri("/Yahoo.Messenger.Skins.YmDefault;component/resources/SkinResources.xaml", UriKind.Relative);
            }
            Application.Current.Resources.MergedDictionaries.Add(_resources);
        }

        /// <summary>
        /// Runs when the skin stops being current, at the latest when the application exits; the
        /// appearance preferences are saved then.
        /// </summary>
        public override void Unload()
        {
            AppearancePrefs.Instance.Save();

            if (_resources != null && Application.Current != null)
            {
                Application.Current.Resources.MergedDictionaries.Remove(_resources);
            }
        }

        public override void ShowUI(bool bVisible)
        {
            if (_applicationWindow == null)
            {
                _applicationWindow = new ApplicationWindow();
                Application.Current.MainWindow = _applicationWindow;
            }

            if (bVisible)
            {
                _applicationWindow.ShowRestored();
                _applicationWindow.Activate();
            }
        }

        public override MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return StyledMessageBox.Show(text, caption, button, icon);
        }

        /// <summary>
        /// With conversations open the user is asked first; No keeps the application running.
        /// </summary>
        public override bool UserApprovesShutdown()
        {
            if (ConversationWindow.AllWindows.Count > 0)
            {
                MessageBoxResult result = StyledMessageBox.Show(Application.Current.MainWindow, "There are one or more open conversations.  Do you still wish to exit?", "Yahoo! Messenger Exit", MessageBoxButton.YesNo);

                if (result == MessageBoxResult.No)
                    return false;
            }

            return true;
        }
    }
}
