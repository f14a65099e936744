namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The network ("cloud") a contact belongs to.
    /// </summary>
    public enum BuddyNetworkID
    {
        YAHOO,
        NetworkLive
    }
}
