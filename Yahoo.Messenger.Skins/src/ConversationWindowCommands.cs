using System.Windows.Input;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// InsertSmiley takes a YmCore.Smiley and is bound by the input area; Send is bound by
    /// ConversationWindow to Enter.
    /// </summary>
    public static class ConversationWindowCommands
    {
        public static RoutedCommand InsertSmiley = new RoutedCommand("InsertSmiley", typeof(ConversationWindowCommands));
        public static RoutedCommand Send = new RoutedCommand("Send", typeof(ConversationWindowCommands));
    }
}
