using System;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Names the conversation and the message of a Conversation.AnyMessageReceived or
    /// AnyMessageSent event.
    /// </summary>
    public class AnyMessageEventArgs : EventArgs
    {
        private Conversation _conversation;
        private Message _message;

        public AnyMessageEventArgs( Conversation conversation, Message message )
        {
            _conversation = conversation;
            _message = message;
        }

        public Conversation Conversation
        {
            get { return _conversation; }
        }

        public Message Message
        {
            get { return _message; }
        }
    }
}
