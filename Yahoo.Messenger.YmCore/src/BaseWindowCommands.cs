using System.Windows.Input;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Commands of the window chrome; the skin's windows handle them.
    /// </summary>
    public static class BaseWindowCommands
    {
        public static readonly RoutedUICommand ShowMenu = new RoutedUICommand("ShowMenu", "ShowMenu", typeof(BaseWindowCommands));
    }
}
