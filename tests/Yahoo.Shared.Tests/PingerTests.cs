/*
 * Drives one Pinger check directly through a subclass. A loopback ping must raise PingSucceeded,
 * and a server that is missing or empty makes the check throw ArgumentException.
 */
using System;
using System.Net;
using System.Threading;
using Xunit;
using Yahoo.Shared;

namespace Yahoo.Shared.Tests
{
    public class PingerTests
    {
        // Runs one timer tick directly: the dispatcher loop that drives the timer does not run
        // under Mono.
        class TickPinger : Pinger
        {
            public void Tick() { QueryDestinationAvailable(this, EventArgs.Empty); }
        }

        [Fact]
        public void PingToLoopbackSucceeds()
        {
            var pinger = new TickPinger();
            pinger.Server = IPAddress.Loopback.ToString();
            // The result events may be raised on another thread, so either one sets the event.
            // failure records the reason so that a failure can be told apart from success.
            var done = new ManualResetEvent(false);
            string failure = null;
            pinger.PingSucceeded += delegate { done.Set(); };
            pinger.PingFailed += delegate(object s, PingFailedEventArgs e) { failure = e.Reason; done.Set(); };

            pinger.Tick();

            // Waits up to 10 seconds for either result before reporting "no reply".
            Assert.True(done.WaitOne(10000), "no reply");
            Assert.Null(failure);
        }

        [Fact]
        public void MissingServerThrows()
        {
            var pinger = new TickPinger();
            Assert.Throws<ArgumentException>(() => pinger.Tick());
            pinger.Server = "";
            Assert.Throws<ArgumentException>(() => pinger.Tick());
        }
    }
}
