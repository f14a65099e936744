using System.Collections.Generic;
using System.Collections.Specialized;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A photo sharing session (the conversation's PhotoShare) or one message of it.
    /// </summary>
    public class PhotoSharingMessage : Message
    {
        private PhotoSharingMessageState _state;
        private bool _isSource;
        private PhotoSharingMessageDataCollection _photos = new PhotoSharingMessageDataCollection();

        public PhotoSharingMessage()
        {
            _photos.CollectionChanged += new NotifyCollectionChangedEventHandler( Photos_CollectionChanged );
        }

        void Photos_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            RaisePropertyChanged( "Photos" );
        }

        public PhotoSharingMessageState State
        {
            get
            {
                return _state;
            }
            set
            {
                if ( _state != value )
                {
                    _state = value;
                    RaisePropertyChanged( "State" );
                }
            }
        }

        /// <summary>
        /// True when the photos are ours.
        /// </summary>
        public bool IsSource
        {
            get
            {
                return _isSource;
            }
            set
            {
                if ( _isSource != value )
                {
                    _isSource = value;
                    RaisePropertyChanged( "IsSource" );
                }
            }
        }

        public bool IsAccepted
        {
            get { return State == PhotoSharingMessageState.Accepted; }
        }

        public PhotoSharingMessageDataCollection Photos
        {
            get { return _photos; }
        }

        public void AddPhotos( IEnumerable<PhotoSharingMessageData> photos )
        {
            foreach ( PhotoSharingMessageData photo in photos )
            {
                _photos.Add( photo );
            }
        }
    }
}
