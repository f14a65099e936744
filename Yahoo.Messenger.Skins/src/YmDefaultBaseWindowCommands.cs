/*
 * Declares the base window's routed commands the same way as the contact list's: each is a shared
 * RoutedCommand named after its field, owned by this class and without gestures, and it does
 * nothing until a CommandBinding on the route handles it.
 */
using System.Windows.Input;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Commands bound by every YmDefaultBaseWindow; ResetPreferences is a class binding on Control.
    /// </summary>
    public static class YmDefaultBaseWindowCommands
    {
        public static RoutedCommand ShowColorPicker = new RoutedCommand("ShowColorPicker", typeof(YmDefaultBaseWindowCommands));
        public static RoutedCommand HideColorPicker = new RoutedCommand("HideColorPicker", typeof(YmDefaultBaseWindowCommands));
        /// <summary>
        /// Show, Hide and Toggle are three separate instances, so a binding for one does not handle
        /// the others.
        /// </summary>
        public static RoutedCommand ToggleColorPicker = new RoutedCommand("ToggleColorPicker", typeof(YmDefaultBaseWindowCommands));
        public static RoutedCommand OpenAddContactDialog = new RoutedCommand("OpenAddContactDialog", typeof(YmDefaultBaseWindowCommands));
        public static RoutedCommand OpenAboutDialog = new RoutedCommand("OpenAboutDialog", typeof(YmDefaultBaseWindowCommands));
        public static RoutedCommand OpenFeedbackUrl = new RoutedCommand("OpenFeedbackUrl", typeof(YmDefaultBaseWindowCommands));
        public static RoutedCommand ResetPreferences = new RoutedCommand("ResetPreferences", typeof(YmDefaultBaseWindowCommands));
    }
}
