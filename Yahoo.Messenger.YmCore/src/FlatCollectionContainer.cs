using System.Windows.Data;
using System.Collections.Specialized;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Passes on change notifications of the contained collection to outside listeners through
    /// CollectionChanged2.
    /// </summary>
    public class FlatCollectionContainer : CollectionContainer
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged2;

        protected override void OnContainedCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            // The base call runs first, so the container's own handling is done before
            // CollectionChanged2 is raised.
            base.OnContainedCollectionChanged(args);
            if (CollectionChanged2 != null)
            {
                CollectionChanged2(this, args);
            }
        }
    }
}
