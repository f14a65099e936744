/*
 * Owns a pointer to an unmanaged NativeBuddyList and passes it to Module1.com and then
 * Module1.delete when the handle is disposed or finalized.
 */
using System;

namespace BralaNex
{
	#region Unmanaged destructor caller handles

	internal unsafe class NativeBuddyHandle : System.IDisposable
	{
		~NativeBuddyHandle() { Dispose(false); }
		public void Dispose() { Dispose(true); System.GC.SuppressFinalize(this); }

		protected virtual void Dispose(bool fDisposing)
		{
			// Both branches release the list, so cleanup is the same whether it is reached from
			// Dispose or from the finalizer.
			if (fDisposing) deleteNative(); else deleteNative();
		}

		private unsafe NativeBuddyList* native;

		private unsafe void deleteNative()
		{
			NativeBuddyList* current;
			if ((current = native) != null)
			{
				NativeBuddyList* toDelete = current;
				Module1.com(toDelete);
				Module1.delete(toDelete);
				native = null;
			}
		}
	}

	#endregion
}
