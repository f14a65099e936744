using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace BralaNex
{
public class YahooStatus : IStatus, IDisposable
{
    private PropertyChangedEventHandler _PropertyChanged;
    private readonly EventConnection m_PropertyChangedConnection;
    internal readonly NativeChannelHandle m_embeddedp;
    public virtual event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            _PropertyChanged += value;
        }
        remove
        {
            _PropertyChanged -= value;
            // Once no subscribers remain, the native event link is cut, but only if it is
            // currently set.
            if (_PropertyChanged == null)
            {
                EventConnection connection = m_PropertyChangedConnection;
                if (connection.IsSet())
                {
                    connection.Disconnect();
                }
            }
        }
    }
    [SpecialName]
    public virtual void raise_PropertyChanged(object o, PropertyChangedEventArgs h)
    {
        // Read once into a local so another thread's remove cannot null the delegate after the
        // check.
        PropertyChangedEventHandler handler = _PropertyChanged;
        if (handler != null)
        {
            handler(o, h);
        }
    }
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The try/finally ensures the connection is disposed even when the handle's Dispose
            // throws.
            try
            {
                m_embeddedp.Dispose();
            }
            finally
            {
                m_PropertyChangedConnection.Dispose();
            }
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
}
