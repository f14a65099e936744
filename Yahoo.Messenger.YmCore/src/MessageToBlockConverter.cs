using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Turns a conversation message into a paragraph of the message list: the sender's name,
    /// with IsShowingTimeStamps the time, then the text. Messages from the archive show only
    /// with IsShowingMessageHistory; the typing indicator is a line of its own; other messages
    /// that are not text give no block.
    /// </summary>
    public class MessageToBlockConverter : IValueConverter
    {
        private bool _isShowingMessageHistory = true;
        private bool _isShowingTimeStamps = false;

        public bool IsShowingMessageHistory
        {
            get { return _isShowingMessageHistory; }
            set { _isShowingMessageHistory = value; }
        }

        public bool IsShowingTimeStamps
        {
            get { return _isShowingTimeStamps; }
            set { _isShowingTimeStamps = value; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Message message = value as Message;
            if (message == null || (message.IsHistorical && !_isShowingMessageHistory))
            {
                return null;
            }
            if (message is IsTypingMessage)
            {
                // The indicator stays listed, hidden, after the other party stops typing, so the
                // line follows IsVisible.
                TextBlock typing = new TextBlock(new Italic(new Run("is typing...")));
                Binding visible = new Binding("IsVisible");
                visible.Source = message;
                visible.Converter = new BooleanToVisibilityConverter();
                typing.SetBinding(UIElement.VisibilityProperty, visible);
                return new Paragraph(new InlineUIContainer(typing));
            }
            if (!(message is TextMessage || message is BuzzMessage))
            {
                return null;
            }

            Paragraph paragraph = (Paragraph)new YmlToXamlConverter().Convert(message.ToString(), typeof(Paragraph), null, culture);

            string prefix = message.Sender != null ? message.Sender.DisplayText + ": " : string.Empty;
            if (_isShowingTimeStamps)
            {
                prefix = string.Format(culture, "[{0:t}] {1}", message.TimeStamp, prefix);
            }
            Run header = new Run(prefix);
            header.FontWeight = FontWeights.Bold;
            if (paragraph.Inlines.FirstInline != null)
            {
                paragraph.Inlines.InsertBefore(paragraph.Inlines.FirstInline, header);
            }
            else
            {
                paragraph.Inlines.Add(header);
            }
            return paragraph;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
