using System.Windows.Data;
using System.Collections.Specialized;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Passes on change notifications of the contained collection to outside listeners through
    /// ContainedCollectionChanged.
    /// </summary>
    public class FlatCollectionContainer : CollectionContainer
    {
        public event NotifyCollectionChangedEventHandler ContainedCollectionChanged;

        protected override void OnContainedCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            // The base call runs first, so the container's own handling is done before
            // ContainedCollectionChanged is raised.
            base.OnContainedCollectionChanged(args);
            if (ContainedCollectionChanged != null)
            {
                ContainedCollectionChanged(this, args);
            }
        }
    }
}
