namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Layout of a ConversationAreaControl; only stored.
    /// </summary>
    public enum ConversationWindowLayoutMode
    {
        Normal,
        Compact
    }
}
