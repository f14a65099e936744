/*
 * Presents buddy groups, stored and looked up by the BuddyGroupListBase base class, as an IList
 * and an INotifyCollectionChanged source. Reads go to the base class's getItem, contains and
 * findElement, and enumeration goes through BuddyGroupEnumerator. Change notifications arrive
 * through the ItemsChanged override and are re-raised as CollectionChanged with the collection as
 * sender. Disposal releases the embedded native user handle, then the event connection. The small
 * Native*Handle classes each own one native pointer and free it once, either from Dispose or from
 * their finalizer. The EventArgs classes carry the values given to their internal constructors and
 * expose them as read-only properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace BralaNex
{
	public class BuddyGroupCollectionBase : BuddyGroupListBase, IList, IList<IBuddyGroup>, INotifyCollectionChanged, IDisposable
	{
		/// <summary>
		/// Invocation list for CollectionChanged; it is null while no handler is attached, and
		/// raise_CollectionChanged checks for that.
		/// </summary>
		private NotifyCollectionChangedEventHandler m_CollectionChanged;
		/// <summary>
		/// Connection object that is passed to Module1.hge when the last CollectionChanged handler
		/// goes away, and disposed last in Dispose(bool).
		/// </summary>
		private readonly EventConnection m_CollectionChangedConnection = new EventConnection();
		public object m_syncRoot;
		private readonly NativeUserHandle m_embeddedp = new NativeUserHandle();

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
				// Delegate.Remove returns null once the invocation list is empty, so Module1.hge
				// is called only after the final handler has been removed and only while the
				// connection reports IsSet.
				if (handlers == null && m_CollectionChangedConnection.IsSet())
				{
					Module1.hge(EventConnection.op_MemberSelection(m_CollectionChangedConnection));
				}
			}
		}

		public virtual void raise_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Reading the field into a local first means a handler removed on another thread
			// between the null check and the call cannot make this invoke null.
			NotifyCollectionChangedEventHandler handlers = m_CollectionChanged;
			if (handlers != null)
			{
				handlers(sender, e);
			}
		}

		public virtual bool IsSynchronized
		{
			// Reports false, so callers that share the collection across threads must lock on
			// SyncRoot themselves.
			get { return false; }
		}
		public virtual object SyncRoot
		{
			get
			{
				// Created lazily; CompareExchange keeps the first object made, so concurrent first
				// reads return the same object.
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
		public virtual void CopyTo(IBuddyGroup[] array, int index)
		{
		}

		public virtual IEnumerator GetEnumerator()
		{
			// Both the non-generic and generic enumerators are a BuddyGroupEnumerator over this
			// list created with -1 as the position argument.
			return new BuddyGroupEnumerator(this, -1);
		}
		public virtual IEnumerator<IBuddyGroup> GetEnumeratorGen()
		{
			return new BuddyGroupEnumerator(this, -1);
		}
		IEnumerator<IBuddyGroup> IEnumerable<IBuddyGroup>.GetEnumerator()
		{
			// The explicit interface member routes through GetEnumeratorGen, so a subclass
			// override of GetEnumeratorGen also changes foreach over IEnumerable<IBuddyGroup>.
			return GetEnumeratorGen();
		}

		public virtual void Add(IBuddyGroup value)
		{
		}
		public virtual int Add(object value)
		{
			return -1;
		}
		public virtual bool Contains(IBuddyGroup value)
		{
			return contains(value);
		}
		public virtual bool Contains(object value)
		{
			// The cast throws InvalidCastException for a non-null object that is not an
			// IBuddyGroup, while null passes through to contains unchanged.
			return contains((IBuddyGroup)value);
		}
		public virtual int IndexOf(IBuddyGroup value)
		{
			return findElement(value);
		}
		public virtual int IndexOf(object value)
		{
			// Uses the same cast rule as Contains(object); the index comes from the base class's
			// findElement.
			return findElement((IBuddyGroup)value);
		}
		public virtual void Insert(int index, IBuddyGroup value)
		{
		}
		public virtual void Insert(int index, object value)
		{
		}
		public virtual bool Remove(IBuddyGroup value)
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
			// Reports the list as read-only to IList consumers, although IsFixedSize reports
			// false.
			get { return true; }
		}
		public virtual IBuddyGroup this[int index]
		{
			// Both this indexer and the explicit IList indexer read through getItem, so they
			// return the same element for the same index.
			get { return getItem(index); }
			set { }
		}

		public virtual void RemoveAt(int index)
		{
		}

		public void ClearBuddyGroups()
		{
		}

		protected virtual void Dispose(bool disposing)
		{
			// With disposing false nothing is released here; the embedded NativeUserHandle has its
			// own finalizer for that path.
			if (disposing)
			{
				try
				{
					m_embeddedp.Dispose();
				}
				finally
				{
					// The finally block ensures the event connection is disposed even if disposing
					// the embedded handle throws.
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
		/// Hook called by the base list when its items change; the arguments are forwarded
		/// unchanged with this collection as sender.
		/// </summary>
		internal override void ItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			raise_CollectionChanged(this, e);
		}
		#endregion
	};

	public class BuddyGroupCollection : BuddyGroupCollectionBase
	{	
	};

	/// <summary>
	/// Owns one NativeBuddyGroup pointer. Dispose and the finalizer both reach Release, which
	/// ignores the disposing flag.
	/// </summary>
	internal class NativeBuddyGroupHandle : IDisposable
	{
		private unsafe NativeBuddyGroup* m_pointer;

		private unsafe void Release()
		{
			NativeBuddyGroup* pointer = m_pointer;
			// The pointer is set to null after freeing, so a second Release, for example Dispose
			// followed by the finalizer, finds null and does nothing.
			if (pointer != null)
			{
				Module1.cmu(pointer);
				Module1.delete(pointer);
				m_pointer = null;
			}
		}

		~NativeBuddyGroupHandle()
		{
			// Runs only if Dispose was never called, because Dispose suppresses finalization; the
			// pointer is still released on this path.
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

	public class WeakBuddyGroupCollectionBase : BuddyGroupCollectionBase
	{
		/// <summary>
		/// Extra native handle owned only by the weak variant; it is released after everything the
		/// base class releases.
		/// </summary>
		private readonly NativeBuddyGroupHandle m_embeddedweakp = new NativeBuddyGroupHandle();

		public void ClearWeakRefs()
		{
		}

		protected override void Dispose(bool disposing)
		{
			// When disposing, base disposal runs first and the weak handle is disposed in a
			// finally block, so it is freed even if the base throws; with false, only the base is
			// called.
			if (disposing)
			{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					m_embeddedweakp.Dispose();
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	};

	public class BuddyGroupWeakCollection : WeakBuddyGroupCollectionBase
	{
	};
	
	/// <summary>
	/// Event arguments that capture the provider and user passed to the internal constructor; the
	/// properties return them unchanged.
	/// </summary>
	public class BuddyAddedArgs : EventArgs
	{
		internal BuddyAddedArgs( IBuddyManagement providerIn, IUser userIn)
		{
			m_provider = providerIn;
			m_user = userIn;
		}
		internal IBuddyManagement m_provider;
		internal IUser m_user;
		
		public IBuddyManagement provider
		{
			get { return m_provider; }
		}
		public IUser user
		{
			get { return m_user; }
		}
	};
	
	public class BuddyAddErrorArgs : EventArgs
	{
		/// <summary>
		/// Carries the raw integer error code exactly as received, together with the provider, user
		/// and group.
		/// </summary>
		internal BuddyAddErrorArgs( IBuddyManagement providerIn, IUser userIn, IBuddyGroup groupIn, int errorCodeIn)
		{
			m_provider = providerIn;
			m_user = userIn;
			m_group = groupIn;
			m_errorCode = errorCodeIn;
		}
		internal IBuddyManagement m_provider;
		internal IUser m_user;
		internal IBuddyGroup m_group;
		internal int m_errorCode;
		
		public IBuddyManagement provider
		{
			get { return m_provider; }
		}
		public IUser user
		{
			get { return m_user; }
		}
		public IBuddyGroup group
		{
			get { return m_group; }
		}
		public int errorCode
		{
			get { return m_errorCode; }
		}
	};
	
	public class BuddyRemovedArgs : EventArgs
	{
		internal BuddyRemovedArgs( IBuddyManagement providerIn, IUser userIn)
		{
			m_provider = providerIn;
			m_user = userIn;
		}
		internal IBuddyManagement m_provider;
		internal IUser m_user;
		
		public IBuddyManagement provider
		{
			get { return m_provider; }
		}
		public IUser user
		{
			get { return m_user; }
		}
	};
	
	public class BuddyRemoveErrorArgs : EventArgs
	{
		internal BuddyRemoveErrorArgs( IBuddyManagement providerIn, IUser userIn, IBuddyGroup groupIn, int errorCodeIn)
		{
			m_provider = providerIn;
			m_user = userIn;
			m_group = groupIn;
			m_errorCode = errorCodeIn;
		}
		internal IBuddyManagement m_provider;
		internal IUser m_user;
		internal IBuddyGroup m_group;
		internal int m_errorCode;
		
		public IBuddyManagement provider
		{
			get { return m_provider; }
		}
		public IUser user
		{
			get { return m_user; }
		}
		public IBuddyGroup group
		{
			get { return m_group; }
		}
		public int errorCode
		{
			get { return m_errorCode; }
		}
	};
	
	public class BuddyMovedArgs : EventArgs
	{
		internal BuddyMovedArgs( IBuddyManagement providerIn, IUser userIn, IBuddyGroup groupIn)
		{
			m_provider = providerIn;
			m_user = userIn;
			m_group = groupIn;
		}
		internal IBuddyManagement m_provider;
		internal IUser m_user;
		internal IBuddyGroup m_group;
		
		public IBuddyManagement provider
		{
			get { return m_provider; }
		}
		public IUser user
		{
			get { return m_user; }
		}
		public IBuddyGroup group
		{
			get { return m_group; }
		}
	};
	
	public class AddedToIgnoreListArgs : EventArgs
	{
		/// <summary>
		/// Unlike the buddy argument classes, these fields are private, so code in the same
		/// assembly cannot change them after construction.
		/// </summary>
		internal AddedToIgnoreListArgs(IUser identity, IUser user, int errorCode)
		{
			m_identity = identity;
			m_user = user;
			m_errorCode = errorCode;
		}
		
		private IUser m_identity;
		private IUser m_user;
		private int m_errorCode;
		
		public IUser identity
		{
			get { return m_identity; }
		}
		public IUser user
		{
			get { return m_user; }
		}
		public int error
		{
			get { return m_errorCode; }
		}
	}
	
	public class RemovedFromIgnoreListArgs : EventArgs
	{
		internal RemovedFromIgnoreListArgs(IUser identity, IUser user, int errorCode)
		{
			m_identity = identity;
			m_user = user;
			m_errorCode = errorCode;
		}
		
		private IUser m_identity;
		private IUser m_user;
		private int m_errorCode;
		
		public IUser identity
		{
			get { return m_identity; }
		}
		public IUser user
		{
			get { return m_user; }
		}
		public int error
		{
			get { return m_errorCode; }
		}
	}

	/// <summary>
	/// Follows the same single-release pattern as NativeBuddyGroupHandle, calling Module1.cmm
	/// before delete.
	/// </summary>
	internal class NativeIgnoreEntryHandle : IDisposable
	{
		private unsafe NativeIgnoreEntry* m_pointer;

		private unsafe void Release()
		{
			NativeIgnoreEntry* pointer = m_pointer;
			if (pointer != null)
			{
				Module1.cmm(pointer);
				Module1.delete(pointer);
				m_pointer = null;
			}
		}

		~NativeIgnoreEntryHandle()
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
	}
}
