using System.Windows.Input;

namespace Yahoo.Messenger.YmAppServices
{
    /// <summary>
    /// Commands that app service clients ask for by name; the contact window handles them.
    /// </summary>
    public static class YmAppServiceCommands
    {
        /// <summary>
        /// Opens a conversation; the parameter is the other party's unique user id.
        /// </summary>
        public static readonly RoutedCommand OpenConversation = new RoutedCommand("OpenConversation", typeof(YmAppServiceCommands));
    }
}
