using System;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.StatusMenuControl
{
    /// <summary>
    /// The status the user chose in a StatusMenu.
    /// </summary>
    public class StatusChangedEventArgs : EventArgs
    {
        private StatusMessage _messageData;

        public StatusChangedEventArgs(StatusMessage messageData)
        {
            _messageData = messageData;
        }

        public StatusMessage MessageData
        {
            get { return _messageData; }
        }
    }
}
