namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A notice of the messenger system; reported by the conversation events, not listed.
    /// </summary>
    public class YahooSystemMessage : Message
    {
        public BralaNex.YahooIMSystemMessage OriginalPELRAREXSystemMessage
        {
            get { return OriginalPELRAREXMessage as BralaNex.YahooIMSystemMessage; }
        }

        public override bool IsAllowedInMessageList
        {
            get { return false; }
        }
    }
}
