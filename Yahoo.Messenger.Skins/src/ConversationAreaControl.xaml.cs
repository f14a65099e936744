/*
 * Hosts the conversation area of a conversation window. As their Loaded events fire, it keeps
 * references to the input area and the message list box, and it later sends text retrieval,
 * clearing, tooltips and focus to that input area. When focus enters the control, its
 * ConversationInfo becomes the window's current conversation. Dropped files start a file transfer
 * to that conversation's other party if it supports one. ResetConversation finds the flow document
 * that shows a given conversation and rebuilds it with that conversation's history and timestamp
 * settings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using BralaNex;
using Yahoo.Messenger.YmCore;
using Yahoo.SharedWPF;
using Yahoo.SearchAPI;

namespace Yahoo.Messenger.Skins
{
    public partial class ConversationAreaControl : UserControl, INotifyPropertyChanged
    {
        #region PropertyChanged Event

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(String propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        private ConversationWindowLayoutMode _layoutMode;
        /// <summary>
        /// Set by InputAreaControl_Loaded and null until the input area has loaded; FocusInputArea
        /// checks for null, while the text and tooltip methods call through it directly.
        /// </summary>
        private ConversationWindowInputAreaControl _inputArea;
        /// <summary>
        /// Set by MessagesListBox_Loaded; ResetConversation returns early while it is null.
        /// </summary>
        private ListBox _messagesListBox;

        public ConversationAreaControl()
        {
            // GotFocus is a bubbling routed event, so focus landing on any element inside this
            // control, such as the input box, reaches OnConversationGotFocus.
            this.GotFocus += new RoutedEventHandler(OnConversationGotFocus);
            InitializeComponent();
        }

        public ConversationWindowLayoutMode LayoutMode
        {
            get { return _layoutMode; }
            set
            {
                // Assigning the same mode again raises no PropertyChanged, so bindings refresh
                // only on a real change.
                if (_layoutMode != value)
                {
                    _layoutMode = value;
                    RaisePropertyChanged("LayoutMode");
                }
            }
        }

        #region Event Handlers
        /// <summary>
        /// Hands the add-contact toggle to the hosting window only when that window is a
        /// YmDefaultBaseWindow; under any other host the button is not registered anywhere.
        /// </summary>
        public void AddContactCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            YmDefaultBaseWindow window = Window.GetWindow(this) as YmDefaultBaseWindow;

            if (null != window)
            {
                window.DefaultAddContactButton = sender as ToggleButton;
            }
        }

        private void InputAreaControl_Loaded(object sender, RoutedEventArgs e)
        {
            ConversationWindowInputAreaControl control = sender as ConversationWindowInputAreaControl;
            if (null != control)
            {
                _inputArea = control;
            }
        }

        private void OnConversationGotFocus(object sender, RoutedEventArgs e)
        {
            // The handler is attached to this control, so sender is the control itself and its
            // Content is the ConversationInfo it shows; any other content leaves the window's
            // current conversation unchanged.
            ConversationInfo info = (sender as ContentControl).Content as ConversationInfo;
            if (info != null)
            {
                ConversationWindow window = Window.GetWindow(this) as ConversationWindow;
                if (window != null)
                {
                    window.SetCurrentConversationInfo(info);
                }
            }
        }

        public void FocusInputArea()
        {
            if (null != _inputArea)
            {
                _inputArea.Focus();
            }
        }

        #endregion

        #region File Transfer Handlers
        /// <summary>
        /// Offers a copy effect only when the current conversation has another party capable of
        /// file transfer; otherwise the event stays unhandled and the default drop effects apply.
        /// </summary>
        public void _PreviewDragEnter(object sender, DragEventArgs args)
        {
            if (args.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // The DataContext is expected to be the owning ConversationWindow; the cast throws
                // for any other value.
                ConversationWindow window = (ConversationWindow)this.DataContext;

                if (window.CurrentConversationInfo != null
                    && window.CurrentConversationInfo.SourceConversation != null
                    && window.CurrentConversationInfo.SourceConversation.OtherParty.IsCapableOf(Capabilities.FileTransfer))
                {
                    args.Effects = DragDropEffects.Copy;
                    args.Handled = true;
                }
            }
        }

        public void _PreviewDrop(object sender, DragEventArgs args)
        {
            if (args.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] filesDropped = (string[])args.Data.GetData(DataFormats.FileDrop);
                // Each dropped path is copied into an ArrayList, the form in which the files are
                // passed to BeginNewFileTransfer.
                ArrayList filesSelected = new ArrayList();

                //NOTE: the path is a type ofstring not a full file handle like when in com
                foreach (string filePath in filesDropped)
                {
                    filesSelected.Add(filePath);
                }

                {
                    ConversationWindow window = (ConversationWindow)this.DataContext;

                    // The drop repeats the drag-enter capability check, so no transfer is started
                    // for a party that cannot receive files.
                    if (window.CurrentConversationInfo != null
                        && window.CurrentConversationInfo.SourceConversation != null
                        && window.CurrentConversationInfo.SourceConversation.OtherParty.IsCapableOf(Capabilities.FileTransfer))
                    {
                        FileTransferSessionControl.BeginNewFileTransfer(window.CurrentConversationInfo.SourceConversation.OtherParty, null, filesSelected);
                    }
                }
            }
        }
        #endregion

        public void ShowInputBoxTooltip(string message)
        {
            _inputArea.ShowInputBoxTooltip(message);
        }

        public string GetTextAsText()
        {
            return _inputArea.CurrentMessageAsText();
        }

        /// <summary>
        /// Saves the whole document as plain text into a memory stream and decodes the bytes as
        /// UTF-8; a null box yields an empty string.
        /// </summary>
        public static string GetTextAsText(RichTextBox rtb)
        {
            if (rtb == null)
            {
                return string.Empty;
            }

            TextRange tr = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);

            MemoryStream ms = new MemoryStream();
            tr.Save(ms, DataFormats.Text);
            string retstr = System.Text.Encoding.UTF8.GetString(ms.ToArray());

            //The textrange appends \r\n behind the scenes...Let's get rid of that.
            //unless the user actually wrote in lots of \r\n's..
            if (retstr.EndsWith("\r\n"))
            {
                // Only one trailing pair is removed: saved text "hi\r\n\r\n" becomes "hi\r\n", so
                // a newline the user typed at the end survives.
                retstr = retstr.Substring(0, retstr.Length - 2);
            }

            return retstr;
        }

        public string GetTextAsYml()
        {
            // In rich text mode the first RichTextBox under this control is converted back to YML
            // through YmlToXamlConverter.ConvertBack, and a missing box gives an empty string; in
            // plain mode the input area's text is returned as is.
            if (_inputArea.UseRichTextBox)
            {
                RichTextBox richText = WpfUtils.GetVisualChildOfType(this, typeof(RichTextBox)) as RichTextBox;
                if (richText == null)
                {
                    return String.Empty;
                }

                return (string)new YmlToXamlConverter().ConvertBack(richText.Document, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
            }
            else
            {
                return _inputArea.CurrentMessageAsText();
            }
        }

        public void ClearTextInput()
        {
            _inputArea.ClearTextInput();
        }

        #region Event Handlers
        /// <summary>
        /// This is attached via a scrollbar since we are using all manual message scrollviewers
        /// </summary>
        protected void OnVerticalScrollbarVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // only scroll to bottom if we just became visible.
            // handle case where truly empty listbox is in use..
            if ((bool)e.NewValue)
            {
                ScrollBar sb = sender as ScrollBar;
                if (sb != null)
                {
                    // The scrollbar lives in a ScrollViewer template, so its TemplatedParent is
                    // the viewer. The bar becoming visible means the content has just outgrown the
                    // viewport, and scrolling to the bottom keeps the newest message in view.
                    ScrollViewer sv = sb.TemplatedParent as ScrollViewer;
                    if (sv != null)
                    {
                        sv.ScrollToBottom();
                    }
                }
            }
        }

        private void MessagesListBox_Loaded(object sender, RoutedEventArgs e)
        {
            _messagesListBox = sender as ListBox;
        }

        private void MessagesViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // The list itself never scrolls; the messages scroll in the viewer's own ScrollViewer.
            ScrollViewer sv = WpfUtils.GetVisualChildOfType((DependencyObject)sender, typeof(ScrollViewer)) as ScrollViewer;
            if (sv != null)
            {
                // PART_VerticalScrollBar is the name of the vertical scrollbar part in the
                // standard ScrollViewer template.
                ScrollBar sb = sv.Template.FindName("PART_VerticalScrollBar", sv) as ScrollBar;
                if (sb != null)
                {
                    // Removing the handler before adding it keeps exactly one subscription when
                    // Loaded fires again for the same viewer, which WPF does when an element is
                    // reloaded.
                    sb.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(OnVerticalScrollbarVisibilityChanged);
                    sb.IsVisibleChanged += new DependencyPropertyChangedEventHandler(OnVerticalScrollbarVisibilityChanged);
                }
            }
        }
        #endregion

        public void ResetConversation(ConversationInfo info)
        {
            // Returns without effect when the list box has not loaded, or when the conversation,
            // its source or its other party is missing.
            if (_messagesListBox == null || info == null || info.SourceConversation == null || info.SourceConversation.OtherParty == null)
            {
                return;
            }

            // ContainerFromItem gives null when the list has not generated a container for this
            // conversation; then nothing is reset.
            ListBoxItem containerItem = _messagesListBox.ItemContainerGenerator.ContainerFromItem(info) as ListBoxItem;
            if (containerItem == null)
            {
                return;
            }

            DataBoundFlowDocument doc = null;
            // The item template may host its document in one of three viewer types. They are tried
            // in turn (page viewer, then reader, then scroll viewer), and the first that holds a
            // DataBoundFlowDocument is used.
            FlowDocumentPageViewer fdpv = WpfUtils.GetVisualChildOfType(containerItem, typeof(FlowDocumentPageViewer))
                as FlowDocumentPageViewer;

            if (fdpv != null && fdpv.Document is DataBoundFlowDocument)
            {
                doc = fdpv.Document as DataBoundFlowDocument;
            }
            else
            {
                FlowDocumentReader fdr = WpfUtils.GetVisualChildOfType(containerItem, typeof(FlowDocumentReader))
                    as FlowDocumentReader;
                if (fdr != null && fdr.Document is DataBoundFlowDocument)
                {
                    doc = fdr.Document as DataBoundFlowDocument;
                }
                else
                {
                    FlowDocumentScrollViewer fdsv = WpfUtils.GetVisualChildOfType(containerItem, typeof(FlowDocumentScrollViewer))
                        as FlowDocumentScrollViewer;
                    if (fdsv != null && fdsv.Document is DataBoundFlowDocument)
                    {
                        doc = fdsv.Document as DataBoundFlowDocument;
                    }
                }
            }       

            // The flags are copied onto the converter before Reset so that the rebuilt blocks
            // follow the conversation's current history and timestamp settings; a document with
            // any other converter is left untouched.
            if (doc != null && doc.ItemConverter is MessageToBlockConverter)
            {
                (doc.ItemConverter as MessageToBlockConverter).IsShowingMessageHistory = info.IsShowingMessageHistory;
                (doc.ItemConverter as MessageToBlockConverter).IsShowingTimeStamps = info.IsShowingTimeStamps;
                doc.Reset();
            }
        }

    }
}
