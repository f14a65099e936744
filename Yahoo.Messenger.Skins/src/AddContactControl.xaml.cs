/*
 * Runs the Add Contact popup: it focuses the user ID box on open and exposes one AddContactData
 * instance as the form's view model. The popup also carries the group list shown in the group
 * combo box. Opening the popup turns on automatic cloud ID selection in the data. Opening the
 * cloud ID drop-down turns it off, so a network the user picks by hand is not overwritten by later
 * typing in the user ID. The Groups property moves its CollectionChanged subscription from the old
 * collection to the new one, and it re-raises "Groups" when the list changes so bindings refresh.
 * Two dependency properties control whether the user ID and group fields can be edited.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using BralaNex;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Interaction logic for AddContactControl.xaml
    /// </summary>
    public partial class AddContactControl : PopupControl, INotifyPropertyChanged
    {
        //
        // INotifyPropertyChange MEMBERS
        //
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Holds the collection behind Groups, and only the Groups setter changes it so the
        /// CollectionChanged subscription stays in step.
        /// </summary>
        private ObservableCollection<string> _theGroups = null;  // plumbed by Groups property

        /// <summary>
        /// Created once per control and never replaced, because Data has no setter; bindings always
        /// see this same instance.
        /// </summary>
        private AddContactData _data = new AddContactData();

        /// <summary>
        /// Defaults to true, so the user ID is editable unless a caller sets it otherwise.
        /// </summary>
        public static DependencyProperty IsUserIDEditableProperty = DependencyProperty.Register("IsUserIDEditable", typeof(bool), typeof(AddContactControl), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Registered the same way as IsUserIDEditableProperty with a default of true, but the
        /// field is private, so outside code reaches it only through the IsGroupEditable wrapper.
        /// </summary>
        private static DependencyProperty IsGroupEditableProperty = DependencyProperty.Register("IsGroupEditable", typeof(bool), typeof(AddContactControl), new FrameworkPropertyMetadata(true));

        public AddContactControl()
        {
            InitializeComponent();

            this.Opened += new System.EventHandler(OnOpened);
        }

        /// <summary>
        /// DoNOP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DoNOP(object sender, RoutedEventArgs e)
        {
            // Only writes a line to the console and changes no state.
            System.Console.WriteLine("DoNOP");
        }

        /// <summary>
        /// OnCancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnCancel(object sender, RoutedEventArgs e)
        {
            // Closing happens by clearing IsOpen, and Data is left untouched, so values entered so
            // far stay in place for the next opening.
            this.IsOpen = false;
        }

        /// <summary>
        /// OnOpened
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnOpened(object sender, System.EventArgs e)
        {
            if (this.Data != null)
            {
                // Each opening restores automatic cloud ID selection, so a manual choice made
                // during an earlier opening does not carry over.
                this.Data.AutoSetCloudID = true;
            }

            // The cursor lands in the user ID box each time the popup opens.
            this.tbUserID.Focus();
        }

        /// <summary>
        /// OnCloudIDDropDownOpen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCloudIDDropDownOpen(object sender, EventArgs e)
        {
            if (this.Data != null)
            {
                // Once the user opens the network list, later UserID edits stop regenerating
                // CloudID until the popup is opened again.
                this.Data.AutoSetCloudID = false;
            }
        }

        /// <summary>
        /// Data
        /// </summary>
        public AddContactData Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Groups - Indicates the name of groups
        /// </summary>
        public ObservableCollection<string> Groups
        {
            get
            {
                return this._theGroups;
            }

            set 
            {
                // Assigning the same collection again does nothing: no resubscription, refresh or
                // notification.
                if (_theGroups != value)
                {
                    if (_theGroups != null)
                    {
                        // Unhooks the old collection so its changes no longer notify this control.
                        _theGroups.CollectionChanged -= _groupNames_CollectionChanged;
                    }

                    _theGroups = value;
                    
                    if (_theGroups != null)
                    {
                        _theGroups.CollectionChanged += _groupNames_CollectionChanged;
                    }
                    // Makes the combo box re-read its items right away for the newly assigned
                    // collection.
                    cbGroupName.Items.Refresh();
                    RaisePropertyChanged("Groups");
                }
            }
        }

        void _groupNames_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Adding, removing or replacing any group name raises a change for the whole Groups
            // property, not for single items.
            this.RaisePropertyChanged("Groups");
        }
        
        /// <summary>
        /// IsUserIDEditable 
        /// </summary>
        public bool IsUserIDEditable
        {
            get { return (bool)GetValue(IsUserIDEditableProperty); }
            set { SetValue(IsUserIDEditableProperty, value); }
        }

        /// <summary>
        /// IsGroupEditable
        /// </summary>
        public bool IsGroupEditable
        {
            get { return (bool)GetValue(IsGroupEditableProperty); }
            set { SetValue(IsGroupEditableProperty, value); }
        }
    }
}
