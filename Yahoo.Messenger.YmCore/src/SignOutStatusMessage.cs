using BralaNex;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The status menu entry that signs the user out instead of setting a status.
    /// </summary>
    public class SignOutStatusMessage : StatusMessage
    {
        public SignOutStatusMessage()
            : base( UserAwayStatus.Offline )
        {
        }
    }
}
