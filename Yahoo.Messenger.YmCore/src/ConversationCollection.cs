using System.Collections.ObjectModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The open conversations of the session, at most one per contact. A conversation that is
    /// removed is closed and its messages go to Conversation.MessageArchive, from where the next
    /// conversation with the same contact takes them back.
    /// </summary>
    public class ConversationCollection : ObservableCollection<Conversation>
    {
        public Conversation FindOrCreateConversation( DiabloUser user )
        {
            return FindOrCreateConversation( user, false );
        }

        internal Conversation FindOrCreateConversation( DiabloUser user, bool bInitiatedByOtherParty )
        {
            foreach ( Conversation c in this )
            {
                if ( c.OtherParty.UniqueUserId == user.UniqueUserId )
                {
                    return c;
                }
            }

            Conversation conversation = new Conversation( user, bInitiatedByOtherParty );
            conversation.GetChannelsAndHookEvents();
            Conversation.MessageArchive.Retrieve( conversation );
            Add( conversation );
            return conversation;
        }

        protected override void RemoveItem( int index )
        {
            Conversation conversation = this[index];
            base.RemoveItem( index );
            CloseAndArchive( conversation );
        }

        protected override void ClearItems()
        {
            Conversation[] conversations = new Conversation[Count];
            CopyTo( conversations, 0 );
            base.ClearItems();
            foreach ( Conversation conversation in conversations )
            {
                CloseAndArchive( conversation );
            }
        }

        private static void CloseAndArchive( Conversation conversation )
        {
            conversation.Close();
            Conversation.MessageArchive.Archive( conversation );
        }
    }
}
