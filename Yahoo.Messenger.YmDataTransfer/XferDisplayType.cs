namespace Yahoo.Messenger.YmDataTransfer
{
    /// <summary>
    /// Which image a buddy shows: none, an avatar or a custom image file.
    /// </summary>
    public enum XferDisplayType
    {
        None,
        Avatar,
        CustomImage
    }
}
