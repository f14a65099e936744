namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A file transfer invitation; the BralaNex invite is OriginalPELRAREXMessage.
    /// </summary>
    public class FileTransferMessage : Message
    {
    }
}
