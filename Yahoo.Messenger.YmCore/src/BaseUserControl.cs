using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Base of the skins' window contents (contact list, login form).
    /// </summary>
    public class BaseUserControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The window that hosts this control; null until the control is in a BaseWindow.
        /// </summary>
        public BaseWindow RootWindow
        {
            get { return Window.GetWindow(this) as BaseWindow; }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
