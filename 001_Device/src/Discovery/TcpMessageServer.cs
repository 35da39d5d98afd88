using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using App.Text;
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Discovery
{
    /// <summary>
    /// The device side of the TCP link: listens at an address and port, reads whole messages from
    /// every connected host and raises them, and sends a message to all connected hosts. A host
    /// that cannot take a message within the timeout is dropped.
    /// </summary>
    internal class TcpMessageServer
    {
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly int timeoutms;
        private readonly string ip;
        private EventHandler<MessageEventArgs> messageReceived;
        private volatile bool closed;

        /// <summary>
        /// An empty ip listens at the first local Ethernet or Wi-Fi address.
        /// </summary>
        public TcpMessageServer(string ip, int port, int timeoutms)
        {
            // An empty local address list makes index 0 throw.
            this.ip = string.IsNullOrEmpty(ip) ? DeviceDiscovery.GetLocalIPv4Addresses()[0] : ip;
            this.timeoutms = timeoutms;
            // Parse throws for a string that is not an address. Port 0 lets the system choose, and
            // Port() reports the chosen one.
            listener = new TcpListener(IPAddress.Parse(this.ip), port);
            listener.Start();
            new Thread(AcceptLoop) { Name = "TCP accept " + this.ip, IsBackground = true }.Start();
        }

        public void AddMessageReceivedHandler(EventHandler<MessageEventArgs> handler)
        {
            messageReceived += handler;
        }

        private void AcceptLoop()
        {
            try
            {
                while (!closed)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    // A write blocked longer than timeoutms throws, and SendMessage then drops
                    // that host.
                    client.SendTimeout = timeoutms;
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    new Thread(ReadLoop) { Name = "TCP host " + client.Client.RemoteEndPoint, IsBackground = true }.Start(client);
                }
            }
            catch (Exception ex)
            {
                if (!closed)
                {
                    DeviceAPI.WriteLog("TCP accept ended: " + ex.Message, false, false, false, StringTable.CachedString4(), false);
                }
            }
        }

        private void ReadLoop(object state)
        {
            TcpClient client = (TcpClient)state;
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] header = new byte[Message.HeaderLength];
                while (!closed)
                {
                    // ReadExactly throws EndOfStreamException, an IOException, when the host
                    // closes before a whole message arrives. The filter below catches it.
                    stream.ReadExactly(header, 0, header.Length);
                    // The size in the header counts the payload only, so the buffer is header plus
                    // payload.
                    byte[] data = new byte[Message.HeaderLength + Message.SizeFromHeader(header, 0)];
                    Buffer.BlockCopy(header, 0, data, 0, header.Length);
                    stream.ReadExactly(data, header.Length, data.Length - header.Length);
                    // Handlers run on this host's read thread. A slow handler delays further reads
                    // from this host.
                    messageReceived?.Invoke(this, new MessageEventArgs(new Message(data, 0)));
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
            }
            Drop(client);
        }

        /// <summary>
        /// Drop may run twice for one client, from Close and from its read loop. A second Remove
        /// finds nothing.
        /// </summary>
        private void Drop(TcpClient client)
        {
            lock (clients)
            {
                clients.Remove(client);
            }
            client.Close();
        }

        public void SendMessage(Message message)
        {
            TcpClient[] hosts;
            lock (clients)
            {
                // Writes use a copy, so Drop can change the list during the loop and no write
                // holds the lock.
                hosts = clients.ToArray();
            }
            foreach (TcpClient host in hosts)
            {
                try
                {
                    host.GetStream().Write(message.Data(), 0, message.Data().Length);
                }
                catch (Exception)
                {
                    Drop(host);
                }
            }
        }

        public int NumConnections()
        {
            lock (clients)
            {
                return clients.Count;
            }
        }

        public string MyIP()
        {
            return ip;
        }

        public int Port()
        {
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Close()
        {
            // closed is set before Stop, so the exception that ends AcceptTcpClient is not logged.
            closed = true;
            listener.Stop();
            TcpClient[] hosts;
            lock (clients)
            {
                hosts = clients.ToArray();
            }
            foreach (TcpClient host in hosts)
            {
                Drop(host);
            }
        }
    }
}
