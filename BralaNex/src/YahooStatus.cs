/*
 * Holds the away status and status text of one user; it starts as Offline with empty text. Set
 * updates each field on its own, raising one PropertyChanged for each field that changed, and
 * reports whether anything changed. YahooMyself and YahooUser use that result to decide whether to
 * raise "status" on themselves. Notifications can be switched off for each object. Dispose
 * releases the native handle and then the event connection, which goes even if the first step
 * throws.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace BralaNex
{
public class YahooStatus : IStatus, IDisposable
{
    private PropertyChangedEventHandler _PropertyChanged;
    /// <summary>
    /// Disconnected once the last PropertyChanged handler is removed, and disposed in
    /// Dispose(true).
    /// </summary>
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
    public virtual void raise_PropertyChanged(object o, PropertyChangedEventArgs e)
    {
        PropertyChangedEventHandler handler = _PropertyChanged;
        if (handler != null)
        {
            handler(o, e);
        }
    }
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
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

    #region engine
    private readonly IUser m_user;
    /// <summary>
    /// Starts as Offline, so the first Set with any other status counts as a change.
    /// </summary>
    private UserAwayStatus m_status = UserAwayStatus.Offline;
    /// <summary>
    /// Never null: it starts empty, and Set stores null as empty.
    /// </summary>
    private string m_statusText = string.Empty;

    internal YahooStatus(IUser user)
    {
        m_embeddedp = new NativeChannelHandle();
        m_user = user;
    }

    public virtual UserAwayStatus status { get { return m_status; } }
    public virtual string statusText { get { return m_statusText; } }
    public virtual IUser user { get { return m_user; } }

    /// <summary>
    /// True when anything changed.
    /// </summary>
    internal bool Set(UserAwayStatus awayStatus, string text)
    {
        bool changed = false;
        // The status is updated and announced before the text is compared. A handler for "status"
        // therefore still reads the old statusText when both fields change together.
        if (m_status != awayStatus)
        {
            m_status = awayStatus;
            NotifyPropertyChanged("status");
            changed = true;
        }
        // Null and empty compare as equal. With text already "", Set(s, null) compares "" with "",
        // so it neither changes the text nor raises "statusText".
        if (m_statusText != (text ?? string.Empty))
        {
            m_statusText = text ?? string.Empty;
            NotifyPropertyChanged("statusText");
            changed = true;
        }
        // True if either field changed; for example, text alone changing from "" to "away" still
        // returns true.
        return changed;
    }

    /// <summary>
    /// Both native-pointer getters return null, whatever the argument.
    /// </summary>
    public virtual unsafe NativeObject* getNativePtr(NativeObject* p0) { return null; }
    public virtual unsafe NativeStatus* getNativeIStatusPtr(NativeStatus* p0) { return null; }

    private bool m_notificationsOff;

    public virtual string getStringProperty(string propertyName) { return PropertyContainer.GetStringProperty(this, propertyName); }
    public virtual string toXML() { return PropertyContainer.ToXml(this); }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool getPropertyNotificationsOn() { return !m_notificationsOff; }
    public virtual void disablePropertyNotifications() { m_notificationsOff = true; }
    public virtual void enablePropertyNotifications() { m_notificationsOff = false; }

    /// <summary>
    /// Raises PropertyChanged unless notifications are disabled.
    /// </summary>
    internal void NotifyPropertyChanged(string name)
    {
        // When notifications are off, fields still change but no event is raised.
        if (!m_notificationsOff)
        {
            raise_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
    #endregion
}
}
