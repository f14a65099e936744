/*
 * Turns a flat or composite source of T items into rows for a list control: Build opens
 * containers, sorts the items, groups them by the first group description and emits a header row
 * per group followed by the wrapped items of expanded groups, all filtered. Any change (to the
 * source, a watched container, the sort or group descriptions, or a group's IsExpanded) goes
 * through RefreshOrDefer into RefreshOverride, which rebuilds the whole row list and reports one
 * Reset. Headers are cached by name and wrappers by source item, so the same objects come back on
 * each rebuild and the current row and expanded state carry over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A view that shows grouped items as one flat list: per group a FlatCollectionViewGroup
    /// header, followed, when the group is expanded, by a FlatCollectionViewItem for each of its
    /// items that passes the filter. The source may hold CollectionContainers (a
    /// CompositeCollection); their contents are taken in. Only the first GroupDescription groups;
    /// the empty groups of the signed-in user get headers too. Groups keep their expanded state
    /// from refresh to refresh until ClearCollapsedGroupCache.
    /// </summary>
    public class FlatCollectionView<T> : CollectionView, INotifyViewRefresh
    {
        private IEnumerable _source;
        /// <summary>
        /// Replaced, not edited, on each rebuild; every row is a group header or an item wrapper.
        /// </summary>
        private List<object> _rows = new List<object>();
        /// <summary>
        /// Group headers by name; entries outlive rebuilds and keep IsExpanded until
        /// ClearCollapsedGroupCache empties this.
        /// </summary>
        private Dictionary<string, FlatCollectionViewGroup> _groups = new Dictionary<string, FlatCollectionViewGroup>();
        /// <summary>
        /// Wrapper per source item from the last rebuild; Build looks old wrappers up here and then
        /// swaps in a new map, so wrappers of items that left the source are dropped.
        /// </summary>
        private Dictionary<object, FlatCollectionViewItem> _wrappers = new Dictionary<object, FlatCollectionViewItem>();
        /// <summary>
        /// Containers this view currently listens to, kept so HookContainers can unsubscribe them
        /// later.
        /// </summary>
        private List<FlatCollectionContainer> _containers = new List<FlatCollectionContainer>();
        /// <summary>
        /// The view owns its sort and group descriptions and watches both, so any change to them
        /// triggers a rebuild.
        /// </summary>
        private SortDescriptionCollection _sortDescriptions = new SortDescriptionCollection();
        private ObservableCollection<GroupDescription> _groupDescriptions = new ObservableCollection<GroupDescription>();

        /// <summary>
        /// Raised around each rebuild: before the rows change, and after the current row has been
        /// restored.
        /// </summary>
        public event EventHandler BeginRefresh;
        public event EventHandler RefreshComplete;

        public FlatCollectionView(IEnumerable source)
            : base(source)
        {
            _source = source;
            ((INotifyCollectionChanged)_sortDescriptions).CollectionChanged += OnDescriptionsChanged;
            _groupDescriptions.CollectionChanged += OnDescriptionsChanged;
            // Containers are hooked before the first build so changes inside them rebuild from the
            // start; RefreshOrDefer builds now unless a DeferRefresh is active.
            HookContainers();
            RefreshOrDefer();
        }

        #region CollectionView overrides

        public override bool CanFilter { get { return true; } }
        public override bool CanSort { get { return true; } }
        public override bool CanGroup { get { return true; } }

        public override SortDescriptionCollection SortDescriptions
        {
            get { return _sortDescriptions; }
        }

        public override ObservableCollection<GroupDescription> GroupDescriptions
        {
            get { return _groupDescriptions; }
        }

        /// <summary>
        /// Headers are rows of this view, so there are no separate groups.
        /// </summary>
        public override ReadOnlyObservableCollection<object> Groups
        {
            get { return null; }
        }

        /// <summary>
        /// The rows: groups and items, all FlatCollectionViewItems.
        /// </summary>
        public override IEnumerable SourceCollection
        {
            get { return _rows.AsReadOnly(); }
        }

        public override int Count
        {
            get { return _rows.Count; }
        }

        public override bool IsEmpty
        {
            get { return _rows.Count == 0; }
        }

        public override object GetItemAt(int index)
        {
            return _rows[index];
        }

        public override int IndexOf(object item)
        {
            // Source items are mapped to their wrapper first, so both a row and the item it wraps
            // give the row's index; anything else gives -1.
            return _rows.IndexOf(RowOf(item));
        }

        public override bool Contains(object item)
        {
            return IndexOf(item) >= 0;
        }

        protected override IEnumerator GetEnumerator()
        {
            return _rows.GetEnumerator();
        }

        /// <summary>
        /// Takes a row or a source item; a source item selects its row.
        /// </summary>
        public override bool MoveCurrentTo(object item)
        {
            return MoveCurrentToPosition(IndexOf(item));
        }

        public override bool MoveCurrentToPosition(int position)
        {
            // Positions -1 (before the first row) through Count (after the last row) are valid; at
            // either end no row becomes current.
            if (position < -1 || position > _rows.Count)
            {
                throw new ArgumentOutOfRangeException("position");
            }

            // OKToChangeCurrent raises CurrentChanging, and a handler that cancels it leaves the
            // position as it was; moving to the current position does nothing.
            if (position != CurrentPosition && OKToChangeCurrent())
            {
                object item = (position >= 0 && position < _rows.Count) ? _rows[position] : null;
                SetCurrent(item, position);
                OnCurrentChanged();
                OnPropertyChanged(new PropertyChangedEventArgs("CurrentPosition"));
                OnPropertyChanged(new PropertyChangedEventArgs("CurrentItem"));
            }
            // True only when a real row is current, not before the first or after the last.
            return CurrentPosition >= 0 && CurrentPosition < _rows.Count;
        }

        protected override void ProcessCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            // The source changed, so containers are hooked anew: new ones get the handler, removed
            // ones lose it.
            HookContainers();
            RefreshOrDefer();
        }

        protected override void RefreshOverride()
        {
            if (BeginRefresh != null)
            {
                BeginRefresh(this, EventArgs.Empty);
            }

            object oldCurrent = CurrentItem;

            // The whole list is rebuilt and one Reset is raised instead of per-row changes.
            _rows = Build();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

            // The current row stays current when it is still shown; rows are kept per source item,
            // so a refreshed user keeps its row.
            int position = _rows.IndexOf(oldCurrent);
            // SetCurrent raises no events, so CurrentChanged is raised below only when a
            // previously current row is gone; position -1 then means before the first row.
            SetCurrent(position >= 0 ? oldCurrent : null, position);
            if (position < 0 && oldCurrent != null)
            {
                OnCurrentChanged();
            }

            if (RefreshComplete != null)
            {
                RefreshComplete(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Forgets the groups, so their expanded state starts over.
        /// </summary>
        public void ClearCollapsedGroupCache()
        {
            // Handlers are removed so forgotten groups no longer trigger rebuilds; the next build
            // creates fresh group objects.
            foreach (FlatCollectionViewGroup group in _groups.Values)
            {
                group.PropertyChanged -= Group_PropertyChanged;
            }
            _groups.Clear();
        }

        private object RowOf(object item)
        {
            // Only a source item of type T that is not already a wrapper is looked up; null is not
            // T, so it passes through unchanged.
            if (item is T && !(item is FlatCollectionViewItem))
            {
                FlatCollectionViewItem wrapper;
                if (item != null && _wrappers.TryGetValue(item, out wrapper))
                {
                    return wrapper;
                }
            }
            return item;
        }

        private void OnDescriptionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshOrDefer();
        }

        private void Group_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Expanding or collapsing a header rebuilds the rows so its items appear or vanish.
            if (e.PropertyName == "IsExpanded")
            {
                RefreshOrDefer();
            }
        }

        private void Container_ContainedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshOrDefer();
        }

        private void HookContainers()
        {
            // Existing subscriptions are dropped first, so calling this after every source change
            // never subscribes a container twice.
            foreach (FlatCollectionContainer container in _containers)
            {
                container.ContainedCollectionChanged -= Container_ContainedCollectionChanged;
            }
            _containers.Clear();

            foreach (object o in _source)
            {
                FlatCollectionContainer container = o as FlatCollectionContainer;
                if (container != null)
                {
                    container.ContainedCollectionChanged += Container_ContainedCollectionChanged;
                    _containers.Add(container);
                }
            }
        }

        /// <summary>
        /// The source items of type T, containers opened, in source order.
        /// </summary>
        private List<T> SourceItems()
        {
            List<T> items = new List<T>();
            foreach (object o in _source)
            {
                // Only one level of CollectionContainer is opened; items inside it that are not T
                // are skipped, as are containers with a null collection.
                CollectionContainer container = o as CollectionContainer;
                if (container != null)
                {
                    if (container.Collection != null)
                    {
                        foreach (object inner in container.Collection)
                        {
                            if (inner is T)
                            {
                                items.Add((T)inner);
                            }
                        }
                    }
                }
                else if (o is T)
                {
                    items.Add((T)o);
                }
            }
            return items;
        }

        private List<object> Build()
        {
            List<T> items = SourceItems();
            // Sorting comes before grouping, so items keep the sorted order inside each group and
            // groups appear in the order of their first sorted item.
            SortItems(items);

            Dictionary<object, FlatCollectionViewItem> wrappers = new Dictionary<object, FlatCollectionViewItem>();
            List<object> rows = new List<object>();

            // Without group descriptions the rows are just the filtered wrappers, with no parent
            // group.
            if (_groupDescriptions.Count == 0)
            {
                foreach (T item in items)
                {
                    FlatCollectionViewItem wrapper = WrapperOf(item, null, wrappers);
                    if (PassesFilter(wrapper))
                    {
                        rows.Add(wrapper);
                    }
                }
                _wrappers = wrappers;
                return rows;
            }

            // Groups in the order their first item comes in the sorted list.
            GroupDescription groupDescription = _groupDescriptions[0];
            List<FlatCollectionViewGroup> groups = new List<FlatCollectionViewGroup>();
            foreach (FlatCollectionViewGroup group in _groups.Values)
            {
                // Cached groups are emptied before regrouping, so a group that lost all its items
                // has an empty ChildList instead of stale children.
                group.ChildList.Clear();
            }
            foreach (T item in items)
            {
                // A null group name becomes the empty string, so all items without a group share
                // one header.
                object name = groupDescription.GroupNameFromItem(item, 0, CultureInfo.CurrentCulture);
                FlatCollectionViewGroup group = GroupOf(name != null ? name.ToString() : string.Empty, groups);
                group.ChildList.Add(WrapperOf(item, group, wrappers));
            }

            // Groups without members are kept by the session; they get a header in name order.
            if (SessionManager.Current.CurrentUser != null && SessionManager.Current.GroupNames != null)
            {
                foreach (string name in SessionManager.Current.GroupNames)
                {
                    FlatCollectionViewGroup existing;
                    // A name whose group already has members in this build is skipped; a name
                    // listed twice is added once, since after the first pass its group is in the
                    // list.
                    if (_groups.TryGetValue(name, out existing) && groups.Contains(existing))
                    {
                        continue;
                    }
                    int index = 0;
                    // Linear search for the first group whose name sorts after this one, ignoring
                    // case; with groups [Friends, Work], an empty group Family stops at index 0
                    // and goes first, while Zoo passes both and goes last.
                    while (index < groups.Count && string.Compare(groups[index].Name, name, StringComparison.CurrentCultureIgnoreCase) < 0)
                    {
                        index++;
                    }
                    // Passing null registers the group in the cache without appending it, so
                    // Insert can place it at the computed index.
                    FlatCollectionViewGroup group = GroupOf(name, null);
                    groups.Insert(index, group);
                }
            }

            foreach (FlatCollectionViewGroup group in groups)
            {
                // A header that fails the filter hides its whole group; the items of a shown but
                // collapsed group are left out entirely.
                if (!PassesFilter(group))
                {
                    continue;
                }
                rows.Add(group);
                if (group.IsExpanded)
                {
                    foreach (FlatCollectionViewItem child in group.ChildList)
                    {
                        if (PassesFilter(child))
                        {
                            rows.Add(child);
                        }
                    }
                }
            }

            // The new map replaces the old one, so only wrappers of items in this build are reused
            // next time.
            _wrappers = wrappers;
            return rows;
        }

        private FlatCollectionViewGroup GroupOf(string name, List<FlatCollectionViewGroup> groups)
        {
            FlatCollectionViewGroup group;
            if (!_groups.TryGetValue(name, out group))
            {
                group = new FlatCollectionViewGroup(name);
                group.PropertyChanged += Group_PropertyChanged;
                _groups[name] = group;
            }
            // The group is appended once, the first time one of its items is seen in this build.
            if (groups != null && !groups.Contains(group))
            {
                groups.Add(group);
            }
            return group;
        }

        private FlatCollectionViewItem WrapperOf(T item, FlatCollectionViewGroup group, Dictionary<object, FlatCollectionViewItem> wrappers)
        {
            FlatCollectionViewItem wrapper;
            // Reusing the previous build's wrapper keeps its identity, which RefreshOverride needs
            // to find the old current row again; Parent is reset because the item may have moved
            // to another group.
            if (!_wrappers.TryGetValue(item, out wrapper))
            {
                wrapper = new FlatCollectionViewItem(item, group);
            }
            wrapper.Parent = group;
            wrappers[item] = wrapper;
            return wrapper;
        }

        /// <summary>
        /// Sorts by the sort descriptions in order; strings compare without case; equal items keep
        /// their source order.
        /// </summary>
        private void SortItems(List<T> items)
        {
            if (_sortDescriptions.Count == 0)
            {
                return;
            }

            // Source positions recorded before sorting serve as the final tie-breaker, since
            // List.Sort is not stable.
            Dictionary<T, int> order = new Dictionary<T, int>();
            for (int i = 0; i < items.Count; i++)
            {
                order[items[i]] = i;
            }

            items.Sort(delegate(T a, T b)
            {
                foreach (SortDescription sd in _sortDescriptions)
                {
                    object va = GetPropertyValue(a, sd.PropertyName);
                    object vb = GetPropertyValue(b, sd.PropertyName);
                    int result;
                    // If either value is a string, both are compared as strings ignoring case; a
                    // non-string value then counts as null, which string.Compare puts before any
                    // string.
                    if (va is string || vb is string)
                    {
                        result = string.Compare(va as string, vb as string, StringComparison.CurrentCultureIgnoreCase);
                    }
                    else
                    {
                        // Comparer.Default puts null first and otherwise needs the values to
                        // implement IComparable, throwing if neither does.
                        result = System.Collections.Comparer.Default.Compare(va, vb);
                    }
                    if (result != 0)
                    {
                        // Example: values "bob" and "Alice" give a positive result, so Ascending
                        // puts Alice first and Descending flips the sign to put bob first.
                        return sd.Direction == ListSortDirection.Ascending ? result : -result;
                    }
                }
                // All descriptions tie, so the item earlier in source order comes first.
                return order[a].CompareTo(order[b]);
            });
        }

        /// <summary>
        /// Follows a property path such as "Status.StatusText"; null where a step is missing.
        /// </summary>
        private static object GetPropertyValue(object item, string path)
        {
            // An empty path means the item itself is the value.
            if (string.IsNullOrEmpty(path))
            {
                return item;
            }

            object value = item;
            foreach (string name in path.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                // Looks up a public property by name on the value's runtime type; for
                // "Status.StatusText", a null Status returns null before StatusText is read.
                PropertyInfo property = value.GetType().GetProperty(name);
                if (property == null)
                {
                    return null;
                }
                value = property.GetValue(value, null);
            }
            return value;
        }
    }
}
