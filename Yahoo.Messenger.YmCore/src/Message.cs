using System;

using BralaNex;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Base of every entry of a conversation's message list.
    /// </summary>
    public abstract class Message : INotifyPropertyChangedImpl
    {
        private DateTime _timeStamp;
        private DiabloBaseUser _sender;
        private DiabloBaseUser _recipient;
        private bool _isHistorical;
        private IMessage _originalMessage;

        public DateTime TimeStamp
        {
            get
            {
                return _timeStamp;
            }
            set
            {
                if ( _timeStamp != value )
                {
                    _timeStamp = value;
                    RaisePropertyChanged( "TimeStamp" );
                }
            }
        }

        public DiabloBaseUser Sender
        {
            get
            {
                return _sender;
            }
            set
            {
                if ( _sender != value )
                {
                    _sender = value;
                    RaisePropertyChanged( "Sender" );
                }
            }
        }

        public DiabloBaseUser Recipient
        {
            get
            {
                return _recipient;
            }
            set
            {
                if ( _recipient != value )
                {
                    _recipient = value;
                    RaisePropertyChanged( "Recipient" );
                }
            }
        }

        /// <summary>
        /// True for a message of an earlier session of the conversation (restored from the
        /// archive).
        /// </summary>
        public bool IsHistorical
        {
            get
            {
                return _isHistorical;
            }
            set
            {
                if ( _isHistorical != value )
                {
                    _isHistorical = value;
                    RaisePropertyChanged( "IsHistorical" );
                }
            }
        }

        /// <summary>
        /// False for messages that are reported by the conversation events but not shown in its
        /// message list.
        /// </summary>
        public virtual bool IsAllowedInMessageList
        {
            get { return true; }
        }

        /// <summary>
        /// The BralaNex message this entry was made from, if any.
        /// </summary>
        public IMessage OriginalPELRAREXMessage
        {
            get
            {
                return _originalMessage;
            }
            set
            {
                _originalMessage = value;
            }
        }
    }
}
