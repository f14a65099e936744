namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Marks the start of the messages that arrived while we were offline.
    /// </summary>
    public class OfflineMessagesStartNotification : Message
    {
    }
}
