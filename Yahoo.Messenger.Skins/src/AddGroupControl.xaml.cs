/*
 * Runs the Add Group popup: it takes a group name, checks it against the session's known group
 * names, and stores it as an empty group when it passes. Opening sets Cancelled to true, and only
 * a successful AddGroup command clears it before closing, so callers can read Cancelled after the
 * popup closes. A failed check writes ErrorString, which shows the message in a tooltip built when
 * the name box loads and keeps the popup open. Editing the name clears the error again. The
 * AddGroup routed command is declared in AddGroupControlCommands and bound in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using BralaNex;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Interaction logic for AddGroupControl.xaml
    /// </summary>

    public partial class AddGroupControl : PopupControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public AddGroupControl()
        {
            InitializeComponent();

            this.Opened += new System.EventHandler(OnOpened);

            // Hooks the AddGroup command so any control inside the popup that raises it runs the
            // validation and store steps.
            CommandBindings.Add(new CommandBinding(AddGroupControlCommands.AddGroup, new ExecutedRoutedEventHandler(AddGroup_Execute)));
        }

        protected void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Cancelled = true;
            this.IsOpen = false;
        }

        protected void OnOpened(object sender, System.EventArgs e)
        {
            // Any close that does not pass through a successful AddGroup keeps Cancelled true.
            this.Cancelled = true;
            this.tbGroupName.Focus();
        }

        private void AddGroup_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // GroupName is validated as it stands. A null name is passed to Contains unchanged.
            ValidationResult result = ValidateGroup(GroupName);

            if (result.IsValid)
            {
                this.ErrorString = "";
                this.HasError = false;
            }
            else
            {
                // Setting ErrorString also sets HasErrorString and opens the tooltip under the
                // name box.
                this.ErrorString = result.ErrorContent.ToString();
                this.HasError = true;
                this.tbGroupName.Focus();
                // Leaves the popup open with Cancelled still true, so the user can edit the name
                // and retry.
                return;
            }

            // Cancelled is cleared before IsOpen becomes false, so anything that reacts to the
            // close already sees that the add succeeded.
            this.Cancelled = false;
            this.IsOpen = false;
            
            // The group is stored only after the popup has closed.
            SessionManager.StoreEmptyGroup(GroupName);
        }

        private ValidationResult ValidateGroup(string name)
        {
            // Names not already in the session's list are accepted at once.
            if (SessionManager.Current.GroupNames.Contains(name))
            {
                //	We capture a race condition that could be triggered by a loopback from the buddy_network, where we have a ghostGroup which is
                //	already in the buddy_network but in a different group.
                //	If we find the group that name reflects within the Session Manager but did not find it in the buddy_network buddygroups
                //	then file it.
                IBuddyGroup group = SessionManager.Current.getBuddyGroupObject(name);
                // The name is stale when a group object exists under it but is missing from the
                // current buddy groups. In that case the name is dropped from GroupNames and
                // accepted.
                if (null != group && !(SessionManager.Current.getBuddyGroups()).Contains(group))
                {
                    // This changes session state during validation, so a later check of the same
                    // name will not find it.
                    SessionManager.Current.GroupNames.Remove(name);
                    return new ValidationResult(true, null);
                }
                // The message comes from the skin's "GroupAlreadyExists" string, and the given
                // English text is used when the skin does not define it.
                return new ValidationResult(false, SkinManager.loadStringFromSkinResourceDictionary("GroupAlreadyExists", "that group name already exists in your contact list"));
            }
            return new ValidationResult(true, null);
        }

        // Control properties
        // Cancelled property
        private bool _cancelled = false;
        public bool Cancelled
        {
            get { return _cancelled; }
            set { _cancelled = value; }
        }

        // Name property
        private string _name;
        public string GroupName
        {
            get { return _name; }
            set
            {
                // A real change to the name clears any shown error, so the tooltip disappears as
                // soon as the user edits the text.
                if (_name != value)
                {
                    this.ErrorString = "";
                    this.HasError = false;
                    _name = value;
                    RaisePropertyChanged("GroupName");
                }
            }
        }

        private string _errorString = "";
        public string ErrorString
        {
            get { return _errorString; }
            set
            {
                if (_errorString != value)
                {
                    _errorString = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ErrorString"));
                    }

                    // _tooltip must already have been created by tbGroupName_Loaded before
                    // ErrorString changes, and the value must not be null because its Length is
                    // read.
                    this._tooltip.Content = value;
                   
                    // An empty string counts as no error: the tooltip is closed and hidden. Any
                    // other text shows it.
                    if (value.Length > 0)
                    {
                        this.HasErrorString = true;
                        this._tooltip.IsOpen = true;
                        this._tooltip.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.HasErrorString = false;
                        this._tooltip.IsOpen = false;
                        this._tooltip.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Starts true, so the control reports an error until a successful add, or an edit to the
        /// name, sets it to false.
        /// </summary>
        private bool _hasError = true;
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (_hasError != value)
                {
                    _hasError = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("HasError"));
                    }
                }
            }
        }

        private bool _hasErrorString;
        public bool HasErrorString
        {
            get { return _hasErrorString; }
            set
            {
                if (_hasErrorString != value)
                {
                    _hasErrorString = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("HasErrorString"));
                    }
                }
            }
        }

        /// <summary>
        /// Creates the tooltip that ErrorString drives and attaches it to the name box. It starts
        /// with empty content and hidden.
        /// </summary>
        public void tbGroupName_Loaded(object sender, System.EventArgs args)
        {
            TextBox tb = sender as TextBox;
            
            ToolTip tooltip = new ToolTip();

            tooltip.Content = "";
            tooltip.Visibility = Visibility.Hidden;
            tooltip.PlacementTarget = tb;
            // Uses the control's "ToolTipStyle" resource. If that resource is not a Style, the
            // cast gives null.
            tooltip.Style = Resources["ToolTipStyle"] as Style;

            tb.ToolTip = tooltip;
            this._tooltip = tooltip;
        }

        private ToolTip _tooltip;
    }

    public static class AddGroupControlCommands
    {
        /// <summary>
        /// Declared here so XAML inside the popup can invoke it and reach AddGroup_Execute through
        /// the constructor's CommandBinding.
        /// </summary>
        public static RoutedCommand AddGroup = new RoutedCommand("AddGroup", typeof(AddGroupControlCommands));
    }
}
