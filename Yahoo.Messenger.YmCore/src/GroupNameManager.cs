using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The names of the current user's contact groups, empty groups included. Each name is held
    /// once.
    /// </summary>
    public class GroupNameManager : ObservableCollection<string>
    {
        public GroupNameManager()
        {
        }

        public GroupNameManager( IEnumerable<string> names )
        {
            foreach ( string name in names )
            {
                Add( name );
            }
        }

        protected override void InsertItem( int index, string item )
        {
            // A name already listed is not added a second time.
            if ( !Contains( item ) )
            {
                base.InsertItem( index, item );
            }
        }
    }
}
