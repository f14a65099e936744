/*
 * Holds a native handle that Dispose(true) releases; GC.SuppressFinalize then keeps any finalizer
 * from running afterwards.
 */
using System;
namespace BralaNex
{
public class YahooConfig : IYahooConfig, IDisposable
{
    internal readonly NativeNewChannelHandle m_embeddedp;
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            m_embeddedp.Dispose();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
}
