using System;
using System.Runtime.Serialization;

namespace Yahoo.Messenger.YmDataTransfer
{
    /// <summary>
    /// A change of one BuddyDataObject property, sent from the app to the gadget. NewValue may hold
    /// an XferDisplayType, hence the known type.
    /// </summary>
    [Serializable, KnownType(typeof(XferDisplayType))]
    public class BuddyPropertyChangedDataEventArgs : EventArgs
    {
        public BuddyPropertyChangedDataEventArgs(string uniqueUserId, string propertyName, object newValue)
        {
            _uniqueUserId = uniqueUserId;
            _propertyName = propertyName;
            _newValue = newValue;
        }

        public string UniqueUserId
        {
            get { return _uniqueUserId; }
        }
        string _uniqueUserId;

        public string PropertyName
        {
            get { return _propertyName; }
        }
        string _propertyName;

        public object NewValue
        {
            get { return _newValue; }
        }
        object _newValue;
    }
}
