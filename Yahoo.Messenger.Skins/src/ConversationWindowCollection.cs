using System.Collections.ObjectModel;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// The open conversation windows (ConversationWindow.AllWindows).
    /// </summary>
    public class ConversationWindowCollection : Collection<ConversationWindow>
    {
        /// <summary>
        /// The window that holds the conversation, or null if none does.
        /// </summary>
        public ConversationWindow Find(Conversation conversation)
        {
            foreach (ConversationWindow window in this)
            {
                foreach (ConversationInfo info in window.AllConversationInfo)
                {
                    if (info.SourceConversation == conversation)
                    {
                        return window;
                    }
                }
            }
            return null;
        }
    }
}
