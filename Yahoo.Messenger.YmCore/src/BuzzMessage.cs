using BralaNex;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A buzz: an IM whose whole text is the buzz token.
    /// </summary>
    public class BuzzMessage : Message
    {
        private const string BuzzText = "<ding>";

        public static bool IsBuzz( IMessage message )
        {
            IIMMessage im = message as IIMMessage;
            return im != null && im.message == BuzzText;
        }

        public override string ToString()
        {
            return BuzzText;
        }
    }
}
