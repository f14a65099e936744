using System.Windows.Controls;
using System.Windows.Documents;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Text operations on a RichTextBox.
    /// </summary>
    public static class RichTextBoxHelper
    {
        /// <summary>
        /// Adds the text at the end of the document, in the last paragraph, and puts the caret
        /// after it.
        /// </summary>
        public static void AppendText(RichTextBox richTextBox, string text)
        {
            if (richTextBox == null || string.IsNullOrEmpty(text))
            {
                return;
            }

            Paragraph paragraph = richTextBox.Document.Blocks.LastBlock as Paragraph;
            if (paragraph == null)
            {
                paragraph = new Paragraph();
                richTextBox.Document.Blocks.Add(paragraph);
            }
            paragraph.Inlines.Add(new Run(text));
            richTextBox.CaretPosition = richTextBox.Document.ContentEnd;
        }
    }
}
