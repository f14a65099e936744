/*
 * Presents a photo sequence held by PhotoSequenceBase as a read-only IList and a generic
 * enumerable, and wraps native records in disposable handle classes and four-byte handle structs.
 * Count, Contains, IndexOf and the indexers hand off to the inherited count, contains, findElement
 * and getItem methods. Enumeration goes through PhotoEnumerator, which asks the sequence for its
 * count on every step. Each native wrapper class holds one pointer, runs a Module1 teardown
 * routine on it, deletes it and clears the field. Where a handle struct matches a wrapper, its
 * MarshalDestroy calls that same routine, and FileTransferEnumerator walks a
 * FileTransferCollection by the same index rules as PhotoEnumerator.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BralaNex
{
   /// <summary>
   /// Implements both IList and IEnumerable&lt;IPhotoSharingPhoto&gt;, so it needs two
   /// GetEnumerator members: the public one returns the non-generic interface, and the generic one
   /// is reached by explicit implementation.
   /// </summary>
   public class PhotoCollectionBase : PhotoSequenceBase, System.Collections.IList, System.Collections.Generic.IEnumerable<IPhotoSharingPhoto>, System.IDisposable
   {
      /// <summary>
      /// Backing delegate for CollectionChanged; it is null whenever no handler is attached, which
      /// is what raise_CollectionChanged and the remove accessor test for.
      /// </summary>
      private System.Collections.Specialized.NotifyCollectionChangedEventHandler _CollectionChanged;
      /// <summary>
      /// Readonly connection that the remove accessor passes to Module1.hge once the handler list
      /// is empty, and that Dispose(true) disposes after m_embeddedp.
      /// </summary>
      private readonly EventConnection m_CollectionChangedConnection;
      /// <summary>
      /// Starts null; SyncRoot fills it once and returns that same object on every later read.
      /// </summary>
      public System.Object m_syncRoot;
      /// <summary>
      /// Native wrapper owned by this collection; Dispose(true) disposes it before the event
      /// connection.
      /// </summary>
      private readonly TzNativeHandle m_embeddedp;

      public unsafe virtual event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged
      {
         add
         {
            // Delegate.Combine appends to the invocation list, so a handler added twice is also
            // called twice.
            _CollectionChanged = ((System.Collections.Specialized.NotifyCollectionChangedEventHandler)(System.Delegate.Combine(_CollectionChanged, value)));
         }
         remove
         {
            EventConnection connection;
            // Delegate.Remove drops the last matching occurrence and returns null once the list is
            // empty; removing a handler that was never added leaves the list unchanged.
            System.Collections.Specialized.NotifyCollectionChangedEventHandler handler = ((System.Collections.Specialized.NotifyCollectionChangedEventHandler)(System.Delegate.Remove(_CollectionChanged, value)));
            _CollectionChanged = handler;
            // This branch runs whenever the list ends up empty, including a remove on an event
            // that had no handlers, so the connection check can run more than once.
            if (handler == null)
            {
               connection = m_CollectionChangedConnection;
               // Only a set connection is handed to Module1.hge; an unset one is left alone.
               if (connection.IsSet())
               {
                  Module1.hge(EventConnection.op_MemberSelection(connection));
               }
            }
         }
      }

      [System.Runtime.CompilerServices.SpecialName]
      public virtual void raise_CollectionChanged(System.Object o, System.Collections.Specialized.NotifyCollectionChangedEventArgs h)
      {
         // Copying the field first means a handler removed on another thread between the null test
         // and the call cannot leave a null delegate to invoke.
         System.Collections.Specialized.NotifyCollectionChangedEventHandler handler = _CollectionChanged;
         if (handler != null)
         {
            handler(o, h);
         }
      }


      unsafe public virtual int Count
      {
         get
         {
            // Asks the inherited sequence on every read instead of caching a number, so the value
            // follows the sequence's current size.
            return count();
         }
      }

      
      unsafe public virtual bool IsSynchronized
      {
         [return: MarshalAs(UnmanagedType.U1)]
         get
         {
            // Reporting false tells ICollection callers to lock SyncRoot themselves around
            // multi-step access.
            return false;
         }
      }

      unsafe public virtual System.Object SyncRoot
      {
         
         get
         {
            // Lazily created; CompareExchange keeps the first object made, so two threads racing
            // here see the same lock object.
            if (m_syncRoot == null)
            {
               System.Threading.Interlocked.CompareExchange(ref m_syncRoot, new System.Object(), null);
            }
            return m_syncRoot;
         }
      }

      unsafe public virtual void CopyTo(System.Array array, System.Int32 index)
      {
      }
      

      unsafe public virtual void CopyTo(BralaNex.IPhotoSharingPhoto[] array, System.Int32 index)
      {
      }      

      
      unsafe public virtual System.Collections.IEnumerator GetEnumerator()
      {
         // Starting at -1 puts the enumerator before the first element, so the first MoveNext
         // lands on index 0.
         return new BralaNex.PhotoEnumerator(this, -1);
      }

      
      unsafe public virtual System.Collections.Generic.IEnumerator<IPhotoSharingPhoto> GetEnumeratorGen()
      {
         // Starts at the same position as GetEnumerator, and each call returns a new, independent
         // enumerator.
         return new BralaNex.PhotoEnumerator(this, -1);
      }
      /// <summary>
      /// The explicit implementation lets the generic interface coexist with the public non-generic
      /// GetEnumerator, which has the same name and parameters.
      /// </summary>
      System.Collections.Generic.IEnumerator<IPhotoSharingPhoto> System.Collections.Generic.IEnumerable<IPhotoSharingPhoto>.GetEnumerator()
      {
         return GetEnumeratorGen();
      }

      unsafe public virtual void Add(IPhotoSharingPhoto value)
      {
      }
      
      unsafe public virtual int Add(System.Object value)
      {
         return -1;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      
      unsafe public virtual bool Contains(IPhotoSharingPhoto value)
      {
         // Delegates to the inherited contains; the U1 attribute only governs how the bool is
         // marshalled in interop calls.
         return contains(value);
      }

      [return: MarshalAs(UnmanagedType.U1)]
      
      unsafe public virtual bool Contains(System.Object value)
      {
         // A null argument passes the interface cast as null, while an object that is not an
         // IPhotoSharingPhoto throws InvalidCastException before contains runs.
         return contains((IPhotoSharingPhoto)value);
      }

      
      unsafe public virtual int IndexOf(IPhotoSharingPhoto value)
      {
         // Returns exactly what findElement reports, including its result for a photo that is not
         // present.
         return findElement(value);
      }
      
      unsafe public virtual int IndexOf(System.Object value)
      {
         // Same cast rule as Contains(object): non-photo objects throw InvalidCastException and
         // null is forwarded.
         return findElement((IPhotoSharingPhoto)value);
      }

      
      unsafe public virtual void Insert(System.Int32 index, IPhotoSharingPhoto value)
      {
      }
      
      unsafe public virtual void Insert(System.Int32 index, System.Object value)
      {
      }

      [return: MarshalAs(UnmanagedType.U1)]
      
      unsafe public virtual bool Remove(IPhotoSharingPhoto value)
      {
         return false;
      }

      
      unsafe public virtual void Remove(System.Object value)
      {
      }

      /// <summary>
      /// Non-generic indexer, reachable only through an IList reference; reads go to getItem, just
      /// as the typed indexer does.
      /// </summary>
      System.Object System.Collections.IList.this[System.Int32 index]
      {
         
         get
         {
            return getItem(index);
         }
         set
         {
         }
      }

      
      unsafe public virtual bool IsFixedSize
      {
         [return: MarshalAs(UnmanagedType.U1)]
         get
         {
            return false;
         }
      }

      
      unsafe public virtual bool IsReadOnly
      {
         [return: MarshalAs(UnmanagedType.U1)]
         get
         {
            // Returns true whatever the contents are, so IList callers that check this treat the
            // list as not writable.
            return true;
         }
      }

      /// <summary>
      /// No bounds test is made here; an index outside the sequence goes straight to getItem.
      /// </summary>
      unsafe public virtual IPhotoSharingPhoto this[System.Int32 index]
      {
         
         get
         {
            return getItem(index);
         }
         set
         {
         }
      }

      
      unsafe public virtual void RemoveAt(System.Int32 index)
      {
      }
      
      public void ResetState()
      {
      }

      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]System.Boolean disposing)
      {
         // Only the disposing path releases anything; called with false, it leaves both owned
         // objects untouched.
         if (disposing)
         {
            // The finally block disposes the event connection even if disposing m_embeddedp
            // throws, so one failure does not stop the other release.
            try
            {
               ((System.IDisposable)(m_embeddedp)).Dispose();
            }
            finally
            {
               ((System.IDisposable)(m_CollectionChangedConnection)).Dispose();
            }
         }
      }

      public void Dispose()
      {
         Dispose(true);
         // Dispose(true) has already released both owned objects, so the runtime is told not to
         // finalize this instance.
         GC.SuppressFinalize(this);
      }
   }
}

namespace BralaNex
{
   /// <summary>
   /// Owns one native record and releases it at most once, whether the release comes from Dispose
   /// or from OnFinalize.
   /// </summary>
   internal class TzNativeHandle : System.IDisposable
   {
      
      /// <summary>
      /// Non-null only while a record is owned; ReleaseNative resets it to null.
      /// </summary>
      private unsafe BralaNex.NativeRecordF* m_native;
      private unsafe void ReleaseNative()
      {
         NativeRecordF* pointer;
         NativeRecordF* current = m_native;
         if (current != null)
         {
            pointer = current;
            // Module1.emr runs first and Module1.delete then frees the record;
            // HandleTz.MarshalDestroy calls the same emr routine.
            Module1.emr(pointer);
            Module1.delete(pointer);
            // Clearing the field makes a second Dispose or a later OnFinalize find null and skip
            // both calls, so the record is never freed twice.
            m_native = null;
         }
      }

      private void OnFinalize()
      {
         // Runs the same release as Dispose; because the pointer is cleared, calling both still
         // releases the record only once.
         ReleaseNative();
      }

      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]System.Boolean disposing)
      {
         // Both branches call ReleaseNative, so the record is released whether disposing is true
         // or false; the class holds no managed object that would need the distinction.
         if (disposing)
         {
            ReleaseNative();
         }
         else
         {
            ReleaseNative();
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }
}

/// <summary>
/// Four-byte handle layout; MarshalCopy assigns destination from source through
/// Module1.AssignTuHandle, and MarshalDestroy runs Module1.emd, the routine TuNativeHandle calls
/// before deleting its record.
/// </summary>
[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct HandleTu
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleTu* destination, HandleTu* source)
   {
      Module1.AssignTuHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleTu* target)
   {
      Module1.emd(target);
   }
}

/// <summary>
/// Same four-byte pattern: copying goes through AssignTvHandle and teardown through Module1.emi.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct HandleTv
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleTv* destination, HandleTv* source)
   {
      Module1.AssignTvHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleTv* target)
   {
      Module1.emi(target);
   }
}

/// <summary>
/// Same pattern: copying goes through AssignTwHandle and teardown through Module1.elg.
/// </summary>
[MiscellaneousBits(64)]
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct HandleTw
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleTw* destination, HandleTw* source)
   {
      Module1.AssignTwHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleTw* target)
   {
      Module1.elg(target);
   }
}

/// <summary>
/// Same pattern: copying goes through AssignTxHandle and teardown through Module1.elw.
/// </summary>
[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct HandleTx
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleTx* destination, HandleTx* source)
   {
      Module1.AssignTxHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleTx* target)
   {
      Module1.elw(target);
   }
}

/// <summary>
/// Same pattern: copying goes through AssignTyHandle and teardown through Module1.emm.
/// </summary>
[NativeCppClass]
[DebugInfoInPDB]
[StructLayout(LayoutKind.Sequential, Size = 4)]
[MiscellaneousBits(64)]
public struct HandleTy
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleTy* destination, HandleTy* source)
   {
      Module1.AssignTyHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleTy* target)
   {
      Module1.emm(target);
   }
}

/// <summary>
/// Same pattern with AssignTzHandle; teardown uses Module1.emr, the routine
/// TzNativeHandle.ReleaseNative calls.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct HandleTz
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleTz* destination, HandleTz* source)
   {
      Module1.AssignTzHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleTz* target)
   {
      Module1.emr(target);
   }
}

/// <summary>
/// Same pattern: copying goes through AssignUaHandle and teardown through Module1.eli.
/// </summary>
[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HandleUa
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleUa* destination, HandleUa* source)
   {
      Module1.AssignUaHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleUa* target)
   {
      Module1.eli(target);
   }
}

/// <summary>
/// Same pattern: copying goes through AssignUbHandle and teardown through Module1.elz.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(64)]
public struct HandleUb
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleUb* destination, HandleUb* source)
   {
      Module1.AssignUbHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleUb* target)
   {
      Module1.elz(target);
   }
}

/// <summary>
/// Same pattern with AssignUcHandle; teardown uses Module1.elk, which UcNativeHandle also calls.
/// </summary>
[MiscellaneousBits(64)]
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
[DebugInfoInPDB]
public struct HandleUc
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleUc* destination, HandleUc* source)
   {
      Module1.AssignUcHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleUc* target)
   {
      Module1.elk(target);
   }
}

/// <summary>
/// Same pattern with AssignUdHandle; teardown uses Module1.elr, which UdNativeHandle also calls.
/// </summary>
[DebugInfoInPDB]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4)]
[MiscellaneousBits(64)]
public struct HandleUd
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleUd* destination, HandleUd* source)
   {
      Module1.AssignUdHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleUd* target)
   {
      Module1.elr(target);
   }
}

namespace BralaNex
{
   /// <summary>
   /// Same single-release scheme as TzNativeHandle, applied to a NativeRecordA that is torn down
   /// with Module1.emd before delete.
   /// </summary>
   internal class TuNativeHandle : System.IDisposable
   {
      
      private unsafe BralaNex.NativeRecordA* m_native;
      private unsafe void ReleaseNative()
      {
         NativeRecordA* pointer;
         NativeRecordA* current = m_native;
         if (current != null)
         {
            pointer = current;
            Module1.emd(pointer);
            Module1.delete(pointer);
            m_native = null;
         }
      }

      private void OnFinalize()
      {
         ReleaseNative();
      }

      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]System.Boolean disposing)
      {
         if (disposing)
         {
            ReleaseNative();
         }
         else
         {
            ReleaseNative();
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }
}

namespace BralaNex
{
   /// <summary>
   /// Same single-release scheme for a NativeRecordM, torn down with Module1.ete before delete and
   /// then cleared so later calls do nothing.
   /// </summary>
   internal class VvNativeHandle : System.IDisposable
   {
      
      private unsafe BralaNex.NativeRecordM* m_native;
      private unsafe void ReleaseNative()
      {
         NativeRecordM* pointer;
         NativeRecordM* current = m_native;
         if (current != null)
         {
            pointer = current;
            Module1.ete(pointer);
            Module1.delete(pointer);
            m_native = null;
         }
      }

      private void OnFinalize()
      {
         ReleaseNative();
      }

      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]System.Boolean disposing)
      {
         if (disposing)
         {
            ReleaseNative();
         }
         else
         {
            ReleaseNative();
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }
}

namespace BralaNex
{
   /// <summary>
   /// Same single-release scheme for a NativeRecordI, torn down with Module1.elk, the routine
   /// HandleUc.MarshalDestroy also uses.
   /// </summary>
   internal class UcNativeHandle : System.IDisposable
   {
      
      private unsafe BralaNex.NativeRecordI* m_native;
      private unsafe void ReleaseNative()
      {
         NativeRecordI* pointer;
         NativeRecordI* current = m_native;
         if (current != null)
         {
            pointer = current;
            Module1.elk(pointer);
            Module1.delete(pointer);
            m_native = null;
         }
      }

      private void OnFinalize()
      {
         ReleaseNative();
      }

      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]System.Boolean disposing)
      {
         if (disposing)
         {
            ReleaseNative();
         }
         else
         {
            ReleaseNative();
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }
}

namespace BralaNex
{
   /// <summary>
   /// Same single-release scheme for a NativeRecordJ, torn down with Module1.elr, the routine
   /// HandleUd.MarshalDestroy also uses.
   /// </summary>
   internal class UdNativeHandle : System.IDisposable
   {
      
      private unsafe BralaNex.NativeRecordJ* m_native;
      private unsafe void ReleaseNative()
      {
         NativeRecordJ* pointer;
         NativeRecordJ* current = m_native;
         if (current != null)
         {
            pointer = current;
            Module1.elr(pointer);
            Module1.delete(pointer);
            m_native = null;
         }
      }

      private void OnFinalize()
      {
         ReleaseNative();
      }

      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]System.Boolean disposing)
      {
         if (disposing)
         {
            ReleaseNative();
         }
         else
         {
            ReleaseNative();
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }
}

namespace BralaNex
{
   /// <summary>
   /// Walks any PhotoSequenceBase by index, calling count() on every MoveNext and getItem on every
   /// Current read; it keeps no copy of the items, so it sees size changes made during iteration.
   /// </summary>
   public class PhotoEnumerator : System.Collections.Generic.IEnumerator<IPhotoSharingPhoto>
   {
      /// <summary>
      /// A value of -1 means before the first element; otherwise it holds the position last reached
      /// by MoveNext or forced to 0 by Current.
      /// </summary>
      private System.Int32 m_index;
      private BralaNex.PhotoSequenceBase m_collection;
      
      /// <summary>
      /// Internal, so only this assembly creates enumerators; the collection's GetEnumerator
      /// methods pass -1.
      /// </summary>
      internal PhotoEnumerator(BralaNex.PhotoSequenceBase collection, System.Int32 index)
      {
         m_index = index;
         m_collection = collection;
      }
      
      private void Release()
      {
      }

      unsafe IPhotoSharingPhoto System.Collections.Generic.IEnumerator<IPhotoSharingPhoto>.Current
      {
         
         get
         {
            // Reading Current before MoveNext clamps the index to 0 and stores it, so a fresh
            // enumerator returns item 0 and the next MoveNext moves to index 1, not 0.
            if (m_index < 0)
            {
              m_index = 0;
            }
            return m_collection.getItem(m_index);
         }
      }

      unsafe public virtual System.Object Current
      {
         
         get
         {
            // The non-generic Current follows the same clamp rule and returns the same element.
            if (m_index < 0)
            {
              m_index = 0;
            }
            return m_collection.getItem(m_index);
         }
      }

      [return: MarshalAs(UnmanagedType.U1)]
      unsafe public virtual System.Boolean MoveNext()
      {
        // Example with count 3: starting from -1, calls reach 0, 1 and 2 and return true; the
        // fourth call computes 3, fails 3 < 3 and returns false.
        System.Int32 cnt = m_index + 1;
        if(cnt < m_collection.count())
        {
          m_index = cnt;
          return true;
        }
        // A failed step leaves m_index unchanged, so Current after the end still returns the last
        // element and further calls keep returning false.
        return false;
      }

      unsafe public virtual void Reset()
      {
        // Returns to the before-first position the constructor sets.
        m_index = -1;
      }
      
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]System.Boolean disposing)
      {
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }
}

namespace BralaNex
{
   /// <summary>
   /// Same index rules as PhotoEnumerator over a FileTransferCollection: count() is checked on each
   /// MoveNext and getItem is called on each Current read.
   /// </summary>
   public class FileTransferEnumerator : System.Collections.Generic.IEnumerator<BralaNex.IFileTransferFile>
   {
      private System.Int32 m_index;
      private BralaNex.FileTransferCollection m_collection;
      
      internal FileTransferEnumerator(BralaNex.FileTransferCollection collection, System.Int32 index)
      {
         m_index = index;
         m_collection = collection;
      }
      private void Release()
      {
      }

      unsafe IFileTransferFile System.Collections.Generic.IEnumerator<IFileTransferFile>.Current
      {
         
         get
         {
            // A negative index is clamped to 0 and stored, exactly as in PhotoEnumerator.Current.
            if (m_index < 0)
            {
              m_index = 0;
            }
            return m_collection.getItem(m_index);
         }
      }

      unsafe public virtual System.Object Current
      {
         
         get
         {
            if (m_index < 0)
            {
              m_index = 0;
            }
            return m_collection.getItem(m_index);
         }
      }

      [return: MarshalAs(UnmanagedType.U1)]
      unsafe public virtual System.Boolean MoveNext()
      {
        System.Int32 cnt = m_index + 1;
        // Advances only while the next index is below count(); otherwise the position stays put
        // and false is returned.
        if(cnt < m_collection.count())
        {
          m_index = cnt;
          return true;
        }
        return false;
      }

      unsafe public virtual void Reset()
      {
        m_index = -1;
      }
      
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]System.Boolean disposing)
      {
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }
}

/// <summary>
/// Same four-byte pattern: copying goes through AssignVpHandle and teardown through Module1.etj.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4)]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
public struct HandleVp
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleVp* destination, HandleVp* source)
   {
      Module1.AssignVpHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleVp* target)
   {
      Module1.etj(target);
   }
}

/// <summary>
/// Same four-byte pattern: copying goes through AssignVqHandle and teardown through Module1.fau.
/// </summary>
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct HandleVq
{
   
   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalCopy(HandleVq* destination, HandleVq* source)
   {
      Module1.AssignVqHandle(destination, source);
   }

   [System.Runtime.CompilerServices.SpecialName]
   public static unsafe void MarshalDestroy(HandleVq* target)
   {
      Module1.fau(target);
   }
}
