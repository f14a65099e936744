/*
 * Tests RunOnce's single-instance start and kill, and the SocketListener. A running instance is
 * simulated by a TcpListener on the port that RunOnce.GetPort gives for the application name.
 * Listeners start and stop on their own threads, so the helpers probe ports by trying to bind them
 * and poll until the expected state is reached.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using Yahoo.Shared;

namespace Yahoo.Shared.Tests
{
    public class RunOnceTests
    {
        static string UniqueName()
        {
            // A GUID gives each test a name that no other test or earlier run has used.
            return "RunOnceTest" + Guid.NewGuid().ToString("N");
        }

        // Stands in for a running instance: accepts one connection on the name's port and returns
        // what was sent.
        static string ReceiveOne(string appName, Action start)
        {
            // The listener must be listening before start runs. Pending then checks that a
            // connection was already made by the time start returned.
            var listener = new TcpListener(IPAddress.Loopback, RunOnce.GetPort(appName));
            listener.Start();
            try {
                start();
                Assert.True(listener.Pending(), "nothing connected");
                using (TcpClient client = listener.AcceptTcpClient()) {
                    // The 5 second timeout makes Read fail instead of hanging. A single Read
                    // expects the short message to arrive in one piece.
                    client.ReceiveTimeout = 5000;
                    byte[] buff = new byte[1024];
                    int n = client.GetStream().Read(buff, 0, buff.Length);
                    return Encoding.ASCII.GetString(buff, 0, n);
                }
            }
            finally {
                listener.Stop();
            }
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free port, and stopping the probe leaves that port
            // free for the code under test.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static bool PortInUse(int port)
        {
            // Binding throws SocketException while another listener holds the port, which is taken
            // here to mean the port is in use.
            var probe = new TcpListener(IPAddress.Loopback, port);
            try {
                probe.Start();
                probe.Stop();
                return false;
            }
            catch (SocketException) {
                return true;
            }
        }

        static bool Eventually(Func<bool> condition)
        {
            // Checks up to 100 times with 50 ms between checks, about 5 seconds in all, then
            // returns the result of one last check.
            for (int i = 0; i < 100 && !condition(); i++) {
                Thread.Sleep(50);
            }
            return condition();
        }

        [Fact]
        public void ListenersStopOneAtATimeAndABusyPortLeavesNoneRunning()
        {
            int portA = FreePort(), portB = FreePort();
            var a = new SocketListener("127.0.0.1", portA);
            var b = new SocketListener("127.0.0.1", portB);
            a.Start();
            b.Start();
            // Start returns before the listening threads have bound their ports, so the test
            // polls.
            Assert.True(Eventually(() => PortInUse(portA) && PortInUse(portB)), "not listening");

            a.Stop();
            Assert.True(Eventually(() => !PortInUse(portA)), "first listener still listens");
            // Stopping a must leave b listening.
            Assert.True(PortInUse(portB), "second listener stopped with the first");
            b.Stop();

            // A Stop that comes before the listening thread runs still ends it.
            var c = new SocketListener("127.0.0.1", portA);
            c.Start();
            c.Stop();
            // A fixed sleep is used here because polling for "not in use" could pass before the
            // listening thread has even bound the port.
            Thread.Sleep(500);
            Assert.False(PortInUse(portA), "stopped listener still listens");

            // The port is taken first, so d cannot bind it. The test expects d to stop running on
            // its own.
            var busy = new TcpListener(IPAddress.Loopback, portB);
            busy.Start();
            try {
                var d = new SocketListener("127.0.0.1", portB);
                d.Start();
                Assert.True(Eventually(() => !d.IsRunning), "running on a busy port");
            }
            finally {
                busy.Stop();
            }
        }

        [Fact]
        public void FirstStartRunsTheAppOnceAndReleasesTheName()
        {
            string name = UniqueName();
            int runs = 0, innerRuns = 0;
            RunOnce.StartApplication(name, true, true, delegate {
                runs++;
                // A second start while the first runs does not run the app again.
                RunOnce.StartApplication(name, true, true, delegate { innerRuns++; }, null, null);
            }, null, null);
            Assert.Equal(1, runs);
            Assert.Equal(0, innerRuns);

            RunOnce.StartApplication(name, true, true, delegate { runs++; }, null, null);
            Assert.Equal(2, runs);
        }

        [Fact]
        public void SecondStartAsksTheRunningInstanceToShow()
        {
            string name = UniqueName();
            bool ran = false;
            // The listener plays the running instance. StartApplication sends "show" to it and
            // does not run its own delegate.
            string sent = ReceiveOne(name, () => RunOnce.StartApplication(name, true, false, delegate { ran = true; }, null, null));
            Assert.Equal("show", sent);
            Assert.False(ran);
        }

        [Fact]
        public void KillSendsShutdownAndIgnoresAMissingInstance()
        {
            string name = UniqueName();
            // The first kill sends "shutdown" to the listener. The second runs with nothing
            // listening and must return without throwing.
            Assert.Equal("shutdown", ReceiveOne(name, () => RunOnce.KillAppIfRunning(name)));
            RunOnce.KillAppIfRunning(name);
        }
    }
}
