using System.Collections.Generic;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A group header row of a FlatCollectionView. Children holds every member of the group,
    /// shown or not; IsExpanded decides whether the shown members follow the header.
    /// EditedName is the name while the user renames the group.
    /// </summary>
    public class FlatCollectionViewGroup : FlatCollectionViewItem
    {
        private string _name;
        private string _editedName;
        /// <summary>
        /// Applies only when a name is first seen or after ClearCollapsedGroupCache, since the view
        /// caches its groups.
        /// </summary>
        private bool _isExpanded = true;
        private bool _isEditing = false;
        private List<FlatCollectionViewItem> _children = new List<FlatCollectionViewItem>();

        public FlatCollectionViewGroup(string name)
            : base(name, null)
        {
            _name = name;
            // EditedName is separate, so an unfinished rename leaves Name unchanged.
            _editedName = name;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    // Data is kept equal to Name, so bindings on Data follow a rename.
                    Data = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public string EditedName
        {
            get { return _editedName; }
            set
            {
                if (_editedName != value)
                {
                    _editedName = value;
                    RaisePropertyChanged("EditedName");
                }
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                }
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (_isEditing != value)
                {
                    _isEditing = value;
                    RaisePropertyChanged("IsEditing");
                }
            }
        }

        public IEnumerable<FlatCollectionViewItem> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The same list as Children, so what the view fills here is what Children shows.
        /// </summary>
        internal List<FlatCollectionViewItem> ChildList
        {
            get { return _children; }
        }
    }
}
