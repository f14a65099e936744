using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace BralaNex
{
	/// <summary>
	/// Ordered store of the items of a UserCollection or BuddyGroupCollection; only the engine changes it.
	/// </summary>
	public class ListBase<T>
	{
		internal readonly List<T> m_items = new List<T>();

		public virtual T getItem( int index )
		{
			return m_items[index];
		}
		public virtual uint count()
		{
			return (uint)m_items.Count;
		}
		public virtual bool contains( T value )
		{
			return m_items.Contains(value);
		}
		public virtual int findElement( T value )
		{
			return m_items.IndexOf(value);
		}
		public virtual int Count
		{
			get { return m_items.Count; }
		}
		/// <summary>
		/// The list is read-only for callers, like Add and Remove.
		/// </summary>
		public virtual void Clear()
		{
		}

		/// <summary>
		/// Changes made by the engine; each is announced through ItemsChanged.
		/// </summary>
		internal void AddItem(T item)
		{
			m_items.Add(item);
			ItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, m_items.Count - 1));
		}
		internal void RemoveItem(T item)
		{
			int index = m_items.IndexOf(item);
			if (index >= 0)
			{
				m_items.RemoveAt(index);
				ItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
			}
		}
		internal void ClearItems()
		{
			m_items.Clear();
			ItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
		internal virtual void ItemsChanged(NotifyCollectionChangedEventArgs e)
		{
		}
	};

	public class ListEnumerator<T> : IEnumerator<T>
	{
		private readonly ListBase<T> m_list;
		private int m_index;

		public ListEnumerator( ListBase<T> list, int index )
		{
			m_list = list;
			m_index = index;
		}
		public T Current
		{
			get { return m_list.getItem(m_index); }
		}
		object IEnumerator.Current
		{
			get { return Current; }
		}
		public bool MoveNext()
		{
			return ++m_index < m_list.Count;
		}
		public void Reset()
		{
			m_index = -1;
		}
		public void Dispose()
		{
		}
	};
}
