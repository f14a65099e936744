using System.Windows;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Base of a skin object. A skin assembly holds one subclass with a public parameterless
    /// constructor; SkinDefinition creates it by name. Load runs when the skin becomes current,
    /// Unload when it stops being current.
    /// </summary>
    public abstract class SkinBase
    {
        public abstract void ShowUI(bool bVisible);

        public virtual void Load()
        {
        }

        public virtual void Unload()
        {
        }

        public virtual MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(text, caption, button, icon);
        }

        /// <summary>
        /// Asked before the application shuts down; false keeps it running.
        /// </summary>
        public virtual bool UserApprovesShutdown()
        {
            return true;
        }
    }
}
