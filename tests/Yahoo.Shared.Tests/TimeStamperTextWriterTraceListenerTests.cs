/*
 * Checks that each Write and WriteLine is stamped and already flushed to the stream while the
 * listener stays open.
 */
using System.IO;
using System.Text;
using Xunit;
using Yahoo.Shared;

namespace Yahoo.Shared.Tests
{
    public class TimeStamperTextWriterTraceListenerTests
    {
        [Fact]
        public void StampsAndFlushesEachMessage()
        {
            var stream = new MemoryStream();
            var listener = new TimeStamperTextWriterTraceListener(stream);
            listener.Write("one");
            listener.WriteLine("two");

            // Read without closing the listener: each message must already be flushed.
            string text = Encoding.UTF8.GetString(stream.ToArray());
            // Each message is a bracketed stamp, a space and two tabs, then its text. Only
            // WriteLine ends with a newline, which may be CRLF or LF.
            Assert.Matches(@"^\[[^\]]+\] \t\tone\[[^\]]+\] \t\ttwo\r?\n$", text);
        }
    }
}
