using System.Windows;
using Yahoo.Messenger.YmAppServices;
using Yahoo.SharedWPF;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A buddy dragged out of the contact list. The data is the buddy as a BuddyDataObject, copied,
    /// which is what the gadget takes to pin a contact.
    /// </summary>
    public class BuddyDragSource : DragSourceBase
    {
        private DiabloBaseUser _buddy;

        public BuddyDragSource(DiabloBaseUser buddy, UIElement sourceElement)
        {
            _buddy = buddy;
            SourceElement = sourceElement;
            AllowedEffects = DragDropEffects.Copy;
        }

        public override DataObject GetDataObject(UIElement actualSource, Point offset)
        {
            return new DataObject(YmAppServiceSession.ToBuddyData(_buddy));
        }
    }
}
