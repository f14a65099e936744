/*
 * Collects a contact's user ID in a popup, derives its network ID from that ID, and checks the
 * pair through a delegate supplied by the caller before closing. Opening marks the popup as
 * cancelled. Only a valid Go_Clicked clears Cancelled before closing and then executes GoCommand.
 * A failed check is shown as ErrorString in a tooltip on the user ID box, which tbUserID_Loaded
 * creates. Editing UserId or CloudID clears the error.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    public partial class EnterContactControl : PopupControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Executed with this control as target after a successful check, so command bindings up
        /// the element tree can act on the accepted entry.
        /// </summary>
        public static RoutedCommand GoCommand = new RoutedCommand("GoCommand", typeof(EnterContactControl));

        public delegate ValidationResult ValidateContactDelegate(string username, BuddyNetworkID cloudid);

        private AddContactData _data = new AddContactData();
        private ValidateContactDelegate _validationDelegate;
        private bool _cancelled = false;
        private string _userId;
        private BuddyNetworkID _cloudID;
        private string _errorString = "";
        private bool _hasErrorString = false;
        /// <summary>
        /// Starts true, so the control reports an error until a valid Go or an edit of UserId or
        /// CloudID clears it.
        /// </summary>
        private bool _hasError = true;
        /// <summary>
        /// Created in tbUserID_Loaded; ErrorString writes its content and visibility on every
        /// change, so the box must have loaded before any error is set.
        /// </summary>
        private ToolTip _userIdTooltip;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public EnterContactControl()
        {
            InitializeComponent();
            this.Opened += new EventHandler(this.OnOpened);
        }

        /// <summary>
        /// Go_Clicked invokes this without a null check, so it must be assigned before the user can
        /// press Go.
        /// </summary>
        public ValidateContactDelegate ValidateContact
        {
            get { return _validationDelegate; }
            set { _validationDelegate = value; }
        }

        protected void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Cancelled = true;
            this.IsOpen = false;
        }

        protected void OnOpened(object sender, EventArgs e)
        {
            // Every opening starts as cancelled; only the valid path in Go_Clicked sets it back to
            // false, so OnCancel or any other close leaves it true.
            this.Cancelled = true;

            // set focus to the userId textbox
            this.tbUserID.Focus();
        }

        protected void Go_Clicked(object sender, EventArgs args)
        {
            ValidationResult result = ValidateContact(UserId, CloudID);
            if (result.IsValid)
            {
                this.ErrorString = "";
                this.HasError = false;
            }
            else
            {
                // The error text comes from ErrorContent through ToString, so a failing result
                // needs non-null content.
                this.ErrorString = result.ErrorContent.ToString();
                this.HasError = true;

                // give focus to the username box
                this.tbUserID.Focus();

                return;
            }

            // Cancelled is cleared before IsOpen goes false, so anything that reacts to the close
            // already sees an accepted entry.
            this.Cancelled = false;
            this.IsOpen = false;

            GoCommand.Execute(null, this);
        }

        public AddContactData Data
        {
            get
            {
                return _data;
            }
        }

        public bool Cancelled
        {
            get { return _cancelled; }
            set { _cancelled = value; }
        }

        public string UserId
        {
            get { return _userId; }
            set
            {
                if (_userId != value)
                {
                    // A new user ID clears any earlier error and recomputes CloudID through
                    // DiabloUser.GenerateCloudId; the CloudID setter raises its own change only if
                    // the derived value differs.
                    this.ErrorString = "";
                    this.HasError = false;

                    _userId = value;
                    this.CloudID = DiabloUser.GenerateCloudId(_userId);
                    RaisePropertyChanged("UserId");
                }
            }
        }

        public BuddyNetworkID CloudID
        {
            get { return _cloudID; }
            set
            {
                if (value != _cloudID)
                {
                    this.ErrorString = "";
                    this.HasError = false;

                    _cloudID = value;
                    RaisePropertyChanged("CloudID");
                }
            }
        }

        public string ErrorString
        {
            get { return _errorString; }
            set
            {
                if (_errorString != value)
                {
                    _errorString = value;

                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("ErrorString"));
                    }

                    _userIdTooltip.Content = value;

                    // A non-empty message sets HasErrorString and opens the tooltip; an empty one
                    // hides it, so assigning "" is how errors are dismissed.
                    if (value.Length > 0)
                    {
                        this.HasErrorString = true;

                        _userIdTooltip.IsOpen = true;
                        _userIdTooltip.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.HasErrorString = false;

                        _userIdTooltip.IsOpen = false;
                        _userIdTooltip.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (_hasError != value)
                {
                    _hasError = value;

                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("HasError"));
                    }
                }
            }
        }

        public bool HasErrorString
        {
            get { return _hasErrorString; }
            set
            {
                if (_hasErrorString != value)
                {
                    _hasErrorString = value;

                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("HasErrorString"));
                    }
                }
            }
        }

        public void tbUserID_Loaded(object sender, EventArgs args)
        {
            // Builds the error tooltip empty, hidden and styled from the ToolTipStyle resource,
            // then attaches it to the user ID box so ErrorString can show messages in place.
            InfoTextBox userid = sender as InfoTextBox;
            ToolTip tooltip = new ToolTip();
            tooltip.Content = "";
            tooltip.Visibility = Visibility.Hidden;
            tooltip.PlacementTarget = userid;
            tooltip.Style = this.Resources["ToolTipStyle"] as Style;
            userid.ToolTip = tooltip;
            _userIdTooltip = tooltip;
        }
    }
}
