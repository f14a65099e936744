using System.Collections.ObjectModel;

namespace Yahoo.Messenger.YmCore
{
    public class PhotoSharingMessageDataCollection : ObservableCollection<PhotoSharingMessageData>
    {
    }
}
