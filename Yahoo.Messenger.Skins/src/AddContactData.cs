/*
 * Holds the fields of the Add Contact form and notifies bindings as they change. Setting UserID
 * while AutoSetCloudID is true also sets CloudID from DiabloUser.GenerateCloudId, so the network
 * follows the typed ID. Clear resets every field, and it sets CloudID to YAHOO after UserID so
 * that its explicit value wins.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Permissions;
using System.Web;
using System.Windows;
using BralaNex;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// ViewModel of Add Contact Popup Control
    /// </summary>
    public class AddContactData : INotifyPropertyChanged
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

        public AddContactData() { }

        public void Clear()
        {
            UserID = string.Empty;
            // This comes after UserID, so it overrides any CloudID the UserID setter generated
            // from the empty string.
            CloudID = BuddyNetworkID.YAHOO;
            GroupName = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
        }

        /// <summary>
        /// Starts true and is switched by the popup: on when it opens and off when the user opens
        /// the network list. Clear does not touch it.
        /// </summary>
        private bool _autosetCloudID = true;
        private BuddyNetworkID _cloudID;
        /// <summary>
        /// Start as empty strings rather than null, so bound text boxes show blank fields.
        /// </summary>
        private string _userID = "", _groupName = "", _firstName = "", _lastName = "";

        //
        // Property accessors
        //
        public string UserID
        {
            get { return _userID; }
            set 
            {
                _userID = value;

                // The CloudID is regenerated on every UserID change, including changes that leave
                // the text the same, as long as the flag is on.
                if (_autosetCloudID)
                {
                    this.CloudID = DiabloUser.GenerateCloudId(_userID);
                }

                // Raised after CloudID is updated, so listeners reacting to UserID already see the
                // matching network.
                RaisePropertyChanged("UserID"); 
            }
        }

        public BuddyNetworkID CloudID
        {
            get { return _cloudID; }
            // Unlike the string setters, this raises a notification only when the value actually
            // changes.
            set { if (value != _cloudID) { _cloudID = value; RaisePropertyChanged("CloudID"); } }
        }

        public string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; RaisePropertyChanged("GroupName"); }
        }

        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; RaisePropertyChanged("FirstName"); }
        }

        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; RaisePropertyChanged("LastName"); }
        }

        public bool AutoSetCloudID
        {
            get { return _autosetCloudID; }
            // Raises no property change, so bindings are not told when it flips.
            set { _autosetCloudID = value; }
        }
    }
}
