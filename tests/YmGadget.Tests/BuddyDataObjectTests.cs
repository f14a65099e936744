using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using Yahoo.Messenger.YmDataTransfer;

namespace YmGadget.Tests
{
    public class BuddyDataObjectTests
    {
        [Fact]
        public void PropertyChangeFromTheAppSwitchesTheImageFile()
        {
            BuddyDataObject contact = new BuddyDataObject { UniqueUserId = "carol", AvatarDisplayImageFileMedium = "m.png", AvatarDisplayImageFileLarge = "l.png", CustomDisplayImageFile = "c.png" };
            contact.UseLargeAvatar = true;
            List<string> changed = new List<string>();
            contact.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            contact.HandlePropertyChange(new BuddyPropertyChangedDataEventArgs("carol", "DisplayType", XferDisplayType.Avatar));
            Assert.Equal("l.png", contact.DisplayImageFile);
            contact.HandlePropertyChange(new BuddyPropertyChangedDataEventArgs("carol", "DisplayType", XferDisplayType.CustomImage));
            Assert.Equal("c.png", contact.DisplayImageFile);
            // an unchanged value raises nothing, an unknown name is ignored
            contact.HandlePropertyChange(new BuddyPropertyChangedDataEventArgs("carol", "DisplayType", XferDisplayType.CustomImage));
            contact.HandlePropertyChange(new BuddyPropertyChangedDataEventArgs("carol", "NoSuchProperty", 1));
            Assert.Equal(new[] { "DisplayType", "DisplayType" }, changed);
        }

        [Fact]
        public void DraggedBuddyCrossesABinaryFormatterWithItsListenersLeftBehind()
        {
            BuddyDataObject buddy = new BuddyDataObject { UniqueUserId = "carol", DisplayType = XferDisplayType.CustomImage, CustomDisplayImageFile = "c.png" };
            // a listener that is not serializable, as a WPF view would be
            buddy.PropertyChanged += delegate { buddy.AvatarHash = "x"; };
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, buddy);
            stream.Position = 0;

            BuddyDataObject copy = (BuddyDataObject)formatter.Deserialize(stream);
            Assert.Equal("carol", copy.UniqueUserId);
            Assert.Equal("c.png", copy.DisplayImageFile);
        }
    }
}
