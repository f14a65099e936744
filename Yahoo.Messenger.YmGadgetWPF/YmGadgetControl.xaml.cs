/*
 * Connects a gadget to the messenger app over a duplex named-pipe WCF channel, then tracks the
 * signed-in user and one pinned contact. A background worker retries the connection until the app
 * answers. After that, a 500 ms timer pings the app, and any failed service call leads to
 * ReconnectClient, which tears the channel down and restarts the loop. Callbacks from the app are
 * queued onto the dispatcher before they touch CurrentUser or CurrentContact. Setting Client,
 * CurrentUser or CurrentContact recomputes Mode; the first two also re-read the contact stored for
 * the user through ProcessSettings. Dropping a buddy or clicking uses whatever connection exists.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;

using Yahoo.Gadget.Host;
using Yahoo.Messenger.YmDataTransfer;
using Yahoo.Shared;
using Yahoo.SharedWPF;
using Yahoo.Messenger.YmAppServices;

namespace Yahoo.Messenger.YmGadgetWPF
{
    /// <summary>
    /// Interaction logic for YmGadgetControl.xaml
    /// </summary>
    public partial class YmGadgetControl : GadgetBase, IYmAppServiceCallback
    {
        /// <summary>
        /// Shown by the UI. UpdateMode derives it from Client, CurrentUser and CurrentContact; it
        /// is set directly only on load and when launching the app.
        /// </summary>
        DisplayMode _displayMode;
        /// <summary>
        /// Created once by ReconnectClient. It is started only after a successful connect and
        /// stopped in CleanUpClient.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _checkAppTimer;
        /// <summary>
        /// Built once with this control as the callback instance, so every channel it creates
        /// delivers callbacks to the IYmAppServiceCallback methods below.
        /// </summary>
        DuplexChannelFactory<IYmAppService> _clientFactory;

        /// <summary>
        /// Runs the blocking connect loop off the UI thread. ReconnectClient starts it only when it
        /// is idle, so at most one loop runs at a time.
        /// </summary>
        BackgroundWorker _worker;
        IYmAppService _client;
        BuddyDataObject _user;
        BuddyDataObject _contact;
        YmGadgetSettings _settings;
        
        // use this to localize the dll lookup only for this process
        static YmGadgetControl()
        {
            // A static constructor runs once per type, so the handler is registered only once
            // however many controls are created.
            Thread.GetDomain().AssemblyResolve += new ResolveEventHandler(YmGadgetControl_AssemblyResolve);
        }

        static private Assembly YmGadgetControl_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Any failed load whose requested name contains YmDataTransfer gets the assembly
            // already loaded for BuddyDataObject. Returning null leaves every other request to
            // fail as usual.
            if (args.Name.Contains("YmDataTransfer"))
            {
                return typeof(BuddyDataObject).Assembly;
            }
            return null;
        }

        public YmGadgetControl()
        {

            this.AllowDrop = true;
            this.Loaded += new RoutedEventHandler(YmGadgetControl_Loaded);
            this.Unloaded += new RoutedEventHandler(YmGadgetControl_Unloaded);


            // Lets ActivateApp commands raised from the markup reach ActivateApp_Execute.
            this.CommandBindings.Add(new CommandBinding(GadgetCommands.ActivateApp, ActivateApp_Execute));
            InitializeComponent();
        }

        private void YmGadgetControl_Loaded(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("gadget loaded");
            // Starts as NotRunning; the connect loop begun by ReconnectClient changes it once the
            // app answers.
            Mode = DisplayMode.NotRunning;
            ReconnectClient();
        }

        private void YmGadgetControl_Unloaded(object sender, RoutedEventArgs e)
        {
            CleanUpClient();
        }

        protected override void OnDrop(DragEventArgs e)
        {
            if (CheckProperDragDropInfo(e))
            {
                try
                {
                    // Data that is not a BuddyDataObject becomes null, which SetBuddy ignores.
                    // Exceptions while reading the data are swallowed, so a bad drop changes
                    // nothing.
                    BuddyDataObject buddy = e.Data.GetData(typeof(BuddyDataObject)) as BuddyDataObject;
                    SetBuddy(buddy);
                }
                catch (Exception)
                {
                }
            }
            // Cleared whether or not the drop was accepted, so the drag highlight ends with the
            // drop.
            IsDraggedOver = false;
            base.OnDrop(e);
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            base.OnPreviewDragOver(e);

            // CheckProperDragDropInfo also sets e.Effects, so the cursor shows Copy only for drags
            // that would be accepted.
            IsDraggedOver = CheckProperDragDropInfo(e);
        }

        protected override void OnPreviewDragLeave(DragEventArgs e)
        {
            // need to do this to prevent DragLeave odd behavior
            // when coming in contact with child nodes of bubble
            if (WpfUtils.IsMouseOverUsingWin32(this))
            {
                e.Handled = true;
                return;
            }

            base.OnPreviewDragLeave(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            IsDraggedOver = false;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            if (e.ClickCount > 2)
            {
                return;
            }

            switch (e.ClickCount)
            {
                // Single and double clicks act the same. With both a signed-in user and a pinned
                // contact, the app is asked to open a conversation with that contact; otherwise
                // the app window is shown. Without a client, nothing happens.
                case 1:
                case 2:
                    if (Client != null)
                    {
                        try
                        {
                            if (CurrentUser != null && CurrentContact != null)
                            {
                                Client.ExecuteCommand("OpenConversation", CurrentContact.UniqueUserId);
                            }
                            else
                            {
                                // The null args are never read by ActivateApp_Execute, and with a
                                // client present it only sends ShowUI.
                                ActivateApp_Execute(this, null);
                            }
                        }
                        catch
                        {
                            // A failed call is taken to mean a broken channel, so the connection
                            // is rebuilt; the service calls in this class follow the same pattern.
                            ReconnectClient();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private bool CheckProperDragDropInfo(DragEventArgs e)
        {
            if (e == null)
            {
                return false;
            }

            // All three must hold: Mode is Online or OnlineWithContact, the data carries a
            // BuddyDataObject under its full type name, and the source allows Copy. For example, a
            // buddy dragged while Mode is Offline gets Effects None and is rejected.
            if ( IsOnline &&
                 e.Data.GetDataPresent("Yahoo.Messenger.YmDataTransfer.BuddyDataObject") &&
                ((e.AllowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy))
            {
                e.Effects = DragDropEffects.Copy;
                return true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
                return false;
            }
        }

        #region UI updates

        public bool IsDraggedOver
        {
            get
            {
                return _isDraggedOver;
            }

            set
            {
                if (_isDraggedOver != value)
                {
                    _isDraggedOver = value;
                    RaisePropertyChanged("IsDraggedOver");
                }
            }
        }
        bool _isDraggedOver;

        void ActivateApp_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (Client != null)
            {
                try
                {
                    Client.ExecuteCommand("ShowUI", true);
                }
                catch
                {
                    ReconnectClient();
                }
            }
            else
            {
                // try starting the app
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Yahoo\MessengerForVista", false);
                // Without a client, the app is launched from the path stored under the current
                // user's registry key. A missing key, an empty path or a nonexistent file does
                // nothing.
                if (key != null)
                {
                    string appPath = (string)key.GetValue("ApplicationPath", string.Empty);
                    if (!String.IsNullOrEmpty(appPath) &&
                        File.Exists(appPath))
                    {
                        try
                        {
                            Process p = new Process();
                            p.StartInfo.FileName = appPath;
                            p.StartInfo.WorkingDirectory = Path.GetDirectoryName(appPath);
                            // A started process only means the app is launching, so Mode becomes
                            // Offline while the connect loop keeps retrying until the app's pipe
                            // answers.
                            if (p.Start())
                            {
                                Mode = DisplayMode.Offline;
                            }
                            else
                            {
                                Mode = DisplayMode.NotRunning;
                            }
                        }
                        catch
                        {
                            Mode = DisplayMode.NotRunning;
                        }
                    }
                }
            }
        }

        public DisplayMode Mode
        {
            get
            {
                return _displayMode;
            }

            set
            {
                if (_displayMode != value)
                {
                    _displayMode = value;
                    RaisePropertyChanged("Mode");
                }
            }
        }

        /// <summary>
        /// Only the two signed-in modes count; drops are accepted only then.
        /// </summary>
        private bool IsOnline
        {
            get
            {
                return (this.Mode == DisplayMode.Online || this.Mode == DisplayMode.OnlineWithContact);
            }
        }

        /// <summary>
        /// this timer checks whether the app is still alive and
        /// reconnects when it is not
        /// </summary>
        private void CheckAppTimer_Tick(object sender, EventArgs e)
        {
            // Each tick pings the app. Any exception from the ping rebuilds the connection, which
            // also stops this timer until the next successful connect.
            if (Client != null)
            {
                try
                {
                    Client.Ping();
                }
                catch (Exception)
                {
                    ReconnectClient();
                }
            }
        }
        #endregion

        #region Communication with YM app stuff

        protected IYmAppService Client
        {
            get
            {
                return _client;
            }
            set
            {
                // Reacts only to a changed reference. Mode is recomputed first, so it reads
                // NotRunning for null and Offline for a new client with no user; then the stored
                // contact is re-read.
                if (_client != value)
                {
                    _client = value;
                    UpdateMode();
                    Trace.WriteLine("set_Client: calling ProcessSettings()");
                    ProcessSettings();
                }
            }
        }

        /// <summary>
        /// Requires _checkAppTimer, which ReconnectClient creates first. The timer is stopped
        /// before disconnecting so no tick pings a channel being torn down. Disconnect failures are
        /// ignored, and the channel is always aborted and Client and CurrentUser cleared in the
        /// finally block.
        /// </summary>
        private void CleanUpClient()
        {
            _checkAppTimer.Stop();
            if (Client != null)
            {
                try
                {
                    Client.Disconnect();
                }
                catch
                {
                }
                finally
                {
                    ((ICommunicationObject)Client).Abort();
                    Client = null;
                    // A stale user would let the next connect's ProcessSettings unpin the
                    // stored contact before the restarted app signs in.
                    CurrentUser = null;
                }
                
            }
        }

        /// <summary>
        /// Creates the timer, worker and channel factory on first use, drops any current channel,
        /// then starts the connect loop. If a loop is already running it is left to deliver its
        /// client, so repeated failures never start a second one.
        /// </summary>
        private void ReconnectClient()
        {
            if (_checkAppTimer == null)
            {
                _checkAppTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
                // Interval between liveness pings once connected.
                _checkAppTimer.Interval = TimeSpan.FromMilliseconds(500);
                _checkAppTimer.Tick += new EventHandler(CheckAppTimer_Tick);
            }
            
            if (_worker == null)
            {
                _worker = new BackgroundWorker();
                _worker.DoWork += new DoWorkEventHandler(ClientConnector_DoWork);
                _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ClientConnector_RunWorkerCompleted);
            }

            if (_clientFactory == null)
            {
                _clientFactory = new DuplexChannelFactory<IYmAppService>(
                        new InstanceContext(this),
                        new NetNamedPipeBinding(),
                        new EndpointAddress("net.pipe://localhost/yahoo/messenger/service/app"));
            }

            // CleanUpClient stops _checkAppTimer, so it must come after the lazy creation above.
            CleanUpClient();
            Client = null;
            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Pins the first stored contact of the current settings user by asking the app for that
        /// buddy. With no stored contacts, the current contact is left as it is. Contacts follow
        /// the user last assigned to Settings.UserName, so this runs again after each client or
        /// user change.
        /// </summary>
        private void ProcessSettings()
        {
            if (Client == null)
            {
                return;
            }

            try
            {
                if (Settings.Contacts.Count > 0)
                {
                    Trace.WriteLine("calling SetBuddyInfo() from ProcessSettings");
                    this.SetBuddyInfo(Client != null ? Client.GetBuddy(Settings.Contacts[0]) : null);
                }
            }
            catch
            {
                ReconnectClient();
            }
        }

        /// <summary>
        /// Runs on the worker thread. Each failed try sleeps a second inside CreateYmClient, so
        /// while the app is down this polls about once per second and never ends until a channel
        /// connects.
        /// </summary>
        private void ClientConnector_DoWork(object sender, DoWorkEventArgs e)
        {
            IYmAppService client = null;
            do
            {
                client = CreateYmClient();
            }
            while (null == client);

            // Hands the connected channel to RunWorkerCompleted, which BackgroundWorker raises on
            // the synchronization context that called RunWorkerAsync.
            e.Result = client;
        }

        private void ClientConnector_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null && e.Result is IYmAppService)
            {
                try
                {
                    // Setting Client sets Mode to Offline and re-reads settings. SetCurrentUser
                    // then only queues the user on the dispatcher, so CurrentUser changes after
                    // this method returns.
                    Client = e.Result as IYmAppService;
                    if (Client != null)
                    {
                        SetCurrentUser(Client.GetCurrentUser());
                    }
                    // Reached only if both calls succeeded; on failure ReconnectClient runs
                    // instead and the timer stays stopped.
                    _checkAppTimer.Start();
                }
                catch
                {
                    ReconnectClient();
                }
            }
        }

        IYmAppService CreateYmClient()
        {
            IYmAppService client = null;
            try
            {
                // Connect is the first call that needs the app's pipe, so its exception is what
                // reports that the app is not answering.
                client = _clientFactory.CreateChannel();
                client.Connect();
            }
            catch (Exception)
            {
                // The failed channel is released before the next try.
                if (client != null)
                {
                    ((ICommunicationObject)client).Abort();
                }
                // Sleeping on the worker thread spaces retries about a second apart without
                // blocking the UI.
                Thread.Sleep(1000);
                return null;
            }

            return client;
        }



        #endregion // Communication with YM app

        #region Current user and contact

        public BuddyDataObject CurrentUser
        {
            get
            {
                return _user;
            }

            set
            {
                // Assigning the same object again is a no-op and registers nothing twice.
                if (_user != value)
                {
                    if (_user != null)
                    {
                        _user.PropertyChanged -= new PropertyChangedEventHandler(CurrentUser_PropertyChanged);
                        if (Client != null)
                        {
                            try
                            {
                                Client.UnregisterForBuddyEvents(_user.UniqueUserId);
                            }
                            catch
                            {
                                ReconnectClient();
                            }
                        }
                    }
                    // The new value is stored before CurrentContact is cleared below. On sign-out
                    // the contact setter therefore sees no user and skips Settings.RemoveContact,
                    // which keeps the stored contact for the next sign-in.
                    _user = value;
                    RaisePropertyChanged("CurrentUser");

                    if (_user != null)
                    {
                        // Changing the settings user saves the previous user's contacts and loads
                        // this user's list, which ProcessSettings below reads. For example,
                        // signing in as a user whose saved list begins with b requests buddy b
                        // from the app and pins it, giving OnlineWithContact.
                        Settings.UserName = _user.UniqueUserId;

                        _user.PropertyChanged += new PropertyChangedEventHandler(CurrentUser_PropertyChanged);

                        // avatars should always display as the small image for user
                        _user.UseLargeAvatar = false;

                        if (Client != null)
                        {
                            try
                            {
                                Client.RegisterForBuddyEvents(_user.UniqueUserId);
                            }
                            catch
                            {
                                ReconnectClient();
                            }
                        }
                    }
                    else
                    {
                        // signed out, so clear user and contact
                        Settings.UserName = string.Empty ;
                        CurrentContact = null;
                    }

                    // Mode is recomputed only after both the user and the contact are settled.
                    UpdateMode();
                    Trace.WriteLine("set_CurrentUser: calling ProcessSettings()");
                    ProcessSettings();
                    CurrentUserImage.BuddyData = _user;
                }
            }
        }

        public BuddyImageBrushHelper CurrentUserImage
        {
            get { return _currentUserImage; }
        }
        BuddyImageBrushHelper _currentUserImage = new BuddyImageBrushHelper();

        public BuddyDataObject CurrentContact
        {
            get
            {
                return _contact;
            }

            set
            {
                // While a user is signed in, replacing the contact swaps it in the stored list
                // too. The old id is removed and the new one added, and each change saves, so the
                // entry ProcessSettings reads follows the pinned contact.
                if (_contact != value)
                {
                    if (_contact != null)
                    {
                        Trace.WriteLine("removing buddy " + _contact.UniqueUserId);
                        _contact.PropertyChanged -= new PropertyChangedEventHandler(CurrentContact_PropertyChanged);
                        if (Client != null)
                        {
                            try
                            {
                                Client.UnregisterForBuddyEvents(_contact.UniqueUserId);
                            }
                            catch
                            {
                                ReconnectClient();
                            }
                        }
                        if (CurrentUser != null)
                        {
                            Settings.RemoveContact(_contact.UniqueUserId);
                        }
                    }
                    _contact = value;
                    RaisePropertyChanged("CurrentContact");
                    if (_contact != null)
                    {
                        Trace.WriteLine("adding buddy " + _contact.UniqueUserId);
                        // The contact always uses the large avatar, which makes
                        // BuddyImageBrushHelper crop it with its Viewbox.
                        _contact.UseLargeAvatar = true;
                        _contact.PropertyChanged += new PropertyChangedEventHandler(CurrentContact_PropertyChanged);
                        if (Client != null)
                        {
                            try
                            {
                                Client.RegisterForBuddyEvents(_contact.UniqueUserId);
                            }
                            catch
                            {
                                ReconnectClient();
                            }
                        }
                        if (CurrentUser != null)
                        {
                            Trace.WriteLine("calling Settings.AddContact");
                            Settings.AddContact(_contact.UniqueUserId);
                        }
                    }

                    UpdateMode();
                    CurrentContactImage.BuddyData = _contact;
                }
            }
        }

        public BuddyImageBrushHelper CurrentContactImage
        {
            get { return _currentContactImage; }
        }
        BuddyImageBrushHelper _currentContactImage = new BuddyImageBrushHelper();

        void CurrentUser_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void CurrentContact_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }


        #endregion

        /// <summary>
        /// Checked in priority order: no client gives NotRunning, no user Offline, no contact
        /// Online, else OnlineWithContact. A contact pinned while no user is signed in still reads
        /// Offline.
        /// </summary>
        void UpdateMode()
        {
            if (Client == null)
            {
                Mode = DisplayMode.NotRunning;
            }
            else if (CurrentUser == null)
            {
                Mode = DisplayMode.Offline;
            }
            else if (CurrentContact == null)
            {
                Mode = DisplayMode.Online;
            }
            else
            {
                Mode = DisplayMode.OnlineWithContact;
            }
        }

        void SetUserInfo(object data)
        {
            Trace.WriteLine(string.Format("SetUserInfo called with data = {0}", (data is BuddyDataObject) ? (data as BuddyDataObject).UniqueUserId : "not a buddy data object"));
            // Anything that is not a BuddyDataObject, including null, becomes null and takes the
            // signed-out path of CurrentUser.
            CurrentUser = data as BuddyDataObject;
        }

        void SetBuddyInfo(object data)
        {
            Trace.WriteLine(string.Format("SetBuddyInfo called with data = {0}", (data is BuddyDataObject) ? (data as BuddyDataObject).UniqueUserId : "not a buddy data object"));
            CurrentContact = data as BuddyDataObject;
       }

        void HandleBuddyPropertyChange(object data)
        {
            BuddyPropertyChangedDataEventArgs args = data as BuddyPropertyChangedDataEventArgs;
            // Matched by UniqueUserId against the contact first, then the user. An id matching
            // neither is dropped, and if both share an id, only the contact receives the change.
            if (CurrentContact != null && CurrentContact.UniqueUserId == args.UniqueUserId)
            {
                CurrentContact.HandlePropertyChange(args);
            }
            else if (CurrentUser != null && CurrentUser.UniqueUserId == args.UniqueUserId)
            {
                CurrentUser.HandlePropertyChange(args);
            }
        }


        /// <summary>
        /// the settings object is what allows the gadget to persist its state,
        /// here the contacts remembered for each signed-in user
        /// </summary>
        internal YmGadgetSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    // Created on first use, passing this gadget to the base settings class.
                    _settings = new YmGadgetSettings(this);
                }
                return _settings;
            }
        }



        public System.Windows.Media.ImageSource LargeImageSource
        {
            get { return _largeImageSource; }
            set
            {
                if (_largeImageSource != value)
                {
                    _largeImageSource = value;
                    RaisePropertyChanged("LargeImageSource");
                }
            }
        }
        System.Windows.Media.ImageSource _largeImageSource;

        #region IYmAppServiceCallback members

        public void SetCurrentUser(BuddyDataObject data)
        {
            // Each callback queues its work on the control's dispatcher with BeginInvoke and
            // returns at once. The setters therefore run on the UI thread whatever thread the call
            // came in on, and the one-way call never waits for them.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                        new OneArgDelegate(SetUserInfo),
                                        data);
        }
        public void SetBuddy(BuddyDataObject data)
        {
            // Null data is ignored, so a drop without a buddy leaves the contact as it was.
            if (data == null)
            {
                return;
            }
            Trace.WriteLine(string.Format("SetBuddy called with data = {0}", data.UniqueUserId));
            // Goes through SetBuddyInfo, so both drops and app callbacks reach the same
            // CurrentContact setter.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                        new OneArgDelegate(SetBuddyInfo),
                                        data);
        }
        public void BuddyPropertyChanged(BuddyPropertyChangedDataEventArgs args)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new OneArgDelegate(HandleBuddyPropertyChange),
                            args);
        }

        #endregion
    }
}
