/*
 * Declares the contact list's routed commands as shared static fields. Each is built with just a
 * name equal to its field name, this class as owner, and no input gestures. Running one routes it
 * from the target element up the tree to the first CommandBinding for that same instance, so the
 * behaviour lives in the bindings. With no binding along the route, CanExecute is false.
 */
using System.Windows.Input;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Commands of the contact list; MainWindow binds them in its constructor, ToggleOfflineContacts
    /// is a class binding of YmDefaultBaseWindow.
    /// </summary>
    public static class MainWindowCommands
    {
        /// <summary>
        /// The parameter names OpenConversationCommandParameter flags: "TextMode, ClearInputBox"
        /// parses to 2 | 1 = 3, since Enum.Parse accepts comma-separated names of a Flags enum.
        /// </summary>
        public static RoutedCommand OpenConversation = new RoutedCommand("OpenConversation", typeof(MainWindowCommands));
        public static RoutedCommand CollapseGroup = new RoutedCommand("CollapseGroup", typeof(MainWindowCommands));
        public static RoutedCommand ExpandGroup = new RoutedCommand("ExpandGroup", typeof(MainWindowCommands));
        public static RoutedCommand ClearTextBox = new RoutedCommand("ClearTextBox", typeof(MainWindowCommands));
        public static RoutedCommand EditGroupName = new RoutedCommand("EditGroupName", typeof(MainWindowCommands));
        public static RoutedCommand RenameGroup = new RoutedCommand("RenameGroup", typeof(MainWindowCommands));
        public static RoutedCommand ReportAbuse = new RoutedCommand("ReportAbuse", typeof(MainWindowCommands));
        public static RoutedCommand OpenAddGroupDialog = new RoutedCommand("OpenAddGroupDialog", typeof(MainWindowCommands));
        public static RoutedCommand OpenRemoveGroupDialog = new RoutedCommand("OpenRemoveGroupDialog", typeof(MainWindowCommands));
        public static RoutedCommand OpenMoveToGroupDialog = new RoutedCommand("OpenMoveToGroupDialog", typeof(MainWindowCommands));
        public static RoutedCommand ZoomIn = new RoutedCommand("ZoomIn", typeof(MainWindowCommands));
        public static RoutedCommand ZoomOut = new RoutedCommand("ZoomOut", typeof(MainWindowCommands));
        public static RoutedCommand ZoomToLevel = new RoutedCommand("ZoomToLevel", typeof(MainWindowCommands));
        public static RoutedCommand ShowDisplayImagePicker = new RoutedCommand("ShowDisplayImagePicker", typeof(MainWindowCommands));
        /// <summary>
        /// This routed command is a separate object from SendFileCommand, which is a plain ICommand
        /// with its own logic.
        /// </summary>
        public static RoutedCommand SendFileToCurrentlySelectedUser = new RoutedCommand("SendFileToCurrentlySelectedUser", typeof(MainWindowCommands));
        public static RoutedCommand ToggleOfflineContacts = new RoutedCommand("ToggleOfflineContacts", typeof(MainWindowCommands));
    }
}
