using System.Collections.ObjectModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The message list of a conversation.
    /// </summary>
    public class MessageCollection : ObservableCollection<Message>
    {
    }
}
