/*
 * Carries the text reason sent with Pinger's PingFailed event. Only subclasses can change it after
 * construction, because the setter is protected.
 */
using System;

namespace Yahoo.Shared
{
    public class PingFailedEventArgs : EventArgs
    {
        private string _reason = "";

        public PingFailedEventArgs(string reason)
        {
            _reason = reason;
        }

        public string Reason
        {
            get
            {
                return _reason;
            }
            protected set
            {
                _reason = value;
            }
        }
    }
}
