using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Yahoo.Messenger.YmCore;
using Yahoo.Shared;
using Yahoo.SharedWPF;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Window holding one or more conversations; the current one is shown in its
    /// ConversationAreaControl. Every open window is listed in AllWindows.
    /// </summary>
    public partial class ConversationWindow : YmDefaultBaseWindow
    {
        private static ConversationWindowCollection _allWindows = new ConversationWindowCollection();

        private ObservableCollection<ConversationInfo> _allConversationInfo = new ObservableCollection<ConversationInfo>();
        private ConversationInfo _currentConversationInfo;
        private ConversationAreaControl _conversationArea;

        public event EventHandler<PropertyChangedEventArgsEx<ConversationInfo>> CurrentConversationInfoChanged;

        public ConversationWindow()
        {
            InitializeComponent();

            // The area control casts its DataContext to ConversationWindow.
            this.DataContext = this;

            this.CommandBindings.Add(new CommandBinding(ConversationWindowCommands.Send,
                new ExecutedRoutedEventHandler(Send_Execute)));

            _allConversationInfo.CollectionChanged += new NotifyCollectionChangedEventHandler(AllConversationInfo_CollectionChanged);
            this.Loaded += new RoutedEventHandler(ConversationWindow_Loaded);

            _allWindows.Add(this);
        }

        public static ConversationWindowCollection AllWindows
        {
            get { return _allWindows; }
        }

        /// <summary>
        /// Finds the window that holds the conversation or opens a new one for it, shows it and
        /// activates it if asked.
        /// </summary>
        public static ConversationWindow GetWindow(Conversation conversation, bool activate)
        {
            ConversationWindow window = AllWindows.Find(conversation);

            if (window == null)
            {
                window = new ConversationWindow();
                ConversationInfo info = new ConversationInfo(conversation);
                window.AllConversationInfo.Add(info);
                window.SetCurrentConversationInfo(info);
            }

            if (!window.IsVisible)
            {
                window.ShowActivated = activate;
                window.Show();
            }

            if (activate)
            {
                window.ShowRestored();
                window.Activate();
            }

            return window;
        }

        public ObservableCollection<ConversationInfo> AllConversationInfo
        {
            get { return _allConversationInfo; }
        }

        public ConversationInfo CurrentConversationInfo
        {
            get { return _currentConversationInfo; }
        }

        public void SetCurrentConversationInfo(ConversationInfo info)
        {
            if (_currentConversationInfo != info)
            {
                ConversationInfo oldInfo = _currentConversationInfo;
                _currentConversationInfo = info;
                RaisePropertyChanged("CurrentConversationInfo");

                if (CurrentConversationInfoChanged != null)
                {
                    CurrentConversationInfoChanged(this, new PropertyChangedEventArgsEx<ConversationInfo>("CurrentConversationInfo", oldInfo, info));
                }
            }
        }

        /// <summary>
        /// Applies the glass margin again after desktop composition was switched.
        /// </summary>
        public void Reset()
        {
            if (DesktopWindowManager.Current.IsCompositionEnabled)
            {
                DesktopWindowManager.BlurClientArea(this, new Thickness(5, 5, 5, 5));
            }
            this.InvalidateMeasure();
        }

        private void AllConversationInfo_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // File transfers of the conversations shown here get their windows from this one.
            if (e.NewItems != null)
            {
                foreach (ConversationInfo info in e.NewItems)
                {
                    info.SourceConversation.Messages.CollectionChanged += new NotifyCollectionChangedEventHandler(Messages_CollectionChanged);
                }
            }

            if (e.OldItems != null)
            {
                foreach (ConversationInfo info in e.OldItems)
                {
                    info.SourceConversation.Messages.CollectionChanged -= new NotifyCollectionChangedEventHandler(Messages_CollectionChanged);
                }
            }

            // A removed current conversation gives way to the first one left.
            if (!_allConversationInfo.Contains(_currentConversationInfo))
            {
                SetCurrentConversationInfo(_allConversationInfo.Count > 0 ? _allConversationInfo[0] : null);
            }
        }

        private void ConversationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (ConversationInfo info in _allConversationInfo)
            {
                FileTransferSessionControl.ShowSessions(info.SourceConversation, this);
            }
        }

        /// <summary>
        /// New messages open the windows of new file transfers and scroll the message view to its
        /// end once the view has been rebuilt.
        /// </summary>
        private void Messages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                ConversationWindow_Loaded(this, null);

                Dispatcher.BeginInvoke(DispatcherPriority.Background, (ZeroArgDelegate)delegate
                {
                    DependencyObject viewer = WpfUtils.GetVisualChildOfType(this, typeof(FlowDocumentScrollViewer));
                    ScrollViewer scrollViewer = viewer == null ? null : WpfUtils.GetVisualChildOfType(viewer, typeof(ScrollViewer)) as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        scrollViewer.ScrollToBottom();
                    }
                });
            }
        }

        private void ConversationArea_Loaded(object sender, RoutedEventArgs e)
        {
            _conversationArea = sender as ConversationAreaControl;
        }

        /// <summary>
        /// Enter sends; Shift+Enter stays a line break in the input box.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.None)
            {
                ConversationWindowCommands.Send.Execute(null, this);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sends the typed message to the current conversation and clears the input box. A message
        /// over the length limit is not sent; the input box tooltip says so.
        /// </summary>
        private void Send_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (_conversationArea == null || CurrentConversationInfo == null || CurrentConversationInfo.SourceConversation == null)
            {
                return;
            }

            string text = _conversationArea.GetTextAsYml();

            if (Conversation.CheckIMLength(text) < 0)
            {
                _conversationArea.ShowInputBoxTooltip(SkinManager.loadStringFromSkinResourceDictionary("MaximumMessageLengthHit", "This message is too long to send.  Please shorten your message."));
                return;
            }

            if (CurrentConversationInfo.SourceConversation.SendMessage(text) >= 0)
            {
                _conversationArea.ClearTextInput();
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            YmDefaultBaseWindow.LastInteractiveWindow = this;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            _allWindows.Remove(this);

            foreach (ConversationInfo info in _allConversationInfo)
            {
                info.SourceConversation.Messages.CollectionChanged -= new NotifyCollectionChangedEventHandler(Messages_CollectionChanged);
            }

            if (YmDefaultBaseWindow.LastInteractiveWindow == this)
            {
                YmDefaultBaseWindow.LastInteractiveWindow = null;
            }
        }
    }
}
