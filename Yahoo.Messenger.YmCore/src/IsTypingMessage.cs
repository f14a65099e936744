namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The "is typing" indicator of the other party, kept in the message list while shown.
    /// </summary>
    public class IsTypingMessage : Message
    {
        private bool _isVisible;

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if ( _isVisible != value )
                {
                    _isVisible = value;
                    RaisePropertyChanged( "IsVisible" );
                }
            }
        }
    }
}
