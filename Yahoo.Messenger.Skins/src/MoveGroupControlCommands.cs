using System.Windows.Input;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Raised by the Move button of MoveToGroupControl, which binds it in its constructor.
    /// </summary>
    public static class MoveGroupControlCommands
    {
        public static RoutedCommand MoveGroup = new RoutedCommand("MoveGroup", typeof(MoveGroupControlCommands));
    }
}
