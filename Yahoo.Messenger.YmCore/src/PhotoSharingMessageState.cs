namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// State of a photo sharing session; Invalid until a session starts.
    /// </summary>
    public enum PhotoSharingMessageState
    {
        Invalid,
        None,
        Invited,
        Accepted,
        Declined,
        Canceled,
        Ended
    }
}
