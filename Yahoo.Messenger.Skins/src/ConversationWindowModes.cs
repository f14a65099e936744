using System;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// What a conversation shows; MainWindow combines the bits with |=.
    /// </summary>
    [Flags]
    public enum ConversationWindowModes
    {
        None = 0,
        Text = 1,
        Voice = 2,
        Video = 4,
        Share = 8
    }
}
