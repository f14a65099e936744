/*
 * Holds a buddy's id, name, status and image choices as a serializable property bag that raises
 * PropertyChanged when a setter changes a value. Each setter compares with the stored field before
 * storing, so assigning the same value raises nothing. Two read-only properties derive their
 * values: DisplayName falls back to the id, and DisplayImageFile picks a file from DisplayType and
 * UseLargeAvatar. HandlePropertyChange applies a change by property name through reflection, so
 * the sending side needs only names and values.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Yahoo.Messenger.YmDataTransfer
{
    /// <summary>
    /// A buddy as the app hands it to other processes: over the app service and as drag data.
    /// Serializable by its fields, so the PropertyChanged subscribers are not serialized.
    /// </summary>
    [Serializable]
    public class BuddyDataObject : INotifyPropertyChanged
    {
        /// <summary>
        /// The field: target is needed because NonSerialized applies only to fields; it reaches the
        /// delegate field that backs the event.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public string UniqueUserId
        {
            get { return _uniqueUserId; }
            set
            {
                if (_uniqueUserId != value)
                {
                    _uniqueUserId = value;
                    RaisePropertyChanged("UniqueUserId");
                }
            }
        }
        string _uniqueUserId;

        /// <summary>
        /// The id stands in for a buddy without a display name.
        /// </summary>
        public string DisplayName
        {
            // Both null and empty names fall back to the id: a buddy "alice" with name "" reads as
            // "alice". Setting UniqueUserId raises only UniqueUserId, even while DisplayName reads
            // through to it.
            get { return string.IsNullOrEmpty(_displayName) ? UniqueUserId : _displayName; }
            set
            {
                // The check compares the stored field, not the getter. Setting "" over a null name
                // therefore raises DisplayName although the value read back does not change.
                if (_displayName != value)
                {
                    _displayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }
        }
        string _displayName;

        public string StatusText
        {
            get { return _statusText; }
            set
            {
                if (_statusText != value)
                {
                    _statusText = value;
                    RaisePropertyChanged("StatusText");
                }
            }
        }
        string _statusText;

        public XferDisplayType DisplayType
        {
            get { return _displayType; }
            set
            {
                if (_displayType != value)
                {
                    _displayType = value;
                    RaisePropertyChanged("DisplayType");
                }
            }
        }
        XferDisplayType _displayType;

        public string AvatarHash
        {
            get { return _avatarHash; }
            set
            {
                if (_avatarHash != value)
                {
                    _avatarHash = value;
                    RaisePropertyChanged("AvatarHash");
                }
            }
        }
        string _avatarHash;

        public string AvatarDisplayImageFileMedium
        {
            get { return _avatarDisplayImageFileMedium; }
            set
            {
                if (_avatarDisplayImageFileMedium != value)
                {
                    _avatarDisplayImageFileMedium = value;
                    RaisePropertyChanged("AvatarDisplayImageFileMedium");
                }
            }
        }
        string _avatarDisplayImageFileMedium;

        public string AvatarDisplayImageFileLarge
        {
            get { return _avatarDisplayImageFileLarge; }
            set
            {
                if (_avatarDisplayImageFileLarge != value)
                {
                    _avatarDisplayImageFileLarge = value;
                    RaisePropertyChanged("AvatarDisplayImageFileLarge");
                }
            }
        }
        string _avatarDisplayImageFileLarge;

        public string CustomDisplayImageFile
        {
            get { return _customDisplayImageFile; }
            set
            {
                if (_customDisplayImageFile != value)
                {
                    _customDisplayImageFile = value;
                    RaisePropertyChanged("CustomDisplayImageFile");
                }
            }
        }
        string _customDisplayImageFile;

        /// <summary>
        /// A view flag of the receiver, not of the buddy: which avatar file DisplayImageFile gives.
        /// </summary>
        public bool UseLargeAvatar
        {
            get { return _useLargeAvatar; }
            set
            {
                if (_useLargeAvatar != value)
                {
                    _useLargeAvatar = value;
                    RaisePropertyChanged("UseLargeAvatar");
                }
            }
        }
        bool _useLargeAvatar;

        /// <summary>
        /// The file to show for the current DisplayType; empty for None.
        /// </summary>
        public string DisplayImageFile
        {
            get
            {
                // Avatar with UseLargeAvatar false gives AvatarDisplayImageFileMedium; CustomImage
                // gives CustomDisplayImageFile whatever the flag. An unset file comes back as
                // null, and only None or an unknown value gives string.Empty.
                switch (DisplayType)
                {
                    case XferDisplayType.Avatar:
                        return UseLargeAvatar ? AvatarDisplayImageFileLarge : AvatarDisplayImageFileMedium;
                    case XferDisplayType.CustomImage:
                        return CustomDisplayImageFile;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Sets the named property to the new value, which raises its change event.
        /// </summary>
        public void HandlePropertyChange(BuddyPropertyChangedDataEventArgs args)
        {
            // The name is looked up case-sensitively as a public property of the runtime type. An
            // unknown or read-only name, such as DisplayImageFile, is ignored, and a NewValue of
            // the wrong type makes SetValue throw.
            PropertyInfo property = GetType().GetProperty(args.PropertyName);
            if (property != null && property.CanWrite)
            {
                // Going through the setter keeps the compare-then-raise rule, so a value that has
                // not changed raises nothing.
                property.SetValue(this, args.NewValue, null);
            }
        }
    }
}
