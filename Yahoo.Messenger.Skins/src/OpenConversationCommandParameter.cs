using System;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Parameter of MainWindowCommands.OpenConversation, parsed by name with Enum.Parse.
    /// </summary>
    [Flags]
    public enum OpenConversationCommandParameter
    {
        None = 0,
        ClearInputBox = 1,
        TextMode = 2,
        VoiceMode = 4,
        VideoMode = 8,
        ShareMode = 16
    }
}
