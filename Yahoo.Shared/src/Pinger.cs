using System;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace Yahoo.Shared
{
    /// <summary>
    /// Simple ICMP Ping wrapper
    /// </summary>
    public class Pinger
    {
        private PingOptions _options;
        private string _data = "0";
        private byte[] _buffer;
        private int _timeout = 5000;
        private int _rate = 5;
        private int _ttl = 64;
        private bool _failImmediately = true;
        private int _maxAttempts = 3;
        private string _server;
        private string _result = "";
        private DispatcherTimer _dispatcherTimer;
        private bool _succeededOnce;

        /// <summary>
        /// One ASCII byte of payload, TTL 64 and don't-fragment. The TTL is replaced from the TTL
        /// property before each send.
        /// </summary>
        public Pinger()
        {
            _buffer = Encoding.ASCII.GetBytes(_data);
            _options = new PingOptions(_ttl, true);
        }

        public int Rate
        {
            get
            {
                return _rate;
            }
            set
            {
                _rate = value;
            }
        }

        /// <summary>
        /// Rate with jitter, taken once per Start.
        /// </summary>
        private int JitteredRate
        {
            get
            {
                // A new Random on every read, so reads made close together can return the same
                // value.
                Random random = new Random();

                // Adds jitter of 20% of _rate, rounded up. For _rate 10 this is 2, the offset is
                // -1..2 and the rate is 9..12. For _rate 5 the rate is 5 or 6.
                int twentyPercent = (int)Math.Ceiling(0.20 * _rate);
                int jitter = random.Next(0, (twentyPercent * 2)) - (twentyPercent / 2);
                int rate = _rate + jitter;
                
                Console.WriteLine("Pinger: rate={0}s", rate);

                return rate;
            }
        }

        public int TTL
        {
            get
            {
                return _ttl;
            }
            set
            {
                _ttl = value;
            }
        }

        public string Server
        {
            get
            {
                return _server;
            }
            set
            {
                _server = value;
            }
        }

        public bool FailImmediately
        {
            get
            {
                return _failImmediately;
            }
            set
            {
                _failImmediately = value;
            }
        }

        /// <summary>
        /// Starts pinging
        /// </summary>
        public void Start()
        {
            _succeededOnce = false;
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Tick += new EventHandler(QueryDestinationAvailable);
            // Jitter is picked once per Start, and the first ping goes out only after one
            // interval.
            _dispatcherTimer.Interval = new TimeSpan(0, 0, JitteredRate);
            _dispatcherTimer.Start();

            Console.WriteLine("Pinger started.");
        }

        /// <summary>
        /// Stops pinging
        /// </summary>
        public void Stop()
        {
            // Raises no PingStopped unless the timer is running.
            if ((_dispatcherTimer != null) && (_dispatcherTimer.IsEnabled))
            {
                _dispatcherTimer.Stop();
                Console.WriteLine("Pinger stopped.");

                _dispatcherTimer = null;

                OnPingStopped();
            }
            else
            {
                // A timer paused for a retry is dropped too, so the retry does not start it again.
                _dispatcherTimer = null;
            }
        }


        protected void QueryDestinationAvailable(object sender, EventArgs e)
        {
            // Thrown from the timer tick, so it surfaces on the dispatcher thread, not to the
            // caller of Start.
            if (Server == null)
                throw new ArgumentException("Ping needs a host or IP Address.");

            if (Server == "")
                throw new ArgumentException("Ping needs a host or IP Address.");

            Ping pingSender = new Ping();

            // When the PingCompleted event is raised, 
            // the PingCompletedCallback method is called.
            pingSender.PingCompleted += new PingCompletedEventHandler(PingCompletedCallback);

            _options.Ttl = this.TTL;

            // Send the ping asynchronously, waiting 5 seconds for a reply.
            // The user token counts the attempts made so far.
            pingSender.SendAsync(_server, _timeout, _buffer, _options, 0);
        }
        
        
        private void PingCompletedCallback(object sender, PingCompletedEventArgs e)
        {
            int attempt = (int)e.UserState;
            ((Ping)sender).Dispose();

            // If the operation was canceled, report the failure.
            if (e.Cancelled)
            {

                _result = "Ping Cancelled";
                // Cancellation is reported at once, without retry.
                OnPingFailed(e.Reply);
            }

            // If an error occurred, retry or report the failure.
            else if (e.Error != null || (e.Reply.Status != IPStatus.Success && e.Reply.Status != IPStatus.TtlExpired))
            {
                // TtlExpired counts as success. On failure the timer is paused and PingStopped is
                // raised before any retry; a retry that succeeds starts the timer again.
                DispatcherTimer timer = _dispatcherTimer;
                Stop();
                _dispatcherTimer = timer;
                
                if (e.Error != null)
                {
                    _result = String.Format("Ping Error {0}", e.Error.ToString());
                }
                else
                {
                    _result = String.Format("Ping Error {0}", e.Reply.Status.ToString());
                }

                // Tokens run from 0 to 4, so failure is reported after the first ping plus four
                // retries. Earlier failures raise nothing.
                if (attempt > _maxAttempts)
                {
                    _result = "Ping Failed after 3 attempts";
                    OnPingFailed(e.Reply);
                }
                else
                {

                    // Send a new Ping 
                    Ping pingSender2 = new Ping();
                    // Retries go out at once from this callback with a 500 ms timeout, not on the
                    // next tick.
                    attempt++;

                    // When the PingCompleted event is raised, 
                    // the PingCompletedCallback method is called.
                    pingSender2.PingCompleted += new PingCompletedEventHandler(PingCompletedCallback);

                    // Wait 0.5 seconds for a reply.
                    int timeout = 500;

                    // Send the ping asynchronously.
                    // The user token counts the attempts made so far.
                    pingSender2.SendAsync(_server, timeout, _buffer, _options, attempt);
                }
            }
            else
            {
                _succeededOnce = true;
                // Restarts a timer paused for a retry. Once Stop has discarded it, pinging does
                // not resume here.
                if ((_dispatcherTimer != null) && !_dispatcherTimer.IsEnabled)
                {
                    _dispatcherTimer.Start();
                }

                _result = e.Reply.Status.ToString();

                // RaisePingSucceeded
                if (PingSucceeded != null)
                {
                    PingSucceeded(this, new System.EventArgs());
                }
            }
        }
        
        public event EventHandler PingSucceeded;

        public event PingFailedEventHandler PingFailed;

        protected virtual void OnPingFailed(PingReply e)
        {
            // With FailImmediately false, failures are reported only after one success since the
            // last Start.
            if (FailImmediately || _succeededOnce)
            {
                RaisePingFailed(e);
            }
        }
        
        private void RaisePingFailed(PingReply reply)
        {
            if (PingFailed != null)
            {
                string reason;
                // Reply is null when the ping was cancelled or threw, which gives the reason
                // "unknown".
                if (reply != null)
                {
                    reason = reply.Status.ToString();
                }
                else
                {
                    reason = "unknown";
                }

                PingFailed(this, new PingFailedEventArgs(reason));
            }
        }

        public event EventHandler PingStopped;
        
        protected virtual void OnPingStopped()
        {
            RaiseOnPingStopped();
        }

        private void RaiseOnPingStopped()
        {
            if (PingStopped != null)
            {
                PingStopped(this, new System.EventArgs());
            }
        }
    }
}
