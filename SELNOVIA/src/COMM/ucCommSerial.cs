using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SELNOVIA.Utils;

namespace SELNOVIA.COMM
{
    /// <summary>
    /// Raised with one reply (without its line ending) or with a port status text.
    /// </summary>
    public delegate void PortEventHandler(object sender, string msg);

    /// <summary>
    /// Link to the controller, either a serial port or a TCP connection. Commands go out with a
    /// carriage return appended. Incoming text is read by a background thread and cut into replies
    /// at CR and/or LF, one event_OnMsgReceived per reply. Events are raised off the UI thread.
    /// </summary>
    public class ucCommSerial
    {
        #region Event Declarations
        public event PortEventHandler event_OnMsgReceived;
        public event PortEventHandler event_OnPortStatusChange;
        #endregion

        #region Constants
        public const int IP_PORT = 10001;           // TCP port of the controller's Ethernet interface
        private const int SERIAL_READ_TIMEOUT = 100; // ms, lets the serial read loop notice a close
        private const string CMD_TERMINATOR = "\r";  // same terminator as micUtils.FormattedByteArray
        #endregion

        #region Local Variables
        private SerialPort _SerialPort;         // serial link, null until the first Open
        private TcpClient _TcpClient;           // Ethernet link, null while closed
        private readonly object _IpLock = new object();
        private StringBuilder _RxLine = new StringBuilder();    // reply text received so far
        private string _PortName = "";
        private int _BaudRate = 57600;
        private bool _IsValidDevice;            // a controller answered on this link
        private bool _IsDiscovery;              // discovery is running on this link
        private int _InMsgCount;                // replies received
        private int _OutMsgCount;               // commands sent
        #endregion

        #region get/set Methods
        public List<string> AvailablePorts { get { return new List<string>(SerialPort.GetPortNames()); } }
        public string PortName { get { return _PortName; } set { _PortName = value; } }
        public int BaudRate { set { _BaudRate = value; } }
        public bool IsOpen { get { return _SerialPort != null && _SerialPort.IsOpen; } }
        public bool IsValidDevice { get { return _IsValidDevice; } set { _IsValidDevice = value; } }
        public bool IsDiscovery { get { return _IsDiscovery; } set { _IsDiscovery = value; } }
        public int InMsgCount { get { return _InMsgCount; } }
        public int OutMsgCount { get { return _OutMsgCount; } }
        #endregion

        #region Constructors/Destructors
        public ucCommSerial()
        {
        }
        #endregion

        #region Serial Port
        // ------------------------------------------------------------
        // Opens PortName at BaudRate. host and portNumber are not used by the serial link.
        // Raises "Open", or the exception text when the port can't be opened.
        // ------------------------------------------------------------
        public void Open(string host, int portNumber)
        {
            try
            {
                _SerialPort = new SerialPort(_PortName, _BaudRate);
                _SerialPort.ReadTimeout = SERIAL_READ_TIMEOUT;
                _SerialPort.Open();
                _RxLine.Length = 0;

                SerialPort port = _SerialPort;
                Thread rx = new Thread(() => SerialReadLoop(port));
                rx.IsBackground = true;
                rx.Start();

                event_OnPortStatusChange?.Invoke(this, "Open");
            }
            catch (Exception ex)
            {
                event_OnPortStatusChange?.Invoke(this, ex.Message);
            }
        }

        public void Close()
        {
            if (_SerialPort != null)
                _SerialPort.Close();

            event_OnPortStatusChange?.Invoke(this, "Closed");
        }

        // Mono never raises SerialPort.DataReceived, so the port is read here on both platforms.
        // The loop ends when the port is closed or a read fails.
        private void SerialReadLoop(SerialPort port)
        {
            byte[] buffer = new byte[1024];
            while (port.IsOpen)
            {
                int n;
                try
                {
                    n = port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    break;
                }
                ProcessReceived(buffer, n);
            }
        }
        #endregion

        #region Ethernet
        // ------------------------------------------------------------
        // Connects to the controller at ip, on IP_PORT. Returns whether the connection was made.
        // ------------------------------------------------------------
        public bool IP_OPEN(string ip)
        {
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(ip, IP_PORT);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                client.Close();
                return false;
            }

            lock (_IpLock)
            {
                _TcpClient = client;
                _RxLine.Length = 0;
            }
            return true;
        }

        // Starts the background thread that reads the open TCP connection.
        public void Ini_IP_Receive()
        {
            TcpClient client = _TcpClient;
            if (client == null)
                return;

            Thread rx = new Thread(() => IpReadLoop(client));
            rx.IsBackground = true;
            rx.Start();
        }

        public bool IS_IP_OPEN()
        {
            lock (_IpLock)
            {
                return _TcpClient != null && _TcpClient.Connected;
            }
        }

        public void IP_CLOSE()
        {
            lock (_IpLock)
            {
                if (_TcpClient != null)
                {
                    _TcpClient.Close();
                    _TcpClient = null;
                }
            }
        }

        // Reads until the connection ends. When the controller closes it, the link is closed here
        // too, so IS_IP_OPEN turns false.
        private void IpReadLoop(TcpClient client)
        {
            byte[] buffer = new byte[1024];
            try
            {
                NetworkStream stream = client.GetStream();
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    ProcessReceived(buffer, n);
            }
            catch (Exception)
            {
            }

            lock (_IpLock)
            {
                if (_TcpClient == client)
                {
                    _TcpClient.Close();
                    _TcpClient = null;
                }
            }
        }
        #endregion

        #region Transmit/Receive
        // ------------------------------------------------------------
        // Sends cmd with the terminator on whichever link is open.
        // ------------------------------------------------------------
        public void TransmitCmd(string cmd)
        {
            byte[] data = micUtils.StrToByteArray(cmd + CMD_TERMINATOR);
            try
            {
                TcpClient client = _TcpClient;
                if (client != null)
                    client.GetStream().Write(data, 0, data.Length);
                else if (IsOpen)
                    _SerialPort.Write(data, 0, data.Length);
                else
                    return;

                _OutMsgCount++;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        // Shared by both read loops. "\r\n", "\r" and "\n" each end a reply; empty lines are
        // skipped, so a reply may arrive split over reads or several may come in one read.
        private void ProcessReceived(byte[] buffer, int count)
        {
            byte[] data = new byte[count];
            Array.Copy(buffer, data, count);
            string text = micUtils.ByteArrayToString(data);

            foreach (char c in text)
            {
                if (c == '\r' || c == '\n')
                {
                    if (_RxLine.Length > 0)
                    {
                        string msg = _RxLine.ToString();
                        _RxLine.Length = 0;
                        _InMsgCount++;
                        event_OnMsgReceived?.Invoke(this, msg);
                    }
                }
                else
                    _RxLine.Append(c);
            }
        }
        #endregion
    }
}
