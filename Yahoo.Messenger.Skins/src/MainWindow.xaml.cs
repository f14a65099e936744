/*
 * Hosts the contacts list: it binds a grouped, filterable, zoomable buddy list to the session's
 * current user and routes the list's menus, keys, mouse, drag and file-drop input to routed
 * command handlers. The constructor registers the command bindings and the session and preference
 * subscriptions, and the Unloaded handler removes those same subscriptions. The list is a
 * CollectionViewSource built lazily in BuddyListCvs. It reads a CompositeCollection of the current
 * user's buddies plus at most one not-yet-added user matching the typed filter text. Refreshes of
 * that view are merged through m_refreshBuddyListStatus and held back while batch operations,
 * context menus or the group popups are active, then run on the dispatcher at Background priority.
 * Selection is tracked through LastSelectedItem and CurrentlySelectedUser and re-applied by
 * ShowSelection after refreshes and focus changes.
 */
#region Using Declarations

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Timers;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using Yahoo.Shared;
using Yahoo.SharedWPF;
using Yahoo.Messenger.Skins.Preferences;
using Yahoo.Messenger.StatusMenuControl;
using Yahoo.Messenger.YmAppServices;
using Yahoo.Messenger.YmCore;
using Yahoo.Messenger.YmCore.Preferences;
using BralaNex;
using System.Collections.ObjectModel;
using System.Resources;
using System.Windows.Media.Animation;

#endregion

namespace Yahoo.Messenger.Skins
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : BaseUserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Every constructor call overwrites this, so when several instances exist (the full list
		/// and mini windows showing one group) it holds the one constructed last. The rename
		/// handler refreshes the list through this reference rather than through its own instance.
		/// </summary>
		public static MainWindow CurrentMainWindow = null;

		#region INotifyPropertyChanged Implementation

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised by the IsShowingZoomSlider, CurrentlySelectedUser and IsGroupingBuddyList setters
		/// only when the value actually changes. The FilterString setter also raises it only on
		/// change, while the BuddyListCvs setter raises it on every assignment.
		/// </summary>
		protected void RaisePropertyChanged(string propName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// Holds one DeferRefresh token per pending batch operation. Tokens are added at the end
		/// and disposed from the front, and while any remain DoRefreshBuddyListCvs does nothing.
		/// </summary>
		readonly private System.Collections.Generic.List<IDisposable> _batchOperationList = new System.Collections.Generic.List<IDisposable>();
		/// <summary>
		/// Mirrors the autocomplete box text. An empty string means no search, which switches
		/// sorting back to group order and shows contacts according to the offline preference.
		/// </summary>
		private string _filterString = "";
		/// <summary>
		/// Null until the list's Loaded event runs, so handlers that dereference it expect the list
		/// to be loaded already.
		/// </summary>
		private ListBox _buddyList = null;
		private TextBox _autocompleteTextBox = null;
		/// <summary>
		/// True between the view's BeginRefresh and RefreshComplete notifications. These only
		/// arrive when the view implements INotifyViewRefresh.
		/// </summary>
		private bool _isCvsViewRefreshing = false;
		private DisplayImageChooser _displayImageChooser = null;
		/// <summary>
		/// Filled by the move-to-group CanExecute handler with the group names the selected user is
		/// not in, and read by the matching Execute handler as the popup's source.
		/// </summary>
		private Yahoo.Messenger.YmCore.GroupNameManager _otherGroups = null;
		/// <summary>
		/// Chosen in GroupMouseDownHandler from the online/offline counts of the right-clicked
		/// group. ToggleStealthSetting_Execute then assigns it to every buddy of that group.
		/// </summary>
		private BralaNex.StealthSetting _stealthSettingForGroup = BralaNex.StealthSetting.YVIS_NONE;
		private bool _isShowingZoomSlider = false;

		/// <summary>
		/// The view's current item (a user row or a group header). Its setter also derives
		/// CurrentlySelectedUser, which is null when a group header is current.
		/// </summary>
		private FlatCollectionViewItem _lastSelectedItem = null;
		private DiabloBaseUser _currentlySelectedUser = null;

		private bool _isGroupingBuddyList;
		private CollectionViewSource _buddyListCvs;
		private ICollectionView _buddyListCvsView;
		/// <summary>
		/// At most one element: the not-yet-added user whose id matches the filter text, shown
		/// after the buddies in the composite source.
		/// </summary>
		private ObservableCollection<DiabloUser> _usersForAdd;
		private ConversationWindow _offlineMessageWindow;
		/// <summary>
		/// Created on first use by AddGroupPopup. The remove and move popups below are created in
		/// OnInitialized instead and set back to null on unload so their Closed handlers are
		/// detached.
		/// </summary>
		private AddGroupControl _agc;
		private RemoveGroupControl _rgc;
		private MoveToGroupControl _mtgc;
		private Menu _groupContextMenu;
		/// <summary>
		/// Recorded in window coordinates on mouse down and compared with later positions to decide
		/// when a drag starts.
		/// </summary>
		private Point _buddyMouseDownPoint;

		#endregion

		#region enum RefreshStatus

		/// <summary>
		/// NotScheduled means no refresh is queued. AlreadyScheduled means a dispatcher refresh is
		/// queued and further requests are merged into it. The third state means a refresh was
		/// asked for while a menu or popup was open and is run when one closes.
		/// </summary>
		private enum RefreshStatus
		{
			NotScheduled,
			AlreadyScheduled,
			ScheduleWhenAllModalOperationsAreComplete
		}

		// Keeps track of whether we still have a reason to suppress BuddyList.View.Refresh

		private RefreshStatus m_refreshBuddyListStatus = RefreshStatus.NotScheduled;

		#endregion

		#region Main Window Constructors

		/// <summary>
		/// Each binding ties a routed command to its Execute (and, where given, CanExecute)
		/// handler, so the commands work from key bindings, menus and XAML on this control. The
		/// session subscriptions made here are removed in MainWindow_Unloaded; any subscription
		/// added here needs a matching removal there.
		/// </summary>
		public MainWindow() : base()
		{
			// wire-up event handlers
			Loaded += new RoutedEventHandler(MainWindow_Loaded);
			Unloaded += new RoutedEventHandler(MainWindow_Unloaded);

			// Loads the XAML content. Named elements such as theMenuView become available only
			// after this call.
			InitializeComponent();

			// IDM commands
			CommandBindings.Add(new CommandBinding(MainWindowCommands.OpenConversation,
				new ExecutedRoutedEventHandler(OpenConversation_Execute),
				new CanExecuteRoutedEventHandler(OpenConversation_CanExecute)));
			CommandBindings.Add(new CommandBinding(MainWindowCommands.CollapseGroup,
				new ExecutedRoutedEventHandler(CollapseGroup_Execute),
				new CanExecuteRoutedEventHandler(CollapseGroup_CanExecute)));
			CommandBindings.Add(new CommandBinding(MainWindowCommands.ExpandGroup,
				new ExecutedRoutedEventHandler(ExpandGroup_Execute),
				new CanExecuteRoutedEventHandler(ExpandGroup_CanExecute)));
			CommandBindings.Add(new CommandBinding(MainWindowCommands.ClearTextBox,
				new ExecutedRoutedEventHandler(ClearTextBox_Execute),
				new CanExecuteRoutedEventHandler(ClearTextBox_CanExecute)));

			// Parameter is a user id string that is looked up as a buddy before a conversation is
			// opened.
			CommandBindings.Add(new CommandBinding(YmAppServiceCommands.OpenConversation,
				new ExecutedRoutedEventHandler(AppServices_OpenConversation_Execute)));

			// Application commands
			CommandBindings.Add(new CommandBinding(YmAppCommands.SignOut,
				new ExecutedRoutedEventHandler(AppCommands_SignOut_Execute)));
			CommandBindings.Add(new CommandBinding(YmAppCommands.ShowUI,
				new ExecutedRoutedEventHandler(AppCommands_ShowUI_Execute)));
			CommandBindings.Add(new CommandBinding(YmAppCommands.EditContact,
				new ExecutedRoutedEventHandler(AppCommands_EditContact_Execute),
				new CanExecuteRoutedEventHandler(AppCommands_EditContact_CanExecute)));
			CommandBindings.Add(new CommandBinding(YmAppCommands.RemoveContact,
				new ExecutedRoutedEventHandler(AppCommands_RemoveContact_Execute),
				new CanExecuteRoutedEventHandler(AppCommands_RemoveContact_CanExecute)));
			CommandBindings.Add(new CommandBinding(YmAppCommands.MoveContact,
				new ExecutedRoutedEventHandler(AppCommands_MoveContact_Execute),
				new CanExecuteRoutedEventHandler(AppCommands_MoveContact_CanExecute)));

			CommandBindings.Add(new CommandBinding(YmAppCommands.RemoveGroup,
				new ExecutedRoutedEventHandler(AppCommands_RemoveGroup_Execute),
				new CanExecuteRoutedEventHandler(AppCommands_RemoveGroup_CanExecute)));

			CommandBindings.Add(new CommandBinding(MainWindowCommands.EditGroupName,
				new ExecutedRoutedEventHandler(AppCommands_EditGroupName_Execute)));

			CommandBindings.Add(new CommandBinding(MainWindowCommands.RenameGroup,
				new ExecutedRoutedEventHandler(AppCommands_RenameGroup_Execute)));

			CommandBindings.Add(new CommandBinding(MainWindowCommands.ReportAbuse,
							   new ExecutedRoutedEventHandler(AppCommands_ReportAbuse_Execute)));
			CommandBindings.Add(new CommandBinding(BaseWindowCommands.ShowMenu,
							   new ExecutedRoutedEventHandler(AppCommands_ShowMenu_Execute)));

			CommandBindings.Add(
				new CommandBinding(YmAppCommands.ToggleStealthSetting,
								   new ExecutedRoutedEventHandler(ToggleStealthSetting_Execute)));

			CommandBindings.Add(new CommandBinding(MainWindowCommands.OpenAddGroupDialog,
							   new ExecutedRoutedEventHandler(AppCommands_OpenAddGroupDialog_Execute)));
			CommandBindings.Add(new CommandBinding(MainWindowCommands.OpenRemoveGroupDialog,
							   new ExecutedRoutedEventHandler(AppCommands_OpenRemoveGroupDialog_Execute),
							   new CanExecuteRoutedEventHandler(AppCommands_OpenRemoveGroupDialog_CanExecute)));
			CommandBindings.Add(new CommandBinding(MainWindowCommands.OpenMoveToGroupDialog,
							   new ExecutedRoutedEventHandler(AppCommands_OpenMoveToGroupDialog_Execute),
							   new CanExecuteRoutedEventHandler(AppCommands_OpenMoveToGroupDialog_CanExecute)));

			CommandBindings.Add(new CommandBinding(MainWindowCommands.ZoomIn,
				new ExecutedRoutedEventHandler(ZoomIn_Execute), new CanExecuteRoutedEventHandler(ZoomIn_CanExecute)));
			CommandBindings.Add(new CommandBinding(MainWindowCommands.ZoomOut,
				new ExecutedRoutedEventHandler(ZoomOut_Execute), new CanExecuteRoutedEventHandler(ZoomOut_CanExecute)));
			CommandBindings.Add(new CommandBinding(MainWindowCommands.ZoomToLevel,
				new ExecutedRoutedEventHandler(ZoomToLevel_Execute), new CanExecuteRoutedEventHandler(ZoomToLevel_CanExecute)));

			CommandBindings.Add(new CommandBinding(MainWindowCommands.ShowDisplayImagePicker, new ExecutedRoutedEventHandler(ShowDisplayImagePicker_Execute), new CanExecuteRoutedEventHandler(ShowDisplayImagePicker_CanExecute)));

			CommandBindings.Add(new CommandBinding(MainWindowCommands.SendFileToCurrentlySelectedUser, new ExecutedRoutedEventHandler(SendFileToCurrentlySelectedUser_Execute), new CanExecuteRoutedEventHandler(SendFileToCurrentlySelectedUser_CanExecute)));

			// wire yahoo message handlers
			SessionManager.Current.BatchOperationPending += new EventHandler(OnBatchOperationPending);
			SessionManager.Current.BatchOperationComplete += new EventHandler(OnBatchOperationComplete);
			SessionManager.Current.PreviewLoggedOn += new EventHandler<LoginEventArgs>(OnPreviewUserLoggedOn);
			SessionManager.Current.LoggedOn += new EventHandler<LoginEventArgs>(OnUserLoggedOn);
			// Both the normal and the forced sign-out go to the same handler, so either path
			// unsubscribes from the old buddy list and clears the filter.
			SessionManager.Current.PreviewLoggedOut += new EventHandler<LoginEventArgs>(OnUserLoggedOut);
			SessionManager.Current.ForcefullyLoggedOut += new EventHandler<LoginEventArgs>(OnUserLoggedOut);
			SessionManager.Current.PropertyChanged += new PropertyChangedEventHandler(OnSessionManagerPropertyChanged);
			SessionManager.Current.CurrentUserPropertyChanged += new EventHandler<CurrentUserPropertyChangedEventArgs>(OnCurrentUserPropertyChanged);
			SessionManager.Current.Conversations.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnSessionManagerConversationsCollectionChanged);
			SessionManager.Current.BuddyAddError += new EventHandler<BuddyAddErrorArgs>(Current_BuddyAddError);
			SessionManager.Current.BuddyAddRequested += new EventHandler<BuddyAddRequestedArgs>(Current_BuddyAddRequested);
			SessionManager.Current.BuddyAddDenied += new EventHandler<BuddyAddDeniedArgs>(Current_BuddyAddDenied);

			// Only the ShowOfflineContacts preference is acted on, because the list filter reads
			// it.
			AppearancePrefs.Instance.PropertyChanged += new PropertyChangedEventHandler(AppearancePrefs_PropertyChanged);

			// we are the main window (at least one of em)
			MainWindow.CurrentMainWindow = this;
		}

		/// <summary>
		/// Reports a failed buddy add unless the user's unique id is already in the current buddy
		/// list, in which case the error is only traced.
		/// </summary>
		private void Current_BuddyAddError(object sender, BuddyAddErrorArgs e)
		{
			Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError, String.Format("BuddyAddError: user={0} group={1} errcode={2}",
						  e.user, e.group, e.errorCode));

			var yahooUser = e.user as YahooUser;
			string SN = yahooUser.yahooUserId;

			if (SessionManager.Current.CurrentUser.Buddies.ContainsUUID(yahooUser.uniqueUserId))
			{
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError,
					String.Format("BuddyAddError:  user={0} group={1} is already in buddylist, ignoring error", e.user, e.group));
				return;
			}
			// The message text comes from the skin resources under this key, and {0} is filled
			// with the user's id below.
			string errMsg = SkinManager.loadStringFromSkinResourceDictionary("AddContact_GenericFailureErrorMessage", "We encountered an error adding {0} to your Messenger List. Please try again.");
			StyledMessageBox.Show(this, string.Format(errMsg, SN), "",
					MessageBoxButton.OK, MessageBoxImage.Error);
		}

		/// <summary>
		/// Shows a non-modal notice owned by this control's window near the bottom-right of the
		/// work area. Each edge is inset by the window size plus 75: with a work area ending at
		/// (1920, 1040) and a 300-wide window, Left is 1920 - 375 = 1545.
		/// </summary>
		private void Current_BuddyAddRequested(object sender, BuddyAddRequestedArgs e)
		{
			WindowBuddyAddRequested w = new WindowBuddyAddRequested(); // Create window
			w.Args = e;
			w.Owner = Window.GetWindow(this);
			w.WindowStartupLocation = WindowStartupLocation.Manual;
			Point workArea = SystemParameters.WorkArea.BottomRight;
			w.Left = workArea.X - (w.Width + 75);
			w.Top = workArea.Y - (w.Height + 75);
			w.Show();
		}

		/// <summary>
		/// Same placement as the add-request notice: bottom-right of the work area, inset by the
		/// window size plus 75 on each axis.
		/// </summary>
		private void Current_BuddyAddDenied(object sender, BuddyAddDeniedArgs e)
		{
			WindowBuddyAddDenied w = new WindowBuddyAddDenied(); // Create window
			w.Args = e;
			w.Owner = Window.GetWindow(this);
			w.WindowStartupLocation = WindowStartupLocation.Manual;
			Point workArea = SystemParameters.WorkArea.BottomRight;
			w.Top = workArea.Y - (w.Height + 75);
			w.Left = workArea.X - (w.Width + 75);
			w.Show();
		}

		private void AppearancePrefs_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ShowOfflineContacts")
			{
				// Goes through the merged refresh path, so a preference change while a context
				// menu is open is applied when the menu closes.
				this.RefreshBuddyListCvs();
			}
		}

		/// <summary>
		/// Creates a MainWindow  subwindow with
		/// a named group (or if not then all groups).
		/// </summary>
		/// <param name="groupName"></param>
		public MainWindow(string groupName) : this()
		{
			// A non-empty group name marks this instance as a mini list. In MainWindow_Loaded it
			// then neither turns on grouping nor makes its window shut the application down.
			this.GroupToShow = groupName;
			// Sets this instance's zoom to DEFAULT_ZOOM_LEVEL, which is 2.0.
			this.BuddyListZoomLevel = DEFAULT_ZOOM_LEVEL;
		}

		#endregion


		#region Window overridable methods


		/// <summary>
		/// Binds the zoom level two-way to the MainWindowZoomLevel preference, so zoom changes made
		/// here are written back to AppearancePrefs. The move and remove popups are created here;
		/// their property setters attach the Closed handlers that run postponed refreshes.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			Binding b = new Binding();
			b.Source = AppearancePrefs.Instance;
			b.Path = new PropertyPath("MainWindowZoomLevel");
			b.Mode = BindingMode.TwoWay;
			BindingOperations.SetBinding(this, BuddyListZoomLevelProperty, b);
			MoveToGroupPopup = new MoveToGroupControl();
			RemoveGroupPopup = new RemoveGroupControl();
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			HideSliderIfNecessary(e);
		}

		protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseUp(e);
			HideSliderIfNecessary(e);
		}

		/// <summary>
		/// Only clicks whose root visual is an ApplicationWindow can hide the zoom slider. The hide
		/// is posted at Background priority, so it runs after the current mouse input has been
		/// handled.
		/// </summary>
		private void HideSliderIfNecessary(MouseButtonEventArgs e)
		{
			if (e.MouseDevice.ActiveSource.RootVisual is ApplicationWindow)
			{
				bool bSliderWasOpen = this.IsShowingZoomSlider;

				if (bSliderWasOpen)
				{
					this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
						new ZeroArgDelegate(() => { if (bSliderWasOpen) this.IsShowingZoomSlider = false; }));
				}
			}
		}



		#endregion

		#region Window Event Handlers

		/// <summary>
		/// Order matters: shutdown ownership and grouping are decided from GroupToShow first, then
		/// activation events are hooked, and the command target is claimed only when this control
		/// sits in the application's main window.
		/// </summary>
		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.RootWindow != null)
			{
				// Contacts window controls app life if it is not showing only one group (because this means it is being used as
				// mini contacts window, e.g. in the new message notifier window). Alternatively, you could look at this the
				// other way around: the Contacts window is the "real" app window iff it is not the mini contacts window.

				this.RootWindow.CausesAppShutdown = string.IsNullOrEmpty(this.GroupToShow);
			}

			if (string.IsNullOrEmpty(this.GroupToShow))
			{
				this.IsGroupingBuddyList = true;
			}

			// Hook up app-deactivated/app-activated events

			this.RootWindow.Activated += new EventHandler(RootWindow_Activated);
			this.RootWindow.Deactivated += new EventHandler(RootWindow_Deactivated);

			// Set input target for app command infrastructure, if this is the main window

			Window window = Window.GetWindow(this.RootWindow);

			// YmAppService routes its app-wide commands to this control only when it is in
			// Application.Current.MainWindow; mini lists in other windows leave the target alone.
			if (window == Application.Current.MainWindow)
			{
				YmAppService.CommandTarget = this;
			}

			// The display-image popup lives in mainCP's data template, so it is found through the
			// template, and it is reset only while it has no owner.
			ContentPresenter cp = this.FindName("mainCP") as ContentPresenter;
			if (cp != null)
			{
				DataTemplate t = cp.ContentTemplate;
				if (t != null)
				{
					OverlappedWindow ow = t.FindName("displayPopup", cp) as OverlappedWindow;
					if (ow == null)
					{
						Console.WriteLine("OW is null"); // odd, but has happened!
					}
					else if (ow.Owner == null)
					{
						ow.Reset();
					}
				}
			}

			// reset popup min/max sizes if needed

			if (this.RootWindow.DWMchanged)
			{
				// When the root window reports a DWM change, every open conversation window is
				// reset and the flag is cleared so this happens once per change.
				foreach (ConversationWindow cw in ConversationWindow.AllWindows)
					cw.Reset();

				this.RootWindow.DWMchanged = false;
			}
		}

		/// <summary>
		/// Setting the popups to null runs their setters, which detach the Closed handlers.
		/// Conversation windows are force-closed unless the unload comes with a pending DWM change,
		/// in which case they are kept and reset on the next load.
		/// </summary>
		private void MainWindow_Unloaded(object sender, RoutedEventArgs e)
		{
			MoveToGroupPopup = null;
			RemoveGroupPopup = null;

			if (!this.RootWindow.DWMchanged)
			{
				CleanUpConversationWindows(true);

			}
			// Removing a freshly created delegate works because delegates with the same target and
			// method compare equal, so each line undoes the matching subscription from the
			// constructor.
			SessionManager.Current.BatchOperationPending -= new EventHandler(OnBatchOperationPending);
			SessionManager.Current.BatchOperationComplete -= new EventHandler(OnBatchOperationComplete);
			SessionManager.Current.PreviewLoggedOn -= new EventHandler<LoginEventArgs>(OnPreviewUserLoggedOn);
			SessionManager.Current.LoggedOn -= new EventHandler<LoginEventArgs>(OnUserLoggedOn);
			SessionManager.Current.PreviewLoggedOut -= new EventHandler<LoginEventArgs>(OnUserLoggedOut);
			SessionManager.Current.ForcefullyLoggedOut -= new EventHandler<LoginEventArgs>(OnUserLoggedOut);
			SessionManager.Current.PropertyChanged -= new PropertyChangedEventHandler(OnSessionManagerPropertyChanged);
			SessionManager.Current.CurrentUserPropertyChanged -= new EventHandler<CurrentUserPropertyChangedEventArgs>(OnCurrentUserPropertyChanged);
			SessionManager.Current.Conversations.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnSessionManagerConversationsCollectionChanged);
			SessionManager.Current.BuddyAddError -= new EventHandler<BuddyAddErrorArgs>(Current_BuddyAddError);
			SessionManager.Current.BuddyAddRequested -= new EventHandler<BuddyAddRequestedArgs>(Current_BuddyAddRequested);
			SessionManager.Current.BuddyAddDenied -= new EventHandler<BuddyAddDeniedArgs>(Current_BuddyAddDenied);
			AppearancePrefs.Instance.PropertyChanged -= new PropertyChangedEventHandler(AppearancePrefs_PropertyChanged);

			if (this.RootWindow != null)
			{
				this.RootWindow.Activated -= new EventHandler(RootWindow_Activated);
				this.RootWindow.Deactivated -= new EventHandler(RootWindow_Deactivated);
			}
		}

		#endregion

		#region SkinObject Event Handlers

		/// <summary>
		/// Hooks the status menu's StatusChanged once the menu is loaded, so status picks reach
		/// theStatusMenu_StatusChanged.
		/// </summary>
		private void OnStatusMenuLoaded(object sender, EventArgs e)
		{
			var menu = sender as StatusMenu;
			menu.StatusChanged += new EventHandler<StatusChangedEventArgs>(theStatusMenu_StatusChanged);
		}

		/// <summary>
		/// Marking the event handled stops it from reaching the usual handlers of elements further
		/// along its route.
		/// </summary>
		public void IgnoreMouse(object sender, MouseEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Returns keyboard focus to the buddy list when the sending toggle button becomes
		/// unchecked.
		/// </summary>
		public void BuddyListFocus(object sender, RoutedEventArgs e)
		{
			ToggleButton tb = sender as ToggleButton;
			if (tb.IsChecked == false)
			{
				_buddyList.Focus();
			}
		}

		public void DisplayImageChooserLoaded(object sender, RoutedEventArgs e)
		{
			_displayImageChooser = sender as DisplayImageChooser;
			_displayImageChooser.Unloaded += new RoutedEventHandler(_displayImageChooser_Unloaded);
		}

		/// <summary>
		/// Only clears the field when the unloading chooser is the stored one, so the unload of an
		/// older chooser cannot drop a newer one.
		/// </summary>
		private void _displayImageChooser_Unloaded(object sender, RoutedEventArgs e)
		{
			if (sender == _displayImageChooser)
			{
				_displayImageChooser.Unloaded -= new RoutedEventHandler(_displayImageChooser_Unloaded);
				_displayImageChooser = null;
			}
		}

		/// <summary>
		/// On activation the control takes focus, any open display-image chooser is closed, and the
		/// root window is recorded as the last interactive window.
		/// </summary>
		public void RootWindow_Activated(object sender, EventArgs e)
		{
			if (!IsFocused)
			{
				Focus();
			}

			if (_displayImageChooser != null && _displayImageChooser.IsOpen == true)
			{
				_displayImageChooser.IsOpen = false;
			}

			// this is so ConversationWindow and MainWindow can reliablty get the last active one for handling new convos
			YmDefaultBaseWindow.LastInteractiveWindow = this.RootWindow;
		}



		void RootWindow_Deactivated(object sender, EventArgs e)
		{
			// Leaving the application always hides the zoom slider.
			IsShowingZoomSlider = false;
		}


		protected void DoSignOut(object sender, RoutedEventArgs e)
		{
			SessionManager.Current.AttemptLogoff();
		}

		public void DoNOP(object sender, RoutedEventArgs e)
		{
			Console.WriteLine("DoNOP");
		}

		#endregion

		#region Command Handler

		#region Commands used in Contacts XAML

		/// <summary>
		/// The same event args are passed on, so their Parameter is also tried as an
		/// OpenConversationCommandParameter and falls back to None when it does not parse.
		/// </summary>
		private void AppServices_OpenConversation_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var du = SessionManager.Current.FindBuddy(e.Parameter as string, true);
			_OpenConversation_Execute(du, e);
		}

		/// <summary>
		/// Opens a conversation with the selected user only when that user is a DiabloUser with
		/// non-blank display text; group headers and blank rows do nothing.
		/// </summary>
		private void OpenConversation_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var du = CurrentlySelectedUser as DiabloUser;
			if (du != null && du.DisplayText.Trim() != "")
			{
				_OpenConversation_Execute(du, e);
			}
		}

		/// <summary>
		/// A string parameter is parsed as OpenConversationCommandParameter; Enum.Parse also
		/// accepts comma-separated names. For "TextMode, VideoMode" modeForConv becomes Text |
		/// Video and the mode overload sets that on the window. A string that names no member
		/// throws ArgumentException and falls back to None, which opens the conversation without
		/// changing its mode.
		/// </summary>
		private void _OpenConversation_Execute(DiabloUser du, ExecutedRoutedEventArgs e)
		{
			if (du != null)
			{
				var parm = OpenConversationCommandParameter.None;
				if (e.Parameter is string)
				{
					try
					{
						parm = (OpenConversationCommandParameter)Enum.Parse(typeof(OpenConversationCommandParameter), ((string)e.Parameter));
					}
					catch (ArgumentException)
					{
						parm = OpenConversationCommandParameter.None;
					}
				}

				if ((parm & OpenConversationCommandParameter.ClearInputBox) == OpenConversationCommandParameter.ClearInputBox)
				{
					// Emptying the box raises TextChanged, which clears FilterString and restores
					// the normal list.
					if (_autocompleteTextBox != null)
						_autocompleteTextBox.Text = String.Empty;
				}

				ConversationWindowModes modeForConv = ConversationWindowModes.None;
				if ((parm & OpenConversationCommandParameter.TextMode) == OpenConversationCommandParameter.TextMode)
				{
					modeForConv |= ConversationWindowModes.Text;
				}

				if ((parm & OpenConversationCommandParameter.VoiceMode) == OpenConversationCommandParameter.VoiceMode)
				{
					modeForConv |= ConversationWindowModes.Voice;
				}

				if ((parm & OpenConversationCommandParameter.VideoMode) == OpenConversationCommandParameter.VideoMode)
				{
					modeForConv |= ConversationWindowModes.Video;
				}

				if ((parm & OpenConversationCommandParameter.ShareMode) == OpenConversationCommandParameter.ShareMode)
				{
					modeForConv |= ConversationWindowModes.Share;
				}

				// With no mode flag set the two-argument overload is used, which leaves the
				// window's mode as it is.
				if (modeForConv != ConversationWindowModes.None)
				{
					OpenConversation(du, true, modeForConv);
				}
				else
				{
					OpenConversation(du, true);
				}
			}
			else
			{
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceInfo, String.Format("No user for Command=DoNewConversation_Execute"));
			}
		}

		private static void OpenConversation_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void CollapseGroup_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			this.ExpandOrCollapseCurrentGroup(false);
		}

		/// <summary>
		/// Collapse and expand are enabled only while the current item of the view is a group
		/// header.
		/// </summary>
		private void CollapseGroup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (BuddyListCvs != null &&
							BuddyListCvs.View != null &&
							BuddyListCvs.View.CurrentItem is FlatCollectionViewGroup);
		}

		private void ExpandGroup_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			this.ExpandOrCollapseCurrentGroup(true);
		}

		private void ExpandGroup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (BuddyListCvs != null &&
							BuddyListCvs.View != null &&
							BuddyListCvs.View.CurrentItem is FlatCollectionViewGroup);
		}

		/// <summary>
		/// Clears the TextBox passed as parameter, or the autocomplete box when none is passed;
		/// CanExecute reports the same condition.
		/// </summary>
		private void ClearTextBox_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var tb = e.Parameter as TextBox;
			if (tb == null)
				tb = _autocompleteTextBox;

			if (tb != null)
				tb.Text = string.Empty;
		}

		private void ClearTextBox_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (e.Parameter is TextBox) || (_autocompleteTextBox != null);
		}

		/// <summary>
		/// Sets IsExpanded on the current group header, which raises
		/// LastSelectedItem_PropertyChanged when that header is the remembered selection.
		/// </summary>
		private void ExpandOrCollapseCurrentGroup(bool bExpand)
		{
			if (BuddyListCvs != null && BuddyListCvs.View != null &&
				BuddyListCvs.View.CurrentItem is FlatCollectionViewGroup)
			{
				(BuddyListCvs.View.CurrentItem as FlatCollectionViewGroup).IsExpanded = bExpand;
			}
		}

		#endregion

		#region Commands used in designer only, no Xaml

		private void AppCommands_SignOut_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			// The main menu is closed before the logoff attempt so it is not left open.
			if (theMenuView.IsOpen)
				theMenuView.IsOpen = false;

			SessionManager.Current.AttemptLogoff();
		}

		/// <summary>
		/// A DiabloUser parameter toggles that user's own stealth setting. A group parameter
		/// applies _stealthSettingForGroup, chosen when the group was right-clicked, to each of its
		/// members that is found as a buddy. Both checks are made independently and context menus
		/// are closed afterwards.
		/// </summary>
		private void ToggleStealthSetting_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Parameter is Yahoo.Messenger.YmCore.DiabloUser)
			{
				((Yahoo.Messenger.YmCore.DiabloUser)e.Parameter).ToggleStealthSetting();
			}

			if (e.Parameter is Yahoo.Messenger.YmCore.FlatCollectionViewGroup)
			{
				Yahoo.Messenger.YmCore.FlatCollectionViewGroup g = (Yahoo.Messenger.YmCore.FlatCollectionViewGroup)e.Parameter;
				YahooBuddyGroup YBG = SessionManager.Current.getYahooBuddyGroupObject(g.Name);

				if (YBG != null)
				{
					foreach (BralaNex.IUser u in YBG.getBuddiesInGroup())
					{
						DiabloUser du = SessionManager.Current.FindBuddy((YahooUser)u, false);

						// if user matches an existing buddy
						if (du != null)
						{
							// toggle stealth setting
							du.StealthSetting = _stealthSettingForGroup;
						}
					}
				}
			}
			// Don't leave opened any context menu
			MenuView.CloseAllContextMenus();
		}


		// w: this command is used in ContextMenus as I can't find a way to use an application object command in a context menu
		private void AppCommands_ShowUI_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			// Convert.ToBoolean accepts booleans and the strings "True"/"False" in any case. A
			// null or unparsable parameter leaves the flag false, so the command hides the window;
			// "true" restores and activates it.
			bool bTrySetActive = false;

			if (e.Parameter != null)
			{
				try
				{
					bTrySetActive = System.Convert.ToBoolean(e.Parameter);
				}
				catch (InvalidCastException) { }
				catch (FormatException) { }
			}

			if (bTrySetActive)
			{
				this.RootWindow.ShowRestored();
				this.RootWindow.Activate();
			}
			else
			{
				this.RootWindow.Hide();
			}
		}

		/// <summary>
		/// Toggles the main menu below the button that raised the command; sources that are not
		/// Buttons do nothing. OnDeactivate auto-close shuts the menu when the application loses
		/// activation.
		/// </summary>
		private void AppCommands_ShowMenu_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			Button b = e.OriginalSource as Button;
			if (b != null)
			{
				theMenuView.PlacementTarget = b;
				theMenuView.Placement = PlacementMode.Bottom;
				theMenuView.AutoClose = PopupControl.AutoCloseMode.OnDeactivate;

				if (theMenuView.IsOpen)
					theMenuView.IsOpen = false;
				else
					theMenuView.IsOpen = true;
			}
		}

		// Contact management commands

		private void AppCommands_EditContact_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			DiabloUser du = e.Parameter as DiabloUser;
			if (du == null)
				du = CurrentlySelectedUser as DiabloUser;

			// The contact id and the connection preference's intl code are formatted into the
			// configured edit-contact URL, which is opened through the cookie-resetting URL
			// command.
			string url = string.Format(YUrlConfig.Instance.EditContact, du.ContactId, ConnectionPrefs.Instance.IntlCode);
			YmAppCommands.OpenUrlWithCookieReset.Execute(url, this);
		}
		private void AppCommands_EditContact_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (e.Parameter is DiabloUser ||
							(CurrentlySelectedUser is DiabloUser));
		}

		/// <summary>
		/// Uses the parameter user, or the selected one when none is given, asks the session to
		/// remove it, then requests a merged list refresh.
		/// </summary>
		private void AppCommands_RemoveContact_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			DiabloUser du = e.Parameter as DiabloUser;
			if (du == null)
				du = CurrentlySelectedUser as DiabloUser;

			if (du != null)
			{
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceInfo, String.Format("RemoveBuddy {0} {1}", du.DisplayName, du.GroupName));
				SessionManager.Current.AttemptBuddyRemove(du);

				RefreshBuddyListCvs();
			}
		}

		private void AppCommands_RemoveContact_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (e.Parameter is DiabloUser ||
				 (CurrentlySelectedUser is DiabloUser));
		}

		/// <summary>
		/// Moves a buddy only when it is in the current user's buddy list and not already in the
		/// target group. The old group is looked up from the user's current GroupName, and a move
		/// into a group the buddy already has is only traced.
		/// </summary>
		private void AppCommands_MoveContact_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			MoveGroupData data = e.Parameter as MoveGroupData;
			if ((null != data) && (data.User != null))
			{
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceInfo,
					String.Format("MoveBuddy {0} {1}", data.User.DisplayText, data.User.GroupName));

				if (SessionManager.Current.CurrentUser.Buddies.Contains(data.User))
				{
					IBuddyGroup oldgroup =
						SessionManager.Current.getBuddyGroupObject(data.User.GroupName);

					IBuddyGroup newgroup =
						SessionManager.Current.getBuddyGroupObject(data.NewGroupName);

					IUser sourceBuddy = data.User.BaseUser;
					if ((sourceBuddy as YahooUser).groups.Contains(newgroup))
					{
						Trace.WriteLineIf(OSUtils.TraceSwitch.TraceWarning,
							String.Format(
							"Warning: Attempt to move buddy {0} into group {1}, but they are already there!",
							data.User.DisplayText, data.NewGroupName));
						return;
					}

					SessionManager.Current.AttemptBuddyMove(data.User, oldgroup, data.NewGroupName);
				}
				else
				{
					Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError, String.Format("Error: Attempt to move buddy {0} that isn't in the Contacts list!",
						data.User.DisplayText));
				}
			}
			else
			{
				Console.WriteLine("failed to Move buddy, no data");
			}
		}

		private void AppCommands_MoveContact_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			MoveGroupData data = e.Parameter as MoveGroupData;
			// Enabled only for MoveGroupData whose user is currently a buddy.
			e.CanExecute = data != null && SessionManager.Current.CurrentUser.Buddies.Contains(data.User);
		}

		#endregion

		#region Commands only publicized via context menu values (rather than via KeyBinding and/or MenuItem.Command)

		/// <summary>
		/// Defaults to a 5,5 offset relative to this control. When raised from a menu item, the
		/// popup is placed absolutely 5 units above that item's top-left corner in screen
		/// coordinates: an item at (400, 300) puts it at (400, 295).
		/// </summary>
		private void AppCommands_OpenAddGroupDialog_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			MenuItem mi = e.Parameter as MenuItem;
			AddGroupPopup.HorizontalOffset = 5;
			AddGroupPopup.VerticalOffset = 5;
			AddGroupPopup.AutoClose = PopupControl.AutoCloseMode.OnKeyOrMouse;
			PopupControl.SetFixPopupZOrder(AddGroupPopup, true);
			AddGroupPopup.PlacementTarget = this;

			if (mi != null)
			{
				Point p = new Point(0, -5);
				p = mi.PointToScreen(p);
				AddGroupPopup.Placement = PlacementMode.Absolute;
				AddGroupPopup.HorizontalOffset = p.X;
				AddGroupPopup.VerticalOffset = p.Y;
			}
			else
			{
				AddGroupPopup.Placement = PlacementMode.Center;
			}

			AddGroupPopup.IsOpen = true;
		}

		/// <summary>
		/// An empty group is removed at once without the popup. Otherwise the popup is placed under
		/// the invoking menu item, at the group's Expander, or centered on the default add-contact
		/// button (or this control). It then lists every other group as a possible target for the
		/// members.
		/// </summary>
		private void AppCommands_OpenRemoveGroupDialog_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var gname = e.Parameter as string;
			if (gname != null)
			{
				if (SessionManager.IsEmptyGroup(gname))
				{
					SessionManager.RemoveEmptyGroup(gname);
					return;
				}
				RemoveGroupPopup.DataContext = DataContext;
				PopupControl.SetFixPopupZOrder(RemoveGroupPopup, true);
				// The excluded group is the view's current item, not the parameter;
				// GroupMouseDownHandler makes the right-clicked group current before its menu
				// runs.
				var fcvg = BuddyListCvs.View.CurrentItem as FlatCollectionViewGroup;
				var currentFce = _buddyList.ItemContainerGenerator.ContainerFromItem(fcvg) as FrameworkElement;
				var exp = WpfUtils.GetVisualChildOfType(currentFce, typeof(Expander)) as UIElement;

				if (e.OriginalSource is MenuItem)
				{
					RemoveGroupPopup.Placement = PlacementMode.Bottom;
					RemoveGroupPopup.PlacementTarget = e.OriginalSource as UIElement;
				}
				else if (exp != null)
				{
					RemoveGroupPopup.PlacementTarget = exp;
				}
				else
				{
					RemoveGroupPopup.Placement = PlacementMode.Center;
					var ymDefaultBaseWindow = RootWindow as YmDefaultBaseWindow;
					UIElement uiElement = ymDefaultBaseWindow.DefaultAddContactButton;
					RemoveGroupPopup.PlacementTarget = uiElement ?? this;
				}

				RemoveGroupPopup.Data.RemoveContacts = false;
				RemoveGroupPopup.Data.GroupName = gname;
				var cvs = new CollectionViewSource();
				cvs.Source = SessionManager.Current.GroupNames;
				// Rejects every entry when no group header is current, and otherwise accepts every
				// name except the current group's.
				cvs.Filter += delegate(object sender2, FilterEventArgs feargs)
				{
					feargs.Accepted = false;
					if (fcvg == null)
					{
						return;
					}
					if (fcvg.Name == feargs.Item.ToString())
					{
						return;
					}
					feargs.Accepted = true;
				};

				RemoveGroupPopup.Groups = cvs;
				// The first accepted group becomes the preselected target, since a new view starts
				// with its first item current.
				RemoveGroupPopup.Data.TargetGroupName = RemoveGroupPopup.Groups.View.CurrentItem.ToString();
				RemoveGroupPopup.target = sender as IInputElement;
				RemoveGroupPopup.IsOpen = true;
			}
		}

		private void AppCommands_OpenRemoveGroupDialog_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Removing a group needs at least one other group to receive its members.
			e.CanExecute = (SessionManager.Current.GroupNames.Count > 1);
		}

		/// <summary>
		/// Resolves the user from the parameter or the selection and places the popup like the
		/// remove-group popup, using the selected row's container instead of an Expander. Choices
		/// come from _otherGroups when CanExecute built it, or from all group names.
		/// </summary>
		private void AppCommands_OpenMoveToGroupDialog_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var du = e.Parameter as DiabloUser;
			if (du == null)
				du = CurrentlySelectedUser as DiabloUser;

			if (du != null)
			{
				MoveToGroupPopup.DataContext = DataContext;
				PopupControl.SetFixPopupZOrder(MoveToGroupPopup, true);
				var fcvi = BuddyListCvs.View.CurrentItem as FlatCollectionViewItem;
				var fce = _buddyList.ItemContainerGenerator.ContainerFromItem(fcvi) as FrameworkElement;

				if (e.OriginalSource is MenuItem)
				{
					MoveToGroupPopup.Placement = PlacementMode.Bottom;
					MoveToGroupPopup.PlacementTarget = e.OriginalSource as UIElement;
				}
				else if (fce != null)
				{
					MoveToGroupPopup.PlacementTarget = fce;
				}
				else
				{
					MoveToGroupPopup.Placement = PlacementMode.Center;
					var ymDefaultBaseWindow = RootWindow as YmDefaultBaseWindow;
					UIElement uiElement = ymDefaultBaseWindow.DefaultAddContactButton;
					MoveToGroupPopup.PlacementTarget = uiElement ?? this;
				}

				MoveToGroupPopup.Data.User = du;

				var cvs = new CollectionViewSource();
				if (_otherGroups != null)
				{
					cvs.Source = _otherGroups;
				}
				else
				{
					cvs.Source = SessionManager.Current.GroupNames;
				}

				// Hides the group that contains the current row, and shows nothing when no row or
				// parent group is current.
				cvs.Filter += delegate(object sender2, FilterEventArgs feargs)
				{
					feargs.Accepted = false;
					if (fcvi == null)
					{
						return;
					}
					var current = fcvi.Parent;
					if (current == null)
					{
						return;
					}
					if (current.Name == feargs.Item.ToString())
					{
						return;
					}
					feargs.Accepted = true;
				};

				MoveToGroupPopup.Groups = cvs;
				MoveToGroupPopup.Data.NewGroupName = MoveToGroupPopup.Groups.View.CurrentItem.ToString();
				MoveToGroupPopup.target = sender as IInputElement;
				MoveToGroupPopup.IsOpen = true;
			}
		}

		/// <summary>
		/// Needs at least two groups. For a resolved user the choices are all group names minus the
		/// groups the user is already in: groups {Friends, Work, Family} and a user in Friends
		/// leave {Work, Family}, so the command is enabled. With no resolved user the result stays
		/// true.
		/// </summary>
		private void AppCommands_OpenMoveToGroupDialog_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true; // always - allow user to make new group

			if (SessionManager.Current.GroupNames.Count < 2)
			{
				e.CanExecute = false;
				return;
			}

			var du = e.Parameter as DiabloUser;
			if (du == null)
				du = CurrentlySelectedUser as DiabloUser;

			if (du != null)
			{
				_otherGroups = new Yahoo.Messenger.YmCore.GroupNameManager(
					SessionManager.Current.GroupNames);

				BralaNex.YahooUser YU = du.BaseUser as BralaNex.YahooUser;
				foreach (BralaNex.IBuddyGroup ybg in YU.groups)
				{
					// w: note: this removes all Id=0 YBG, which are not distinguishable on SN level
					// YBG users will only be able to move SNs out of the singleton
					// group, e.g. "Location Unknown" into one of their groups
					if (ybg != null && _otherGroups.Contains(ybg.GroupName))
					{
						_otherGroups.Remove(ybg.GroupName);
					}
				}

				e.CanExecute = (_otherGroups.Count > 0);
			}
		}

		/// <summary>
		/// Removes the group that the popup names after a fade-out. All of the work runs in the header
		/// storyboard's Completed handler, so nothing is removed when the FadeOutItem resource is
		/// not found. Each member is removed when RemoveContacts is set or when they already belong
		/// to the target group; otherwise they are moved there. After that the group itself is
		/// removed and the list refreshed.
		/// </summary>
		private void AppCommands_RemoveGroup_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var rgd = e.Parameter as RemoveGroupData;
			// The header item for the named group is looked up among the view's entries, and its
			// container is what the storyboard fades.
			var fcvg = BuddyListCvs.View.OfType<FlatCollectionViewGroup>().FirstOrDefault(g => g.Name == rgd.GroupName);

			var fe =
				_buddyList.ItemContainerGenerator.ContainerFromItem(fcvg) as FrameworkElement;

			var sb = TryFindResource("FadeOutItem") as Storyboard;

			if (sb != null)
			{
				// With Stop fill the header's animated opacity ends when the storyboard completes,
				// which is why the Completed handler sets Opacity to 0 itself.
				sb.FillBehavior = FillBehavior.Stop;

				EventHandler eh = null;

				eh = delegate(object s1, EventArgs e1)
				{
					// The handler detaches itself first, so it runs once for this removal.
					sb.Completed -= eh;

					fe.Opacity = 0;

					IBuddyGroup group = SessionManager.Current.getBuddyGroupObject(rgd.GroupName);

					if (group != null)
					{
						var buddies = group.getBuddiesInGroup();
						var tg =
							SessionManager.Current.getBuddyGroupObject(rgd.TargetGroupName);

						foreach (BralaNex.IUser user in buddies)
						{
							var du =
								SessionManager.Current.FindBuddyInGroup(user.uniqueUserId, group.GroupName, false);
							if (du != null)
							{
								// A member is removed when contacts are to be deleted or when it
								// is already in the target group; every other member is moved to
								// the target group.
								if (rgd.RemoveContacts ||
									(user as BralaNex.YahooUser).groups.Contains(tg))
								{
									SessionManager.Current.AttemptBuddyRemove(du);
								}
								else
								{
									SessionManager.Current.AttemptBuddyMove(du, group, rgd.TargetGroupName);
								}
							}
						}

						SessionManager.RemoveGroup(group.GroupName, true);
					}

					// Requested even when the group lookup fails, so the list reflects whatever
					// the session now holds.
					RefreshBuddyListCvs();
				};


				// Fade out every visible buddy item of the group together with the group header

				FrameworkElement currentItem = null;
				int cloneIndex = 0;
				List<Storyboard> listSbs = new List<Storyboard>();
				var items = fcvg.Children;

				// Only rows with realized containers are animated; each gets its own clone with
				// HoldEnd fill so it stays faded while the header storyboard runs.
				foreach (FlatCollectionViewItem item in items)
				{
					currentItem =
						_buddyList.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;

					if (currentItem != null)
					{
						listSbs.Add(sb.Clone());
						listSbs[cloneIndex].FillBehavior = FillBehavior.HoldEnd;
						listSbs[cloneIndex].Begin(currentItem);
						cloneIndex++;
					}
				}

				// Completion is observed only on the header storyboard, which starts at the same
				// time as the row clones.
				sb.Completed += eh;
				sb.Begin(fe);
			}
		}

		private void AppCommands_RemoveGroup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true; // always
		}

		/// <summary>
		/// Puts the header of the group whose menu issued the command into edit mode; empty groups
		/// cannot be renamed. Focus and select-all are posted at Render priority so they run after
		/// the pending layout and rendering.
		/// </summary>
		private void AppCommands_EditGroupName_Execute(
			object sender, ExecutedRoutedEventArgs e)
		{
			var fcvg = e.Parameter as FlatCollectionViewGroup;

			// Empty groups are left out of editing and the header is not changed.
			if (SessionManager.IsEmptyGroup(fcvg.Name))
			{
				Console.WriteLine("Edit Group name : rename of empty group not supported yet");
				return;
			}

			fcvg.IsEditing = true;

			var fe =
				_buddyList.ItemContainerGenerator.ContainerFromItem(fcvg) as FrameworkElement;

			if (fe != null)
			{
				var exp = WpfUtils.GetVisualChildOfType(fe,
					typeof(Expander)) as Expander;

				if (exp != null)
				{
					var tb = exp.FindName("grpName") as TextBox;

					if (tb != null)
					{
						// Makes the text box's focus scope a real scope and gives the box logical
						// focus in it before the deferred keyboard focus and select-all.
						FocusManager.SetIsFocusScope(FocusManager.GetFocusScope(tb), true);
						FocusManager.SetFocusedElement(FocusManager.GetFocusScope(tb), tb);

						Dispatcher.BeginInvoke(
							System.Windows.Threading.DispatcherPriority.Render,
							(ZeroArgDelegate)delegate()
							{
								tb.Focus();
								tb.SelectAll();
							});
					}
				}
			}
		}

		/// <summary>
		/// Zoom in, zoom out and Ctrl+wheel set this to true. ZoomToLevel, window deactivation and
		/// clicks handled by HideSliderIfNecessary set it back to false.
		/// </summary>
		public bool IsShowingZoomSlider
		{
			get { return _isShowingZoomSlider; }
			set
			{
				if (_isShowingZoomSlider != value)
				{
					_isShowingZoomSlider = value;
					RaisePropertyChanged("IsShowingZoomSlider");
				}
			}
		}

		/// <summary>
		/// Passes the selected user to the file-transfer command, whose own CanExecute decides
		/// whether the command is enabled here.
		/// </summary>
		private void SendFileToCurrentlySelectedUser_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			if (CurrentlySelectedUser != null)
			{
				FileTransferSessionControl.BeginNewFileTransferCommand.Execute(CurrentlySelectedUser);
			}
		}

		private void SendFileToCurrentlySelectedUser_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = FileTransferSessionControl.BeginNewFileTransferCommand.CanExecute(CurrentlySelectedUser);
		}

		/// <summary>
		/// Opens the display-image chooser while it is loaded; the command stays disabled between
		/// its Unloaded and next Loaded.
		/// </summary>
		private void ShowDisplayImagePicker_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			if (_displayImageChooser != null)
			{
				_displayImageChooser.IsOpen = true;
			}
		}

		private void ShowDisplayImagePicker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _displayImageChooser != null;
		}

		private void ZoomToLevel_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var val = 0.0;
			// Parses the parameter's text and clamps it to [MIN_ZOOM_LEVEL, MAX_ZOOM_LEVEL]: "5"
			// gives 4.0 and "-1" gives 0.0. Text that is not a number leaves the zoom and slider
			// untouched.
			if (Double.TryParse(e.Parameter.ToString(), out val))
			{
				// clamp to min/max
				if (val < MIN_ZOOM_LEVEL)
					val = MIN_ZOOM_LEVEL;
				else if (val > MAX_ZOOM_LEVEL)
					val = MAX_ZOOM_LEVEL;

				BuddyListZoomLevel = val;
				this.IsShowingZoomSlider = false;
			}
		}

		private void ZoomToLevel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void ZoomOut_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			// Steps by two deltas, 0.2, and shows the slider. From 0.1 the new value -0.1 is
			// coerced to 0.0, which then disables ZoomOut.
			this.BuddyListZoomLevel -= ZOOM_DELTA * 2;
			this.IsShowingZoomSlider = true;
		}

		private void ZoomOut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (this.BuddyListZoomLevel > MIN_ZOOM_LEVEL);
		}

		private void ZoomIn_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			// Steps up by 0.2 and shows the slider. From 3.9 the result 4.1 is coerced to 4.0,
			// which disables ZoomIn.
			this.BuddyListZoomLevel += ZOOM_DELTA * 2;
			this.IsShowingZoomSlider = true;
		}

		private void ZoomIn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (this.BuddyListZoomLevel < MAX_ZOOM_LEVEL);
		}

		private const double ZOOM_DELTA = 0.1;

		/// <summary>
		/// Static initializers run in textual order, so these fields must stay above
		/// BuddyListZoomLevelProperty, whose metadata reads DEFAULT_ZOOM_LEVEL during registration.
		/// The coerce callback reads the min and max on each coercion.
		/// </summary>
		public static double MIN_ZOOM_LEVEL = 0.0;
		public static double MAX_ZOOM_LEVEL = 4.0;
		public static double DEFAULT_ZOOM_LEVEL = 2.0;

		/// <summary>
		/// Binds two-way by default. On every change the selected row is scrolled into view after
		/// the list has regenerated its containers for the new size.
		/// </summary>
		public static readonly DependencyProperty BuddyListZoomLevelProperty =
				DependencyProperty.Register("BuddyListZoomLevel", typeof(double), typeof(MainWindow),
					new FrameworkPropertyMetadata(DEFAULT_ZOOM_LEVEL, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
						new PropertyChangedCallback((sender, args) =>
						{
							// attempt to scroll current buddy into view with new zoom level
							var mw = sender as MainWindow;
							if (mw != null)
								ScrollSelectedItemIntoViewAfterContainersGenerated(
									mw._buddyList);
						}
					),
					// coerce to min/max
				(obj, baseValue) =>
				{
					// Clamps any assigned value into range: 5.3 becomes 4.0 and -0.4 becomes 0.0,
					// whether it comes from a command, the wheel or the preference binding.
					var val = (double)baseValue;
					return Math.Max(MIN_ZOOM_LEVEL, Math.Min(MAX_ZOOM_LEVEL, val));
				}));

		private void AppCommands_ReportAbuse_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			// The parameter's text is escaped with Uri.EscapeDataString before it is placed into
			// the report URL; with no parameter an empty string is used.
			string reportedUser = "";
			if (e.Parameter != null)
			{
				reportedUser = e.Parameter.ToString();
				reportedUser = Uri.EscapeDataString(reportedUser);
			}

			string url = string.Format(YUrlConfig.Instance.ReportAbuse, reportedUser);
			YmAppCommands.OpenUrl.Execute(url, this);
		}

		/// <summary>
		/// Commits only when the parameter equals "execute" ignoring case; any other parameter,
		/// including null, cancels editing and restores the old name. An empty name or a
		/// case-insensitive match with the current name ends editing without renaming. A name
		/// already in GroupNames keeps the header in edit mode and shows the text box's tooltip.
		/// </summary>
		private void AppCommands_RenameGroup_Execute(object sender, ExecutedRoutedEventArgs e)
		{
			var fcvg = BuddyListCvs.View.CurrentItem as FlatCollectionViewGroup;

			if (fcvg != null)
			{
				if (SessionManager.IsEmptyGroup(fcvg.Name))
				{
					Console.WriteLine("Rename Group : rename of empty group not supported yet");
					return;
				}

				var eventParam = e.Parameter as string;
				if (string.Compare(eventParam, "execute", true) != 0)
				{
					fcvg.IsEditing = false;
					fcvg.EditedName = fcvg.Name;

					#region focus listbox item after edit
					var fe =
						_buddyList.ItemContainerGenerator.ContainerFromItem(fcvg) as FrameworkElement;
					var exp = WpfUtils.GetVisualChildOfType(fe,
							typeof(Expander)) as Expander;
					if (exp != null)
					{
						Dispatcher.BeginInvoke(
							System.Windows.Threading.DispatcherPriority.Render,
							(ZeroArgDelegate)delegate()
							{
								var tb = exp.FindName("grpName") as TextBox;
								if (tb != null)
								{
									tb.SelectionLength = 0;
								}
							});
					}
					#endregion
					return;
				}

				if (fcvg.EditedName == String.Empty)
				{
					fcvg.IsEditing = false;
					fcvg.EditedName = fcvg.Name;
					Console.WriteLine("rename group aborted - empty new name");
					return;
				}

				// The comparison ignores case, so renaming "work" to "Work" is treated as no
				// change.
				if (string.Compare(fcvg.Name, fcvg.EditedName, true) == 0)
				{
					Console.WriteLine("rename group aborted - identical names {0}", fcvg.Name);
					fcvg.IsEditing = false;
					return;
				}

				if (SessionManager.Current.GroupNames.Contains(fcvg.EditedName))
				{
					//name already taken, keep editing
					var fe =
						_buddyList.ItemContainerGenerator.ContainerFromItem(fcvg) as FrameworkElement;
					var exp = WpfUtils.GetVisualChildOfType(fe,
							typeof(Expander)) as Expander;
					if (exp != null)
					{
						var tb = exp.FindName("grpName") as TextBox;
						if (tb != null)
						{
							var tt = tb.ToolTip as ToolTip;
							if (tt != null)
							{
								tt.PlacementTarget = tb;
								tt.Visibility = Visibility.Visible;
								tt.IsOpen = true;
							}
						}
					}
					fcvg.IsEditing = true; // keep editing
					return;
				}

				if (string.Compare(eventParam, "execute", true) == 0)
				{
					Console.WriteLine("New group name {0} from {1}", fcvg.Name, fcvg.EditedName);
					string oldName = fcvg.Name;
					IBuddyGroup groupToRename =
						SessionManager.Current.getBuddyGroupObject(fcvg.Name);
					if (groupToRename != null)
					{
						// hook up property changed event of buddy group and store old group names of changed buddies,
						// so that renamed buddies do not end up in both the old and the new group

						var Tb = (TextBox)null;
						var prevName = string.Empty;

						var fce =
							_buddyList.ItemContainerGenerator.ContainerFromItem(fcvg) as FrameworkElement;
						var exp = WpfUtils.GetVisualChildOfType(fce,
								typeof(Expander)) as Expander;
						if (exp != null)
						{
							Tb = exp.FindName("grpName") as TextBox;
						}
						if (Tb != null)
						{
							// The lost-focus handler is detached during the rename so leaving the
							// box does not start a second rename; pch reattaches it.
							Tb.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(OnGroupNameLostKeyboardFocus);
						}

						PropertyChangedEventHandler pch = null;
						// Runs on the first PropertyChanged from the renamed group. It ends
						// editing and sets GroupName to the new name for buddies whose GroupName
						// equals prevName and who are in a group now carrying the new name. It
						// then refreshes and detaches itself. prevName is assigned only after
						// renameGroup reports success, and the closure reads it when it runs.
						pch = (s1, e1) =>
						{
							fcvg.IsEditing = false;
							foreach (DiabloUser du in SessionManager.Current.CurrentUser.Buddies)
							{
								var yu = du.BaseUser as BralaNex.YahooUser;
								if (yu != null)
								{
									foreach (YahooBuddyGroup ybg in yu.groups)
									{
										if (ybg.GroupName == fcvg.EditedName)
										{
											if (prevName == du.GroupName)
											{
												du.GroupName = fcvg.EditedName;
											}
										}
									}
								}
							}
							RefreshBuddyListCvs();
							groupToRename.PropertyChanged -= pch;
							if (Tb != null)
							{
								Tb.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(OnGroupNameLostKeyboardFocus);
							}
						};
						groupToRename.
							PropertyChanged += pch;

						var err =
							SessionManager.Current.renameGroup(groupToRename, fcvg.EditedName);
						if (err.Succeeded())
						{
							Trace.WriteLineIf(
								OSUtils.TraceSwitch.TraceInfo, string.Format("renamed group {0} to {1}",
								fcvg.Name, fcvg.EditedName));
							// Local state follows the server rename: the header takes the new name
							// and GroupNames swaps the old entry for the new one.
							prevName = fcvg.Name;
							fcvg.Name = fcvg.EditedName;
							SessionManager.Current.GroupNames.Remove(oldName);
							SessionManager.Current.GroupNames.Add(fcvg.Name);

						}
						else
						{
							Trace.WriteLineIf(
								OSUtils.TraceSwitch.TraceError, string.Format(
								"ERROR renaming {0} to {1} ({2})",
								fcvg.Name, fcvg.EditedName, err.errorString));
							fcvg.IsEditing = false;
						}
					}

					MainWindow.CurrentMainWindow.RefreshBuddyListCvs();
				}
				else
				{
					// aborted - unchanged text and dont execute (losing focus can perform executions)
					fcvg.IsEditing = false;
					fcvg.EditedName = fcvg.Name;
				}

				// Clears any text selection left in the header's name box after the rename has
				// been handled.
				var ffce = _buddyList.ItemContainerGenerator.ContainerFromItem(fcvg) as FrameworkElement;
				var exp1 = WpfUtils.GetVisualChildOfType(ffce,
						typeof(Expander)) as Expander;
				if (exp1 != null)
				{
					var tb = exp1.FindName("grpName") as TextBox;
					if (tb != null)
					{
						tb.SelectionLength = 0;
					}
				}
			}
		}

		/// <summary>
		/// Any key in the group name box hides the "name already taken" tooltip opened by the
		/// rename handler.
		/// </summary>
		public void OnGroupNameKeyDown(object sender, KeyEventArgs e)
		{
			TextBox tb = sender as TextBox;
			if (tb != null)
			{
				var tt = tb.ToolTip as ToolTip;
				tt.Visibility = Visibility.Hidden;
				tt.IsOpen = false;
			}
		}

		/// <summary>
		/// Flips the Expander of the group found for the sender. Handled stays false so the event
		/// keeps routing.
		/// </summary>
		public void ToggleGroupHeader(object sender, MouseEventArgs e)
		{
			TextBox tb = sender as TextBox;
			var fcvg = _buddyList.ItemContainerGenerator.ItemFromContainer(tb) as FlatCollectionViewGroup;

			if (fcvg != null)
			{
				var fce = _buddyList.ItemContainerGenerator.ContainerFromItem(fcvg) as FrameworkElement;
				var exp = WpfUtils.GetVisualChildOfType(fce,
								typeof(Expander)) as Expander;
				if (exp != null)
				{
					exp.IsExpanded = (exp.IsExpanded ? false : true);
				}
			}
			e.Handled = false;
		}

		public void OnGroupExpanderGotFocus(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Matching or blank names end editing here without a server call; otherwise the rename
		/// command is raised with "Execute", which the rename handler compares ignoring case.
		/// </summary>
		public void OnGroupNameLostKeyboardFocus(object sender, RoutedEventArgs e)
		{
			var fcvg = BuddyListCvs.View.CurrentItem as FlatCollectionViewGroup;
			if (fcvg != null)
			{
				if (String.Compare(fcvg.Name, fcvg.EditedName, true) == 0)
				{
					Console.WriteLine("OnGroupNameLostKeyboardFocus: names same {0}",
										fcvg.Name);
					fcvg.IsEditing = false;
					return;
				}
				if (fcvg.EditedName == String.Empty)
				{
					Console.WriteLine("OnGroupNameLostKeyboardFocus: blank");
					fcvg.EditedName = fcvg.Name; // return old name
					fcvg.IsEditing = false;
					return;
				}
			}

			MainWindowCommands.RenameGroup.Execute("Execute", this);

			var tb = sender as TextBox;
			if (tb != null)
			{
				tb.SelectionLength = 0;
			}

		}

		public void OnGroupNameLoaded(object sender, RoutedEventArgs e)
		{
			TextBox tb = sender as TextBox;
			tb.SelectAll();
		}

		public void ExpanderLoaded(object sender, RoutedEventArgs e)
		{
			Expander exp = sender as Expander;
			if (exp != null)
			{
				var fcvg = exp.DataContext as FlatCollectionViewGroup;
				if (fcvg != null)
				{
					// Expanded state is stored per group name in AppearancePrefs; ExpanderChanged
					// below writes it back.
					fcvg.IsExpanded = AppearancePrefs.Instance.GetExpandedForGroup(fcvg.EditedName);
				}
			}
		}

		public void ExpanderChanged(object sender, RoutedEventArgs e)
		{
			Expander exp = sender as Expander;
			if (exp != null)
			{
				var fcvg = exp.DataContext as FlatCollectionViewGroup;
				if (fcvg != null)
				{
					AppearancePrefs.Instance.SetExpandedForGroup(
						fcvg.EditedName, fcvg.IsExpanded);
				}
			}
		}

		#endregion

		#endregion


		//
		// mouse-over selection
		//
		private void OnBuddyEnter(object sender, MouseEventArgs e)
		{
			// Hovering makes the hovered user the view's current item. Leaving calls
			// ShowSelection, which moves the current item back to CurrentlySelectedUser.
			ContentControl cc = sender as ContentControl;
			if (cc != null)
			{
				DiabloUser du = UnwrapBuddyListItem(cc.Content);
				if (du != null)
				{
					BuddyListCvs.View.MoveCurrentTo(du);
				}
			}
		}

		private void OnBuddyLeave(object sender, MouseEventArgs e)
		{
			ContentControl cc = sender as ContentControl;
			if (cc != null)
			{
				DiabloUser du = UnwrapBuddyListItem(cc.Content);
				if (du != null)
				{
					ShowSelection();
				}
			}
		}

		//
		// dragging a buddy out, e.g. to pin it on the gadget
		//
		private void OnBuddyMouseDown(object sender, MouseButtonEventArgs e)
		{
			_buddyMouseDownPoint = e.GetPosition(null);
		}

		private void OnBuddyMouseMove(object sender, MouseEventArgs e)
		{
			// A drag starts once the left button is held and the pointer has moved past the system
			// drag threshold on either axis: with a 4-unit threshold, a move of (5, 1) starts it.
			Vector moved = e.GetPosition(null) - _buddyMouseDownPoint;
			if (e.LeftButton == MouseButtonState.Pressed &&
				(Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance ||
				 Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance))
			{
				FrameworkElement fe = sender as FrameworkElement;
				DiabloUser du = UnwrapBuddyListItem(fe.DataContext);
				if (du != null)
				{
					PreviewDragHelper.DoDragDrop(new BuddyDragSource(du, fe), e.GetPosition(fe), fe);
				}
			}
		}

		#region Other Main Window Event Handlers

		public void DefaultAddContactButtonLoaded(object sender, EventArgs a)
		{
			YmDefaultBaseWindow ymDefaultBaseWindow = RootWindow as YmDefaultBaseWindow;
			if (ymDefaultBaseWindow != null)
			{
				// Stored on the root window; the group popups use it as their centered placement
				// target when no better anchor exists.
				ymDefaultBaseWindow.DefaultAddContactButton = sender as ToggleButton;
			}
		}

		/// <summary>
		/// Each change of the view's current item is recorded as LastSelectedItem, which in turn
		/// updates CurrentlySelectedUser.
		/// </summary>
		private void BuddyListCvs_CurrentChanged(object sender, EventArgs e)
		{
			LastSelectedItem = BuddyListCvs.View.CurrentItem as FlatCollectionViewItem;
		}

		protected FlatCollectionViewItem LastSelectedItem
		{
			get
			{
				return _lastSelectedItem;
			}
			// Only group headers get a PropertyChanged subscription, and the previous header's
			// subscription is removed first, so at most one header is watched.
			set
			{
				if (_lastSelectedItem != value)
				{
					if (_lastSelectedItem is FlatCollectionViewGroup)
					{
						_lastSelectedItem.PropertyChanged -= LastSelectedItem_PropertyChanged;
					}

					_lastSelectedItem = value;

					CurrentlySelectedUser = UnwrapBuddyListItem(_lastSelectedItem);

					if (_lastSelectedItem is FlatCollectionViewGroup)
					{
						_lastSelectedItem.PropertyChanged += LastSelectedItem_PropertyChanged;
					}
				}
			}
		}

		/// <summary>
		/// When the remembered group header expands or collapses, the selection is re-applied, and
		/// after rendering keyboard focus goes to the header's container.
		/// </summary>
		private void LastSelectedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{

			switch(e.PropertyName)
			{	case "IsExpanded":
					this.ShowSelection();

					this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render,
						new ZeroArgDelegate(() =>{ UIElement el = _buddyList.ItemContainerGenerator.ContainerFromItem(this.LastSelectedItem) as UIElement; if (el != null) el.Focus(); }));
					break;
			}


		}

		public DiabloBaseUser CurrentlySelectedUser
		{
			get { return _currentlySelectedUser; }
			set
			{
				if (_currentlySelectedUser != value)
				{
					_currentlySelectedUser = value;
					RaisePropertyChanged("CurrentlySelectedUser");
				}
			}
		}

		/// <summary>
		/// Stores the list and hooks its key and wheel handlers, then applies the sorting and
		/// grouping to the view.
		/// </summary>
		private void BuddyList_Loaded(object sender, RoutedEventArgs e)
		{
			_buddyList = sender as ListBox;
			_buddyList.Unloaded += new RoutedEventHandler(BuddyList_Unloaded);
			_buddyList.PreviewKeyDown += new KeyEventHandler(BuddyList_PreviewKeyDown);
			_buddyList.PreviewMouseWheel += new MouseWheelEventHandler(this.BuddyList_PreviewMouseWheel);

			UpdateBuddyListSortingAndGrouping();
		}

		private void BuddyList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (_buddyList !=  null)
			{
				// if ctrl-scroll is being done, handle the zoom UI and KB in place of default list scroll
				if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
				{
					// Ctrl+wheel zooms by ZOOM_DELTA per wheel line, with integer division by
					// MouseWheelDeltaForOneLine (120). A delta of 120 adds 0.1 and -240 subtracts
					// 0.2, while a fine-grained delta of 60 yields 0 and leaves the zoom
					// unchanged.
					this.BuddyListZoomLevel += (ZOOM_DELTA * (e.Delta/Mouse.MouseWheelDeltaForOneLine));
					this.IsShowingZoomSlider = true;
				}
			}
		}

		/// <summary>
		/// Scrolling is posted at Background priority so the containers for the new zoom size exist
		/// before ScrollIntoView runs.
		/// </summary>
		private static void ScrollSelectedItemIntoViewAfterContainersGenerated(ListBox lb)
		{
			if (lb != null && lb.SelectedItem != null)
			{
				// wait until containers are realized, otherwise item will be scrolled but not visible!
				Dispatcher.CurrentDispatcher.BeginInvoke(
					System.Windows.Threading.DispatcherPriority.Background, (ZeroArgDelegate)delegate
				{
					lb.ScrollIntoView(lb.SelectedItem);
				});
			}
		}

		private void BuddyList_Unloaded(object sender, RoutedEventArgs e)
		{
			_buddyList.Unloaded -= new RoutedEventHandler(BuddyList_Unloaded);
			_buddyList.PreviewKeyDown -= new KeyEventHandler(BuddyList_PreviewKeyDown);
			_buddyList.PreviewMouseWheel -= new MouseWheelEventHandler(this.BuddyList_PreviewMouseWheel);
		}

		private void BuddyList_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Up:
					{
						// Pressing Up on the first entry moves focus back into the search box.
						if (BuddyListCvs != null && BuddyListCvs.View != null &&
							BuddyListCvs.View.CurrentPosition == 0 && _autocompleteTextBox != null)
						{
							_autocompleteTextBox.Focus();
						}
					} break;
			}
		}

		private void AutocompleteTextBox_Loaded(object sender, RoutedEventArgs e)
		{
			TextBox tb = sender as TextBox;
			tb.Unloaded += new RoutedEventHandler(AutocompleteTextBox_Unloaded);
			tb.PreviewKeyDown += new KeyEventHandler(AutocompleteTextBox_PreviewKeyDown);
			tb.TextChanged += new TextChangedEventHandler(AutocompleteTextBox_TextChanged);
			tb.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(AutocompleteTextBox_GotFocus);
			tb.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(AutocompleteTextBox_LostFocus);
			_autocompleteTextBox = tb;
		}

		private void AutocompleteTextBox_Unloaded(object sender, RoutedEventArgs e)
		{
			TextBox tb = sender as TextBox;
			tb.Unloaded -= new RoutedEventHandler(AutocompleteTextBox_Unloaded);
			tb.PreviewKeyDown -= new KeyEventHandler(AutocompleteTextBox_PreviewKeyDown);
			tb.TextChanged -= new TextChangedEventHandler(AutocompleteTextBox_TextChanged);
			tb.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(AutocompleteTextBox_GotFocus);
			tb.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(AutocompleteTextBox_LostFocus);
		}

		/// <summary>
		/// Up moves the caret to the start of the text. Down moves focus to the selected row's
		/// container and is marked handled only when the list has a selected item.
		/// </summary>
		private void AutocompleteTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Up:
					{
						(sender as TextBox).CaretIndex = 0;
					} break;
				case Key.Down:
					{
						if (_buddyList != null && _buddyList.SelectedItem != null)
						{
							var container =
								_buddyList.ItemContainerGenerator.ContainerFromItem(
								_buddyList.SelectedItem) as ListBoxItem;
							if (container != null)
							{
								container.Focus();
							}
							e.Handled = true;
						}
					}
					break;
			}
		}

		private void AutocompleteTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox tb = sender as TextBox;
			// Every keystroke updates the filter. Focus is then restored at Render priority:
			// keyboard focus if the window is active, otherwise logical focus in the box's scope
			// so it returns on activation.
			FilterString = tb.Text;

			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render,
			(ZeroArgDelegate)delegate()
			{
				if (Window.GetWindow(this).IsActive)
				{
					tb.Focus();
				}
				else
				{
					FocusManager.SetFocusedElement(FocusManager.GetFocusScope(tb), tb);
				}
			});
		}

		/// <summary>
		/// Entering or leaving the search box re-applies the remembered selection to the view.
		/// </summary>
		private void AutocompleteTextBox_GotFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			ShowSelection();
		}

		private void AutocompleteTextBox_LostFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			ShowSelection();
		}

		private void BuddyListItem_Loaded(object sender, RoutedEventArgs e)
		{
			ListBoxItem lbi = sender as ListBoxItem;
			lbi.Unloaded += new RoutedEventHandler(BuddyListItem_Unloaded);
			lbi.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(BuddyListItem_GotKeyboardFocus);
		}

		private static void BuddyListItem_Unloaded(object sender, RoutedEventArgs e)
		{
			ListBoxItem lbi = sender as ListBoxItem;
			lbi.Unloaded -= new RoutedEventHandler(BuddyListItem_Unloaded);
			lbi.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(BuddyListItem_GotKeyboardFocus);
		}

		/// <summary>
		/// A row that gains keyboard focus becomes selected, and focus moves to its ToggleButton
		/// (group header) or ContentPresenter (user row), made focusable first. The row is then
		/// brought into view.
		/// </summary>
		private static void BuddyListItem_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var lbi = sender as ListBoxItem;
			lbi.IsSelected = true;

			UIElement uie = null;
			if (lbi.Content is FlatCollectionViewGroup)
			{
				uie =
					WpfUtils.GetVisualChildOfType(lbi, typeof(ToggleButton)) as UIElement;
			}
			else
			{
				uie =
					WpfUtils.GetVisualChildOfType(lbi, typeof(ContentPresenter)) as UIElement;
			}
			if (uie != null)
			{
				uie.Focusable = true;
				uie.Focus();
			}
			lbi.BringIntoView();
		}

		public void EditBuddy(object sender, EventArgs e)
		{
			// Only writes the current user's display and group names to the console.
			DiabloUser du = UnwrapBuddyListItem(BuddyListCvs.View.CurrentItem);
			if (du != null)
			{
				Console.WriteLine("EditBuddy {0} {1}",
					du.DisplayName, du.GroupName);
			}
		}

		//
		// file drop
		//
		public void _PreviewDragEnter(object sender, DragEventArgs args)
		{
			// Offers a Copy effect only for file drops onto a row whose user is online and has
			// file-transfer capability; other drops keep their default effects.
			if (args.Data.GetDataPresent(DataFormats.FileDrop))
			{
				var fe = sender as FrameworkElement;
				if(fe != null)
				{
					var fwce = fe.DataContext as FlatCollectionViewItem;
					if(fwce != null)
					{
						var du = fwce.Data as DiabloUser;
						if(du != null)
						{
							if (du.IsOnline && du.IsCapableOf(BralaNex.Capabilities.CAPABILITY_FILE_TRANSFER))
							{
								args.Effects = DragDropEffects.Copy;
								args.Handled = true;
							}
						}
					}
				}
			}
		}

		public void _PreviewDrop(object sender, DragEventArgs args)
		{
			if (args.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// The dropped paths are copied into an ArrayList, and a transfer starts only under
				// the same online and capability checks as the drag-enter handler.
				var paths = (String[])args.Data.GetData(DataFormats.FileDrop);
				var pathsList = new ArrayList();
				foreach (string path in paths)
				{
					pathsList.Add(path);
				}

				var fe = sender as FrameworkElement;
				if(fe != null)
				{
					{
						var fwce = fe.DataContext as FlatCollectionViewItem;
						if(fwce != null)
						{
							var du = fwce.Data as DiabloUser;
							if(du != null)
							{
								if (du.IsOnline && du.IsCapableOf(BralaNex.Capabilities.CAPABILITY_FILE_TRANSFER))
								{
									FileTransferSessionControl.BeginNewFileTransfer(du, null, pathsList);
								}
							}
						}
					}
				}
			}
		}

		#endregion

		#region Yahoo Message Handlers

		private void OnBatchOperationPending(object sender, EventArgs e)
		{
			// Each pending batch adds one deferral of the view.
			if (BuddyListCvs != null && BuddyListCvs.View != null)
			{
				// add a BuddListListVIewRefreshSuppressor to the buddyListRefreshSuppresorHolder stack
				// FlatCollectionView will not respond to Refresh calls until batchSuppressors stack is empty again
				_batchOperationList.Add(BuddyListCvs.View.DeferRefresh());
			}
		}

		private void OnBatchOperationComplete(object sender, EventArgs e)
		{
			// pop a BuddListListVIewRefreshSuppressor off the buddyListRefreshSuppresorHolder stack
			if (_batchOperationList.Count > 0)
			{
				// Disposes the oldest deferral. When none remain, a refresh is requested: with two
				// pending batches the first completion leaves one token and no refresh, and the
				// second empties the list and refreshes.
				using (_batchOperationList[0])
				{
					_batchOperationList.RemoveAt(0);
				}
			}

			if (_batchOperationList.Count == 0)
			{
				// if we have no bounds left, accumulated refresh request can be performed now
				RefreshBuddyListCvs();
			}
		}

		private void OnPreviewUserLoggedOn(object sender, LoginEventArgs e)
		{
			// Disable BuddyListCvse_Filter until we logon since there is nothing
			// to filter when we do not have a buddylist.
			// In particuler accessing currentUser.BuddyList property while OnlineAppActivity BinarySwtich
			// binding is processing a Light Theme prew would cause a crash

			EnableBuddyListFiltering(false);
			// Buddy-list subscriptions are made for the user signing in and removed from the same
			// user in OnUserLoggedOut.
			e.User.Buddies.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Buddies_CollectionChanged);
			e.User.Buddies.BuddyPropertyChanged += new EventHandler<BuddyPropertyChangedEventArgs>(OnCurrentUserBuddyPropertyChanged);
		}

		private void Buddies_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			UpdateDiabloUsersForAdd();
		}

		private void OnUserLoggedOn(object sender, LoginEventArgs e)
		{
			Trace.WriteLineIf(OSUtils.TraceSwitch.TraceInfo, String.Format("Contacts Window - got OnUserLoggedOn"));

			// Starts idle detection, turns list filtering back on, and after rendering moves
			// keyboard focus into the search box.
			SessionManager.StartIdleDetector();
			EnableBuddyListFiltering(true);

			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render,
				(ZeroArgDelegate)delegate()
				{
					// give focus to the autocompleteTB on sign-on
					if (_autocompleteTextBox != null)
						_autocompleteTextBox.Focus();

				});
		}

		private void OnUserLoggedOut(object sender, LoginEventArgs e)
		{
			// Handles both normal and forced sign-out: idle detection stops, the old buddy list is
			// unhooked, the offline window reference is dropped and menus are closed. Clearing the
			// filter also regroups the list and empties the add candidate.
			SessionManager.StopIdleDetector();
			e.User.Buddies.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Buddies_CollectionChanged);
			e.User.Buddies.BuddyPropertyChanged -= new EventHandler<BuddyPropertyChangedEventArgs>(OnCurrentUserBuddyPropertyChanged);

			OfflineMessageWindow = null;
			// close opened context menu in all windows
			MenuView.CloseAllContextMenus();
			FilterString = String.Empty;
			if (BuddyListCvs != null && BuddyListCvs.View is FlatCollectionView<DiabloUser>)
				(BuddyListCvs.View as FlatCollectionView<DiabloUser>).ClearCollapsedGroupCache();
		}

		#endregion

		#region MainWindow private methods

		private void RefreshBuddyListCvs()
		{
			RefreshBuddyListCvs(false);
		}

		/// <summary>
		/// With the argument true, only a refresh postponed by a menu or popup is carried out; the
		/// Closed handlers use this. Otherwise a request is postponed while such UI is open, or
		/// queued once at Background priority; requests made while one is queued are merged into
		/// it.
		/// </summary>
		private void RefreshBuddyListCvs(bool bOnlyRefreshIfDelayedRefreshWasScheduled)
		{
			switch (m_refreshBuddyListStatus)
			{
				case RefreshStatus.NotScheduled:
				case RefreshStatus.ScheduleWhenAllModalOperationsAreComplete:
					// There is no refresh already in flight, or a refresh was delayed because of a modal operation

					if (!bOnlyRefreshIfDelayedRefreshWasScheduled ||
						m_refreshBuddyListStatus ==
						RefreshStatus.ScheduleWhenAllModalOperationsAreComplete)
					{
						if (IsInsideModalOperationWhichRequiresUsToDelayRefresh)
						{
							// delay refresh, for example if we are inside a context menu (which the visual tree will move into to
							// a separate WindowsRoot and thus modifiy the visual tree for us, a ListBoxItem lookup for a FuncElement
							// will cease to work.

							m_refreshBuddyListStatus =
								RefreshStatus.ScheduleWhenAllModalOperationsAreComplete;

						}
						else
						{
							m_refreshBuddyListStatus = RefreshStatus.AlreadyScheduled;

							// do refresh async-ly so visual updates do not cause other visual updates while
							// they are already in flight

							Dispatcher.CurrentDispatcher.BeginInvoke(
								System.Windows.Threading.DispatcherPriority.Background, (ZeroArgDelegate)delegate()
							{
								DoRefreshBuddyListCvs();
							});
						}
					}
					break;
				case RefreshStatus.AlreadyScheduled: break; // already in flight
			}
		}

		private bool IsInsideModalOperationWhichRequiresUsToDelayRefresh
		{
			get
			{
				// Any open context menu, or either group popup being open, postpones refreshes.
				return MenuView.IsAnyContextMenuOpen || MoveToGroupPopup.IsOpen || RemoveGroupPopup.IsOpen;
			}
		}

		private void ContextMenu_Closed(object sender, EventArgs e)
		{
			RefreshBuddyListCvs(true);
		}

		private void DoRefreshBuddyListCvs()
		{
			// The state is reset before anything else, so a request made during the refresh queues
			// a new one. While batches are pending nothing happens, since the last batch
			// completion requests a refresh again.
			m_refreshBuddyListStatus = RefreshStatus.NotScheduled;

			if (BuddyListCvs != null && _batchOperationList.Count == 0)
			{
				var cv = BuddyListCvs.View as CollectionView;
				if (cv != null)
				{
					try
					{
						// Refresh moves the view's current item, so the remembered item is put
						// back afterwards and the selection is re-applied.
						var lastSelected = LastSelectedItem;

						cv.Refresh();

						LastSelectedItem = lastSelected;

						ShowSelection();
					}
					catch (InvalidOperationException e)
					{
						Console.WriteLine("RefreshBuddyList exception {0}", e.Message);
						Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError, String.Format("RefreshBuddyList exception {0}", e.Message));
					}
				}
			}
		}

		public bool IsGroupingBuddyList
		{
			get { return _isGroupingBuddyList; }
			set
			{
				// Changing grouping rebuilds the sort and group descriptions at once.
				if (_isGroupingBuddyList != value)
				{
					_isGroupingBuddyList = value;
					UpdateBuddyListSortingAndGrouping();
					RaisePropertyChanged("IsGroupingBuddyList");
				}
			}
		}

		private void OnCurrentUserBuddyPropertyChanged(object sender, BuddyPropertyChangedEventArgs e)
		{
			// Only IsOnline changes are acted on; other buddy property changes do not refresh the
			// list.
			if (e.PropertyName == "IsOnline")
			{
				// filtering is turned on iff filter string is non-empty AND we are not in always-show-mode
				if (!String.IsNullOrEmpty(this.FilterString) || !AppearancePrefs.Instance.ShowOfflineContacts)
				{
					RefreshBuddyListCvs();
				}
			}
		}

		private void Conversation_AnyMessageReceived(object sender, AnyMessageEventArgs e)
		{
			// if message is text or buzz, bring up associated conversation window
			if (e.Message is TextMessage || e.Message is BuzzMessage || e.Message is FileTransferMessage)
			{
				// Text, buzz and file messages open their conversation without forcing activation.
				// The open still activates when the conversation was not started by the other
				// party, and offline text messages take the offline path, which always activates.
				OpenConversation(e.Conversation, false, e.Message is TextMessage ? (e.Message as TextMessage).IsOfflineMessage : false);
			}
			else if (e.Message is MediaInviteMessage)
			{
				// if message is voice/video chat, play incoming call audio and bring up callWindow which will handle incoming invite
				var mimsg = e.Message as MediaInviteMessage;
				// Media invites open an incoming-call window holding the invite. System messages
				// are shown in a message box posted at Render priority as "[number] text".
				var callWindow = new IncomingCallWindow();
				callWindow.InviteMessageCollection.Add(mimsg.OriginalPELRAREXMediaMessage);
				callWindow.Show();
			}
			else if (e.Message is YahooSystemMessage)
			{
				BralaNex.YahooIMSystemMessage systemMessage =
					((YahooSystemMessage)e.Message).OriginalPELRAREXSystemMessage;
				Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render,
								(ZeroArgDelegate)delegate()
									{
										StyledMessageBox.Show(("[" + systemMessage.messageNumber + "] " +
											systemMessage.message), SkinManager.loadStringFromSkinResourceDictionary("YahooMessengerForVista",
											"Yahoo! Messenger for Vista"),
											MessageBoxButton.OK, MessageBoxImage.Information);
									});
			}

			// sound!
			SoundManager.PlaySound("receive_message");
		}

		private void Conversation_AnyMessageSent(object sender, AnyMessageEventArgs e)
		{
			// Sent file-transfer messages open their conversation without forcing activation;
			// every sent message plays the send sound.
			if (e.Message is FileTransferMessage)
			{
				OpenConversation(e.Conversation, false, false);
			}

			// sound!
			SoundManager.PlaySound("send_message");
		}

		private void OnSessionManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "CurrentUser":
					// A new current user or a change of status sorting rebuilds sort and group
					// descriptions; a GroupNames change only requests a refresh.
					UpdateBuddyListSortingAndGrouping();
					break;

				case "GroupNames":
					RefreshBuddyListCvs();
					break;
			}
		}

		private void OnCurrentUserPropertyChanged(object sender, CurrentUserPropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "StatusSortingAndGrouping":
					UpdateBuddyListSortingAndGrouping();
					break;
			}
		}

		private void UpdateBuddyListSortingAndGrouping()
		{
			// The getter creates the source if needed. During that creation _buddyListCvs is
			// already assigned, so this nested access returns the instance being built.
			_UpdateBuddyListSortingAndGrouping(BuddyListCvs.SortDescriptions, BuddyListCvs.GroupDescriptions);
		}

		private void _UpdateBuddyListSortingAndGrouping(SortDescriptionCollection sort, ObservableCollection<GroupDescription> group)
		{
			if (BuddyListCvs != null)
			{
				// Descriptions are rebuilt inside one deferral. While grouping without a filter
				// the order is GroupName ascending; with a filter, buddies come first (IsBuddy
				// descending). In both cases the list is grouped by GroupName through the
				// converter. The first status sort group's descriptions are appended after these.
				using (BuddyListCvs.DeferRefresh())
				{
					sort.Clear();
					group.Clear();

					if (IsGroupingBuddyList)
					{
						// group by groupname when not searching
						if (String.IsNullOrEmpty(this.FilterString))
						{
							sort.Add(new SortDescription("GroupName", ListSortDirection.Ascending));
						}
						else
						{
							// sort non-buddies to the end
							sort.Add(new SortDescription("IsBuddy", ListSortDirection.Descending));
						}

						group.Add(new PropertyGroupDescription("GroupName", new BuddyListGroupNameConverter(this)));
					}

					if (SessionManager.Current.CurrentUser != null)
					{
						StatusSortGroup status = SessionManager.Current.StatusSortGroupItems[0];
						if (status != null)
						{
							foreach (SortDescription s in status.SortDescriptions)
								sort.Add(s);
						}
					}
				}
			}
		}

		private void OnSessionManagerConversationsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// New conversations get message handlers and removed ones lose them. Reset and Remove
			// then drop tabs of conversations that have left the session.
			if (e.NewItems != null)
			{
				foreach (Conversation c in e.NewItems)
				{
					c.AnyMessageReceived += new EventHandler<AnyMessageEventArgs>(Conversation_AnyMessageReceived);
					c.AnyMessageSent += new EventHandler<AnyMessageEventArgs>(Conversation_AnyMessageSent);
				}
			}

			if (e.OldItems != null)
			{
				foreach (Conversation c in e.OldItems)
				{
					c.AnyMessageReceived -= new EventHandler<AnyMessageEventArgs>(Conversation_AnyMessageReceived);
					c.AnyMessageSent -= new EventHandler<AnyMessageEventArgs>(Conversation_AnyMessageSent);
				}
			}

			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
			{
				CleanUpConversationWindows();

				return;
			}

			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				return;
			}

			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				CleanUpConversationWindows();

				return;
			}
		}

		public string GroupToShow
		{
			get
			{
				return _groupToShow;
			}
			protected set
			{
				_groupToShow = value;
			}
		}
		private string _groupToShow;

		/// <summary>
		/// Reads and writes the dependency property, so values pass through its coerce callback and
		/// reach the bound preference.
		/// </summary>
		public double BuddyListZoomLevel
		{
			get { return (double)GetValue(MainWindow.BuddyListZoomLevelProperty); }
			set { SetValue(MainWindow.BuddyListZoomLevelProperty, value); }
		}

		public string FilterString
		{
			get
			{
				return _filterString;
			}
			set
			{
				if (_filterString != value)
				{
					string oldFilter = _filterString;
					_filterString = value;
					if (BuddyListCvs != null)
					{
						using (BuddyListCvs.DeferRefresh())
						{
							// The XOR is true only when the filter switches between empty and
							// non-empty: "" to "a" regroups, "a" to "ab" does not. Both steps
							// share one deferral, and afterwards the view moves to its first user
							// row, skipping group headers.
							if (String.IsNullOrEmpty(oldFilter) ^ String.IsNullOrEmpty(_filterString))
								// logical XOR, true if filter mode changed
							{
								UpdateBuddyListSortingAndGrouping();
							}
							UpdateDiabloUsersForAdd();
						}
						BuddyListCvs.View.MoveCurrentToFirst();
						MoveToNextBuddyItemIfNecessary();
					}

					RaisePropertyChanged("FilterString");
				}
			}
		}

		public CollectionViewSource BuddyListCvs
		{
			get
			{
				// Built on first access between BeginInit and EndInit, with a FlatCollectionView
				// as view type. The view watcher moves the CurrentChanged and refresh handlers to
				// each new view the source produces.
				if (_buddyListCvs == null)
				{
					_buddyListCvs = new CollectionViewSource();
					((ISupportInitialize)_buddyListCvs).BeginInit();

					_buddyListCvs.CollectionViewType = typeof(FlatCollectionView<DiabloUser>);

					DependencyPropertyDescriptor dpd =
						DependencyPropertyDescriptor.FromProperty(CollectionViewSource.ViewProperty, typeof(CollectionViewSource));

					if (dpd != null)
						dpd.AddValueChanged(_buddyListCvs, (sender, e) =>
						{
							if (_buddyListCvsView != null)
							{
								_buddyListCvsView.CurrentChanged -= new EventHandler(BuddyListCvs_CurrentChanged);

								if (_buddyListCvsView is INotifyViewRefresh)
								{
									var nvr = (_buddyListCvsView as INotifyViewRefresh);
									nvr.BeginRefresh -= new EventHandler(BuddyListCvsView_BeginRefresh);
									nvr.RefreshComplete -= new EventHandler(BuddyListCvsView_RefreshComplete);
								}
							}

							_buddyListCvsView = _buddyListCvs.View;

							if (_buddyListCvsView != null)
							{
								_buddyListCvsView.CurrentChanged += new EventHandler(BuddyListCvs_CurrentChanged);

								if (_buddyListCvsView is INotifyViewRefresh)
								{
									var nvr = (_buddyListCvsView as INotifyViewRefresh);
									nvr.BeginRefresh += new EventHandler(BuddyListCvsView_BeginRefresh);
									nvr.RefreshComplete += new EventHandler(BuddyListCvsView_RefreshComplete);
								}
							}
						});

					// first update ourselves with sortcriteria arrived from prefs
					UpdateBuddyListSortingAndGrouping();

					// the list shows the current user's buddies plus the users matching the filter string
					// that can be added as new contacts

					var cvsBuddyListSourceCollection = new CompositeCollection();

					var cc = new Yahoo.Messenger.YmCore.FlatCollectionContainer();
					var fcBinding = new Binding();
					// Bound one-way to CurrentUser.Buddies on the session, so a sign-in with a
					// different user swaps the buddies shown without rebuilding the source.
					fcBinding.Path =
						new PropertyPath("CurrentUser.Buddies");
					fcBinding.Source = Yahoo.Messenger.YmCore.SessionManager.Current;
					fcBinding.Mode = BindingMode.OneWay;

					BindingOperations.SetBinding(cc, CollectionContainer.CollectionProperty,
						fcBinding);

					cvsBuddyListSourceCollection.Add(cc);

					var cc2 = new Yahoo.Messenger.YmCore.FlatCollectionContainer();
					var fcBinding2 = new Binding();
					fcBinding2.Source = DiabloUsersForAdd;
					fcBinding2.Mode = BindingMode.OneWay;

					BindingOperations.SetBinding(cc2, CollectionContainer.CollectionProperty,
						fcBinding2);

					cvsBuddyListSourceCollection.Add(cc2);

					_buddyListCvs.Source = cvsBuddyListSourceCollection;

					((ISupportInitialize)_buddyListCvs).EndInit();

					// Filtering starts on here. OnPreviewUserLoggedOn turns it off and
					// OnUserLoggedOn turns it on again around sign-in.
					EnableBuddyListFiltering(true);
				}

				return _buddyListCvs;
			}
			protected set
			{
				_buddyListCvs = value;
				RaisePropertyChanged("BuddyListCvs");
			}
		}

		private void BuddyListCvsView_BeginRefresh(object sender, EventArgs e)
		{
			// Set while the view is refreshing; after a refresh completes, the selection is
			// re-applied.
			_isCvsViewRefreshing = true;
		}

		private void BuddyListCvsView_RefreshComplete(object sender, EventArgs e)
		{
			_isCvsViewRefreshing = false;
			ShowSelection();
		}

		public ObservableCollection<DiabloUser> DiabloUsersForAdd
		{
			get
			{
				if (_usersForAdd == null)
				{
					_usersForAdd = new ObservableCollection<DiabloUser>();
				}
				return _usersForAdd;
			}
		}

		private void UpdateDiabloUsersForAdd()
		{
			// Cleared when the filter is empty or the id generated from the filter text is already
			// a buddy. Otherwise the list holds exactly one candidate: typing "alice" adds it, and
			// typing "alic" replaces element 0 instead of adding another.
			var filterIsEmpty = string.IsNullOrEmpty(this.FilterString);
			var uuid = filterIsEmpty ? String.Empty : BralaNex.YahooUser.GenerateUUID(this.FilterString, "yahoo");

			if (filterIsEmpty || (SessionManager.Current.CurrentUser != null && SessionManager.Current.CurrentUser.Buddies.ContainsUUID(uuid)))
			{
				// check: is FilterString empty or being a subset of an already existing contact? Clear the addContact
				DiabloUsersForAdd.Clear();
			}
			else
			{
				var du = new DiabloUser(SessionManager.Current.getUserObject(uuid) as YahooUser);

				if (DiabloUsersForAdd.Count == 0)
					DiabloUsersForAdd.Add(du);
				else
					DiabloUsersForAdd[0] = du;
			}
		}

		private void EnableBuddyListFiltering(bool bEnable)
		{
			if (bEnable)
			{
				// The -= removes the handler because delegates with the same target and method
				// compare equal.
				BuddyListCvs.Filter += new FilterEventHandler(BuddyListCvs_Filter);
			}
			else
			{
				BuddyListCvs.Filter -= new FilterEventHandler(BuddyListCvs_Filter);
			}
		}

		/// <summary>
		/// Group headers are always kept. A user row is kept when the filter text is set, offline
		/// contacts are shown, the user is online or is not a buddy, and it also matches the filter
		/// text. With an empty filter and offline contacts hidden, an offline buddy is dropped;
		/// typing matching text brings it back.
		/// </summary>
		private void BuddyListCvs_Filter(object sender, FilterEventArgs e)
		{
			if (e.Item is FlatCollectionViewGroup)
			{
				e.Accepted = true; // always accept groups
			}
			else
			{
				DiabloUser du = UnwrapBuddyListItem(e.Item);

				e.Accepted = (du != null) &&
					// show user if there is a filter string or show-offline pref is on or user is online or user is not a buddy
					(!String.IsNullOrEmpty(this.FilterString) ||
					 AppearancePrefs.Instance.ShowOfflineContacts || du.IsOnline || !du.IsBuddy)
					&& du.IsMatchText(this.FilterString);
			}
		}

		/// <summary>
		/// Accepts either a bare DiabloUser or a row wrapper and returns its user; group headers
		/// and other objects give null.
		/// </summary>
		private DiabloUser UnwrapBuddyListItem(object obj)
		{
			if (obj is DiabloUser)
			{
				return obj as DiabloUser;
			}
			else if (obj is FlatCollectionViewItem)
			{
				return (obj as FlatCollectionViewItem).Data as DiabloUser;
			}
			return null;
		}

		private DiabloUser UnwrapGroupListItem(object obj)
		{
			if (obj is FlatCollectionViewGroup)
			{
				return (obj as FlatCollectionViewGroup).Data as DiabloUser;
			}
			return null;
		}

		protected ConversationWindow OfflineMessageWindow
		{
			get { return _offlineMessageWindow; }
			set { _offlineMessageWindow = value; }
		}

		protected AddGroupControl AddGroupPopup
		{
			get
			{
				// The add-group popup is created on first use and reused after that.
				if (_agc == null)
				{
					_agc = new AddGroupControl();
				}
				return _agc;
			}
			private set
			{
				_agc = value;
			}
		}

		protected RemoveGroupControl RemoveGroupPopup
		{
			get
			{
				return _rgc;
			}
			private set
			{
				// Closed is moved from the previous popup to the new one, so only the current
				// popup triggers postponed refreshes.
				if (_rgc != value)
				{
					if (_rgc != null)
					{
						_rgc.Closed -= RemoveGroupControl_Closed;
					}

					_rgc = value;

					if (_rgc != null)
					{
						_rgc.Closed += RemoveGroupControl_Closed;
					}
				}
			}
		}

		private void RemoveGroupControl_Closed(object sender, EventArgs e)
		{
			// Runs a refresh only if one was postponed while the popup was open.
			RefreshBuddyListCvs(true);
		}

		protected MoveToGroupControl MoveToGroupPopup
		{
			get
			{
				return _mtgc;
			}
			private set
			{
				if (_mtgc != value)
				{
					if (_mtgc != null)
					{
						_mtgc.Closed -= MoveToGroupControl_Closed;
					}

					_mtgc = value;

					if (_mtgc != null)
					{
						_mtgc.Closed += MoveToGroupControl_Closed;
					}
				}
			}
		}

		private void MoveToGroupControl_Closed(object sender, EventArgs e)
		{
			RefreshBuddyListCvs(true);
		}

		/// <summary>
		/// user selected a new status from status menu
		/// update current status in yahoo session with
		/// text and indicator symbols chosen
		/// </summary>
		private void theStatusMenu_StatusChanged(object sender, StatusChangedEventArgs e)
		{
			StatusMessage statusData = e.MessageData;

			// dispatch based on data type
			if (statusData.DataTypeLabel == typeof(YmCore.SignOutStatusMessage).ToString())
			{
				// signout!
				Trace.WriteLineIf(OSUtils.TraceSwitch.TraceInfo, ("status menu signout"));
				YmAppCommands.SignOut.Execute(null, this);
			}
			else
			{
				if (SessionManager.Current.CurrentUser != null)
				{
					StatusMessage status = new StatusMessage(statusData.StatusText, statusData.StatusIndicator);

					SessionManager.Current.CurrentUser.Status = status;

					String statusMessage = String.Format("status message changed to {0}",
										SessionManager.Current.CurrentUser.Status.StatusText);

					Trace.WriteLineIf(OSUtils.TraceSwitch.TraceVerbose, statusMessage);
				}
			}
		}

		/// <summary>
		/// Cleans up every open ConversationWindow, removing ConversationInfo
		/// instances whoe underlying Conversations are no longer in the collection.
		/// </summary>
		private void CleanUpConversationWindows(bool bForce)
		{
			// Both loops run from the end, so entries removed during the loop do not shift indices
			// still to be visited.
			for (int ii = ConversationWindow.AllWindows.Count - 1; ii >= 0; --ii)
			{
				ConversationWindow win = ConversationWindow.AllWindows[ii];

				if (win != null)
				{
					if (!bForce)
					{
						// go through each conversation info in the tabstrip and see if it has a matching conversation in the current session
						for (int tabii = win.AllConversationInfo.Count - 1; tabii >= 0; --tabii)
						{
							ConversationInfo tabInfoEntry = win.AllConversationInfo[tabii];

							// A tab survives only while its source conversation is still in the
							// session; a forced cleanup drops every tab.
							if (!SessionManager.Current.Conversations.Contains(tabInfoEntry.SourceConversation))
							{
								// remove this conversation from the window

								win.AllConversationInfo.Remove(tabInfoEntry);
							}
						}
					}
					else
					{
						win.AllConversationInfo.Clear();
					}
				}

				// if this window no longer contains any conversations, close it
				if (win.AllConversationInfo.Count == 0)
				{
					// A window left with no conversation tabs is closed.
					win.Close();
				}
			}
		}

		private void CleanUpConversationWindows()
		{
			CleanUpConversationWindows(false);
		}

		/// <summary>
		/// Finds or creates the conversation for the specified user and opens its ConversationWindow.
		/// THREAD ACCESS:  This method MUST be used on the UI thread only!
		/// </summary>
		/// <returns>
		/// The Conversation instance pertaining to this user, or null if there is no user.
		/// </returns>

		private Conversation OpenConversation(DiabloUser b, bool bMakeActive)
		{
			// Uses the normal (not offline) window path.
			return OpenConversation(b, bMakeActive, false);
		}

		/// <summary>
		/// Finds or creates the conversation for the specified user and opens its ConversationWindow.
		/// THREAD ACCESS:  This method MUST be used on the UI thread only!
		/// </summary>
		/// <returns>
		/// The Conversation instance pertaining to this user, or null if there is no user.
		/// </returns>
		private Conversation OpenConversation(DiabloUser b, bool bMakeActive, bool bUseOfflineWindow)
		{
			if (b == null)
			{
				System.Diagnostics.Trace.WriteLine("OpenConversation called with null user!");
				return null;
			}

			Conversation c = null;

			// Look for an existing conversation in the session or create a new one

			c = SessionManager.Current.Conversations.FindOrCreateConversation(b);

			if (c != null)
			{
				// Activate the window if requested or if the conversation was not initiated by the other party
				bMakeActive = bMakeActive || !c.InitiatedByOtherParty;
			}

			// Open the conversation window
			if (c != null)
			{
				OpenConversation(c, bMakeActive, bUseOfflineWindow);
			}

			return c;
		}

		private void OpenConversation(Conversation c, bool bMakeActive, bool bUseOfflineWindow)
		{
			if (c != null)
			{
				// The offline path always activates the window: a caller passing bMakeActive false
				// with bUseOfflineWindow true still gets an active window.
				if (!bUseOfflineWindow)
				{
					ConversationWindow.GetWindow(c, bMakeActive);
				}
				else
				{
					// This is an offline conversation in the offline window
					ConversationWindow.GetWindow(c, true);
				}
			}
		}

		private void OpenConversation(DiabloUser du, bool bMakeActive, ConversationWindowModes mode)
		{
			// Opens the conversation with activation as requested, then sets the requested mode on
			// the current tab of the window that holds it.
			Conversation c = OpenConversation(du, bMakeActive);

			if (c != null)
			{
				// need to go look for open conversation owned by the mainCP contents (below) or owned by any older "mini" windows
				ConversationWindow cw = ConversationWindow.AllWindows.Find(c);

				if (cw != null)
				{
					cw.CurrentConversationInfo.Mode = mode;
				}
			}
		}

		private void ShowSelection()
		{
			// Re-applies the remembered selection. A selected user is made current again. A
			// remembered group header is matched by name in the source, since refreshes can create
			// new header objects. If nothing ends up current, the first entry is taken.
			if (BuddyListCvs == null || BuddyListCvs.View == null)
				return;

			if (CurrentlySelectedUser != null)
			{
				BuddyListCvs.View.MoveCurrentTo(CurrentlySelectedUser);
			}
			else if (LastSelectedItem is FlatCollectionViewGroup)
			{
				foreach (FlatCollectionViewItem i in BuddyListCvs.View.SourceCollection)
				{
					if (i is FlatCollectionViewGroup &&
						(i as FlatCollectionViewGroup).Name ==
						(LastSelectedItem as FlatCollectionViewGroup).Name)
					{
						BuddyListCvs.View.MoveCurrentTo(i);
						break;
					}
				}
			}

			if (BuddyListCvs.View.CurrentItem == null)
			{
				BuddyListCvs.View.MoveCurrentToFirst();
			}
		}

		/// <summary>
		/// Moves past group headers to the first user row. If only headers remain, the view ends
		/// after its last item.
		/// </summary>
		private void MoveToNextBuddyItemIfNecessary()
		{
			if (BuddyListCvs != null && BuddyListCvs.View != null)
			{
				if (BuddyListCvs.View.CurrentItem == null)
				{
					BuddyListCvs.View.MoveCurrentToFirst();
				}

				if (BuddyListCvs.View.CurrentItem != null)
				{
					while (!BuddyListCvs.View.IsCurrentAfterLast && BuddyListCvs.View.CurrentItem is FlatCollectionViewGroup)
					{
						BuddyListCvs.View.MoveCurrentToNext();
					}
				}
			}
		}

		private void SelectFirstBuddyItem()
		{
			if (BuddyListCvs != null)
			{
				var cv = BuddyListCvs.View;
			}
		}

		// saves the group menu, GroupMouseDownHandler uses it
		private void GroupMenuLoaded(object sender, EventArgs e)
		{
			// Stored so the right-click handler can find the appear-offline and appear-online
			// items by name.
			_groupContextMenu = sender as Menu;
		}

		// updates the group menu items for the appear offline / online commands
		private void GroupMouseDownHandler(object sender, MouseEventArgs e)
		{
			// Right-clicking a group header makes it current and counts its members by VisibleTo.
			// When the current user is visible by default, the appear-offline item is shown,
			// checked only if no member is visible. The setting becomes YVIS_NONE for zero visible
			// members and YVIS_HIDDEN otherwise: two visible and one hidden give unchecked and
			// YVIS_HIDDEN.
			if (e.RightButton == MouseButtonState.Pressed && sender is Expander)
			{
				Expander exp = (Expander)sender;
				FlatCollectionViewGroup fcvg = exp.DataContext as FlatCollectionViewGroup;
				// The remove-group popup reads the current item, so the clicked group becomes it.
				BuddyListCvs.View.MoveCurrentTo(fcvg);
				int nOfOnlineUsers = 0;
				int nOfOfflineUsers = 0;

				// calculate number of online/offline users
				if (fcvg != null)
				{
					foreach (FlatCollectionViewItem item in fcvg.Children)
					{
						if (item.Data is DiabloUser)
						{
							DiabloUser user = item.Data as DiabloUser;
							if (user.VisibleTo)
							{
								nOfOnlineUsers++;
							}
							else
							{
								nOfOfflineUsers++;
							}
						}
					}
				}

				// show the menu item for toggling on/offline, change menu item text according to number of on/offline users
				if (_groupContextMenu != null)
				{
					MenuItem appearOfflineMenuItem = _groupContextMenu.FindName("GroupAppearOfflineMenuItem") as MenuItem;
					MenuItem appearOnlineMenuItem = _groupContextMenu.FindName("GroupAppearOnlineMenuItem") as MenuItem;

					if (SessionManager.Current.getYahooMyself().defaultVisibility)
					{
						appearOfflineMenuItem.Visibility = Visibility.Visible;
						if (appearOnlineMenuItem != null)
						{
							appearOnlineMenuItem.Visibility = Visibility.Collapsed;
						}

						// in the group is no online users, menu is set Checked,
						// set current command object.stealthSetting - so when command is executed it will check checkbox
						appearOfflineMenuItem.IsChecked = nOfOnlineUsers == 0;
						_stealthSettingForGroup = nOfOnlineUsers == 0 ? BralaNex.StealthSetting.YVIS_NONE : BralaNex.StealthSetting.YVIS_HIDDEN;
					}
					else
					{
						// When the current user is hidden by default, the appear-online item is
						// shown, checked only if no member is hidden. The setting becomes
						// YVIS_NONE for zero hidden members and YVIS_IGNORED otherwise.
						appearOfflineMenuItem.Visibility = Visibility.Collapsed;
						if (appearOnlineMenuItem != null)
						{
							appearOnlineMenuItem.Visibility = Visibility.Visible;
							appearOnlineMenuItem.IsChecked = nOfOfflineUsers == 0;
						}

						// in the group is no offline users, menu is set Checked,
						// set current command object.stealthSetting - so when command is executed it will check checkbox
						_stealthSettingForGroup = nOfOfflineUsers == 0 ? BralaNex.StealthSetting.YVIS_NONE : BralaNex.StealthSetting.YVIS_IGNORED;
					}
				}
			}
		}
		#endregion
	}
}
