using System.Windows.Controls;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The rich text box of the conversation input area; the skin's template sizes it.
    /// </summary>
    public class SpringLoadedRichTextBox : RichTextBox
    {
    }
}
