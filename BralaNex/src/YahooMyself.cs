/*
 * Represents the signed-in user's own identity: an id, a visibility flag and a YahooStatus that
 * starts as Available with empty text. setStatus and setDefaultVisibility first send a message
 * through the network's engine. They change local state and raise PropertyChanged only when that
 * send succeeded and the value actually differs. isOnline is not stored; it compares this object
 * with the network's current own user. The event, dispose and notification-switch handling matches
 * the other status-bearing classes.
 */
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
    private bool m_visible;

    internal YahooMyself(YahooBuddyNetwork network, string id, bool visible)
    {
        // Each instance owns its own native handle, which Dispose releases.
        m_embeddedp = new NativeMessageHandle();
        m_network = network;
        m_id = id;
        m_visible = visible;
        // The status is given this object as its user, so status.user leads back here.
        m_status = new YahooStatus(this);
        // A new YahooStatus starts Offline, so this Set does count as a change. No handlers can be
        // attached to the fresh status yet, so its events reach nobody.
        m_status.Set(UserAwayStatus.Available, string.Empty);
    }

    /// <summary>
    /// Built through GenerateUUID with "yahoo", so it gives the same key as a YahooUser with the
    /// same id.
    /// </summary>
    public virtual string uniqueUserId { get { return YahooUser.GenerateUUID(m_id, "yahoo"); } }
    public virtual string yahooUserId { get { return m_id; } }
    public virtual string displayName { get { return m_id; } }
    public virtual IUserDomain userDomain { get { return m_network; } }
    /// <summary>
    /// True while this is the network's signed-in user.
    /// </summary>
    public virtual bool isOnline { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_network.getYahooMyself() == this; } }
    public virtual IStatus status { get { return m_status; } }
    /// <summary>
    /// False while signed in invisibly.
    /// </summary>
    public virtual bool defaultVisibility { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_visible; } }

    /// <summary>
    /// Passes empty text, so after a successful send any earlier status text is cleared. For
    /// example, setStatus(Busy) sends the Busy integer and "", then Set(Busy, "").
    /// </summary>
    public virtual YCPError setStatus(UserAwayStatus awayStatus)
    {
        return setStatus(awayStatus, string.Empty);
    }

    /// <summary>
    /// statusText goes with Custom (and may go with any other status).
    /// </summary>
    public virtual YCPError setStatus(UserAwayStatus awayStatus, string statusText)
    {
        // Offline is refused before anything is sent: the call returns an InvalidArguments error
        // and leaves state and events untouched.
        if (awayStatus == UserAwayStatus.Offline)
        {
            return new YCPError(YCPErrorCode.PELRAREX_InvalidArguments, "YMSG.InvalidStatus");
        }
        // The status goes on the wire as its enum's integer value written in decimal; null text is
        // sent as empty.
        YCPError error = m_network.m_engine.Send(WireProtocol.Status, ((int)awayStatus).ToString(), statusText ?? string.Empty);
        // The && skips Set when the send failed, so local state never runs ahead of the server.
        // Set also raises its own status/statusText events on the YahooStatus object; this line
        // adds "status" on the user itself.
        if (error.Succeeded() && m_status.Set(awayStatus, statusText ?? string.Empty))
        {
            NotifyPropertyChanged("status");
        }
        return error;
    }

    public virtual YCPError setDefaultVisibility([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool visibility)
    {
        // Visibility is encoded by WireProtocol.Bool before being sent.
        YCPError error = m_network.m_engine.Send(WireProtocol.Visible, WireProtocol.Bool(visibility));
        // A successful send with the value already held changes nothing and raises no event.
        if (error.Succeeded() && m_visible != visibility)
        {
            m_visible = visibility;
            NotifyPropertyChanged("defaultVisibility");
        }
        return error;
    }

    public virtual string getType() { return GetType().Name; }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool isType(string type) { return PropertyContainer.IsType(this, type); }

    /// <summary>
    /// Each of these three methods returns null, whatever the argument.
    /// </summary>
    public virtual unsafe NativeUser* getNativeIUserPtr(NativeUser* p0) { return null; }
    public virtual unsafe NativeObject* getNativePtr(NativeObject* p0) { return null; }
    public virtual unsafe NativeMyself* getNativeIMyselfPtr(NativeMyself* p0) { return null; }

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
