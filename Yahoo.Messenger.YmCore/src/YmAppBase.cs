using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Yahoo.Shared;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Base of the messenger application. Startup runs Init (from the constructor), then creates
    /// the tray icon, starts the services and builds the UI; exit stops the services and removes
    /// the tray icon. The program's own Main lives in the derived class.
    /// </summary>
    public class YmAppBase : Application
    {
        private Splash _splash = null;
        private System.Windows.Forms.NotifyIcon _systemTrayIcon = null;
        private ServiceManagerBase _serviceManager = null;
        private bool _isUIInitialized = false;

        static YmAppBase()
        {
            // The url commands are raised from windows and the controls inside them; nothing in
            // the skins handles them, so every window handles them here.
            CommandManager.RegisterClassCommandBinding(typeof(Window),
                new CommandBinding(YmAppCommands.OpenUrl, new ExecutedRoutedEventHandler(OpenUrl_Execute)));
            CommandManager.RegisterClassCommandBinding(typeof(Window),
                new CommandBinding(YmAppCommands.OpenUrlWithCookieReset, new ExecutedRoutedEventHandler(OpenUrl_Execute)));
        }

        protected YmAppBase()
        {
            Init();
        }

        protected YmAppBase(Splash splash)
        {
            _splash = splash;
            Init();
        }

        public ServiceManagerBase ServiceManager
        {
            get { return _serviceManager; }
            protected set { _serviceManager = value; }
        }

        public System.Windows.Forms.NotifyIcon SystemTrayIcon
        {
            get { return _systemTrayIcon; }
        }

        protected bool IsUIInitialized
        {
            get { return _isUIInitialized; }
            set { _isUIInitialized = value; }
        }

        protected virtual void Init()
        {
        }

        protected virtual void InitializeUI(bool bVisible)
        {
        }

        protected virtual void ShowUI()
        {
            InitializeUI(false);
        }

        /// <summary>
        /// Brings the UI up from outside the windows (the tray icon, the app service when no
        /// window takes its commands).
        /// </summary>
        public void RequestShowUI()
        {
            ShowUI();
        }

        public void KillSplash()
        {
            if (_splash != null)
            {
                _splash.Close();
                _splash = null;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The tray icon exists before any login event, which sets its image.
            _systemTrayIcon = new System.Windows.Forms.NotifyIcon();
            _systemTrayIcon.Text = "Yahoo! Messenger";
            // The skin puts its online or offline icon here at sign-in and sign-out.
            _systemTrayIcon.Icon = System.Drawing.SystemIcons.Application;
            _systemTrayIcon.DoubleClick += delegate(object sender, EventArgs args) { ShowUI(); };
            System.Windows.Forms.ContextMenu menu = new System.Windows.Forms.ContextMenu();
            menu.MenuItems.Add("Show", delegate(object sender, EventArgs args) { ShowUI(); });
            menu.MenuItems.Add("Exit", delegate(object sender, EventArgs args) { Exit(); });
            _systemTrayIcon.ContextMenu = menu;
            _systemTrayIcon.Visible = true;

            if (ServiceManager != null && !ServiceManager.Start())
            {
                Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError, "app services did not start");
            }

            InitializeUI(true);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (ServiceManager != null)
            {
                ServiceManager.Stop();
            }

            if (_systemTrayIcon != null)
            {
                _systemTrayIcon.Visible = false;
                _systemTrayIcon.Dispose();
                _systemTrayIcon = null;
            }

            // A UI that never rendered never killed the splash.
            KillSplash();

            base.OnExit(e);
        }

        /// <summary>
        /// The tray's Exit goes through the main window's Shutdown command, so the skin can ask the
        /// user first; with no window to take it the application ends directly.
        /// </summary>
        private void Exit()
        {
            if (MainWindow != null && YmAppCommands.Shutdown.CanExecute(null, MainWindow))
            {
                YmAppCommands.Shutdown.Execute(null, MainWindow);
            }
            else
            {
                Shutdown();
            }
        }

        private static void OpenUrl_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // The network has no web session, so there are no browser cookies to reset and both
            // commands open the url in the default browser.
            string url = e.Parameter as string;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError, string.Format("cannot open url {0}: {1}", url, ex.Message));
            }
            e.Handled = true;
        }
    }
}
