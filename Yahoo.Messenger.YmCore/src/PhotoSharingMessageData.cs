namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// One photo of a photo sharing session. A pending photo is chosen but not yet sent.
    /// </summary>
    public class PhotoSharingMessageData : INotifyPropertyChangedImpl
    {
        private bool _isPending;

        public bool IsPending
        {
            get
            {
                return _isPending;
            }
            set
            {
                if ( _isPending != value )
                {
                    _isPending = value;
                    RaisePropertyChanged( "IsPending" );
                }
            }
        }
    }
}
