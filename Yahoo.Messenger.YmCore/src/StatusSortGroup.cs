using System.ComponentModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The sort order of the contact list within a group.
    /// </summary>
    public class StatusSortGroup
    {
        private SortDescriptionCollection _sortDescriptions = new SortDescriptionCollection();

        public SortDescriptionCollection SortDescriptions
        {
            get { return _sortDescriptions; }
        }
    }
}
