/*
 * Runs the Ethernet side of ucCommSerial from end to end. Each test instance binds a loopback
 * listener on IP_PORT and queues every reply event. Connect opens and accepts the link and starts
 * the receive thread. The tests then write raw text from the listener side, or read what
 * TransmitCmd sent. Replies are raised on the receive thread, so the tests wait on the queue with
 * a timeout. Dispose closes both ends and stops the listener, so the next test can bind the same
 * port again.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SELNOVIA.COMM;
using Xunit;

namespace SELNOVIA.Tests
{
    /// <summary>
    /// The Ethernet link of ucCommSerial against a TcpListener on 127.0.0.1, port IP_PORT, playing
    /// the controller. The serial port can't be opened here and is not tested.
    /// </summary>
    public class CommTests : IDisposable
    {
        /// <summary>
        /// Upper bound for every wait on the other thread or socket, so a failing test stops
        /// instead of hanging.
        /// </summary>
        private const int WAIT_MS = 3000;

        private readonly TcpListener _listener;
        private readonly ucCommSerial _port;
        /// <summary>
        /// Filled from the receive thread through event_OnMsgReceived and drained by the test
        /// thread, so replies cross threads in arrival order.
        /// </summary>
        private readonly BlockingCollection<string> _replies = new BlockingCollection<string>();
        /// <summary>
        /// Server side of the link, set by Connect; it stays null in tests that never connect,
        /// which Dispose checks.
        /// </summary>
        private TcpClient _controller;

        public CommTests()
        {
            _listener = new TcpListener(IPAddress.Loopback, ucCommSerial.IP_PORT);
            // ReuseAddress lets each test bind the same fixed port right after the previous test's
            // listener stopped.
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _port = new ucCommSerial();
            _port.event_OnMsgReceived += (sender, msg) => _replies.Add(msg);
        }

        public void Dispose()
        {
            // The client end is closed first so its read loop ends; IP_CLOSE does nothing when the
            // link was never opened or was already cleared.
            _port.IP_CLOSE();
            if (_controller != null)
                _controller.Close();
            _listener.Stop();
        }

        // Opens the link, accepts it on the listener and starts receiving.
        private NetworkStream Connect()
        {
            // The listener starts only here, so a test that never calls Connect finds nothing
            // listening on the port.
            _listener.Start();
            // The accept is started before IP_OPEN and awaited after it, because IP_OPEN connects
            // on this same thread.
            var accept = _listener.AcceptTcpClientAsync();
            Assert.True(_port.IP_OPEN("127.0.0.1"));
            Assert.True(accept.Wait(WAIT_MS));
            _controller = accept.Result;
            // Started only after IP_OPEN succeeded, since Ini_IP_Receive starts no thread while no
            // client is set.
            _port.Ini_IP_Receive();
            NetworkStream stream = _controller.GetStream();
            // A missing command then ends the read with an IOException instead of a hung test.
            stream.ReadTimeout = WAIT_MS;
            return stream;
        }

        private static void Write(NetworkStream stream, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        private string NextReply()
        {
            string msg;
            Assert.True(_replies.TryTake(out msg, WAIT_MS), "no reply event");
            return msg;
        }

        private void NoMoreReplies()
        {
            string msg;
            // Nothing is expected, so this waits less than WAIT_MS and only gives the receive
            // thread time to raise a stray event.
            Assert.False(_replies.TryTake(out msg, 300), "unexpected reply event: " + msg);
        }

        [Fact]
        public void TransmitCmdArrivesWithCarriageReturn()
        {
            NetworkStream stream = Connect();
            _port.TransmitCmd("1POS?");

            var received = new StringBuilder();
            byte[] buffer = new byte[64];
            // TCP may deliver the command in pieces, so reads are gathered until the terminator
            // shows up.
            while (!received.ToString().Contains("\r"))
            {
                int n = stream.Read(buffer, 0, buffer.Length);
                // A zero count means the link closed before the terminator arrived.
                Assert.True(n > 0);
                received.Append(Encoding.ASCII.GetString(buffer, 0, n));
            }
            Assert.Equal("1POS?\r", received.ToString());
            Assert.Equal(1, _port.OutMsgCount);
        }

        [Fact]
        public void TwoRepliesInOneWriteRaiseTwoEvents()
        {
            NetworkStream stream = Connect();
            // The first reply ends in CR LF and the second in LF alone; the LF right after CR must
            // not yield an empty reply.
            Write(stream, "#1.5,1.49\r\n#0\n");

            Assert.Equal("#1.5,1.49", NextReply());
            Assert.Equal("#0", NextReply());
            NoMoreReplies();
            Assert.Equal(2, _port.InMsgCount);
        }

        [Fact]
        public void ReplySplitOverTwoWritesRaisesOneEvent()
        {
            NetworkStream stream = Connect();
            Write(stream, "#MMC-1");
            // A reply without a line ending must stay buffered and raise nothing.
            NoMoreReplies();
            Write(stream, "10 V1.0\r");

            Assert.Equal("#MMC-110 V1.0", NextReply());
            NoMoreReplies();
        }

        [Fact]
        public void IpCloseEndsIsIpOpen()
        {
            Connect();
            Assert.True(_port.IS_IP_OPEN());
            _port.IP_CLOSE();
            Assert.False(_port.IS_IP_OPEN());
        }

        [Fact]
        public void ControllerClosingTheLinkEndsIsIpOpen()
        {
            Connect();
            // Closing the server side makes the receive loop's Read return 0, and the loop then
            // closes and clears the client on its own thread.
            _controller.Close();

            DateTime until = DateTime.Now.AddMilliseconds(WAIT_MS);
            // The drop is seen on the receive thread, so the state is polled until it changes or
            // WAIT_MS passes.
            while (_port.IS_IP_OPEN() && DateTime.Now < until)
                Thread.Sleep(10);
            Assert.False(_port.IS_IP_OPEN());
        }

        [Fact]
        public void IpOpenToAClosedPortReturnsFalse()
        {
            // No listener was started, so the connect is refused and IP_OPEN returns false without
            // setting the link.
            Assert.False(_port.IP_OPEN("127.0.0.1"));
            Assert.False(_port.IS_IP_OPEN());
        }
    }
}
