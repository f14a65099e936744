/*
 * Owns one heap HandleTy pointer, released through a single ReleaseNative path shared by Destroy
 * and both Dispose overloads, and defines an EventArgs type carrying a session, a photo and a
 * success flag.
 */
using System;
using System.Runtime.InteropServices;

namespace BralaNex {
  internal class NativeTreeOwner : IDisposable {
    private unsafe HandleTy* native;

    private unsafe void ReleaseNative() {
      HandleTy* toDelete;
      HandleTy* current;
      // Module1.emm runs on the handle before Module1.delete frees it; only a non-null pointer is
      // touched.
      current = native;
      if (current != null) {
        toDelete = current;
        Module1.emm(toDelete);
        Module1.delete(toDelete);
        // Nulling the field turns any repeated Dispose or Destroy call into a no-op.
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
  /// <summary>
  /// Read-only event data: values are fixed at construction and exposed only through getters.
  /// </summary>
  public class ReportPhotoAbuseEventArgs : EventArgs {
    internal IPhotoSharingSession m_session;
    internal IPhotoSharingPhoto m_photo;
    internal bool m_succeeded;

    /// <summary>
    /// The constructor is internal, so only code in this assembly can raise these arguments; the
    /// references are stored as given, with no null check.
    /// </summary>
    internal ReportPhotoAbuseEventArgs(IPhotoSharingSession sessionIn, IPhotoSharingPhoto photoIn, [MarshalAs(UnmanagedType.U1)] bool succeeded) {
      m_session = sessionIn;
      m_photo = photoIn;
      m_succeeded = succeeded;
    }

    public IPhotoSharingSession session {
      get {
        return m_session;
      }
    }

    public IPhotoSharingPhoto photo {
      get {
        return m_photo;
      }
    }

    public bool succeeded {
      // The bool is marshaled as a one-byte value, matching the constructor's U1 parameter.
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return m_succeeded;
      }
    }
  }
}
