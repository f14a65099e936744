using System.Windows.Input;

namespace Yahoo.Messenger.YmGadgetWPF
{
    /// <summary>
    /// nice to define these in the behind to avoid cross-dependencies
    /// with the app asm (so if app asm renames this command, gadget
    /// definitions don't have any dependency that knows about it)
    /// </summary>
    public static class GadgetCommands
    {
        /// <summary>
        /// Code and XAML refer to this static field, with GadgetCommands as the owner type.
        /// </summary>
        public static RoutedCommand ActivateApp = new RoutedCommand("ActivateApp", typeof(GadgetCommands));
    }
}
