using BralaNex;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// An instant message sent or received.
    /// </summary>
    public class TextMessage : Message
    {
        private string _text;

        public TextMessage( IIMMessage message, DiabloBaseUser sender, DiabloBaseUser recipient )
        {
            _text = message.message;
            TimeStamp = message.timestamp;
            Sender = sender;
            Recipient = recipient;
            OriginalPELRAREXMessage = message;
        }

        /// <summary>
        /// True when the message was stored by the server while we were offline.
        /// </summary>
        public bool IsOfflineMessage
        {
            get { return OriginalPELRAREXMessage is YahooIMOfflineMessage; }
        }

        /// <summary>
        /// The message text, as sent on the IM channel.
        /// </summary>
        public override string ToString()
        {
            return _text;
        }
    }
}
