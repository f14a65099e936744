using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace BralaNex
{
public class YahooMyself : IMyself, IDisposable
{
    private PropertyChangedEventHandler _PropertyChanged;
    private readonly EventConnection m_PropertyChangedConnection;
    internal readonly NativeMessageHandle m_embeddedp;
    public virtual event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            _PropertyChanged += value;
        }
        remove
        {
            _PropertyChanged -= value;
            // The native link is disconnected only when the last handler has been removed and the
            // connection is set.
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
        // The delegate is snapshotted so a concurrent unsubscribe cannot leave a null between test
        // and invoke.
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
            // The connection is released in the finally, so a throwing handle Dispose does not
            // skip it.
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
