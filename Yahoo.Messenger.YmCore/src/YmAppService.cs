using System;
using System.Reflection;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using Yahoo.Messenger.YmCore;
using Yahoo.Messenger.YmDataTransfer;

namespace Yahoo.Messenger.YmAppServices
{
    /// <summary>
    /// The app service that the gadget talks to, one instance per client session. Operations come
    /// on service threads; they read the core objects on the UI thread (nothing when there is no
    /// application) and queue commands there. Ping touches nothing.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, UseSynchronizationContext = false)]
    public class YmAppService : IYmAppService
    {
        private static IInputElement _commandTarget = null;

        private YmAppServiceSession _session = null;

        /// <summary>
        /// The element client commands are executed on; the contact list sets itself when it is
        /// in the main window.
        /// </summary>
        public static IInputElement CommandTarget
        {
            get { return _commandTarget; }
            set { _commandTarget = value; }
        }

        public void Connect()
        {
            Disconnect();

            YmAppServiceSession session = new YmAppServiceSession(OperationContext.Current.GetCallbackChannel<IYmAppServiceCallback>());
            IContextChannel channel = OperationContext.Current.Channel;
            channel.Closed += delegate(object sender, EventArgs e) { EndSession(session); };
            channel.Faulted += delegate(object sender, EventArgs e) { EndSession(session); };

            _session = session;
            OnUIThread(delegate() { session.Open(); return true; });
        }

        public void Disconnect()
        {
            if (_session != null)
            {
                EndSession(_session);
                _session = null;
            }
        }

        public void Ping()
        {
        }

        public BuddyDataObject GetCurrentUser()
        {
            return OnUIThread(delegate() { return YmAppServiceSession.ToBuddyData(SessionManager.Current.CurrentUser); });
        }

        public BuddyDataObject GetBuddy(string uuid)
        {
            return OnUIThread(delegate() { return YmAppServiceSession.ToBuddyData(SessionManager.Current.FindBuddy(uuid, false)); });
        }

        public void RegisterForBuddyEvents(string uuid)
        {
            YmAppServiceSession session = _session;
            if (session != null)
            {
                OnUIThread(delegate() { session.Register(uuid); return true; });
            }
        }

        public void UnregisterForBuddyEvents(string uuid)
        {
            YmAppServiceSession session = _session;
            if (session != null)
            {
                OnUIThread(delegate() { session.Unregister(uuid); return true; });
            }
        }

        /// <summary>
        /// Queues the named command (YmAppServiceCommands first, then YmAppCommands) for
        /// CommandTarget. Only string and bool parameters are passed on.
        /// </summary>
        public void ExecuteCommand(string commandName, object commandParameter)
        {
            Application app = Application.Current;
            if (app == null)
            {
                return;
            }

            object parameter = (commandParameter is string || commandParameter is bool) ? commandParameter : null;
            app.Dispatcher.BeginInvoke(new Action(delegate() { ExecuteOnUIThread(commandName, parameter); }));
        }

        private static void ExecuteOnUIThread(string commandName, object parameter)
        {
            RoutedCommand command = FindCommand(typeof(YmAppServiceCommands), commandName) ?? FindCommand(typeof(YmAppCommands), commandName);
            if (command == null)
            {
                return;
            }

            if (CommandTarget == null)
            {
                // Before the contact list is up only the app itself can show the UI.
                YmAppBase app = Application.Current as YmAppBase;
                if (command == YmAppCommands.ShowUI && app != null && Convert.ToBoolean(parameter))
                {
                    app.RequestShowUI();
                }
                return;
            }

            if (command.CanExecute(parameter, CommandTarget))
            {
                command.Execute(parameter, CommandTarget);
            }
        }

        private static RoutedCommand FindCommand(Type owner, string commandName)
        {
            foreach (FieldInfo field in owner.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                RoutedCommand command = field.GetValue(null) as RoutedCommand;
                if (command != null && command.Name == commandName)
                {
                    return command;
                }
            }
            return null;
        }

        /// <summary>
        /// Queued, not waited for: a channel closes while the UI thread may be closing the host.
        /// </summary>
        private static void EndSession(YmAppServiceSession session)
        {
            Application app = Application.Current;
            if (app != null)
            {
                app.Dispatcher.BeginInvoke(new Action(session.Close));
            }
        }

        private static T OnUIThread<T>(Func<T> call)
        {
            Application app = Application.Current;
            if (app == null)
            {
                return default(T);
            }
            return app.Dispatcher.Invoke(call);
        }
    }
}
