using System;
using System.Collections;
using System.Collections.Generic;

namespace BralaNex
{
	/// <summary>
	/// Ordered store of the users of a UserCollection; only the engine changes it.
	/// </summary>
	public class UserListBase
	{
		internal readonly List<IUser> m_items = new List<IUser>();

		public virtual IUser getItem( int index )
		{
			return m_items[index];
		}
		public virtual uint count()
		{
			return (uint)m_items.Count;
		}
		public virtual bool contains( IUser value )
		{
			return m_items.Contains(value);
		}
		public virtual int findElement( IUser value )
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

	public class UserEnumerator : IEnumerator<IUser>
	{
		private readonly UserListBase m_list;
		private int m_index;

		public UserEnumerator( UserListBase list, int index )
		{
			m_list = list;
			m_index = index;
		}
		public IUser Current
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
