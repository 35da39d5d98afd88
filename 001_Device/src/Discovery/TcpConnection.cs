using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using App.Text;
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Discovery
{
    /// <summary>
    /// A device reached over Ethernet or Wi-Fi: the SDK connects to the TCP endpoint that discovery
    /// gave, and every chunk read from the stream goes to DispatchMessage, which puts the messages
    /// back together.
    /// </summary>
    internal class TcpConnection : PRIBEVIO.Device
    {
        /// <summary>
        /// One read can return part of a message or several messages, so the read loop never
        /// assumes a chunk is one message.
        /// </summary>
        private const int ReadBufferLength = 4096;

        /// <summary>
        /// Only one thread at a time may write, so the bytes of two messages never interleave on
        /// the stream.
        /// </summary>
        private readonly object sendLock = new object();
        private TcpClient client;
        private NetworkStream stream;
        /// <summary>
        /// This flag is read by the read thread and by senders, and written by connect and close.
        /// </summary>
        private volatile bool isValid;

        internal TcpConnection(DeviceInfo info) : base(info, 2000)
        {
        }

        public override bool Connect()
        {
            // An already connected device returns true with no state change and no second socket.
            if (IsStateConnected())
            {
                return true;
            }
            try
            {
                StateTransition(Action.Connect, "TcpConnection.Connect");
                Open();
                // A handshake that returns false leaves isValid false, so IsHardwareReady rejects
                // sends.
                isValid = base.Connect();
                return isValid;
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        public override async Task<bool> ConnectAsync()
        {
            if (IsStateConnected())
            {
                return true;
            }
            try
            {
                StateTransition(Action.Connect, "TcpConnection.ConnectAsync");
                Open();
                // The continuation does not need the caller's context. Open above still blocks the
                // caller while the socket connects.
                isValid = await base.ConnectAsync().ConfigureAwait(false);
                return isValid;
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        /// <summary>
        /// Always returns false, so callers can return its result directly.
        /// </summary>
        private bool Failed(Exception ex)
        {
            DeviceAPI.WriteLog(string.Format("TCP connect failed {0}: {1}", ToString(false), Tools.getExceptionInformation(ex)), false, false, false, StringTable.CachedString4(), false);
            StateTransition(Action.Error, "TcpConnection.Connect");
            CloseProtocol();
            return false;
        }

        private void Open()
        {
            // Open does nothing while a socket exists. After CloseProtocol clears it, the next
            // call opens a new socket.
            if (client != null)
            {
                return;
            }
            client = new TcpClient();
            // This call is synchronous and throws when the endpoint cannot be reached. Connect
            // then reports the failure through Failed.
            client.Connect(Info.TCPDeviceIPEndPoint);
            stream = client.GetStream();
            isValid = true;
            // The stream is passed as an argument so the loop can tell later whether its stream is
            // still the current one. A background thread does not keep the process alive.
            new Thread(ReadLoop) { Name = "TCP read " + ToString(false), IsBackground = true }.Start(stream);
        }

        private void ReadLoop(object source)
        {
            NetworkStream input = (NetworkStream)source;
            byte[] buffer = new byte[ReadBufferLength];
            try
            {
                int count;
                // Read returns 0 when the device closes the connection, which ends the loop.
                while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    DispatchMessage(this, new MessageEventArgs(new Message(substr(buffer, 0, count), 0)));
                }
            }
            catch (Exception ex)
            {
                if (DeviceAPI.g_LogTCP)
                {
                    DeviceAPI.WriteLog(string.Format("TCP read ended {0}: {1}", ToString(false), ex.Message), false, false, false, StringTable.CachedString4(), false);
                }
            }
            // The device closed the connection or the stream failed; a stream replaced by a new
            // connection in the meantime is left alone.
            if (input == stream)
            {
                CloseProtocol();
            }
        }

        protected internal override void Send(Message message)
        {
            // A message sent while not connected is logged and dropped. The caller gets no
            // exception.
            if (!IsHardwareReady() || !ValidStateForIO())
            {
                DeviceAPI.WriteLog(string.Format("Not sent, not connected: {0} {1}", message, ToString(false)), false, false, false, StringTable.CachedString4(), false);
                return;
            }
            // Pings are logged only when g_LogPing is also set.
            if (DeviceAPI.g_LogTCP && (message.TypeFromHeader() != Messages.PingRequest || DeviceAPI.g_LogPing))
            {
                DeviceAPI.WriteLog(string.Format("TCP send {0} {1}", message, ToString(false)), false, false, false, StringTable.CachedString4(), false);
            }
            try
            {
                lock (sendLock)
                {
                    stream.Write(message.Data(), 0, message.Data().Length);
                }
            }
            catch (Exception ex)
            {
                DeviceAPI.WriteLog(string.Format("TCP send failed {0}: {1}", ToString(false), ex.Message), false, false, false, StringTable.CachedString4(), false);
                // A failed write closes the connection. Closing the socket also ends the read
                // thread.
                CloseProtocol();
            }
        }

        internal override bool IsHardwareReady()
        {
            return client != null && isValid;
        }

        protected override void CloseProtocol()
        {
            // The flag is cleared first so IsHardwareReady turns false at once. Nulling stream
            // before Close means the read loop that Close ends finds its stream replaced and does
            // not call CloseProtocol a second time.
            isValid = false;
            TcpClient closing = client;
            client = null;
            stream = null;
            closing?.Close();
            base.CloseProtocol();
        }

        /// <summary>
        /// Looks for this device again by discovery and takes the address it answers from.
        /// </summary>
        protected override bool Refresh(int timeoutms = 5000)
        {
            // Result blocks until discovery finishes, up to timeoutms. Equals ignores endpoints,
            // so a device that answers from a new address still matches.
            foreach (DeviceInfo found in new DeviceDiscovery().DiscoverAsync(new Message(Messages.HostAliveMessage, 0u), timeoutms).Result)
            {
                if (found.Equals(Info))
                {
                    // The next Open connects to this updated endpoint.
                    Info.TCPDeviceIPEndPoint = found.TCPDeviceIPEndPoint;
                    Info.TCPDeviceIPString = found.TCPDeviceIPString;
                    return true;
                }
            }
            return false;
        }
    }
}
