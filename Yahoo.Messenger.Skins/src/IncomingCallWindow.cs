using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using BralaNex;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Tells the user of a voice/video call invitation. Calls cannot be taken here (the media
    /// channel answers that media is not available), so the window only shows who is calling
    /// and closes.
    /// </summary>
    public class IncomingCallWindow : Window
    {
        private ObservableCollection<IMediaMessage> _inviteMessageCollection = new ObservableCollection<IMediaMessage>();
        private TextBlock _text = new TextBlock();

        public IncomingCallWindow()
        {
            this.Title = "Incoming Call";
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Button closeButton = new Button();
            closeButton.Content = "Close";
            closeButton.IsCancel = true;
            closeButton.Click += delegate { this.Close(); };

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(10);
            panel.Children.Add(_text);
            panel.Children.Add(closeButton);
            this.Content = panel;

            _inviteMessageCollection.CollectionChanged += delegate
            {
                _text.Text = _inviteMessageCollection.Count > 0 && _inviteMessageCollection[0].sender != null
                    ? string.Format("{0} is calling you.", _inviteMessageCollection[0].sender.uniqueUserId)
                    : string.Empty;
            };
        }

        public ObservableCollection<IMediaMessage> InviteMessageCollection
        {
            get { return _inviteMessageCollection; }
        }
    }
}
