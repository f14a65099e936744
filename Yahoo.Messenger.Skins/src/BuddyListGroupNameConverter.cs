using System;
using System.Globalization;
using System.Windows.Data;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Groups the contact list by the users' GroupName. A user with no group name, the search
    /// result that is not yet a contact, goes into a group of its own.
    /// </summary>
    public class BuddyListGroupNameConverter : IValueConverter
    {
        private MainWindow _mainWindow;

        public BuddyListGroupNameConverter(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string groupName = value as string;

            if (String.IsNullOrEmpty(groupName))
            {
                return SkinManager.loadStringFromSkinResourceDictionary("BuddyListAddContactGroupName", "Add to Messenger List");
            }
            return groupName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
