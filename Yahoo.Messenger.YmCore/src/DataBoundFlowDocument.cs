/*
 * ItemsSource is a dependency property so that it can be bound. Its change callback moves the
 * CollectionChanged subscription to the new collection and rebuilds, and the ItemConverter setter
 * rebuilds as well. Each rebuild clears all blocks and converts every item again, so adding one
 * item reruns the converter for all of them.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A FlowDocument whose blocks are its ItemsSource's items run through ItemConverter (items
    /// the converter turns into no Block are left out). Changes of the items rebuild it.
    /// </summary>
    public class DataBoundFlowDocument : FlowDocument
    {
        /// <summary>
        /// A plain field behind a CLR property, so the converter cannot be the target of a Binding.
        /// </summary>
        private IValueConverter _itemConverter;

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataBoundFlowDocument),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnItemsSourceChanged)));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public IValueConverter ItemConverter
        {
            get { return _itemConverter; }
            set
            {
                _itemConverter = value;
                // Setting this before ItemsSource only clears an empty document, so the order of
                // the two does not change the result.
                Reset();
            }
        }

        private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DataBoundFlowDocument doc = (DataBoundFlowDocument)obj;
            // Unhooking stops a replaced collection from rebuilding this document; an IEnumerable
            // without notifications is read only when Reset runs.
            if (args.OldValue is INotifyCollectionChanged)
            {
                (args.OldValue as INotifyCollectionChanged).CollectionChanged -= doc.Items_CollectionChanged;
            }
            if (args.NewValue is INotifyCollectionChanged)
            {
                (args.NewValue as INotifyCollectionChanged).CollectionChanged += doc.Items_CollectionChanged;
            }
            doc.Reset();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// Rebuilds the blocks from the items.
        /// </summary>
        public void Reset()
        {
            Blocks.Clear();
            if (ItemsSource == null)
            {
                return;
            }

            foreach (object item in ItemsSource)
            {
                // With no converter, only items that already are Blocks are kept: a Paragraph is
                // added, a string is dropped.
                Block block = _itemConverter != null ? _itemConverter.Convert(item, typeof(Block), null, CultureInfo.CurrentCulture) as Block : item as Block;
                if (block != null)
                {
                    Blocks.Add(block);
                }
            }
        }
    }
}
