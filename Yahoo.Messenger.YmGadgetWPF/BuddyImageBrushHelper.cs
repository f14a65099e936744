/*
 * Keeps an ImageBrush in step with one buddy's display picture. Assigning a buddy subscribes to
 * its change events and pushes its DisplayImageFile path into a lazily created ImageSourceHelper.
 * When that helper reports a new ImageSource, UpdateImageBrush wraps it in a fresh brush and
 * publishes it as BrushToUse. Later buddy changes start the same path only when they affect the
 * picture that is shown.
 */
using System.ComponentModel;
using Yahoo.Messenger.YmDataTransfer;
using Yahoo.SharedWPF;
using System.Windows.Media;

namespace Yahoo.Messenger.YmGadgetWPF
{
    /// <summary>
    /// keeps an image brush in sync with the display image of a buddy
    /// </summary>
    public class BuddyImageBrushHelper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public BuddyImageBrushHelper()
        {
        }
        public BuddyImageBrushHelper(BuddyDataObject buddy)
        {
            BuddyData = buddy;
        }

        public BuddyDataObject BuddyData
        {
            get
            {
                return _buddyData;
            }
            set
            {
                // Reference comparison: assigning the same object again does nothing, so its
                // handler is never subscribed twice.
                if (_buddyData != value)
                {
                    if (_buddyData != null)
                    {
                        // Detaching the previous buddy stops its later changes from rewriting this
                        // brush.
                        _buddyData.PropertyChanged -= new PropertyChangedEventHandler(BuddyData_PropertyChanged);
                    }
                    _buddyData = value;
                    RaisePropertyChanged("BuddyData");
                    if (_buddyData != null)
                    {
                        _buddyData.PropertyChanged += new PropertyChangedEventHandler(BuddyData_PropertyChanged);
                        // The path is pushed at once, so the brush follows the new buddy without
                        // waiting for a property change.
                        UpdateImageSource();
                    }
                }
            }
        }
        BuddyDataObject _buddyData;

        private ImageSourceHelper ImageSourceHelper
        {
            get
            {
                // Created on first use, and its change event is hooked only then, so exactly one
                // handler is attached.
                if (_imageSourceHelper == null)
                {
                    _imageSourceHelper = new ImageSourceHelper();
                    _imageSourceHelper.PropertyChanged +=new PropertyChangedEventHandler(ImageSourceHelper_PropertyChanged);
                }
                return _imageSourceHelper;
            }
        }
        ImageSourceHelper _imageSourceHelper;

        void ImageSourceHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ImageSource":
                    // Only a new ImageSource rebuilds the brush; the helper's other notifications
                    // are ignored.
                    UpdateImageBrush();
                    break;
                default:
                    break;
            }
        }

        public ImageBrush BrushToUse
        {
            get
            {
                return _brushToUse;
            }
            set
            {
                if (_brushToUse != value)
                {
                    _brushToUse = value;
                    RaisePropertyChanged("BrushToUse");
                }
            }
        }
        ImageBrush _brushToUse;


        void BuddyData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BuddyDataObject bdyData = sender as BuddyDataObject;
            switch (e.PropertyName)
            {
                case "DisplayType":
                    UpdateImageSource();
                    break;
                case "AvatarHash":
                case "AvatarDisplayImageFileMedium":
                case "AvatarDisplayImageFileLarge":
                case "UseLargeAvatar":
                    // Avatar inputs matter only while the avatar is shown. For example, an
                    // AvatarHash change on a buddy whose DisplayType is CustomImage leaves the
                    // picture unchanged.
                    if (bdyData.DisplayType == XferDisplayType.Avatar)
                    {
                        UpdateImageSource();
                    }
                    break;
                case "CustomDisplayImageFile":
                    if (bdyData.DisplayType == XferDisplayType.CustomImage)
                    {
                        UpdateImageSource();
                    }
                    break;

                default:
                    break;
            }
        }

        private void UpdateImageSource()
        {
            // A null buddy yields an empty path string.
            ImageSourceHelper.UriString = BuddyData != null ? BuddyData.DisplayImageFile : string.Empty;
        }

        private void UpdateImageBrush()
        {
            ImageBrush brush = null;
            // With no loaded image source, BrushToUse becomes null rather than keeping the
            // previous picture.
            if (ImageSourceHelper.ImageSource != null)
            {
                brush = new ImageBrush(ImageSourceHelper.ImageSource);
                switch (BuddyData.DisplayType)
                {
                    case XferDisplayType.Avatar:
                        // Only large avatars get a Viewbox, in relative units of the image, so a
                        // sub-rectangle of it fills the brush; every other display type shows the
                        // whole image.
                        if (BuddyData.UseLargeAvatar)
                        {
                            brush.Viewbox = new System.Windows.Rect(0.116667, 0.04545, 0.76666, 0.4666667);
                        }
                        break;
                    default:
                        break;
                }
            }
            // Goes through the setter, so listeners are notified only when the brush reference
            // actually changes.
            BrushToUse = brush;
        }
    }
}
