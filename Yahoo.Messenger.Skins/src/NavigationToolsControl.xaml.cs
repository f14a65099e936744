/*
 * Code-behind for a navigation toolbar whose only logic swallows mouse events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Yahoo.Messenger.Skins
{
    public partial class NavigationToolsControl : UserControl
    {
        public NavigationToolsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marking the event handled stops it from routing any further.
        /// </summary>
        public void eatMouseEvent(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }
    }
}
