namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// An invitation to a voice/video session.
    /// </summary>
    public class MediaInviteMessage : Message
    {
        public BralaNex.IMediaMessage OriginalPELRAREXMediaMessage
        {
            get { return OriginalPELRAREXMessage as BralaNex.IMediaMessage; }
        }
    }
}
