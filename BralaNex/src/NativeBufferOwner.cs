/*
 * Owns one heap CountedSlotYf pointer; Destroy and both Dispose overloads all route into
 * ReleaseNative, so there is a single release path.
 */
using System;
using System.Runtime.InteropServices;

namespace BralaNex {
  internal class NativeBufferOwner : IDisposable {
    private unsafe CountedSlotYf* native;

    private unsafe void ReleaseNative() {
      CountedSlotYf* toDelete;
      CountedSlotYf* current;
      // Order matters: Module1.ffb runs on the slot first, then Module1.delete frees the memory.
      current = native;
      if (current != null) {
        toDelete = current;
        Module1.ffb(toDelete);
        Module1.delete(toDelete);
        // Clearing the field makes any later call skip the block, so a second Dispose frees
        // nothing twice.
        native = null;
      }

    }

    private void Destroy() {
      ReleaseNative();
    }

    /// <summary>
    /// Both branches release identically, so the disposing flag has no effect on the outcome.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      if (disposing) {
        ReleaseNative();
      }
      else {
        ReleaseNative();
      }
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

  }
}
