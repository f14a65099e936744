/*
 * Owns a pointer to an unmanaged NativeImSession and releases it through Module1 when the handle
 * is disposed or finalized. The pointer is nulled afterwards, so repeated calls do nothing.
 */
using System;

namespace BralaNex
{
	#region Unmanaged destructor caller handles

	internal unsafe class NativeIMHandle : System.IDisposable
	{
		~NativeIMHandle() { Dispose(false); }
		public void Dispose() { Dispose(true); System.GC.SuppressFinalize(this); }

		protected virtual void Dispose(bool fDisposing)
		{
			if (fDisposing) deleteNative(); else deleteNative();
		}

		private unsafe NativeImSession* native;

		private unsafe void deleteNative()
		{
			NativeImSession* current;
			if ((current = native) != null)
			{
				NativeImSession* toDelete = current;
				// Module1.coi gets the pointer while the session is still allocated, before
				// Module1.delete is called on it.
				Module1.coi(toDelete);
				Module1.delete(toDelete);
				native = null;
			}
		}
	}

	#endregion

}
