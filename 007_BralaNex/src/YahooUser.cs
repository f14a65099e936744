using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace BralaNex
{
public class YahooUser : IUser, IDisposable
{
    private PropertyChangedEventHandler _PropertyChanged;
    private readonly EventConnection m_PropertyChangedConnection;
    internal readonly NativeIgnoreEntryHandle m_embeddedp;
    public virtual event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            _PropertyChanged += value;
        }
        remove
        {
            _PropertyChanged -= value;
            // The native event link is dropped only after the last subscriber leaves, and only if
            // it is set.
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
        // A local copy keeps a concurrent remove from nulling the delegate between the check and
        // the call.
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
            // The finally still releases the event connection if disposing the native handle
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
