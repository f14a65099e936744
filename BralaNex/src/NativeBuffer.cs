/*
 * Holds one native ep pointer and frees it through Module1.cpi, then Module1.delete, and clears
 * the field so a later Release or Dispose does nothing.
 */
using System;


namespace BralaNex {
      internal class NativeBuffer:  IDisposable
  {
    unsafe private ep* m_native;
    unsafe private void Release()
    {
      unsafe
      {
        unsafe
        {
          ep* toDelete, current;
          if ((current = m_native) != null)
          {
            toDelete = current;
            Module1.cpi(toDelete);
            Module1.delete(toDelete);
            m_native = null;
          }
        }
      }
    }
    /// <summary>
    /// Both values of disposing lead to Release, so the flag does not change the outcome.
    /// </summary>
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

      GC.SuppressFinalize(this);
    }
  }
}
