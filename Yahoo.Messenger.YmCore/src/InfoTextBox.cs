using System.Windows.Controls;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The text box of the skins' entry fields (search, user id, group name); the skins style it.
    /// </summary>
    public class InfoTextBox : TextBox
    {
    }
}
