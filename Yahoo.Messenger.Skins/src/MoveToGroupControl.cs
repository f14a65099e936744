/*
 * A popup that collects a move-to-group choice and dispatches it. Opening the popup marks it as
 * cancelled and queues focus onto the move button. The MoveGroup command clears that flag, closes
 * the popup and runs the app's MoveContact command with the shared MoveGroupData and the target
 * element. The MoveGroupData instance lives as long as the control and is filled through bindings
 * before the command runs. Code that sees the popup close reads Cancelled to tell a completed move
 * from any other dismissal.
 */
using System;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;

using System.ComponentModel;

using Yahoo.Messenger.YmCore;
using Yahoo.Shared;

namespace Yahoo.Messenger.Skins
{
    public partial class MoveToGroupControl : PopupControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        protected void RaisePropertyChanged(string propName)
        { PropertyChanged(this, new PropertyChangedEventArgs(propName)); }

        /// <summary>
        /// Created once per control and never replaced, so bindings against Data stay attached for
        /// the control's whole lifetime.
        /// </summary>
        private MoveGroupData _data = new MoveGroupData();

        public MoveToGroupControl()
        {
            InitializeComponent();

            this.Opened += OnOpened;
  
            // Binds MoveGroup on this control, so the command, when raised from inside the popup,
            // reaches MoveGroup_Execute.
            CommandBindings.Add(new CommandBinding(MoveGroupControlCommands.MoveGroup,
                                    new ExecutedRoutedEventHandler(MoveGroup_Execute)));
        }

        protected void OnCancel(object sender, RoutedEventArgs e)
        {
            Cancelled = true;
            this.IsOpen = false;
        }

        protected void OnOpened(object sender, EventArgs e)
        {
            // Each opening starts as cancelled. Only MoveGroup_Execute clears the flag, so
            // OnCancel or any close that bypasses the command leaves it true.
            Cancelled = true;

            FocusManager.SetIsFocusScope(FocusManager.GetFocusScope(this), true);

            if (null != _moveButton)
            {
                // Focus is queued at Background priority, so it runs after the popup's content has
                // been laid out. The console write below runs before that queued call.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke
                    (System.Windows.Threading.DispatcherPriority.Background,
                     new ZeroArgDelegate( () => { _moveButton.Focus(); }));

                Console.WriteLine("moveButton focus {0}", _moveButton.IsFocused);
            }
        }

        /// <summary>
        /// Set by the button's Loaded handler and null until then, in which case OnOpened skips
        /// focusing.
        /// </summary>
        Button _moveButton;
        protected void OnMoveButtonLoaded(object sender, EventArgs e)
        {
            _moveButton = sender as Button;
        }

        IInputElement _inputEl;
        /// <summary>
        /// The element the MoveContact command is sent to. It must be assigned before the move
        /// button is used.
        /// </summary>
        public IInputElement target 
        {
            get { return _inputEl;  }
            set { _inputEl = value;  }
        }

        private bool _cancelled;
        public bool Cancelled
        {
            get
            {
                return _cancelled;
            }
            set
            {
                _cancelled = value;
            }
        }

        private void MoveGroup_Execute(object sender, ExecutedRoutedEventArgs args)
        {
            // Cleared before closing, so anything that reacts to the close already sees a
            // completed move.
            Cancelled = false;
            this.IsOpen = false;

            // Passes Data as the command parameter and target as the element it is sent to.
            Yahoo.Messenger.YmCore.YmAppCommands.MoveContact.Execute(Data, target);
        }

        private string _name;
        public string GroupName
        {
            get { return _name; }
            set
            {
                // Raises GroupName only when the text actually changes, unlike the setters in
                // MoveGroupData.
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged("GroupName");
                }
            }
        }

        public MoveGroupData Data { get { return _data; } }

        private CollectionViewSource _theGroups;
        /// <summary>
        /// Raises Groups on every assignment, so a binding re-reads the view even when the same
        /// source is set again.
        /// </summary>
        public CollectionViewSource Groups
        {
            get { return _theGroups; }
            set
            {
                _theGroups = value;
                RaisePropertyChanged("Groups");
            }
        }
    }

    /// <summary>
    /// Holds the data for one move request. The GroupName and NewGroupName setters raise
    /// PropertyChanged on every set, while User raises only when the reference changes.
    /// </summary>
    public class MoveGroupData : INotifyPropertyChanged
    {
        private string _groupName = "";
        private string _newGroupName = "";

        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        protected void RaisePropertyChanged(string propName)
        { PropertyChanged(this, new PropertyChangedEventArgs(propName)); }

        private DiabloUser _du;
        public DiabloUser User 
        { 
            get { return _du; }
            set { if (value != _du) { _du = value; RaisePropertyChanged("User"); } }
        }

        public string GroupName
        {
            get { return _groupName; }
            set
            {
                _groupName = value;
                RaisePropertyChanged("GroupName");
            }
        }

        public string NewGroupName
        {
            get { return _newGroupName; }
            set
            {
                _newGroupName = value;
                RaisePropertyChanged("NewGroupName");
            }
        }
    }
}
