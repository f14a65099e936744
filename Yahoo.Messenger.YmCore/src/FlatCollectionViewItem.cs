namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// One row of a FlatCollectionView: a source item (Data) under its group header (Parent).
    /// </summary>
    public class FlatCollectionViewItem : INotifyPropertyChangedImpl
    {
        private object _data;
        private FlatCollectionViewGroup _parent;

        /// <summary>
        /// Parent is null for group headers and for rows of an ungrouped view.
        /// </summary>
        public FlatCollectionViewItem(object data, FlatCollectionViewGroup parent)
        {
            _data = data;
            _parent = parent;
        }

        public object Data
        {
            get { return _data; }
            set
            {
                // This compares references, so an equal but distinct object still counts as a
                // change.
                if (_data != value)
                {
                    _data = value;
                    RaisePropertyChanged("Data");
                }
            }
        }

        public FlatCollectionViewGroup Parent
        {
            get { return _parent; }
            set
            {
                if (_parent != value)
                {
                    _parent = value;
                    RaisePropertyChanged("Parent");
                }
            }
        }
    }
}
