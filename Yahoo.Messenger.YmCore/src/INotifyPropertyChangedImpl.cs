using System.ComponentModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Common base for the model classes that notify bindings of property changes.
    /// </summary>
    public abstract class INotifyPropertyChangedImpl : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged( string propertyName )
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if ( handler != null )
            {
                handler( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }
    }
}
