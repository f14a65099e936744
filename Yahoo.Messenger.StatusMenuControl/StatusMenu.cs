using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BralaNex;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.StatusMenuControl
{
    /// <summary>
    /// A menu showing the signed-in user's status; its entries are the application's status items
    /// (resource "DefaultStatusItems", else SessionManager.DefaultStatusItems) and a sign-out
    /// entry. The custom status entry is a text box: Enter chooses the typed text. A choice
    /// raises StatusChanged with the chosen StatusMessage.
    /// </summary>
    public class StatusMenu : Menu
    {
        private MenuItem _root = new MenuItem();

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public StatusMenu()
        {
            Binding header = new Binding("CurrentUser.Status.StatusText");
            header.Source = SessionManager.Current;
            header.FallbackValue = string.Empty;
            _root.SetBinding(MenuItem.HeaderProperty, header);
            Items.Add(_root);

            // The items are read when the menu shows, because the application adds its status
            // items after the windows are built.
            Loaded += delegate(object sender, RoutedEventArgs e) { FillItems(); };
            _root.SubmenuOpened += delegate(object sender, RoutedEventArgs e)
            {
                if (e.OriginalSource == _root)
                {
                    FillItems();
                }
            };
        }

        private void FillItems()
        {
            StatusMessages items = TryFindResource("DefaultStatusItems") as StatusMessages;
            if (items == null)
            {
                items = SessionManager.Current.DefaultStatusItems;
            }

            _root.Items.Clear();
            if (items != null)
            {
                foreach (StatusMessage status in items)
                {
                    _root.Items.Add(status.Status == UserAwayStatus.Custom ? CreateCustomItem(status) : CreateItem(status));
                }
            }
            _root.Items.Add(new Separator());

            SignOutStatusMessage signOut = new SignOutStatusMessage();
            signOut.StatusText = "Sign Out";
            _root.Items.Add(CreateItem(signOut));
        }

        private MenuItem CreateItem(StatusMessage status)
        {
            MenuItem item = new MenuItem();
            item.Header = status.StatusText;
            item.Click += delegate(object sender, RoutedEventArgs e) { OnStatusChanged(status); };
            return item;
        }

        /// <summary>
        /// The custom entry: a text box whose text, confirmed with Enter, becomes the status.
        /// </summary>
        private MenuItem CreateCustomItem(StatusMessage status)
        {
            TextBox text = new TextBox();
            text.MinWidth = 120;
            text.Text = status.StatusText;
            text.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Enter && text.Text.Trim().Length > 0)
                {
                    e.Handled = true;
                    _root.IsSubmenuOpen = false;
                    OnStatusChanged(new StatusMessage(text.Text.Trim(), status.StatusIndicator));
                }
            };

            MenuItem item = new MenuItem();
            item.Header = text;
            item.StaysOpenOnClick = true;
            return item;
        }

        private void OnStatusChanged(StatusMessage status)
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, new StatusChangedEventArgs(status));
            }
        }
    }
}
