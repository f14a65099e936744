using System;
using System.Collections;
using System.Collections.Generic;

namespace BralaNex
{
	/// <summary>
	/// Ordered store of the groups of a BuddyGroupCollection; only the engine changes it.
	/// </summary>
	public class BuddyGroupListBase
	{
		internal readonly List<IBuddyGroup> m_items = new List<IBuddyGroup>();

		public virtual IBuddyGroup getItem( int index )
		{
			return m_items[index];
		}
		public virtual uint count()
		{
			return (uint)m_items.Count;
		}
		public virtual bool contains( IBuddyGroup value )
		{
			return m_items.Contains(value);
		}
		public virtual int findElement( IBuddyGroup value )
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
	};

	public class BuddyGroupEnumerator : IEnumerator<IBuddyGroup>
	{
		private readonly BuddyGroupListBase m_list;
		private int m_index;

		public BuddyGroupEnumerator( BuddyGroupListBase list, int index )
		{
			m_list = list;
			m_index = index;
		}
		public IBuddyGroup Current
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
