/*
 * Owns a pointer to an unmanaged NativeAlertList and releases it through Module1 when the handle
 * is disposed or finalized. Dispose also calls SuppressFinalize, so the finalizer does not run
 * afterwards.
 */
using System;

namespace BralaNex
{
	#region Unmanaged destructor caller handles

	internal unsafe class NativeAlertHandle : System.IDisposable
	{
		~NativeAlertHandle() { Dispose(false); }
		public void Dispose() { Dispose(true); System.GC.SuppressFinalize(this); }

		protected virtual void Dispose(bool fDisposing)
		{
			if (fDisposing) deleteNative(); else deleteNative();
		}

		private unsafe NativeAlertList* native;

		private unsafe void deleteNative()
		{
			NativeAlertList* current;
			if ((current = native) != null)
			{
				NativeAlertList* toDelete = current;
				Module1.cou(toDelete);
				Module1.delete(toDelete);
				// Clearing the pointer makes any later Dispose call skip the release.
				native = null;
			}
		}
	}
	#endregion
}
