/*
 * Presents users, stored and looked up by the UserListBase base class, as an IList and an
 * INotifyCollectionChanged source. Element reads use the base's getItem, contains and findElement,
 * and base change notifications come in through ItemsChanged and go out as CollectionChanged.
 * Disposal releases an embedded ResourceHolder, then the event connection. The file also holds the
 * arguments for user property changes and NativeUserHandle, which BuddyGroupCollectionBase also
 * embeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace BralaNex
{
	public class UserCollectionBase : UserListBase, IList, IList<IUser>, INotifyCollectionChanged, IDisposable
	{
		private NotifyCollectionChangedEventHandler m_CollectionChanged;
		private readonly EventConnection m_CollectionChangedConnection = new EventConnection();
		public object m_syncRoot;
		/// <summary>
		/// Embedded resource released first in Dispose(bool), before the event connection.
		/// </summary>
		private readonly ResourceHolder m_embeddedp = new ResourceHolder();

		public virtual event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				m_CollectionChanged = (NotifyCollectionChangedEventHandler)Delegate.Combine(m_CollectionChanged, value);
			}
			remove
			{
				NotifyCollectionChangedEventHandler handlers = (NotifyCollectionChangedEventHandler)Delegate.Remove(m_CollectionChanged, value);
				m_CollectionChanged = handlers;
				// Delegate.Remove yields null when no handlers remain, so the connection goes to
				// Module1.hge only after the last handler is removed, and only while it is set.
				if (handlers == null && m_CollectionChangedConnection.IsSet())
				{
					Module1.hge(EventConnection.op_MemberSelection(m_CollectionChangedConnection));
				}
			}
		}

		public virtual void raise_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The local copy keeps a concurrent unsubscribe from turning the invocation into a
			// null call.
			NotifyCollectionChangedEventHandler handlers = m_CollectionChanged;
			if (handlers != null)
			{
				handlers(sender, e);
			}
		}

		public virtual bool IsSynchronized
		{
			get { return false; }
		}
		public virtual object SyncRoot
		{
			get
			{
				// Created lazily; CompareExchange keeps the first object made, so two threads racing
				// here see the same sync object.
				if (m_syncRoot == null)
				{
					System.Threading.Interlocked.CompareExchange(ref m_syncRoot, new object(), null);
				}
				return m_syncRoot;
			}
		}

		public virtual void CopyTo(Array array, int index)
		{
		}
		public virtual void CopyTo(IUser[] array, int index)
		{
		}

		public virtual IEnumerator GetEnumerator()
		{
			// Both enumerator forms create a UserEnumerator over this list with -1 as the position
			// argument.
			return new UserEnumerator(this, -1);
		}
		public virtual IEnumerator<IUser> GetEnumeratorGen()
		{
			return new UserEnumerator(this, -1);
		}
		IEnumerator<IUser> IEnumerable<IUser>.GetEnumerator()
		{
			return GetEnumeratorGen();
		}

		public virtual void Add(IUser value)
		{
		}
		public virtual int Add(object value)
		{
			return -1;
		}
		public virtual bool Contains(IUser value)
		{
			return contains(value);
		}
		public virtual bool Contains(object value)
		{
			// A non-null object that is not an IUser makes the cast throw InvalidCastException;
			// null reaches contains as is.
			return contains((IUser)value);
		}
		public virtual int IndexOf(IUser value)
		{
			return findElement(value);
		}
		public virtual int IndexOf(object value)
		{
			return findElement((IUser)value);
		}
		public virtual void Insert(int index, IUser value)
		{
		}
		public virtual void Insert(int index, object value)
		{
		}
		public virtual bool Remove(IUser value)
		{
			return false;
		}
		public virtual void Remove(object value)
		{
		}

		object IList.this[int index]
		{
			get { return getItem(index); }
			set { }
		}
		public virtual bool IsFixedSize
		{
			get { return false; }
		}
		public virtual bool IsReadOnly
		{
			get { return true; }
		}
		public virtual IUser this[int index]
		{
			get { return getItem(index); }
			set { }
		}

		public virtual void RemoveAt(int index)
		{
		}

		public void ClearUsers()
		{
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Only runs when disposing; the finally block still disposes the connection if
					// the ResourceHolder throws.
					m_embeddedp.Dispose();
				}
				finally
				{
					m_CollectionChangedConnection.Dispose();
				}
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region engine
		/// <summary>
		/// Re-raises base-list changes as CollectionChanged with this collection as sender.
		/// </summary>
		internal override void ItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			raise_CollectionChanged(this, e);
		}
		#endregion
	};

	public class UserCollection : UserCollectionBase
	{
	};

	public class UserPropertyChangedArgs : EventArgs
	{
		/// <summary>
		/// propNameIn is stored unchecked, so handlers may receive null or any string.
		/// </summary>
		internal UserPropertyChangedArgs( IUserDomain providerIn, IUser userIn, String propNameIn)
		{
			m_provider = providerIn;
			m_user = userIn;
			m_propName = propNameIn;
		}
		internal IUserDomain m_provider;
		internal IUser m_user;
		internal String m_propName;
				
		public IUserDomain provider
		{
			get { return m_provider; }
		}
		public IUser user
		{
			get { return m_user; }
		}
		public String propName
		{
			get { return m_propName; }
		}
	};

	/// <summary>
	/// Owns one NativeUser pointer and frees it with Module1.cpa and then delete. The pointer is
	/// nulled afterwards, so Dispose followed by the finalizer frees it only once.
	/// </summary>
	internal class NativeUserHandle : IDisposable
	{
		private unsafe NativeUser* m_pointer;

		private unsafe void Release()
		{
			NativeUser* pointer = m_pointer;
			if (pointer != null)
			{
				Module1.cpa(pointer);
				Module1.delete(pointer);
				m_pointer = null;
			}
		}

		~NativeUserHandle()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			Release();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	};
}
