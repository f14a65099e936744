/*
 * Runs the sign-in panel: it keeps the typed user id and live references to the password box,
 * user-id combo and message block, and turns Enter keys and the AttemptLogin command into
 * SessionManager.AttemptLogin calls. Session events show results in InfoMessage: logon saves the
 * recent-user list, failure picks a resource text, and a forced logout may start a Pinger. A
 * successful ping signs in again. Setting UserId or PasswordBox, or starting a sign-in, stops any
 * running pinger first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Input;
using System.Diagnostics;

using Yahoo.Messenger.YmCore;
using Yahoo.Messenger.YmCore.Preferences;
using BralaNex;

using Yahoo.Shared;

namespace Yahoo.Messenger.Skins
{
	/// <summary>
	/// Interaction logic for LoginWindow.xaml
	/// </summary>
	
	public partial class LoginWindow : BaseUserControl
	{

		#region Fields and Properties
		/// <summary>
		/// Placeholder put in the password box when a stored token exists for the remembered user;
		/// _DoSignIn compares against it so this text is never sent as a password.
		/// </summary>
		private static string PASSWORD_HIDE_STRING 
			= "********";
        
		private string	    _username;
		private string		_infoMessage			= string.Empty;
		private PasswordBox	_passwordBox;
		private TextBlock	_infoMessageTextBlock;
		private ComboBox	_cbUserId;

		public string UserId
		{
			set
			{
				// A new user id cancels any automatic reconnect started after a forced logout.
				_StopPinger();

				_username = value;

				// if the UserId keeps changing, blow away the duplicate password
				if (this.PasswordBox != null)
				{
					this.PasswordBox.Password = string.Empty;
				}

				this.RaisePropertyChanged("UserId");
			}

			get
			{
				return (_username);
			}
		}

		public PasswordBox PasswordBox
		{
			get
			{
				return (_passwordBox);
			}

			set
			{
				// Controls come and go through their Loaded and Unloaded handlers, so this swap
				// moves the Unloaded subscription from the old box to the new one.
				if (_passwordBox != value)
				{
					_StopPinger();

					if (_passwordBox != null)
					{
						_passwordBox.Unloaded -= PasswordBox_Unloaded;
					}

					_passwordBox = value;

					if (_passwordBox != null)
					{
						// Runs only after the field is set, because it writes to this.PasswordBox
						// through the UserId setter and the token check.
						UpdatePasswordInformation();
						
						_passwordBox.Unloaded += PasswordBox_Unloaded;
					}

					this.RaisePropertyChanged("PasswordBox");
				}
			}
		}

		public string InfoMessage
		{
			get 
			{
				return (_infoMessage);
			}

			set 
			{
				_infoMessage = value;
				
				this.RaisePropertyChanged("InfoMessage");
			}
		}

		private TextBlock InfoMessageTextBlock
		{
			get
			{
				return (_infoMessageTextBlock);
			}

			set
			{
				_infoMessageTextBlock = value;
			}
		}

		public ComboBox UserIdCombo
		{
			get
			{
				return (_cbUserId);
			}

			protected set
			{
				if (_cbUserId != value)
				{
					if (_cbUserId != null)
					{
						_cbUserId.Unloaded -= UserIdCombo_Unloaded;
					}

					_cbUserId = value;

					if (_cbUserId != null)
					{
                        // Each time the combo loads it takes keyboard focus.
                        _cbUserId.Focus();
                        
						_cbUserId.Unloaded += UserIdCombo_Unloaded;
					}
				}
			}
		}
		public static RoutedCommand AttemptLogin = new RoutedCommand("AttemptLogin", typeof(LoginWindow));
		public static RoutedCommand CancelLoginAttempt = new RoutedCommand("CancelLoginAttempt", typeof(LoginWindow));

        #endregion

		#region constructor
		public LoginWindow()
		{
			// Hooked before InitializeComponent so the handler is in place before the control can
			// load.
			Loaded += LoginWindow_Loaded;

			InitializeComponent();
			ConnectionPrefs.Instance.UpdateConfig();

			// Login & Logout events
			SessionManager.Current.PreviewLoggedOn += OnUserLoggedOn;
			SessionManager.Current.PreviewLoggedOut += OnUserLoggedOut;
			SessionManager.Current.ForcefullyLoggedOut += this.OnUserForcefullyLoggedOut;
			SessionManager.Current.LoginFailed += this.Current_LoginFailed;

			// wire up commands handlers
			this.CommandBindings.Add(new CommandBinding(BaseWindowCommands.ShowMenu, AppCommands_ShowMenu_Execute));
			this.CommandBindings.Add(new CommandBinding(AttemptLogin, AttemptLogin_Execute, AttemptLogin_CanExecute));
			this.CommandBindings.Add(new CommandBinding(CancelLoginAttempt, CancelLoginAttempt_Execute));
		}

		protected void LoginWindow_Loaded(object sender, RoutedEventArgs e)
		{
			this.Unloaded += LoginWindow_Unloaded;

			// This is an attempt at making sure the YMSG shuts down
			// if the LoginWindow is closed.
			this.RootWindow.CausesAppShutdown = true;
		}

		void LoginWindow_Unloaded(object sender, RoutedEventArgs e)
		{
			// Both lifetime handlers are removed here, so once the control unloads, a later Loaded
			// does not set CausesAppShutdown again.
			Loaded		-= LoginWindow_Loaded;
			Unloaded	-= LoginWindow_Unloaded;

			SessionManager.Current.PreviewLoggedOn		-= OnUserLoggedOn;
			SessionManager.Current.PreviewLoggedOut		-= OnUserLoggedOut;
			SessionManager.Current.ForcefullyLoggedOut	-= OnUserForcefullyLoggedOut;
			SessionManager.Current.LoginFailed -= this.Current_LoginFailed;
		}
		#endregion

		#region functions


		public void FocusUserId()
		{
			if (UserIdCombo != null)
			{
				UserIdCombo.Focus();
			}
		}

		private string StripAtYahoo(string strUserId)
		{
            int indexOf = -1;
            // Lower-cases only for the search, so the kept prefix keeps its case; a match at index
            // 0 is left alone.
            if ((indexOf = strUserId.ToLower().IndexOf("@yahoo")) > 0)
            {
                strUserId = UserId.Substring(0, indexOf);
            }
			return strUserId;
		}
		private void UpdatePasswordInformation()
		{
			if (GeneralApplicationPrefs.Instance.LastUserId != null && 
                GeneralApplicationPrefs.Instance.LastUserId.Length > 0 &&
				GeneralApplicationPrefs.Instance.RememberMyPassword)
			{
				// The UserId setter clears the password box, so the placeholder below is written
				// after that clearing.
				this.UserId = GeneralApplicationPrefs.Instance.LastUserId;
				string username = StripAtYahoo(this.UserId);

                string token = SessionManager.Current.getTokenCredentials(username);
				if (token != null)
				{
					PasswordBox.Password = PASSWORD_HIDE_STRING;
				}
				else if (PasswordBox.Password == PASSWORD_HIDE_STRING)
				{
					PasswordBox.Password = string.Empty;
				}
			}
			else
			{
				this.UserId = string.Empty;
			}
		}

		private void PasswordBox_Loaded(object sender, RoutedEventArgs e)
		{
			this.PasswordBox = sender as PasswordBox;
		}

		private void PasswordBox_Unloaded(object sender, RoutedEventArgs e)
		{
			this.PasswordBox = null;
		}

		protected void InfoMessageTextBlockLoaded(object sender, EventArgs args)
		{
			this.InfoMessageTextBlock = sender as TextBlock;
		}

		private void UserIdCombo_Loaded(object sender, EventArgs e)
		{
			this.UserIdCombo = sender as ComboBox;
		}

		private void UserIdCombo_Unloaded(object sender, RoutedEventArgs e)
		{
			this.UserIdCombo = null;
		}

		private void _DoSignIn()
		{
			_StopPinger();

			this.InfoMessage = string.Empty;

			string strUserId = StripAtYahoo(this.UserId);

			// The password is null when the box is missing or still shows the placeholder; for
			// example "********" becomes null, while "abc" is passed as typed. The third argument
			// is the inverse of SigninInvisibly.
			YCPError err = SessionManager.Current.AttemptLogin(strUserId, (null != this.PasswordBox && this.PasswordBox.Password != PASSWORD_HIDE_STRING ? this.PasswordBox.Password : null), 
				!GeneralApplicationPrefs.Instance.SigninInvisibly, GeneralApplicationPrefs.Instance.RememberMyPassword);

			if (!err.Succeeded())
			{
				// The error string is tried as a resource key first, then the generic LoginFailed
				// text; if both are missing the message stays empty.
				String s = TryFindResource(err.errorString) as String;

				if (null == s)
				{
					s = TryFindResource("PELRAREX.LoginFailed") as String;
				}

				if (null != s)
				{
					this.InfoMessage = string.Format("{0}", s);
				}

				// Measures with the login width and a tall height bound, then takes the desired
				// height, so the panel grows to fit the error text; ForceSizeChanged tells
				// listeners about the new height.
				this.Measure(new Size(ApplicationWindow.s_LoginWindowWidth, 2000));

				this.Height = this.DesiredSize.Height;

				if (null != this.ForceSizeChanged)
				{
					this.ForceSizeChanged(this, new EventArgs());
				}
			}
		}

		private void OnUserLoggedOn(object sender, LoginEventArgs e)
		{
			// Without RememberMyPassword nothing is saved, and both the id and the password are
			// cleared after logon.
			if (GeneralApplicationPrefs.Instance.RememberMyPassword)
			{
				GeneralApplicationPrefs.Instance.LastUserId = this.UserId;
				System.Collections.ArrayList lastUsers = GeneralApplicationPrefs.Instance.LastUsers;
				// Recent users form a list capped at 10, with the oldest at index 0. An id already
				// listed is neither added nor moved; adding an 11th entry removes the first one.
				if (!lastUsers.Contains(this.UserId))
				{
					lastUsers.Add(this.UserId);
					while (lastUsers.Count > 10)
					{
						lastUsers.RemoveAt(0);
					}
				}

				GeneralApplicationPrefs.Instance.Save();
			}
			else
			{
				this.UserId = string.Empty;
				if (null != this.PasswordBox)
				{
					this.PasswordBox.Password = string.Empty;
				}
			}
		}

		private void OnUserLoggedOut(object sender, LoginEventArgs e)
		{
			Trace.WriteLineIf(OSUtils.TraceSwitch.TraceInfo, string.Format("Login Window - got OnUserLoggedOut"));
			this.InfoMessage = string.Empty;
			// Shows the panel again on logout, with any old message cleared.
			this.Visibility = Visibility.Visible;
		}

		void Current_LoginFailed(object sender, LoginFailedArgs e)
		{
			string s = null;

			switch(e.error.errorCode)
			{
				// These three codes share one wrong-name-or-password text; any other code is
				// looked up by its enum name.
				case YCPErrorCode.PasswordIncorrect:
				case YCPErrorCode.LoginUnknownError1:
				case YCPErrorCode.LoginUnknownError2:
					s = TryFindResource("IncorrectUsernamePassword") as String;
					break;
				default:
					s = TryFindResource(e.error.errorCode.ToString()) as String;
					break;
			}

			if (null == s)
			{
				s = TryFindResource("PELRAREX.General.BeginLoginFailed") as String;
				// The raw error string is added in brackets unless it is ServerClosedConnection.
				// If the general resource is missing, s is null, and C# string concatenation then
				// gives just "[error]".
				if (  null != e.error.errorString && e.error.errorString != "YMSG.ServerClosedConnection")
				{
					s += "[" + e.error.errorString + "]";
				}
			}

			if (null != s)
			{
				this.InfoMessage = string.Format("{0}", s);
			}

			if (null != this.PasswordBox)
			{
				// After any failure the password, or the placeholder, is cleared.
				this.PasswordBox.Password = string.Empty;
			}

		}

		void OnUserForcefullyLoggedOut(object sender, LoginEventArgs e)
		{
			string sError = "";
			if (e != null && e.FailArgs != null)
			{
				sError = e.FailArgs.error.errorString;
			}

			string origError = sError;

			// Any reason other than these two is shown as a network failure. For example
			// "YMSG.Foo" gives the NetworkFailure text followed by " [YMSG.Foo]", while
			// LoginAtOtherPlace gets no suffix.
			if (sError != "YMSG.LoginAtOtherPlace" && sError != "YMSG.MessengerSystemBusy")
			{
				// Startup was fine, but something went wrong with the connection and was shut down by YMSG
				sError = "YMSG.NetworkFailure";
			}

            this.Visibility = Visibility.Visible;
            this.InfoMessage = TryFindResource(sError) as String;
            if (this.InfoMessage != null && origError != "YMSG.LoginAtOtherPlace")
            {
                this.InfoMessage += " [" + origError + "]";
            }

			// if we are getting kicked out with a network error, start pinging to determine if we need to send a message
			// to the user that they have been logged out due to server connection failure
			if (sError == "YMSG.NetworkFailure" && _pinger == null)
			{
				_pingerStarted = DateTime.Now;
				_pinger = new Pinger();
				_pinger.Rate = 3;
				_pinger.PingSucceeded += new EventHandler(_pinger_PingSucceeded);
				_pinger.PingFailed += new PingFailedEventHandler(_pinger_PingFailed);
				_pinger.Server = ConnectionPrefs.Instance.ServerToPing;
				_pinger.Start();
			}
		}

		private Pinger _pinger = null;
		private DateTime _pingerStarted;
		/// <summary>
		/// Clears the field after Stop, so the null checks elsewhere treat the pinger as idle.
		/// </summary>
		private void _StopPinger()
		{
			if (null != _pinger)
			{
				_pinger.Stop();
				_pinger = null;
			}
		}

		private void _pinger_PingFailed(object sender, PingFailedEventArgs e)
		{
			// Each failed ping restarts the pinger until more than 30 seconds have passed since it
			// first started; then it stops and shows the ServerClosedConnection text. A failure at
			// 31 seconds ends the retries.
			TimeSpan timeSpanElapsed = DateTime.Now.Subtract(_pingerStarted);
			// If we try and timeout for 30 seconds then send out a network failure message...
			if (timeSpanElapsed.TotalSeconds > 30)
			{
				_StopPinger();
				string sError = TryFindResource("YMSG.ServerClosedConnection") as String;
				this.InfoMessage = sError;
			}
			else
				_pinger.Start();
		}

		private void _pinger_PingSucceeded(object sender, EventArgs e)
		{
			// Signs in again with the current id and password; _DoSignIn stops this pinger first.
			_DoSignIn();
		}

		private void OnPreviewUserIdKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Enter in the id field signs in only when a password, or the placeholder, is
				// present; otherwise it moves focus to the password box.
				if (null != this.PasswordBox && this.PasswordBox.Password.Length > 0)
				{
					_DoSignIn();
				}
				else if (null != this.PasswordBox)
				{
					this.PasswordBox.Focus();
				}
			}
		}

		private void OnPreviewPasswordKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Enter in the password field signs in even when the box is empty.
				_DoSignIn();
			}
		}

		public void cbSignInAutomatically_Loaded(object sender, RoutedEventArgs e)
		{
			CheckBox cb = sender as CheckBox;
			if (null != cb)
			{
				// The stored value is applied before the handlers are attached, so this first
				// assignment does not save preferences.
				cb.IsChecked = GeneralApplicationPrefs.Instance.SigninAutomatically;
				cb.Checked += new RoutedEventHandler(cbSignInAutomatically_Checked);
				cb.Unchecked += new RoutedEventHandler(cbSignInAutomatically_Checked);
				cb.Unloaded += new RoutedEventHandler(cbSignInAutomatically_Unloaded);
			}
		}

		public void cbSignInAutomatically_Checked(object sender, RoutedEventArgs e)
		{
			CheckBox cb = sender as CheckBox;
			if (null != cb)
			{
				// Checked and Unchecked both come here. Signing in automatically needs the remembered
				// password as well, so checking turns that on too.
				GeneralApplicationPrefs.Instance.SigninAutomatically = (cb.IsChecked == true);
				if (cb.IsChecked == true)
				{
					GeneralApplicationPrefs.Instance.RememberMyPassword = true;
				}
				GeneralApplicationPrefs.Instance.Save();
			}
		}

		public void cbSignInAutomatically_Unloaded(object sender, RoutedEventArgs e)
		{
			CheckBox cb = sender as CheckBox;
			if (null != cb)
			{
				cb.Loaded -= new RoutedEventHandler(cbSignInAutomatically_Loaded);
				cb.Unloaded -= new RoutedEventHandler(cbSignInAutomatically_Unloaded);
				cb.Checked -= new RoutedEventHandler(cbSignInAutomatically_Checked);
				cb.Unchecked -= new RoutedEventHandler(cbSignInAutomatically_Checked);
			}
		}

		private void AppCommands_ShowMenu_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			// The menu opens only when a Button raised the command; it opens below that button,
			// and a second press closes it.
			Button b = e.OriginalSource as Button;
			if (null != b)
			{
				theMenuView.PlacementTarget = b;
				theMenuView.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
				theMenuView.AutoClose = PopupControl.AutoCloseMode.SelectClose;
				if (theMenuView.IsOpen)
				{
					theMenuView.IsOpen = false;
				}
				else
				{
					theMenuView.IsOpen = true;
				}
			}
		}

		private void AttemptLogin_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			_DoSignIn();
		}

		private void AttemptLogin_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// The placeholder counts as a non-empty password, so a remembered user can sign in
			// without typing one.
			e.CanExecute = (null != this.PasswordBox && this.PasswordBox.Password.Length > 0 && null != this.UserIdCombo && this.UserIdCombo.Text.Length > 0);
		}

		private void CancelLoginAttempt_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			// Hands cancellation to SessionManager; the panel's own state is left unchanged.
			SessionManager.Current.cancelLogin();
		}


#endregion

		#region events

		/// <summary>
		/// Raised after _DoSignIn resizes the panel to fit a failure message.
		/// </summary>
		public event EventHandler<EventArgs> ForceSizeChanged;
		#endregion
	}
}
