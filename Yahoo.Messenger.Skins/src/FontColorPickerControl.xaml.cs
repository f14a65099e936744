/*
 * Lets the user pick a text brush. Clicking a swatch copies its fill or background into the
 * CurrentBrush dependency property, and each change of that property raises ColorChanged carrying
 * the new brush.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;

using System.ComponentModel;

using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    public partial class FontColorPickerControl : UserControl, INotifyPropertyChanged
    {
        #region Notify-related Stuff...
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        protected void RaisePropertyChanged(string propName)
        { PropertyChanged(this, new PropertyChangedEventArgs(propName)); }

        public FontColorPickerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with Black as the default and with two-way binding by default, so a bound
        /// source receives each pick. The callback fires only when the stored value actually
        /// changes, so reselecting the current brush raises nothing.
        /// </summary>
        public static readonly DependencyProperty CurrentBrushProperty = DependencyProperty.Register(  "CurrentBrush", typeof(Brush), typeof(FontColorPickerControl),
            new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (obj, args) => (obj as FontColorPickerControl).RaiseColorChanged())) ;

        public Brush CurrentBrush
        {
            get { return (Brush)GetValue(CurrentBrushProperty); }
            set { SetValue(CurrentBrushProperty, value); }
        }

        private void RaiseColorChanged()
        {
            if (ColorChanged != null) { ColorChanged(this, new ColorChangedEventArgs(CurrentBrush)); }
        }

        public event EventHandler<ColorChangedEventArgs> ColorChanged;

        #endregion

        /// <summary>
        /// A Rectangle swatch gives its Fill and any other Control gives its Background. Any other
        /// sender leaves CurrentBrush untouched.
        /// </summary>
        private void Swatch_LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Rectangle)
            {
                CurrentBrush = (sender as Rectangle).Fill;
            }
            else if (sender is Control)
            {
                CurrentBrush = (sender as Control).Background;
            }
        }

        private void Automatic_Clicked(object sender, RoutedEventArgs e)
        {
            // Setting null and then the old brush makes two real changes, so ColorChanged fires
            // twice: first with null, then with the unchanged brush. This re-announces the current
            // choice to listeners.
            Brush previousBrush = CurrentBrush;
            CurrentBrush = null;
            CurrentBrush = previousBrush;
        }
    }
}
