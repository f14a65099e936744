namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// An emoticon: RegexPattern is the text that stands for it in a message (inserted as is by
    /// the emoticon picker); hidden smileys are recognised but not offered in the picker.
    /// </summary>
    public class Smiley
    {
        private string _regexPattern;
        private bool _isHidden = false;

        public string RegexPattern
        {
            get { return _regexPattern; }
            set { _regexPattern = value; }
        }

        public bool IsHidden
        {
            get { return _isHidden; }
            set { _isHidden = value; }
        }

        public override string ToString()
        {
            return _regexPattern;
        }
    }
}
