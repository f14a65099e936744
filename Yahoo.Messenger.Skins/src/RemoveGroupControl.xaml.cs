/*
 * Provides a popup that asks about removing a contact group and hands the answer to the
 * application's RemoveGroup command. RemoveGroupData holds the choices: the group name, a target
 * group name and whether contacts are removed. It raises PropertyChanged on each set, so bound
 * controls can follow the changes. RemoveGroupControl owns one RemoveGroupData for its whole life
 * and exposes it read-only as Data. When the local RemoveGroup routed command reaches the control,
 * its handler closes the popup and forwards Data to YmAppCommands.RemoveGroup, with target as the
 * command target. Cancelled is reset to true each time the popup opens and is cleared only by that
 * handler, so any other way of closing reads as a cancel.
 */
namespace Yahoo.Messenger.Skins
{
	using System;
	using System.ComponentModel;
	using System.Security.Permissions;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
    using System.Windows.Threading;

    using Yahoo.Messenger.YmCore;
    using Yahoo.Shared;
    
	public static class RemoveGroupControlCommands
	{
        /// <summary>
        /// The constructor binds this command to RemoveGroup_Execute, so it is handled only when it
        /// is routed to a RemoveGroupControl or to an element inside one.
        /// </summary>
        public static RoutedCommand RemoveGroup = new RoutedCommand("RemoveGroup", typeof(RemoveGroupControlCommands));
	}

    /// <summary>
    /// Values passed as the parameter of YmAppCommands.RemoveGroup. Each setter raises
    /// PropertyChanged on every assignment, even when the value is unchanged.
    /// </summary>
    public class RemoveGroupData : INotifyPropertyChanged
    {
        /// <summary>
        /// Both names start as empty strings rather than null, so readers get an empty string
        /// before anything is assigned.
        /// </summary>
        private string _groupName = "";
        private string _targetGroupName = "";
        
        public RemoveGroupData()
        {}

        public bool RemoveContacts
        {
            get
            {
                return _removeContacts;
            }
            set
            {
                _removeContacts = value;
                RaisePropertyChanged("RemoveContacts");
            }
        }

        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
                RaisePropertyChanged("GroupName");
            }
        }

        public string TargetGroupName
        {
            get
            {
                return _targetGroupName;
            }
            set
            {
                _targetGroupName = value;
                RaisePropertyChanged("TargetGroupName");
            }
        }

        private bool _removeContacts;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(String propName)
        {
            if(this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion
    }

    public partial class RemoveGroupControl : PopupControl, INotifyPropertyChanged
	{
        /// <summary>
        /// Created once with the control and never replaced, since Data has no setter; bindings and
        /// the command parameter all see this same instance.
        /// </summary>
        private RemoveGroupData _data = new RemoveGroupData();
		
        public RemoveGroupControl()
		{
			this.InitializeComponent();
			// Hooked so that every opening resets Cancelled and moves focus to the delete button.
			this.Opened += new EventHandler(this.OnOpened);
            this.CommandBindings.Add(new CommandBinding(RemoveGroupControlCommands.RemoveGroup, this.RemoveGroup_Execute));
		}

		/// <summary>
		/// Marks the popup as cancelled before closing it, so code watching the close can read
		/// Cancelled as true.
		/// </summary>
		protected void OnCancel(Object sender, RoutedEventArgs e)
		{
			this.Cancelled = true;
			this.IsOpen = false;
		}
        
        protected void OnOpened(object sender, EventArgs e)
        {
            // Assume a cancel until RemoveGroup_Execute says otherwise; closing by any other route
            // leaves this true.
            this.Cancelled = true;
            // Focus is queued at Background priority, so it runs after higher-priority dispatcher
            // work such as layout and rendering for the newly opened popup. _delButton is set by
            // OnDelButtonLoaded.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new ZeroArgDelegate(
                delegate()
                {
                    _delButton.Focus();
                }));
        }

        /// <summary>
        /// Loaded handler that keeps the delete button so OnOpened can focus it.
        /// </summary>
        void OnDelButtonLoaded(object sender, EventArgs e)
        { _delButton = sender as Button; }

        void RemoveGroup_Execute(object sender, ExecutedRoutedEventArgs args)
        {
            // Cancelled is cleared before IsOpen goes false, so code that reacts to the close sees
            // a confirmed removal.
            Cancelled = false;
            IsOpen = false;
            // Data carries the user's choices, and target is whatever input element the caller
            // assigned; it is null if it was never set.
            YmAppCommands.RemoveGroup.Execute( this.Data, this.target );
        }

		#region Public Calls and Properties
		#region Properties
		/// <summary>
		/// Command target for YmAppCommands.RemoveGroup, stored as given without checks.
		/// </summary>
		public IInputElement target
		{
            get { return _inputEl; }
            set { _inputEl = value; }
        }

		public bool Cancelled
		{
            get { return _cancelled; }
            set { _cancelled = value; }
		}

        /// <summary>
        /// Kept apart from Data.GroupName. It raises PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public string GroupName
        {
            get
            {
                return _name; 
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("GroupName");
                }
            }
        }

        public RemoveGroupData Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Source of groups exposed for binding; every set raises PropertyChanged for Groups.
        /// </summary>
        public CollectionViewSource Groups
        {
            get { return _theGroups; }
            set { _theGroups = value; RaisePropertyChanged("Groups"); }
        }
		#endregion

		#region Methods
		#endregion
		#endregion

		#region Private Calls and Properties
		#region Properties

		private bool _cancelled;
        private Button _delButton;
        private IInputElement _inputEl;
        private string _name;
        private CollectionViewSource _theGroups;
        #endregion

		#region Methods
        #endregion
        #endregion
        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged  ;

        protected void RaisePropertyChanged(String propName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion
    }
}
