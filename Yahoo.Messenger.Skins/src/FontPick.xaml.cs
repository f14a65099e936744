using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Yahoo.Messenger.YmCore;
using Yahoo.SharedWPF;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Font family, size, style and colour for the rich text input box of the conversation input
    /// area that holds this picker. The choice applies to the selection, or to what is typed next.
    /// </summary>
    public partial class FontPick : PopupControl
    {
        public FontPick()
        {
            InitializeComponent();
            this.AutoClose = PopupControl.AutoCloseMode.AutoCloseOnEscapeOrLostFocus;
        }

        /// <summary>
        /// The rich text box of the input area this picker sits in; null in plain text mode.
        /// </summary>
        private RichTextBox Target
        {
            get
            {
                DependencyObject parent = LogicalTreeHelper.GetParent(this);

                while (parent != null && !(parent is ConversationWindowInputAreaControl))
                {
                    parent = LogicalTreeHelper.GetParent(parent);
                }

                if (parent == null)
                {
                    return null;
                }
                return WpfUtils.GetVisualChildOfType(parent, typeof(RichTextBox)) as RichTextBox;
            }
        }

        private void Apply(DependencyProperty property, object value)
        {
            RichTextBox rtb = Target;

            if (rtb != null && value != null)
            {
                rtb.Selection.ApplyPropertyValue(property, value);
            }
        }

        private void Family_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Apply(TextElement.FontFamilyProperty, cbFamily.SelectedItem as FontFamily);
        }

        private void Size_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = cbSize.SelectedItem as ComboBoxItem;

            if (item != null)
            {
                Apply(TextElement.FontSizeProperty, Convert.ToDouble(item.Content));
            }
        }

        private void Bold_Click(object sender, RoutedEventArgs e)
        {
            EditingCommands.ToggleBold.Execute(null, Target);
        }

        private void Italic_Click(object sender, RoutedEventArgs e)
        {
            EditingCommands.ToggleItalic.Execute(null, Target);
        }

        private void Underline_Click(object sender, RoutedEventArgs e)
        {
            EditingCommands.ToggleUnderline.Execute(null, Target);
        }

        private void Color_Changed(object sender, ColorChangedEventArgs e)
        {
            Apply(TextElement.ForegroundProperty, e.Brush);
        }
    }
}
