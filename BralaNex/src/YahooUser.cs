/*
 * Represents another user on the network: an id, an online flag, a YahooStatus, the groups the
 * user belongs to and a stealth setting. The network side calls SetPresence, which updates the
 * online flag and the status together and then announces what changed. NotifyPropertyChanged
 * raises the user's own PropertyChanged only while notifications are on. It always raises
 * UserPropertyChanged on the owning network. isCapableOf depends only on the online flag.
 */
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
    internal readonly YahooBuddyNetwork m_network;
    private readonly string m_id;
    private readonly YahooStatus m_status;
    /// <summary>
    /// Created once and handed out by groups, so every caller works on this same instance.
    /// </summary>
    internal readonly BuddyGroupCollection m_groups = new BuddyGroupCollection();
    private bool m_online;
    /// <summary>
    /// Starts as None; internal code may change it directly.
    /// </summary>
    internal StealthSetting m_stealth = StealthSetting.None;

    internal YahooUser(YahooBuddyNetwork network, string id)
    {
        m_embeddedp = new NativeIgnoreEntryHandle();
        m_network = network;
        m_id = id;
        // The status's user is this object; it starts Offline with empty text.
        m_status = new YahooStatus(this);
    }

    /// <summary>
    /// Key of a user of a network, as uniqueUserId gives it; the id is normalised (lower case, no
    /// "@yahoo..." suffix).
    /// </summary>
    public static string GenerateUUID(string id, string network)
    {
        // The network name is lower-cased with the invariant culture, and null becomes empty; for
        // example, a null network gives "/" followed by the normalised id.
        return (network ?? string.Empty).ToLowerInvariant() + "/" + TokenStore.NormaliseId(id);
    }

    public virtual string uniqueUserId { get { return GenerateUUID(m_id, "yahoo"); } }
    public virtual string yahooUserId { get { return m_id; } }
    public virtual string displayName { get { return m_id; } }
    public virtual IUserDomain userDomain { get { return m_network; } }
    public virtual bool isOnline { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_online; } }
    public virtual IStatus status { get { return m_status; } }
    /// <summary>
    /// The groups the user is in (YahooBuddyGroup items); a user may be in several.
    /// </summary>
    public virtual BuddyGroupCollection groups { get { return m_groups; } }

    /// <summary>
    /// A signed-in user of this messenger can take files and conferences.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool isCapableOf(Capabilities capability)
    {
        // The capability argument is ignored: every capability is reported true exactly while the
        // user is online.
        return m_online;
    }

    /// <summary>
    /// Both values change before either change is told, so a handler reads them in one state.
    /// </summary>
    internal void SetPresence(bool online, UserAwayStatus awayStatus, string statusText)
    {
        // The old value must be compared before it is overwritten; otherwise the change could
        // never be seen.
        bool onlineChanged = m_online != online;
        m_online = online;
        // The status object's own events fire inside Set, after m_online already holds the new
        // value.
        bool statusChanged = m_status.Set(awayStatus, statusText);
        // "isOnline" is always raised before "status" when both change.
        if (onlineChanged)
        {
            NotifyPropertyChanged("isOnline");
        }
        if (statusChanged)
        {
            NotifyPropertyChanged("status");
        }
    }

    public virtual string getType() { return GetType().Name; }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool isType(string type) { return PropertyContainer.IsType(this, type); }

    /// <summary>
    /// Both native-pointer getters return null, whatever the argument.
    /// </summary>
    public virtual unsafe NativeUser* getNativeIUserPtr(NativeUser* p0) { return null; }
    public virtual unsafe NativeObject* getNativePtr(NativeObject* p0) { return null; }

    private bool m_notificationsOff;

    public virtual string getStringProperty(string propertyName) { return PropertyContainer.GetStringProperty(this, propertyName); }
    public virtual string toXML() { return PropertyContainer.ToXml(this); }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool getPropertyNotificationsOn() { return !m_notificationsOff; }
    public virtual void disablePropertyNotifications() { m_notificationsOff = true; }
    public virtual void enablePropertyNotifications() { m_notificationsOff = false; }

    /// <summary>
    /// Raises PropertyChanged on the user and UserPropertyChanged on its network.
    /// </summary>
    internal void NotifyPropertyChanged(string name)
    {
        if (!m_notificationsOff)
        {
            raise_PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        // This runs even with notifications off. After disablePropertyNotifications, a SetPresence
        // that brings the user online still raises UserPropertyChanged on the network with the
        // name "isOnline".
        m_network.raise_UserPropertyChanged(m_network, new UserPropertyChangedArgs(m_network, this, name));
    }
    #endregion
}
}
