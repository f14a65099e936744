namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Marks the end of the messages that arrived while we were offline.
    /// </summary>
    public class OfflineMessagesEndNotification : Message
    {
    }
}
