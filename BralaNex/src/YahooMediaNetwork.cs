/*
 * Wraps a native network handle as an authentication provider and a property container. There are
 * five events: login, logoff, the two matching failures, and property changes. Each keeps a
 * managed delegate list plus a native connection, which is disconnected when the last handler in
 * that list is removed. The four login-related raise_ methods call a protected virtual hook before
 * the handlers, while property changes go straight to the handlers. Interface members forward to
 * the class's own methods, and disposal releases the handle first and then the five connections in
 * reverse order of declaration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BralaNex {
  public partial class YahooMediaNetwork : IAuthenticationProvider
                                         , IPropertyContainer
                                         , IDisposable {
    /// <summary>
    /// Each event pairs a delegate field, which is null when nothing is subscribed, with a readonly
    /// connection field that is checked when that list empties.
    /// </summary>
    private EventHandler<LoggedInArgs> _LoggedIn;
    private readonly EventConnection m_LoggedInConnection;
    private EventHandler<LoggedOffArgs> _LoggedOff;
    private readonly EventConnection m_LoggedOffConnection;
    private EventHandler<LoginFailedArgs> _LoginFailed;
    private readonly EventConnection m_LoginFailedConnection;
    private EventHandler<LogoffFailedArgs> _LogoffFailed;
    private readonly EventConnection m_LogoffFailedConnection;
    private PropertyChangedEventHandler _PropertyChanged;
    private readonly EventConnection m_PropertyChangedConnection;
    /// <summary>
    /// Released first in Dispose, before any of the event connections.
    /// </summary>
    private readonly NetworkHandle m_embeddedp;

    /// <summary>
    /// Hook with an empty body; raise_LoggedIn runs it before the handlers, whether or not any are
    /// subscribed.
    /// </summary>
    protected virtual void OnLoggedIn(LoggedInArgs args) {
    }

    public virtual event EventHandler<LoggedInArgs> LoggedIn {
      add {
        _LoggedIn = (EventHandler<LoggedInArgs>)Delegate.Combine(_LoggedIn, value);
      }
      remove {
        EventHandler<LoggedInArgs> handlers = (EventHandler<LoggedInArgs>)Delegate.Remove(_LoggedIn, value);
        _LoggedIn = handlers;
        if (handlers == null) {
          EventConnection connection = m_LoggedInConnection;
          if (connection.IsSet()) {
            NativeEvents.Disconnect(connection.Target);
          }
        }
      }
    }

    public virtual void raise_LoggedIn(object sender, LoggedInArgs args) {
      OnLoggedIn(args);
      // Copying the field to a local keeps the null check and the call on the same list, even if
      // handlers change on another thread.
      EventHandler<LoggedInArgs> handlers = _LoggedIn;
      if (handlers != null) {
        handlers(sender, args);
      }
    }

    protected virtual void OnLoggedOff(LoggedOffArgs args) {
    }

    public virtual event EventHandler<LoggedOffArgs> LoggedOff {
      add {
        _LoggedOff = (EventHandler<LoggedOffArgs>)Delegate.Combine(_LoggedOff, value);
      }
      remove {
        EventHandler<LoggedOffArgs> handlers = (EventHandler<LoggedOffArgs>)Delegate.Remove(_LoggedOff, value);
        _LoggedOff = handlers;
        // Reached when Delegate.Remove returns null, which happens after the last handler is
        // removed or when removing from an already empty list.
        if (handlers == null) {
          EventConnection connection = m_LoggedOffConnection;
          if (connection.IsSet()) {
            NativeEvents.Disconnect(connection.Target);
          }
        }
      }
    }

    public virtual void raise_LoggedOff(object sender, LoggedOffArgs args) {
      OnLoggedOff(args);
      EventHandler<LoggedOffArgs> handlers = _LoggedOff;
      if (handlers != null) {
        handlers(sender, args);
      }
    }

    protected virtual void OnLoginFailed(LoginFailedArgs args) {
    }

    public virtual event EventHandler<LoginFailedArgs> LoginFailed {
      add {
        _LoginFailed = (EventHandler<LoginFailedArgs>)Delegate.Combine(_LoginFailed, value);
      }
      remove {
        EventHandler<LoginFailedArgs> handlers = (EventHandler<LoginFailedArgs>)Delegate.Remove(_LoginFailed, value);
        _LoginFailed = handlers;
        if (handlers == null) {
          EventConnection connection = m_LoginFailedConnection;
          if (connection.IsSet()) {
            NativeEvents.Disconnect(connection.Target);
          }
        }
      }
    }

    public virtual void raise_LoginFailed(object sender, LoginFailedArgs args) {
      OnLoginFailed(args);
      EventHandler<LoginFailedArgs> handlers = _LoginFailed;
      if (handlers != null) {
        handlers(sender, args);
      }
    }

    protected virtual void OnLogoffFailed(LogoffFailedArgs args) {
    }

    public virtual event EventHandler<LogoffFailedArgs> LogoffFailed {
      add {
        _LogoffFailed = (EventHandler<LogoffFailedArgs>)Delegate.Combine(_LogoffFailed, value);
      }
      remove {
        EventHandler<LogoffFailedArgs> handlers = (EventHandler<LogoffFailedArgs>)Delegate.Remove(_LogoffFailed, value);
        _LogoffFailed = handlers;
        if (handlers == null) {
          EventConnection connection = m_LogoffFailedConnection;
          if (connection.IsSet()) {
            NativeEvents.Disconnect(connection.Target);
          }
        }
      }
    }

    public virtual void raise_LogoffFailed(object sender, LogoffFailedArgs args) {
      OnLogoffFailed(args);
      EventHandler<LogoffFailedArgs> handlers = _LogoffFailed;
      if (handlers != null) {
        handlers(sender, args);
      }
    }

    public virtual event PropertyChangedEventHandler PropertyChanged {
      add {
        _PropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(_PropertyChanged, value);
      }
      remove {
        PropertyChangedEventHandler handlers = (PropertyChangedEventHandler)Delegate.Remove(_PropertyChanged, value);
        _PropertyChanged = handlers;
        if (handlers == null) {
          EventConnection connection = m_PropertyChangedConnection;
          if (connection.IsSet()) {
            NativeEvents.Disconnect(connection.Target);
          }
        }
      }
    }

    /// <summary>
    /// Unlike the other four raise_ methods, this one has no hook, so only subscribers see the
    /// change.
    /// </summary>
    public virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs args) {
      PropertyChangedEventHandler handlers = _PropertyChanged;
      if (handlers != null) {
        handlers(sender, args);
      }
    }

    /// <summary>
    /// Passing false releases nothing; all of the cleanup below depends on disposing being true.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        // Each step sits in its own finally, so a throw from the handle or from any connection
        // still lets the remaining connections dispose; the last exception thrown is the one that
        // escapes.
        try {
          m_embeddedp.Dispose();
        } finally {
          try {
            m_PropertyChangedConnection.Dispose();
          } finally {
            try {
              m_LogoffFailedConnection.Dispose();
            } finally {
              try {
                m_LoginFailedConnection.Dispose();
              } finally {
                try {
                  m_LoggedOffConnection.Dispose();
                } finally {
                  // LoggedIn's connection was declared first and is disposed last.
                  m_LoggedInConnection.Dispose();
                }
              }
            }
          }
        }
      }
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #region IAuthenticationProvider Members

    /// <summary>
    /// The credentials pass straight through; the boolean result comes from the class's own Login.
    /// </summary>
    bool IAuthenticationProvider.Login(string username, string password) {
      return this.Login(username, password);
    }

    bool IAuthenticationProvider.Logoff() {
      return this.Logoff();
    }

    /// <summary>
    /// Read-only through the interface; it returns the class's own LoggedInUser.
    /// </summary>
    IAuthenticationInformation IAuthenticationProvider.LoggedInUser {
      get {
        return LoggedInUser;
      }
    }

    #endregion

    #region IPropertyContainer Members

    /// <summary>
    /// Name lookups are forwarded unchanged to the class's own PropertyExists and GetProperty.
    /// </summary>
    bool IPropertyContainer.PropertyExists(string name) {
      return this.PropertyExists(name);
    }

    Object IPropertyContainer.GetProperty(string name) {
      return this.GetProperty(name);
    }

    #endregion
  }
}
