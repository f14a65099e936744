/*
 * Holds one named group of users and lets listeners follow changes to it through PropertyChanged.
 * Handlers are kept in a private delegate. When the last one is removed, the event connection is
 * disconnected if it reports being set. Notifications can be switched off for each object:
 * NotifyPropertyChanged checks that flag before raising the event. Dispose releases the native
 * handle first and then the event connection.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace BralaNex
{
public class YahooBuddyGroup : IBuddyGroup, IDisposable
{
    /// <summary>
    /// Backing delegate for PropertyChanged; it is null whenever no handler is attached.
    /// </summary>
    private PropertyChangedEventHandler _PropertyChanged;
    private readonly EventConnection m_PropertyChangedConnection;
    internal readonly NativeParticipantHandle m_embeddedp;
    public virtual event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            _PropertyChanged += value;
        }
        remove
        {
            _PropertyChanged -= value;
            // The connection is disconnected only once the last handler has gone; removing one of
            // several handlers leaves it connected.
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
        // Copying to a local first means the null test and the call use the same delegate, even if
        // a handler is removed in between.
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
            // The finally makes sure the event connection is disposed even when disposing the
            // native handle throws.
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
    internal string m_name;
    /// <summary>
    /// Created once; getBuddiesInGroup hands out this same instance, so every caller works on the
    /// one collection the group holds.
    /// </summary>
    internal readonly UserCollection m_buddies = new UserCollection();

    internal YahooBuddyGroup(YahooBuddyNetwork network, string name)
    {
        m_embeddedp = new NativeParticipantHandle();
        m_name = name;
    }

    public virtual string GroupName { get { return m_name; } }
    public virtual UserCollection getBuddiesInGroup() { return m_buddies; }
    /// <summary>
    /// Defaults to false, so notifications start switched on.
    /// </summary>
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
        if (!m_notificationsOff)
        {
            raise_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
    #endregion
}
}
