using System;


namespace BralaNex {
      /// <summary>
      /// Owns one native ep object and frees it at most once, through Release.
      /// </summary>
      internal class NativeBuffer:  IDisposable
  {
    unsafe private ep* m_native;
    unsafe private void Release()
    {
      unsafe
      {
        unsafe
        {
          ep* a, c;
          // Clearing m_native after the delete makes a second Release or Dispose a no-op instead
          // of a double delete.
          if ((c = m_native) != null)
          {
            a = c;
            // cpi runs on the object before its memory is deleted.
            Module1.cpi(a);
            Module1.delete(a);
            m_native = null;
          }
        }
      }
    }
    protected virtual void Dispose(bool disposing)
    {
      if ( disposing == true )
      {
        Release();
      }
      else
      {
        Release();
      }
    }
    public void Dispose()
    {
      Dispose(true);

      // Suppressing finalization after an explicit Dispose avoids a redundant Release from the
      // finalizer queue.
      GC.SuppressFinalize(this);
    }
  }
}
