using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Yahoo.Gadget.Host;
using System.Diagnostics;

namespace Yahoo.Messenger.YmGadgetWPF
{
    /// <summary>
    /// the settings object is what allows the gadget to persist its state:
    /// the contacts remembered for each user, stored as one string per user
    /// through the ReadString and WriteString methods of the base class.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName="s")]
    public class YmGadgetSettings : GadgetSettingsBase
    {
        const char SEPARATOR_CHAR = '\u0001';
        /// <summary>
        /// The settings without a gadget: the settings file is named through FileName.
        /// </summary>
        public YmGadgetSettings()
        {
        }

        public YmGadgetSettings(GadgetBase gadget) : base(gadget)
        {
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                // The list is saved under the old name, then the new name's list is loaded. With
                // an empty name both steps are skipped, so the list keeps its previous entries.
                if (_userName != value)
                {
                    // save contacts so can reload after user name change
                    Save();
                    _userName = value;
                    Load();
                    RaisePropertyChanged("UserName");
                }
            }
        }
        string _userName = string.Empty;

        [XmlElement(ElementName = "c")]
        public ObservableCollection<string> Contacts
        {
            get
            {
                if (_contacts == null)
                {
                    _contacts =  new ObservableCollection<string>();
                    _contacts.CollectionChanged += new NotifyCollectionChangedEventHandler(Contacts_CollectionChanged);
                }
                return _contacts;
            }
        }
        ObservableCollection<string> _contacts;

        /// <summary>
        /// Stops Contacts_CollectionChanged from saving while Load refills the list, so a partial
        /// list is never written back.
        /// </summary>
        bool _isLoading = false;

        void Contacts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_isLoading)
            {
                Trace.WriteLine("Contacts collection changed, calling Save()");
                this.Save();
            }
        }

        /// <summary>
        /// since the gadget host dll can't know about settings objects this asm does
        /// know about, the gadgethost instantiates GadgetSettingsBase objects, then
        /// calls Load/Save polymorphically to allow the custom settings object
        /// to manage these members
        /// </summary>
        protected override void Load()
        {
            _isLoading = true;
            if (!string.IsNullOrEmpty(this.UserName))
            {
                string val = ReadString(UserName);
                // The list is cleared only when a user name is set.
                Contacts.Clear();
                if (!string.IsNullOrEmpty(val))
                {
                    foreach (string s in val.Split(new char[] { SEPARATOR_CHAR }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        Contacts.Add(s);
                    }
                }
            }
            _isLoading = false;
        }

        protected override void Save()
        {
            Trace.WriteLine("YmGadgetSettings.Save()");
            if (!string.IsNullOrEmpty(this.UserName))
            {
                Trace.WriteLine("YmGadgetSettings.Save() " + UserName);
                string val = string.Empty;
                if (this.Contacts != null && Contacts.Count > 0)
                {
                    string[] cts = new string[Contacts.Count];
                    Contacts.CopyTo(cts, 0);

                    val = string.Join(SEPARATOR_CHAR.ToString(), cts);
                }
                Trace.WriteLine("YmGadgetSettings.Save contacts = " + val);
                WriteString(UserName, val);
            }
        }

        public void AddContact(string contact)
        {
            Trace.WriteLine("Settings.AddContact");
            // Empty ids are ignored, and each id is stored at most once.
            if (String.IsNullOrEmpty(contact)) return;

                if (!this.Contacts.Contains(contact))
                {
                    Trace.WriteLine(string.Format("user {0} not found, adding", contact));
                    this.Contacts.Add(contact);
                    Save();
                }
        }
        public void RemoveContact(string contact)
        {
            if (!String.IsNullOrEmpty(contact) && this.Contacts.Contains(contact))
            {
                // Removing raises CollectionChanged, which saves the list.
                this.Contacts.Remove(contact);
            }
        }
    }
}
