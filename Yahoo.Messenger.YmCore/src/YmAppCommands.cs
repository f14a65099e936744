/*
 * Declares the routed commands that windows bind and that the app service finds by name. The
 * service searches YmAppServiceCommands before this class, so a command there with the same name
 * shadows one here. Changing a field's name string breaks clients that send the old name.
 */
using System.Windows.Input;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Application commands. Each command's Name equals its field name, which is how the app
    /// service finds a command a client names.
    /// </summary>
    public static class YmAppCommands
    {
        public static readonly RoutedUICommand AddContact = new RoutedUICommand("AddContact", "AddContact", typeof(YmAppCommands));
        public static readonly RoutedUICommand EditContact = new RoutedUICommand("EditContact", "EditContact", typeof(YmAppCommands));
        public static readonly RoutedUICommand MoveContact = new RoutedUICommand("MoveContact", "MoveContact", typeof(YmAppCommands));
        /// <summary>
        /// YmAppBase binds both url commands for every Window to one handler. Their parameter must
        /// be a non-empty url string.
        /// </summary>
        public static readonly RoutedUICommand OpenUrl = new RoutedUICommand("OpenUrl", "OpenUrl", typeof(YmAppCommands));
        public static readonly RoutedUICommand OpenUrlWithCookieReset = new RoutedUICommand("OpenUrlWithCookieReset", "OpenUrlWithCookieReset", typeof(YmAppCommands));
        public static readonly RoutedUICommand RemoveContact = new RoutedUICommand("RemoveContact", "RemoveContact", typeof(YmAppCommands));
        public static readonly RoutedUICommand RemoveGroup = new RoutedUICommand("RemoveGroup", "RemoveGroup", typeof(YmAppCommands));
        public static readonly RoutedUICommand ShowPreferences = new RoutedUICommand("ShowPreferences", "ShowPreferences", typeof(YmAppCommands));
        /// <summary>
        /// This is the only command the service acts on before CommandTarget is set, and only when
        /// its parameter converts to true.
        /// </summary>
        public static readonly RoutedUICommand ShowUI = new RoutedUICommand("ShowUI", "ShowUI", typeof(YmAppCommands));
        /// <summary>
        /// The tray's Exit runs this on the main window when it can execute. Otherwise the app
        /// shuts down directly.
        /// </summary>
        public static readonly RoutedUICommand Shutdown = new RoutedUICommand("Shutdown", "Shutdown", typeof(YmAppCommands));
        public static readonly RoutedUICommand SignOut = new RoutedUICommand("SignOut", "SignOut", typeof(YmAppCommands));
        public static readonly RoutedUICommand ToggleStealthSetting = new RoutedUICommand("ToggleStealthSetting", "ToggleStealthSetting", typeof(YmAppCommands));
    }
}
