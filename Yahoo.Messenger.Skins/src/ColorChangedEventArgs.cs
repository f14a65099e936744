/*
 * Event data holding the single brush picked in a font colour picker; the brush is set once when
 * constructed and only read afterwards.
 */
using System;
using System.Windows.Media;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Carries the brush of FontColorPickerControl.ColorChanged.
    /// </summary>
    public class ColorChangedEventArgs : EventArgs
    {
        private Brush _brush;

        public ColorChangedEventArgs(Brush brush)
        {
            _brush = brush;
        }

        public Brush Brush
        {
            get { return _brush; }
        }
    }
}
