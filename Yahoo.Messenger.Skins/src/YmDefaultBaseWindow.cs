/*
 * Defines two routed commands and a base window that wires shared UI commands for every window
 * derived from it: a color picker, an add-contact popup, the About dialog, a feedback link, the
 * preferences popup and preference reset. Bindings used by one window are added per instance in
 * the constructor, and the preferences, offline-contacts and reset bindings are registered once
 * per class in the static constructor. Each window owns a lazily created color picker that is
 * bound two-way to its BackgroundBrush property. All windows share one preferences popup held in a
 * static field. Activating a window closes that popup, and deactivating a window closes its color
 * picker.
 */
namespace Yahoo.Messenger.Skins
{
    using System.Windows.Input;

    /// <summary>
    /// Holds two routed commands whose owner type is this class. The name passed to each
    /// constructor is the name WPF reports for the command.
    /// </summary>
    static public class ActivationCommands
    {
        static public RoutedCommand Finished = new RoutedCommand("Finished", typeof(ActivationCommands));
        static public RoutedCommand Cancel = new RoutedCommand("Cancel", typeof(ActivationCommands));
    }
}
namespace Yahoo.Messenger.Skins
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls.Primitives;
    using System.Diagnostics;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Microsoft.Win32;
    using System.Reflection;
    using Yahoo.Messenger.YmCore;
    using Yahoo.Messenger.Skins.Preferences;

    /// <summary>
    /// Base window that handles the color picker, add-contact, About, feedback and preferences
    /// commands through routed command bindings.
    /// </summary>
    public class YmDefaultBaseWindow : BaseWindow
    {
        /// <summary>
        /// Static, so one value is shared by every window in the application; this class only
        /// stores and returns it.
        /// </summary>
        private static Window _lastInteractiveWindow = null;
        private ColorPick _colorPick;
        /// <summary>
        /// Creates the picker on first access, so the getter never returns null. The constructor
        /// reads it, which means the picker exists as soon as a window is constructed.
        /// </summary>
        public ColorPick ColorPicker
        {
            get 
            {
                if (_colorPick == null)
                {
                    _colorPick = new ColorPick();
                    _colorPick.AutoClose = PopupControl.AutoCloseMode.NoAutoCloseAndFocusOnMouseOver;
                }
                return _colorPick;
            }
        }
        
        public static Window LastInteractiveWindow
        {
            get { return _lastInteractiveWindow; }
            set { _lastInteractiveWindow = value; }
        }

        public YmDefaultBaseWindow()
        {
            // Keeps the window opaque; the glass effect comes from the DWM blur in
            // OnSourceInitialized.
            AllowsTransparency = false;

            CommandBindings.Add(new CommandBinding(YmDefaultBaseWindowCommands.ShowColorPicker,
                new ExecutedRoutedEventHandler(ShowColorPicker_Executed)));
            CommandBindings.Add(new CommandBinding(YmDefaultBaseWindowCommands.HideColorPicker,
                new ExecutedRoutedEventHandler(HideColorPicker_Executed)));
            CommandBindings.Add(new CommandBinding(YmDefaultBaseWindowCommands.ToggleColorPicker,
                new ExecutedRoutedEventHandler(ToggleColorPicker_Executed)));
            CommandBindings.Add(new CommandBinding(YmDefaultBaseWindowCommands.OpenAddContactDialog,
                new ExecutedRoutedEventHandler(OpenAddContactDialog_Execute)));
            // OpenAddContactDialog shows the popup, while this command receives the filled-in
            // AddContactData and performs the actual add.
            CommandBindings.Add(new CommandBinding(YmAppCommands.AddContact,
                new ExecutedRoutedEventHandler(AppCommands_AddContact_Execute)));
            CommandBindings.Add(new CommandBinding(YmDefaultBaseWindowCommands.OpenAboutDialog,
                new ExecutedRoutedEventHandler(OpenAboutDialog_Execute)));
            // The CanExecute handler reads the registry again on each command requery, so the
            // feedback item is enabled only while a feedback URL value is set.
            CommandBindings.Add(new CommandBinding(YmDefaultBaseWindowCommands.OpenFeedbackUrl,
                new ExecutedRoutedEventHandler(OpenFeedbackUrl_Execute),
                new CanExecuteRoutedEventHandler(OpenFeedbackUrl_CanExecute)));

            // Ctrl+Shift+R raises ResetPreferences; the handler for it is registered at class
            // level on Control in the static constructor.
            InputBindings.Add(new KeyBinding(YmDefaultBaseWindowCommands.ResetPreferences,
                new KeyGesture(Key.R, ModifierKeys.Control | ModifierKeys.Shift)));

            // Keep the color picker's brush in sync with the window background brush
            Binding brushBinding = new Binding();
            // Because the binding is TwoWay, choosing a color in the picker writes
            // BackgroundBrush, which then fires BackgroundBrushPropertyChanged and the virtual
            // hook.
            brushBinding.Source = this;
            brushBinding.Path = new PropertyPath(BackgroundBrushProperty);
            brushBinding.Mode = BindingMode.TwoWay;
            BindingOperations.SetBinding(ColorPicker, ColorPick.CurrentBrushProperty, brushBinding);
        }

        /// <summary>
        /// Always returns true, so windows of this type close without asking the user first.
        /// </summary>
        protected override bool UserApprovesClose()
        {
            return true;
        }

        /// <summary>
        /// Default value is null; each change is forwarded to the virtual
        /// OnBackgroundBrushPropertyChanged of the owning window.
        /// </summary>
        public static readonly DependencyProperty BackgroundBrushProperty =
            DependencyProperty.Register(
            "BackgroundBrush",
            typeof(Brush),
            typeof(YmDefaultBaseWindow),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(BackgroundBrushPropertyChanged)));
        public Brush BackgroundBrush
        {
            get { return (Brush)GetValue(BackgroundBrushProperty); }
            set { SetValue(BackgroundBrushProperty, value); }
        }
        private static void BackgroundBrushPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            // The callback is registered only for this owner type, so o is an instance of this
            // class or of a subclass.
            YmDefaultBaseWindow owner = o as YmDefaultBaseWindow;
            owner.OnBackgroundBrushPropertyChanged();
        }
        /// <summary>
        /// Empty here; subclasses override it to react when the brush changes, including changes
        /// made through the color picker.
        /// </summary>
        protected virtual void OnBackgroundBrushPropertyChanged()
        {
        }

        #region Preferences Command and binding
        /// <summary>
        /// One popup shared by all windows, created on the first ShowPreferences and kept for reuse
        /// afterwards.
        /// </summary>
        private static PreferencesPopup _prefs = null;

        // Static constructor.
        static YmDefaultBaseWindow()
        {
            // Class bindings apply to every instance of this type and its subclasses without any
            // per-instance setup.
            CommandManager.RegisterClassCommandBinding(
                typeof(YmDefaultBaseWindow),
                new CommandBinding(YmAppCommands.ShowPreferences,
                new ExecutedRoutedEventHandler(ShowPreferences_Execute),
                new CanExecuteRoutedEventHandler(ShowPreferences_CanExecute)));

            CommandManager.RegisterClassCommandBinding(
                typeof(YmDefaultBaseWindow),
                new CommandBinding(MainWindowCommands.ToggleOfflineContacts,
                new ExecutedRoutedEventHandler(ToggleOfflineContacts_Execute)));

            // Registered on Control rather than on this window, so the reset command is handled
            // when it reaches any Control in the route.
            CommandManager.RegisterClassCommandBinding(
                typeof(Control),
                new CommandBinding(YmDefaultBaseWindowCommands.ResetPreferences,
                    new ExecutedRoutedEventHandler(ResetPreferences_Execute)));
        }
        private static void ToggleOfflineContacts_Execute(Object sender, ExecutedRoutedEventArgs e)
        {
            AppearancePrefs.Instance.ShowOfflineContacts = !AppearancePrefs.Instance.ShowOfflineContacts;
        }
        /// <summary>
        /// Anchors the shared popup to the command parameter, or to the sender when there is no
        /// parameter. A parameter that is not a UIElement leaves the target null. The popup is
        /// placed relative to the target, shifted 20 right and 40 down. It is opened and focused
        /// only when it is closed, so a second invocation repositions an open popup without
        /// refocusing it.
        /// </summary>
        private static void ShowPreferences_Execute(Object sender, ExecutedRoutedEventArgs e)
        {
            // Create the window if needed.
            if (_prefs == null)
            {
                _prefs = new PreferencesPopup();
            }
            if (e.Parameter != null)
            {
                _prefs.PlacementTarget = e.Parameter as UIElement;
            }
            else
            {
                _prefs.PlacementTarget = sender as UIElement;
            }
            _prefs.AutoClose = PopupControl.AutoCloseMode.NoAutoCloseAndFocusOnMouseOver;
            _prefs.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
            _prefs.HorizontalOffset = 20;
            _prefs.VerticalOffset = 40;
            if (_prefs.IsOpen == false)
            {
                _prefs.IsOpen = true;
                _prefs.Focus();
            }
        }

        private static void ShowPreferences_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Any sender that is not one of these windows, or one whose HasPrefsWindow returns
            // false, disables the command.
            YmDefaultBaseWindow window = sender as YmDefaultBaseWindow;
            e.CanExecute = (window != null && window.HasPrefsWindow);
        }
        #endregion

        #region YmAppCommands.AddContact
        /// <summary>
        /// Fallback anchor used by OpenAddContactDialog when the command parameter is not a
        /// FrameworkElement; it is assigned from outside this class.
        /// </summary>
        private ToggleButton _cbDefaultAddContact;
        public ToggleButton DefaultAddContactButton
        {
            get { return _cbDefaultAddContact; }
            set { _cbDefaultAddContact = value; }
        }
        #endregion

        #region Reset Preferences
        private static void ResetPreferences_Execute(Object sender, ExecutedRoutedEventArgs e)
        {
            // Both texts are looked up in the skin resources by key, and the second argument of
            // each lookup is the fallback text.
            MessageBoxResult confirmResult = StyledMessageBox.Show(
                Application.Current.MainWindow,
                SkinManager.loadStringFromSkinResourceDictionary(
                    "ConfirmResetPreferences",
                    "Resetting preferences to defaults will reset all preferences including window positioning and login preferences.  \r\nDo you wish to continue?"),
                    SkinManager.loadStringFromSkinResourceDictionary(
                    "ConfirmResetPreferencesTitle",
                    "Yahoo! Messenger Reset Preferences"), MessageBoxButton.YesNo);

            // Only an explicit No cancels; any other result goes on to reset every preference.
            if (confirmResult == MessageBoxResult.No)
            {
                return;
            }

            YmCore.Preferences.PreferencesController.ResetAllPreferences();
        }
        #endregion

        #region Add Contact
        //Do the actual adding of the buddy here
        private void AppCommands_AddContact_Execute(Object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing to add without contact data
           AddContactData addContactData = e.Parameter as AddContactData;
            // The command parameter must carry AddContactData; anything else is ignored.
            if (addContactData == null)
            {
                return;
            }

            // Closes the add-contact popup before sending the request.
            if (AddContactControl != null)
            {
                AddContactControl.IsOpen = false;
            }

            
            // An empty user ID skips the add without any message.
            if (!string.IsNullOrEmpty(addContactData.UserID))
            {
                string strTargetContact;
                strTargetContact = SessionManager.Current.CurrentUser.DisplayText;
                string strTargetNetwork;
                strTargetNetwork = string.Empty;
                // By default the request names the current user's display text; when that text
                // contains the prefix shown here, the user's Id string is sent instead.
                if (SessionManager.Current.CurrentUser.DisplayText.Contains("YMSG://"))
                {
                    strTargetContact = SessionManager.Current.CurrentUser.Id.ToString();
                }
                // The target network is always an empty string here, and the fourth argument is
                // passed as an empty string.
                SessionManager.Current.AddBuddy(addContactData.UserID, addContactData.CloudID.ToString(), addContactData.GroupName, "", strTargetContact, strTargetNetwork);
            }

        }
        #endregion

        #region Feedback

        private void OpenFeedbackUrl_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Yahoo\MessengerForVista", false);
            if (rk != null)
            {
                Object obj = rk.GetValue("FeedbackUrl", string.Empty);
                // The key is closed as soon as the value has been read; the rest works only on the
                // copied object.
                rk.Close();
                if (obj is string)
                {
                    string strUrl = (string)obj;
                    string strShellUrl = string.Empty;
                    if (!string.IsNullOrEmpty(strUrl))
                    {
                        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                        if (versionInfo != null )
                        {
                            strShellUrl = Uri.EscapeUriString(String.Format(strUrl,versionInfo.FileVersion));
                        }
                        else
                        {
                            // Used when no version information is returned, so the placeholder
                            // still receives a version-shaped value.
                            strShellUrl = Uri.EscapeUriString(String.Format(strUrl,"0.0.0.0"));
                        }
                        YmAppCommands.OpenUrl.Execute(strShellUrl, this);
                    }
                }
            }
        }
        /// <summary>
        /// Starts disabled and enables the command only when the same registry value exists as a
        /// non-empty string, so it matches the checks in the Execute handler.
        /// </summary>
        private void OpenFeedbackUrl_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Yahoo\MessengerForVista", false);
            if (rk != null)
            {
                Object obj = rk.GetValue("FeedbackUrl", string.Empty);
                rk.Close();
                if (obj is string)
                {
                    string strUrl = (string)obj;
                    if (strUrl!= string.Empty)
                    {
                        e.CanExecute = true;
                    }
                }
            }
        }
        /// <summary>
        /// Opens the "About..." dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenAboutDialog_Execute(Object sender, ExecutedRoutedEventArgs e)
        {
            // Instantiate and Show the dialog (offset from the window's corner).
            AboutDialogControl aboutCtrl = new AboutDialogControl();

            // Places the modal dialog 20 units right and down from this window's top-left corner;
            // ShowDialog blocks until the dialog closes.
            aboutCtrl.Top = this.Top + 20;
            aboutCtrl.Left = this.Left + 20;
            aboutCtrl.ParentWindow = this;
            aboutCtrl.ShowDialog();
        }
        #endregion

        #region Color Picker

        private void ShowColorPicker_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            _ExecuteColorPickerCommand(e, true);
        }

        private void HideColorPicker_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            _ExecuteColorPickerCommand(e, false);
        }

        private void _ExecuteColorPickerCommand(ExecutedRoutedEventArgs e, bool bShow)
        {
            // The command must have a parameter to point to the Window component 
            // that will show the colorpicker. Sometimes, the parameter specifies
            // another component but the window is still needed (InputBindings usually
            // don't add the Parameter).
            // When the command is invoked by a context menu, the PlacementTarget is
            // the context menu but the window is needed. OriginalSource is set to
            // the correct source, so it can be used.
            UIElement target = null;
            // A UIElement parameter wins; otherwise OriginalSource is used, for example when an
            // input binding or a context menu raises the command without a parameter.
            if (e.Parameter is UIElement)
            {
                target = e.Parameter as UIElement;
            }
            else
            {
                target = e.OriginalSource as UIElement;
            }

            ShowColorPicker(target, bShow);
        }

        private void ToggleColorPicker_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Ignores any target, so the picker reopens at whatever PlacementTarget it had last.
            ColorPicker.IsOpen = ! ColorPicker.IsOpen;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // The popup is static, so activating any window of this type closes the preferences
            // popup, whichever window opened it.
            if (_prefs != null && _prefs.IsOpen)
            {
                _prefs.IsOpen = false;
            }
           
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Closes this window's picker whenever the window loses activation.
            if ( ColorPicker != null )
                ColorPicker.IsOpen = false;           
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Applies the DWM blur only when desktop composition is on, using a 5-unit margin on
            // each side, before the base handler runs.
            if (DesktopWindowManager.Current.IsCompositionEnabled)
            {
                Thickness margins = new Thickness(5, 5, 5, 5);
                DesktopWindowManager.BlurClientArea(this, margins);
            }
             base.OnSourceInitialized(e);
        }

        /// <summary>
        /// When the target changes, the popup is closed first so that setting IsOpen again reopens
        /// it at the new anchor. With the same target only IsOpen changes. A hide request for a new
        /// target still updates PlacementTarget.
        /// </summary>
        private void ShowColorPicker(UIElement target, bool bShouldOpen)
        {
            if (ColorPicker != null)
            {
                if (ColorPicker.PlacementTarget != target)
                {
                    ColorPicker.IsOpen = false;
                }
                ColorPicker.PlacementTarget = target;
                ColorPicker.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
                ColorPicker.HorizontalOffset = 15;
                ColorPicker.IsOpen = bShouldOpen;
            }
        }
        #endregion
       
        #region AddContact Dialog
        /// <summary>
        /// Created on the first ShowAddContactDialog call and reused after that;
        /// AppCommands_AddContact_Execute closes it after a submit.
        /// </summary>
        private AddContactControl _addContactControl;

        public AddContactControl AddContactControl
        {
            get { return _addContactControl; }
            set { _addContactControl = value; }
        }
        /// <summary>
        /// Positions the popup for the target, fills its data from the target's DataContext, and
        /// then opens it. A null target does nothing.
        /// </summary>
        private void ShowAddContactDialog(FrameworkElement target)
        {
            if (target == null)
            {
                return;
            }

            if (AddContactControl == null)
            {
                AddContactControl = new AddContactControl();
                AddContactControl.AutoClose = PopupControl.AutoCloseMode.SaveFocusOnMouseInteraction;
				// Created once, so the auto-close mode and z-order fix are set only on first use.
				PopupControl.SetFixPopupZOrder(AddContactControl, true);
            }
            else if (AddContactControl.IsOpen)
            {
                // Closes an open popup so that the new placement values take effect when it
                // reopens below.
                AddContactControl.IsOpen = false;
            }

            if (target is MenuItem)
            {
                // For a menu item the popup is placed at absolute screen coordinates, 5 units
                // above the item's top-left corner. For example, an item at screen point (300,
                // 200) gives offsets 300 and 195.
                AddContactControl.PlacementTarget = this;
                MenuItem targetMenuItem = target as MenuItem;
                Point p = new Point(0, -5);
                p = targetMenuItem.PointToScreen(p);
                AddContactControl.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
                AddContactControl.HorizontalOffset = p.X;
                AddContactControl.VerticalOffset = p.Y;
            }
            else
            {
                // Any other target anchors the popup below it, shifted 5 left and 18 up.
                AddContactControl.Placement = PlacementMode.Bottom;
                AddContactControl.HorizontalOffset = -5;
                AddContactControl.VerticalOffset = -18;
                AddContactControl.PlacementTarget = target;
            }

            DiabloUser user = null;
            // A DiabloUser in the DataContext pre-fills the user ID; otherwise the ID starts
            // empty.
            if (target.DataContext is DiabloUser)
            {
                user = target.DataContext as DiabloUser;
            }

            // A group row fixes the group to its own name and locks it. Otherwise the first buddy
            // group's name is used when one exists, and the literal default is used when none
            // does; in both of those cases the group stays editable.
            string strGroupName = "Friends";
            bool bEditGroup = true;
            if (target.DataContext is FlatCollectionViewGroup)
            {
                strGroupName = (target.DataContext as FlatCollectionViewGroup).Name;
                bEditGroup   = false;
            }
            else
            {
                BralaNex.BuddyGroupCollection groups = SessionManager.Current.getBuddyGroups();
                if (groups != null)
                {
                    if (groups.count() > 0)
                    {
                        strGroupName = groups.getItem(0).GroupName;
                    }
                }
            }

            // Clears the previous entry so that fields from an earlier use of the shared popup do
            // not carry over.
            AddContactControl.Data.Clear();
            AddContactControl.Data.UserID = user != null ? user.Id : string.Empty;
            AddContactControl.Data.GroupName = strGroupName;
            AddContactControl.IsUserIDEditable = IsAddContactUserIDEditable;
            AddContactControl.IsGroupEditable = bEditGroup;
            AddContactControl.Groups = SessionManager.Current.GroupNames;
            // Binds the toggle's IsChecked two-way to the popup's IsOpen, so closing the popup
            // unchecks the button and unchecking the button closes the popup.
            if (target is ToggleButton)
            {
                Binding b = new Binding();
                b.Mode = BindingMode.TwoWay;
                b.Source = target;
                b.Path = new PropertyPath(ToggleButton.IsCheckedProperty);
                BindingOperations.SetBinding(AddContactControl,
                    AddContactControl.IsOpenProperty,
                    b);
            }

            AddContactControl.IsOpen = true;
        }

        // Overridable by derived classes if you don't want to enable edit
        // of UserID in the Add Contact dialog.
        protected virtual bool IsAddContactUserIDEditable
        {
            get { return true; }
        }

        /// <summary>
        /// Shows the popup next to the parameter element, or next to DefaultAddContactButton. When
        /// there is neither, nothing happens.
        /// </summary>
        private void OpenAddContactDialog_Execute(Object sender, ExecutedRoutedEventArgs e)
        {
            // Show dialog just above the button passed in
            FrameworkElement element = (e.Parameter is FrameworkElement) ? e.Parameter as FrameworkElement : DefaultAddContactButton;
            if (element == null)
            {
                return;
            }

            // When a toggle button passed as the parameter is now unchecked, the command is
            // treated as a hide request. If the popup has never been created, execution falls
            // through and shows it.
            if (e.Parameter != null && element is ToggleButton)
            {
                ToggleButton tb = element as ToggleButton;
                if (tb != null && tb.IsChecked != null && tb.IsChecked.HasValue)
                {
                    if (!tb.IsChecked.Value)
                    {
                        // If checkbox is unchecked we're hiding the dialog
                        if (AddContactControl != null)
                        {
                            AddContactControl.IsOpen = false;
                            return;
                        }
                    }
                }
            }

            ShowAddContactDialog(element);
        }
        #endregion

        // Overridable by derived classes
        protected virtual bool HasPrefsWindow
        {
            get { return true; }
        }
    }

}
