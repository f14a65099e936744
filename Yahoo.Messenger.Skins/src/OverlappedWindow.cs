using System.Windows;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// A window that a skin template can place over another (the contact list's optional
    /// "displayPopup"). Reset applies the glass margin again after desktop composition changed.
    /// </summary>
    public class OverlappedWindow : Window
    {
        public void Reset()
        {
            if (DesktopWindowManager.Current.IsCompositionEnabled)
            {
                DesktopWindowManager.BlurClientArea(this, new Thickness(5, 5, 5, 5));
            }
            this.InvalidateMeasure();
        }
    }
}
