/*
 * Sets up and runs the desktop messenger's WPF application as a single named instance. Main reads
 * the command-line switches and hands RunOnce three callbacks: build and run the app, show the UI
 * of the current instance, or shut it down. Init wires in the service manager, the shared
 * SearchManager and the global exception handler. InitializeUI runs at most once and registers
 * search services, skins and status resources, then may auto sign in. ShowUI and OnExit bring the
 * UI up and take it down around that state.
 */
using System; 
using System.Diagnostics; 
using System.Reflection; 
using System.IO; 
using System.Text; 
using System.Windows; 
using System.Windows.Media; 
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Drawing; 
using Yahoo.Messenger.YmCore;
using Yahoo.Messenger.YmCore.Preferences;
using Yahoo.Messenger.YmAppServices;
using Yahoo.Shared;
using Yahoo.SearchAPI;
using BralaNex;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Yahoo.Messenger.YmApp
{
	public class MyApp : YmAppBase, IYmApp
	{
		#region Data

		/// <summary>
		/// Created on first read of the SearchManager property, so code inside this class should go
		/// through the property rather than this field.
		/// </summary>
		SearchManager _searchManager = null;
		#endregion

		#region Main
		[STAThread]
		public static void Main( string[] args )
		{
			bool bNoSocket = false;

			// Only the first argument is checked, and Contains is case-sensitive, so both
			// "nosocket" and "--nosocket" in that position set the flag.
			if( args.Length > 0 )
			{
				string firstArg = args[0];
				if( firstArg.Contains( "nosocket" ) )
					bNoSocket = true;
			}

			// "-kill" may appear in any position and is matched case-insensitively. It ends Main
			// before any instance is started.
			foreach( string arg in args )
			{
				if( arg.ToLower() == "-kill" )
				{
					RunOnce.KillAppIfRunning("YahooMessengerDiablo");
					return;
				}
			}

			RunOnce.StartApplication( "YahooMessengerDiablo", true, bNoSocket,
                delegate()
                {
                    Trace.WriteLine( "diablo not running, run it now" );

                    Assembly assembly = Assembly.GetExecutingAssembly();
                    
                    // The splash image is read from an embedded resource whose name is the
                    // assembly name plus ".splash.png". Renaming the assembly or the resource
                    // breaks this lookup.
                    Splash splash = new Splash( new System.Drawing.Bitmap(assembly.GetManifestResourceStream(assembly.GetName().Name + ".splash.png")));

                    MyApp app = new MyApp(splash);
                    ResourceDictionary res = new ResourceDictionary();
                    // Merging the global resources before Run makes them available to every window
                    // and style the app later creates.
                    res.Source = new Uri("/GlobalResources.xaml", UriKind.Relative);
                    app.Resources.MergedDictionaries.Add( res );
                    app.Run();
                },

                delegate()
                {
                    MyApp diablo = System.Windows.Application.Current as MyApp;
                    if (diablo != null)
                    {
                        diablo.ShowUI();
                    }
                },

                delegate()
                {
                    // shutdown this guy
                    MyApp diablo = System.Windows.Application.Current as MyApp;
                    if (diablo != null)
                    {
                        diablo.Shutdown();
                    }
                } );
		}
		#endregion

		public MyApp()
		{
		}

        public MyApp(Splash splash)
            : base(splash)
        {

        }

		protected override void Init()
		{
            base.Init();

            ServiceManager = new ServiceManager();
            // Marking an exception as handled in this handler keeps WPF from tearing down the
            // process on dispatcher-thread exceptions.
            DispatcherUnhandledException += OnDispatcherUnhandledException;
            // Reading the property here creates the shared SearchManager. Other code can then
            // reach it through Application.Properties.
            Properties["SearchManager"] = SearchManager;
            // With explicit shutdown, closing every window leaves the process running until
            // Shutdown is called, for example by the kill callback.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
		}

		public SearchManager SearchManager
		{
			get
			{
				if( _searchManager == null )
				{
					_searchManager = new SearchManager();
				}

				return _searchManager;
			}
		}

		protected override void InitializeUI(bool bVisible)
		{
            // ShowUI calls this method each time it runs. The guard matters because the
            // Resources.Add calls below would throw on a duplicate key if they ran twice.
            if (IsUIInitialized)
                return;

            IsUIInitialized = true;

			Trace.WriteLine( "*** started new Session" );

            AssemblyName assemblyInfo = Assembly.GetExecutingAssembly().GetName();

            FileVersionInfo info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            Trace.WriteLine(string.Format("{0} v{1} filever:{2}", info.InternalName, assemblyInfo.Version, info.FileVersion));

			// The query targets the Windows Search index. {0} is the filename fragment and {1} is
			// the TOP row count. It returns only image MIME types larger than 102400 bytes (100
			// KiB), newest first.
			SearchManager.Services.Add( new DesktopSearchService( "SELECT TOP {1} \"System.FileName\", \"System.Size\", " +
				"\"System.DateModified\", \"System.ItemUrl\", \"System.FileExtension\", \"System.MIMEType\", " +
                "\"System.ThumbnailCacheID\", \"System.Keywords\", \"System.Image.HorizontalSize\", " + 
                "\"System.Image.VerticalSize\" " +
				" FROM SYSTEMINDEX..SCOPE() WHERE \"System.MIMEType\" LIKE 'image/%' AND \"System.Size\" > 102400 AND \"System.FileName\" LIKE '%{0}%' ORDER BY \"System.DateModified\" DESC" ) );

            bool compEnabled = DesktopWindowManager.Current.IsCompositionEnabled;
            StringBuilder builder = new StringBuilder();
            builder.Append(OSUtils.IsWindowsVistaOrHigher ? "Vista" : "XP");
            builder.AppendFormat(", DWMComposition = {0}", compEnabled);
            Trace.WriteLine(builder.ToString());
			
			SearchManager.Services.Add( new FlickrSearchServicePhotoSets() );
			SearchManager.Services.Add( new FlickrSearchServicePhotos() );

            SkinManager.Current.Add(new SkinDefinition("Default", "Yahoo.Messenger.Skins.YmDefault", "Yahoo.Messenger.Skins.YmDefaultSkin"));
            SkinManager.Current.Add(new SkinDefinition("Other", "Yahoo.Messenger.Skins.YmOther", "Yahoo.Messenger.Skins.YmOtherSkin"));

			SessionManager.Current.CurrentUser = null;
            // Index 0 is the first skin added above, "Default", so the skins must be registered
            // before this assignment.
            SkinManager.Current.CurrentSkin = SkinManager.Current[0];
			
			SkinManager.ShowUI(bVisible);

            StatusMessages statusItems = new StatusMessages();
            statusItems.Add(new StatusMessage(UserAwayStatus._STEALTH_PERM_OFFLINE, "warning"));
            statusItems.Add(new StatusMessage(UserAwayStatus._AVAILABLE));
            statusItems.Add(new StatusMessage(UserAwayStatus._BRB));
            statusItems.Add(new StatusMessage(UserAwayStatus._BUSY));
            statusItems.Add(new StatusMessage(UserAwayStatus._IDLE));
            statusItems.Add(new StatusMessage(UserAwayStatus._CUSTOM));
            statusItems.Add(new StatusMessage(UserAwayStatus._WORK));
            statusItems.Add(new StatusMessage(UserAwayStatus._LUNCH));
            statusItems.Add(new StatusMessage(UserAwayStatus._MEETING));
            statusItems.Add(new StatusMessage(UserAwayStatus._PHONE));
            statusItems.Add(new StatusMessage(UserAwayStatus._VACATION));
            statusItems.Add(new StatusMessage(UserAwayStatus._GAMING_OR_OTHER_GROUP));
            // The status list is stored as an application resource and then read back for
            // SessionManager, so XAML and code share the same instance.
            Resources.Add("DefaultStatusItems", statusItems);

            Resources.Add("OfflineStatusData",
                new StatusMessage(UserAwayStatus._NO_REAL_STATUS));

            SessionManager.Current.DefaultStatusItems =
                Application.Current.TryFindResource("DefaultStatusItems") as StatusMessages;

            // Register to Desktop Gadget on Vista
            if (OSUtils.IsWindowsVistaOrHigher)
            {
                var operations = new RegistryOperationsSettings().GadgetInstallOperations;
                RegistryOperations.Execute(operations);
            }

            // Auto sign-in requires all of the following: a non-empty last user id, the
            // remember-password and sign-in-automatically preferences, and stored token
            // credentials. The password is passed as null, and visibility is the inverse of
            // SigninInvisibly.
            if (GeneralApplicationPrefs.Instance.LastUserId != null
                && GeneralApplicationPrefs.Instance.LastUserId.Length > 0
                && GeneralApplicationPrefs.Instance.RememberMyPassword
                && GeneralApplicationPrefs.Instance.SigninAutomatically &&
                SessionManager.Current.getTokenCredentials(GeneralApplicationPrefs.Instance.LastUserId) != null)
            {
                // Auto login on startup
                SessionManager.Current.AttemptLogin(GeneralApplicationPrefs.Instance.LastUserId, null, !GeneralApplicationPrefs.Instance.SigninInvisibly, true);
            }
        }

		protected override void ShowUI()
		{
			// On first use this builds the UI hidden, then shows it. On later calls only the show
			// step has an effect.
			InitializeUI( false );

			SkinManager.ShowUI( true );
		}

		protected override void OnExit(ExitEventArgs e)
		{			
			// The user and skin are cleared before base.OnExit runs.
			SessionManager.Current.CurrentUser = null;
			SkinManager.Current.CurrentSkin = null;
			
			Trace.WriteLine( "*** exiting Session\r\n\r\n" );

			base.OnExit(e);
		}

		void OnDispatcherUnhandledException( object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e )
		{
			Trace.WriteLineIf( OSUtils.TraceSwitch.TraceError, string.Format( "Unhandled Exception: {0}", e.Exception.Message ) );

			// These three exception types are swallowed and the app keeps running, with no message
			// box.
			if( e.Exception is System.Net.WebException || 
				e.Exception is System.IO.FileFormatException  ||
				e.Exception is System.NotSupportedException)
			{
				e.Handled = true;
				return;
			}

			// display a meaningful message
			//
			SkinManager.Current.CurrentSkin?.SkinObject?.ShowMessageBox( string.Format( "An Exception has occurred:\r\n{0}", e.Exception.Message),
				"Yahoo! Messenger for Vista", MessageBoxButton.OK, MessageBoxImage.Error );

			e.Handled = true;

			// Gracefully shut down this app
			//
			Trace.WriteLine( "*** shutting down Session\r\n\r\n" );

			// The process exits with code -1 to mark an abnormal end.
			this.Shutdown( -1 );
		}

		public Window FindWindow( string name )
		{
			// Matches on the window's Name property, not its title, and returns the first match in
			// Windows order, or null if none matches.
			foreach( Window w in Windows )
				if( w.Name == name )
					return w;

			return null;
		}
	}
}
