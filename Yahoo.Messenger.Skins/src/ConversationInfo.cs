/*
 * Per-conversation view state for a window that can hold several conversations: the wrapped
 * conversation, its unsent draft kept both as rich blocks and as plain text, and three display
 * settings. The display settings raise PropertyChanged only when the value really changes, so a
 * binding sees one notification per change. The conversation and both draft properties raise
 * nothing, so a binding to them does not refresh on its own.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Documents;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// One conversation shown in a ConversationWindow, with the draft the input area keeps for it
    /// while another conversation is current.
    /// </summary>
    public class ConversationInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers the event field is null and nothing is raised.
        /// </summary>
        protected void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        private Conversation _sourceConversation;
        /// <summary>
        /// Null until a draft is stored; nothing here keeps it in step with InputText, so whoever
        /// saves a draft sets both.
        /// </summary>
        private List<Block> _inputBlocks;
        private string _inputText;
        private bool _isShowingMessageHistory;
        private bool _isShowingTimeStamps;
        /// <summary>
        /// Starts as Text only; as a flags enum it can hold combinations, for example Text | Video
        /// gives 5.
        /// </summary>
        private ConversationWindowModes _mode = ConversationWindowModes.Text;

        public ConversationInfo(Conversation conversation)
        {
            _sourceConversation = conversation;
        }

        public Conversation SourceConversation
        {
            get { return _sourceConversation; }
        }

        public List<Block> InputBlocks
        {
            get { return _inputBlocks; }
            // Plain setter with no notification, unlike the display settings below.
            set { _inputBlocks = value; }
        }

        public string InputText
        {
            get { return _inputText; }
            set { _inputText = value; }
        }

        public bool IsShowingMessageHistory
        {
            get { return _isShowingMessageHistory; }
            set
            {
                // Setting the same value again raises no event.
                if (_isShowingMessageHistory != value)
                {
                    _isShowingMessageHistory = value;
                    RaisePropertyChanged("IsShowingMessageHistory");
                }
            }
        }

        public bool IsShowingTimeStamps
        {
            get { return _isShowingTimeStamps; }
            set
            {
                if (_isShowingTimeStamps != value)
                {
                    _isShowingTimeStamps = value;
                    RaisePropertyChanged("IsShowingTimeStamps");
                }
            }
        }

        public ConversationWindowModes Mode
        {
            get { return _mode; }
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    RaisePropertyChanged("Mode");
                }
            }
        }
    }
}
