using System.ComponentModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A property change that carries the old and the new value.
    /// </summary>
    public class PropertyChangedEventArgsEx<T> : PropertyChangedEventArgs
    {
        private T _oldValue;
        private T _newValue;

        public PropertyChangedEventArgsEx(string propertyName, T oldValue, T newValue)
            : base(propertyName)
        {
            _oldValue = oldValue;
            _newValue = newValue;
        }

        public T OldValue
        {
            get { return _oldValue; }
        }

        public T NewValue
        {
            get { return _newValue; }
        }
    }
}
