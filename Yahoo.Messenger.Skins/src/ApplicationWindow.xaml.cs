/*
 * Hosts the sign-in view and the contact list view in one top-level window and switches between
 * them as the session signs on and off. Session events drive a "LoginBoard" or "LogoutBoard"
 * storyboard. UpdateStoryboard first rewrites the storyboard's untargeted Left/Top/Width/Height
 * animations to the stored geometry. When the storyboard completes, the handler swaps the visible
 * view, sets the window bounds, minimum sizes and resize grip, and starts a one-shot opacity
 * check. IsAnimating is shared state that keeps size changes and preference resets from touching
 * contact geometry during a transition. Child view references come from XAML Loaded handlers, so
 * they stay null until those fire.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Yahoo.Messenger.Skins.Preferences;
using Yahoo.Messenger.YmCore;
using Yahoo.Messenger.YmCore.Preferences;
using Yahoo.Shared;
using Yahoo.SharedWPF;
using Yahoo.Shared.Behaviors.WPF;
using BralaNex;

namespace Yahoo.Messenger.Skins
{
	public partial class ApplicationWindow : YmDefaultBaseWindow
	{
		/// <summary>
		/// Fixed width of the sign-in view. It is the measure constraint and the forced width every
		/// time the login size is recomputed.
		/// </summary>
		public static int s_LoginWindowWidth = 400;

		private Point _loginLocation = new Point(0.0, 0.0);
		/// <summary>
		/// Starting login size. LoginWindow_Loaded replaces it once the sign-in view has been
		/// measured.
		/// </summary>
		private Size _loginSize = new Size((double)ApplicationWindow.s_LoginWindowWidth, 350.0);
		/// <summary>
		/// A new timer is created after each completed transition. Its handler stops it on the
		/// first tick, so it fires once per transition.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer _checkOpacityTimer;

		private Grid _mainGrid;
		private MainWindow _contactWindow;
		private LoginWindow _loginWindow;
		/// <summary>
		/// True from the start of a storyboard until its Completed handler runs, or until the
		/// opposite transition cancels it.
		/// </summary>
		private bool _isAnimating;

		public ApplicationWindow()
		{
			this.CausesAppShutdown = true;

			this.Loaded   += new RoutedEventHandler(this.ApplicationWindow_Loaded);
			this.Unloaded += new RoutedEventHandler(this.ApplicationWindow_Unloaded);
			this.SizeChanged   += new SizeChangedEventHandler(this.ApplicationWindow_SizeChanged);
			this.StateChanged  += new EventHandler(this.ApplicationWindow_StateChanged);

			InitializeComponent();

			// With desktop composition on, the window starts fully opaque and the attached load
			// and unload animation behaviors are turned off.
			if (DesktopWindowManager.Current.IsCompositionEnabled)
			{
				this.Opacity = 1;
				AnimationBehaviorHost.SetLoadedBehavior(this, LoadedBehavior.Disable);
				AnimationBehaviorHost.SetUnloadedBehavior(this, UnloadedBehavior.Disable);
			}

			// A reset of appearance preferences reapplies the stored contact geometry to this
			// window (see AppearancePrefs_SettingsReset).
			AppearancePrefs.Instance.SettingsReset += new EventHandler(this.AppearancePrefs_SettingsReset);

			// Routes the application-wide Shutdown command to this window. CanExecute always
			// reports true, so the command is enabled wherever this window is in the route.
			this.CommandBindings.Add(new CommandBinding(YmAppCommands.Shutdown, new ExecutedRoutedEventHandler(this.AppCommands_Shutdown_Execute), new CanExecuteRoutedEventHandler(this.AppCommands_Shutdown_CanExecute)));
		}
	
		protected override void OnSourceInitialized(EventArgs e)
		{
			// Topmost is set when the native window is created and cleared in the Loaded handler,
			// so the window stays above others only during startup.
			this.Topmost = true;
			base.OnSourceInitialized(e);
		}

		void ApplicationWindow_StateChanged(object sender, EventArgs e)
		{
			// A minimized window on Vista or later gives back its working set. Other states do
			// nothing.
			if (this.WindowState == WindowState.Minimized)
			{
				if (OSUtils.IsWindowsVistaOrHigher)
				{
					OSUtils.TrimWorkingSet();
				}
			}
		}

		void ApplicationWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// These subscriptions are made on Loaded and removed on Unloaded. A forced logout
			// shares the PreviewLoggedOut handler, so it plays the same logout transition.
			SessionManager.Current.PreviewLoggedOn  += new EventHandler<LoginEventArgs>(this.SessionManager_PreviewLoggedOn);
			SessionManager.Current.PreviewLoggedOut += new EventHandler<LoginEventArgs>(this.SessionManager_PreviewLoggedOut);
			SessionManager.Current.ForcefullyLoggedOut += new EventHandler<LoginEventArgs>(this.SessionManager_PreviewLoggedOut);

			SessionManager.Current.LoginFailed += new EventHandler<LoginFailedArgs>(this.SessionManager_LoginFailed);

			SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(this.SystemEvents_PowerModeChanged);
			this.Topmost = false;
		}

		void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			// Only Suspend acts: it asks the session to log off. Resume and the other power modes
			// are ignored.
			if (e.Mode == PowerModes.Suspend)
			{
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceInfo, String.Format("PowerMode = {0}, attempting log off", e.Mode.ToString()));
				YmCore.SessionManager.Current.AttemptLogoff();
			}
		}

		void ApplicationWindow_Unloaded(object sender, RoutedEventArgs e)
		{
			// Removal uses new delegate instances, which works because delegates compare equal by
			// target and method.
			this.Loaded   -= new RoutedEventHandler(this.ApplicationWindow_Loaded);
			this.Unloaded -= new RoutedEventHandler(this.ApplicationWindow_Unloaded);
			this.SizeChanged -= new SizeChangedEventHandler(this.ApplicationWindow_SizeChanged);
			this.StateChanged -= new EventHandler(this.ApplicationWindow_StateChanged);

			SessionManager.Current.PreviewLoggedOn  -= new EventHandler<LoginEventArgs>(this.SessionManager_PreviewLoggedOn);
			SessionManager.Current.PreviewLoggedOut -= new EventHandler<LoginEventArgs>(this.SessionManager_PreviewLoggedOut);
			SessionManager.Current.ForcefullyLoggedOut -= new EventHandler<LoginEventArgs>(this.SessionManager_PreviewLoggedOut);

			SessionManager.Current.LoginFailed -= new EventHandler<LoginFailedArgs>(this.SessionManager_LoginFailed);

			SystemEvents.PowerModeChanged -= new PowerModeChangedEventHandler(this.SystemEvents_PowerModeChanged);
		}

		protected override bool UserApprovesClose()
		{
			// The prompt appears only when a conversation window is open and no approved shutdown
			// is closing the window. Answering No returns false, so the window stays open.
			if (ConversationWindow.AllWindows.Count > 0 && !YmDefaultSkin.ShuttingDown)
			{
				MessageBoxResult result = StyledMessageBox.Show(Application.Current.MainWindow, "There are one or more open conversations.  Do you still wish to sign out?", "Yahoo! Messenger Sign Out", MessageBoxButton.YesNo);

				if (result == MessageBoxResult.No)
					return false;
			}

			return base.UserApprovesClose();
		}

		protected override void OnDragMoveComplete()
		{
			base.OnDragMoveComplete();

			// The drag end is stored as the position of the view in use. With no current user that
			// is the sign-in view, so the contact position in preferences is left alone.
			if (YmCore.SessionManager.Current.CurrentUser == null)
			{
				this.LoginWindowLocation = new Point(this.Left, this.Top);
			}
			else
			{
				this.ContactWindowLocation = new Point(this.Left, this.Top);
			}
		}

		void AppearancePrefs_SettingsReset(object sender, EventArgs e)
		{
			// Acts only while loaded, not mid-transition and signed in. In other cases the login
			// completion handler applies the stored contact geometry later.
			if (this.IsLoaded && !this.IsAnimating && YmCore.SessionManager.Current.CurrentUser != null)
			{
				this.Width  = ContactWindowSize.Width;
				this.Height = ContactWindowSize.Height;
				this.Left   = ContactWindowLocation.X;
				this.Top    = ContactWindowLocation.Y;
			}
		}

		void ApplicationWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Storyboards animate Width and Height, which raises SizeChanged. The IsAnimating
			// guard keeps those intermediate sizes, and any signed-out size, out of the stored
			// contact size.
			if (this.IsLoaded && !this.IsAnimating && YmCore.SessionManager.Current.CurrentUser != null)
			{
				this.ContactWindowSize = new Size(this.ActualWidth, this.ActualHeight);
			}
		}

		void AppCommands_Shutdown_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			// The current skin can veto shutdown, and returning here leaves the application
			// running.
			if (!YmCore.SkinManager.Current.CurrentSkin.SkinObject.UserApprovesShutdown())
				return;

			// The exit code defaults to 0. A parameter of 3 or "3" becomes 3, and one that fails
			// with a cast or format error leaves 0.
			int exitCode = 0;

			if (e.Parameter != null)
			{
				try
				{
					exitCode = Convert.ToInt32(e.Parameter);
				}
				catch (InvalidCastException) { }
				catch (FormatException) { }
			}

			// The flag is set before Shutdown so UserApprovesClose skips the open-conversation
			// prompt while the shutdown closes this window.
			YmDefaultSkin.ShuttingDown = true;
			Application.Current.Shutdown(exitCode);
		}

		void AppCommands_Shutdown_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// A null or empty suffix does nothing. "LoggedOut" pins the minimum and current size to
		/// the login size and hides the grip. "LoggedIn" lowers the minimums to 146 by 400 and
		/// shows the grip, leaving Width and Height to the caller. Any other suffix only performs
		/// the grip lookup.
		/// </summary>
		private void ApplyStyle(string suffix)
		{
			if (String.IsNullOrEmpty(suffix))
				return;

			// The resize grip is found by searching this window's visual tree.
			ResizeGrip grip = WpfUtils.GetVisualChildOfType(this, typeof(ResizeGrip)) as ResizeGrip;

			switch (suffix)
			{
				case "LoggedOut":
					{
						this.MinWidth = LoginWindowSize.Width;
						this.Width = LoginWindowSize.Width;
						this.MinHeight = LoginWindowSize.Height;
						this.Height = LoginWindowSize.Height;

						grip.Visibility = Visibility.Hidden;

						break;
					}

				case "LoggedIn":
					{
						this.MinWidth = 146;
						this.MinHeight = 400;
						grip.Visibility = Visibility.Visible;

						break;
					}
			}
		}

		protected override void OnContentRendered(EventArgs e)
		{
			// Runs after the first render: the splash is dismissed and the signed-out style is
			// applied if no one is signed in.
			base.OnContentRendered(e);

			(Application.Current as YmAppBase).KillSplash();

			if (YmCore.SessionManager.Current.Mode == SessionManager.LoginMode.LoggedOut)
			{
				ApplyStyle("LoggedOut");
			}

			this.Left = this.Left;
			this.Top = this.Top;

			// The starting position becomes the login location, so the first logout animation
			// returns the window here.
			this.LoginWindowLocation = new Point(this.Left, this.Top);

			// Default smileys come from a packed XAML resource in the default skin assembly.
			PopulateDefaultSmileys();
			PopulateDefaultSounds();
		}

		private static void PopulateDefaultSmileys()
		{
			SmileyManager.Load(@"/Yahoo.Messenger.Skins.YmDefault;component/resources/smileys/smileys.xaml");
		}

		void PopulateDefaultSounds()
		{
			// The sound list is emptied first, then the ten named sounds are registered under
			// their keys.
			SoundManager.Clear();

			SoundManager.Add(new Sound("alert", @"resources/sounds/alert.aif"));
			SoundManager.Add(new Sound("buzz", @"resources/sounds/buzz.aif"));
			SoundManager.Add(new Sound("contact_offline", @"resources/sounds/contact_offline.aif"));
			SoundManager.Add(new Sound("contact_online", @"resources/sounds/contact_online.aif"));
			SoundManager.Add(new Sound("login", @"resources/sounds/login.aif"));
			SoundManager.Add(new Sound("logout", @"resources/sounds/logout.aif"));
			SoundManager.Add(new Sound("receive_message", @"resources/sounds/receive_message.aif"));
			SoundManager.Add(new Sound("request_webcam", @"resources/sounds/request_webcam.aif"));
			SoundManager.Add(new Sound("send_message", @"resources/sounds/send_message.aif"));
			SoundManager.Add(new Sound("webcam_on", @"resources/sounds/webcam_on.aif"));
		}

		/// <summary>
		/// Walks a storyboard tree recursively. Only DoubleAnimations without a TargetName are
		/// changed, and these act on the object passed to Begin, here this window. Left and Top
		/// receive the new To. Width and Height receive a new To, and a From too if one was already
		/// set. Other property paths are left untouched.
		/// </summary>
		private void UpdateStoryboard(ParallelTimeline sb, Point loc, Size size)
		{
			if (sb == null)
				return;

			foreach (Timeline child in sb.Children)
			{
				if (child is ParallelTimeline)
				{
					UpdateStoryboard(child as ParallelTimeline, loc, size);
				}
				else if ((child is DoubleAnimation) && (String.IsNullOrEmpty(Storyboard.GetTargetName(child))))
				{
					DoubleAnimation da = child as DoubleAnimation;
					PropertyPath pp = Storyboard.GetTargetProperty(child);

					if (pp != null)
					{
						switch (pp.Path)
						{
							case "Left":
								da.To = loc.X;
								break;

							case "Top":
								da.To = loc.Y;
								break;

							case "Width":
								{
									if (da.From != null)
										da.From = size.Width;

									da.To = size.Width;
								}
								break;

							case "Height":
								{
									if (da.From != null)
										da.From = size.Height;

									da.To = size.Height;
								}
								break;
						}
					}
				}
			}
		}

        void SessionManager_PreviewLoggedOn(object sender, LoginEventArgs e)
        {
			if (this.IsLoaded == false)
			{
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceVerbose, String.Format("application got PreviewLoggedOn event when unloaded"));
			}
			else
			{
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceVerbose, String.Format("got PreviewLoggedOn event"));
			}

			// The tray icon switches to the online icon, read from a resource stream in the
			// default skin assembly.
			Uri iconUri = new Uri(@"/Yahoo.Messenger.Skins.YmDefault;component/resources/Icons/online.ico", UriKind.RelativeOrAbsolute);
			System.Windows.Resources.StreamResourceInfo info = Application.GetResourceStream(iconUri);

			(Application.Current as YmAppBase).SystemTrayIcon.Icon = new System.Drawing.Icon(info.Stream);

			// A logout transition still running is stopped, and its opacity animation on the
			// sign-in view is cleared, before the login storyboard begins.
			if (this.IsAnimating == true)
			{
				Storyboard logoutboard = this.TryFindResource("LogoutBoard") as Storyboard;

				if (logoutboard != null)
				{
					logoutboard.Stop(this);
					this.LoginWindow.BeginAnimation(UIElement.OpacityProperty, null);
					this.IsAnimating = false;
				}
			}

			Storyboard sb = this.TryFindResource("LoginBoard") as Storyboard;

			if (sb != null)
			{
				// With FillBehavior.Stop, animated values fall back to their base values when the
				// storyboard ends. That is why the completion handler sets Left, Top, Width and
				// Height explicitly.
				sb.FillBehavior = FillBehavior.Stop;

				this.UpdateStoryboard(sb, this.ContactWindowLocation, this.ContactWindowSize);

				EventHandler eh = null;
				// The handler detaches itself on the first Completed, so the shared storyboard
				// resource does not run stale handlers on its next use.
				eh = new EventHandler(delegate(Object s1, EventArgs e1)
				{
					sb.Completed -= eh;
					Trace.WriteLineIf(OSUtils.TraceSwitch.TraceInfo, String.Format("login animation complete."));

					this.LoginWindow.Visibility = Visibility.Hidden;
					this.LoginWindow.Opacity = 0.0;

					this.ContactWindow.BeginAnimation(UIElement.OpacityProperty, null);
					this.ContactWindow.Visibility = Visibility.Visible;
					this.ContactWindow.Opacity = 1.0;

					this.Left = ContactWindowLocation.X;
					this.Top = ContactWindowLocation.Y;
					this.Width = ContactWindowSize.Width;
					this.Height = ContactWindowSize.Height;

					this.ApplyStyle("LoggedIn");
					this.IsAnimating = false;

					this.Opacity = 1.0;

					// Three seconds after the swap, CheckOpacityTimer_Tick forces the visible view
					// to full opacity.
					_checkOpacityTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
					_checkOpacityTimer.Tick += new EventHandler(CheckOpacityTimer_Tick);
					_checkOpacityTimer.Interval = TimeSpan.FromSeconds(3);
					_checkOpacityTimer.Start();
				});

				sb.Completed += eh;

				// Minimums are zeroed so the animation can pass through sizes below the sign-in
				// limits. ApplyStyle sets them again at completion.
				this.MinWidth = 0;
				this.MinHeight = 0;

				this.ContactWindow.Visibility = Visibility.Visible;

				this.IsAnimating = true;

				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceInfo, String.Format("starting login animation..."));
				this.ContactWindow.BeginAnimation(UIElement.OpacityProperty, null);
				// Begin with isControllable true is what lets the logout handler call Stop(this)
				// on this storyboard.
				sb.Begin(this, true);
			}
			else
			{
				// Without the storyboard the swap happens at once, with the same end state as the
				// completion handler but without the timer or the window opacity reset.
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError, String.Format("cannot run LoginBoard animation"));

				this.LoginWindow.Visibility = Visibility.Hidden;
				this.LoginWindow.Opacity = 0.0;

				this.ContactWindow.Visibility = Visibility.Visible;
				this.ContactWindow.Opacity = 1.0;

				this.Left = ContactWindowLocation.X;
				this.Top = ContactWindowLocation.Y;
				this.Width = ContactWindowSize.Width;
				this.Height = ContactWindowSize.Height;

				this.ApplyStyle("LoggedIn");
				this.IsAnimating = false;
			}

			// The working set is trimmed after a delay of 6000 milliseconds.
			OSUtils.TrimWorkingSetDelayed(6000);
        }

		/// <summary>
		/// One-shot: the timer stops itself first. It checks the view matching the current mode. If
		/// that view's opacity is not 1, any animation still holding the value is removed, then the
		/// local opacity is set to 1. Modes other than LoggedIn and LoggedOut do nothing.
		/// </summary>
		void CheckOpacityTimer_Tick(object sender, EventArgs e)
		{
			_checkOpacityTimer.Stop();

			if (SessionManager.Current.Mode == SessionManager.LoginMode.LoggedIn)
			{
				if (this.ContactWindow.Opacity != 1)
				{
					ValueSource valueSource = DependencyPropertyHelper.GetValueSource(this.ContactWindow, UIElement.OpacityProperty);

					if (valueSource.IsAnimated)
					{
						Trace.WriteLineIf(OSUtils.TraceSwitch.TraceVerbose, String.Format("ContactWindow Opacity still animating!"));
						this.ContactWindow.BeginAnimation(UIElement.OpacityProperty, null);
					}

					this.ContactWindow.Opacity = 1.0;
				}
			}
			else if (SessionManager.Current.Mode == SessionManager.LoginMode.LoggedOut)
			{
				if (this.LoginWindow.Opacity != 1)
				{
					ValueSource valueSource = DependencyPropertyHelper.GetValueSource(this.LoginWindow, UIElement.OpacityProperty);

					if (valueSource.IsAnimated)
					{
						Trace.WriteLineIf(OSUtils.TraceSwitch.TraceVerbose, String.Format("LoginWindow Opacity still animating!"));
						this.LoginWindow.BeginAnimation(UIElement.OpacityProperty, null);
					}

					this.LoginWindow.Opacity = 1.0;
				}
			}
		}

		void SessionManager_LoginFailed(object sender, LoginFailedArgs e)
		{
			// A failed login reuses the logout transition and passes null arguments, which that
			// handler never reads.
			SessionManager_PreviewLoggedOut(sender, null);
		}

        void SessionManager_PreviewLoggedOut(object sender, LoginEventArgs e)
        {
			if (this.IsLoaded == false)
			{
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceVerbose, String.Format("application got PreviewLoggedOut event when unloaded"));
			}
			else
			{
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceVerbose, String.Format("got PreviewLoggedOut event"));
			}

			Uri iconUri = new Uri(@"/Yahoo.Messenger.Skins.YmDefault;component/resources/Icons/offline.ico", UriKind.RelativeOrAbsolute);
			System.Windows.Resources.StreamResourceInfo info = Application.GetResourceStream(iconUri);

			(Application.Current as YmAppBase).SystemTrayIcon.Icon = new System.Drawing.Icon(info.Stream);

			// Mirrors the login handler: a running login transition is stopped and the contact
			// view is made transparent before the logout storyboard starts.
			if (this.IsAnimating == true)
			{
				Storyboard loginboard = this.TryFindResource("LoginBoard") as Storyboard;

				if (loginboard != null)
				{
					loginboard.Stop(this);
					this.ContactWindow.BeginAnimation(UIElement.OpacityProperty, null);
					this.ContactWindow.Opacity = 0.0;
					this.IsAnimating = false;
				}
			}

			Storyboard sb = this.TryFindResource("LogoutBoard") as Storyboard;

			if (sb != null)
			{
				sb.FillBehavior = FillBehavior.Stop;

				// The sign-in view is measured at the fixed width with a 2000 height bound, so its
				// desired height becomes the login height. For example, a desired 380 gives 400 by
				// 380, and the LoginWindowSize setter turns any height under 100 into 392.
				this.LoginWindow.Measure(new Size((double)ApplicationWindow.s_LoginWindowWidth, 2000));
				Size stdSize = this.LoginWindow.DesiredSize;
				stdSize.Width = (double)ApplicationWindow.s_LoginWindowWidth;
				this.LoginWindowSize = stdSize;

				this.UpdateStoryboard(sb, this.LoginWindowLocation, this.LoginWindowSize);

				EventHandler eh = null;
				eh = new EventHandler(delegate(Object s1, EventArgs e1)
				{
					sb.Completed -= eh;
					Trace.WriteLineIf(OSUtils.TraceSwitch.TraceInfo, String.Format("logout animation complete, mode={0}.", SessionManager.Current.Mode.ToString()));

					this.ContactWindow.Visibility = Visibility.Hidden;
					this.ContactWindow.Opacity = 0.0;

					this.LoginWindow.BeginAnimation(UIElement.OpacityProperty, null);
					this.LoginWindow.Visibility = Visibility.Visible;
					this.LoginWindow.Opacity = 1.0;
					// Keyboard focus returns to the user ID field on the sign-in view.
					this.LoginWindow.FocusUserId();

					this.Left = LoginWindowLocation.X;
					this.Top = LoginWindowLocation.Y;
					this.Width = LoginWindowSize.Width;
					this.Height = LoginWindowSize.Height;

					this.ApplyStyle("LoggedOut");
					this.IsAnimating = false;

					_checkOpacityTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
					_checkOpacityTimer.Tick += new EventHandler(CheckOpacityTimer_Tick);
					_checkOpacityTimer.Interval = TimeSpan.FromSeconds(3);
					_checkOpacityTimer.Start();
				});

				sb.Completed += eh;

				// IsAnimating is set before the minimums are zeroed, so any size change that
				// causes is not saved as the contact size.
				this.IsAnimating = true;

				this.MinWidth = 0;
				this.MinHeight = 0;

				// The sign-in view becomes visible at opacity 0, with any leftover opacity
				// animation cleared, before the storyboard begins.
				this.LoginWindow.BeginAnimation(UIElement.OpacityProperty, null);
				this.LoginWindow.Opacity = 0.0;
				this.LoginWindow.Visibility = Visibility.Visible;

				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceInfo, String.Format("starting logout animation..."));
				sb.Begin(this, true);
			}
			else
			{
				// When LogoutBoard is missing only the error is traced; the views and the window
				// bounds stay as they are.
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError, String.Format("cannot run LogoutBoard animation"));
			}
        }

		private void MainGrid_Loaded(object sender, RoutedEventArgs e)
		{
			this.MainGrid = sender as Grid;

			// NaN width and height mean Auto, so the grid follows the window's size instead of a
			// fixed size.
			this.MainGrid.Width = Double.NaN;
			this.MainGrid.Height = Double.NaN;
		}

		/// <summary>
		/// This setter and those of the other properties below raise PropertyChanged only when the
		/// value actually changes.
		/// </summary>
		public Grid MainGrid
		{
			get { return _mainGrid; }
			protected set
			{
				if (_mainGrid != value)
				{
					_mainGrid = value;
					this.RaisePropertyChanged("MainGrid");
				}
			}
		}

		private void ContactWindow_Loaded(object sender, RoutedEventArgs e)
		{
			this.ContactWindow = sender as MainWindow;
		}

		public MainWindow ContactWindow
		{
			get { return _contactWindow; }
			protected set
			{
				if (_contactWindow != value)
				{
					_contactWindow = value;
					this.RaisePropertyChanged("ContactWindow");
				}
			}
		}

		private void LoginWindow_Loaded(object sender, RoutedEventArgs e)
		{
			this.LoginWindow = sender as LoginWindow;
			// These handlers are removed in LoginWindow_Unloaded, which also clears the reference.
			this.LoginWindow.Unloaded += new RoutedEventHandler(LoginWindow_Unloaded);
			this.LoginWindow.ForceSizeChanged += new EventHandler<EventArgs>(LoginWindow_ForceSizeChanged);

			// Same measurement as the logout path, so the login size is known before the first
			// logout.
			this.LoginWindow.Measure(new Size((double)ApplicationWindow.s_LoginWindowWidth, 2000));
			Size stdSize = this.LoginWindow.DesiredSize;
			stdSize.Width = (double)ApplicationWindow.s_LoginWindowWidth;
			this.LoginWindowSize = stdSize;
		}

		/// <summary>
		/// When the sign-in view forces a new height, the stored login height and the window height
		/// both follow it, and the width stays fixed.
		/// </summary>
		void LoginWindow_ForceSizeChanged(object sender, EventArgs e)
		{
			this.LoginWindowSize = new Size(this.LoginWindowSize.Width, this.LoginWindow.Height);
			this.Height = this.LoginWindow.Height;
		}

		private void LoginWindow_Unloaded(object sender, RoutedEventArgs e)
		{
			this.LoginWindow.Unloaded -= new RoutedEventHandler(LoginWindow_Unloaded);
			this.LoginWindow.ForceSizeChanged -= new EventHandler<EventArgs>(LoginWindow_ForceSizeChanged);
			this.LoginWindow = null;
		}

		public LoginWindow LoginWindow
		{
			get { return _loginWindow; }
			protected set
			{
				if (_loginWindow != value)
				{
					_loginWindow = value;
					this.RaisePropertyChanged("LoginWindow");
				}
			}
		}

		public Point LoginWindowLocation
		{
			get { return _loginLocation; }
			set
			{
				if (_loginLocation != value)
				{
					_loginLocation = value;
					this.RaisePropertyChanged("LoginWindowLocation");
				}
			}
		}

		/// <summary>
		/// The stored value is compared before clamping. A width under 100 becomes 400 and a height
		/// under 100 becomes 392. For example, setting 400 by 50 stores 400 by 392.
		/// </summary>
		public Size LoginWindowSize
		{
			get { return _loginSize; }
			set
			{
				if (_loginSize != value)
				{
					_loginSize = value;

					if (value.Height < 100)
						_loginSize.Height = 392;

					if (value.Width < 100)
						_loginSize.Width = 400;

					this.RaisePropertyChanged("LoginWindowSize");
				}
			}
		}

		/// <summary>
		/// Backed by AppearancePrefs, so contact geometry persists there and a reset of the
		/// preferences is seen on the next read. Each set also writes the local settings path to
		/// the console.
		/// </summary>
		public Point ContactWindowLocation
		{
			get
			{
				return AppearancePrefs.Instance.ContactWindowPoint;
			}
			set
			{
				Console.WriteLine("Settings stored in : {0}", System.Windows.Forms.Application.LocalUserAppDataPath);
				if (AppearancePrefs.Instance.ContactWindowPoint != value)
				{
					AppearancePrefs.Instance.ContactWindowPoint = value;
					this.RaisePropertyChanged("ContactWindowLocation");
				}
			}
		}

		public Size ContactWindowSize
		{
			get { return AppearancePrefs.Instance.ContactWindowSize; }
			set
			{
				if (AppearancePrefs.Instance.ContactWindowSize != value)
				{
					AppearancePrefs.Instance.ContactWindowSize = value;
					this.RaisePropertyChanged("ContactWindowSize");
				}
			}
		}

		/// <summary>
		/// While true, SizeChanged and AppearancePrefs resets leave the contact geometry alone, and
		/// each session handler stops the opposite storyboard before starting its own.
		/// </summary>
		public bool IsAnimating
		{
			get { return _isAnimating; }
			set
			{
				if (_isAnimating != value)
				{
					_isAnimating = value;
					this.RaisePropertyChanged("IsAnimating");
				}
			}
		}
	}
}
