using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace PRIBEVIO
{
    using Discovery;
    using Payloads;
    using Signatures;
    using DeviceReplies;
    using App.Messaging;
    using PRIBEVIO.Messaging;
    using App.Text;

    /// <summary>
    /// Allows the client to start or stop responding to host queries and manage the TCP server.
    /// The TCP server listens for messages from the host.
    /// Generates <c cref="ConnectionsChanged"/> at most once every five seconds.
    /// Generates <c cref="RequestEvent"/> messages.
    /// Use the <c cref="Close()"/> method when through to release all server resources.
    /// </summary>
    public class TCPServerManager
    {
        /// <summary>
        /// Channel to signal a change in the number of connections.
        /// </summary>
        public event EventHandler<EventArgs> ConnectionsChanged;

        /// <summary>
        /// Invoke <c cref="ConnectionsChanged" /> channel.
        /// </summary>
        /// <param name="e">Event argument for this channel.</param>
        protected virtual void OnConnectionsChanged(EventArgs e)
        {
            // The delegate is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot cause a null invocation.
            EventHandler<EventArgs> handler = ConnectionsChanged;

            // With no subscriber the change is only logged and dropped; nothing is queued for a
            // later subscriber.
            if (handler == null)
            {
                DeviceAPI.WriteLog(StringTable.StringAt674(), false, false, false, StringTable.CachedString4(), false); 
                return;
            }
            handler(this, e);
        }

        /// <summary>
        /// Channel to receive messages from host.
        /// </summary>
        public event EventHandler<ObjectArgs> RequestEvent;

        /// <summary>
        /// Invoke the <c cref="RequestEvent" /> channel.
        /// </summary>
        /// <param name="e">Event argument for this channel.</param>
        protected virtual void OnRequestEvent(ObjectArgs e)
        {
            // Copied to a local for the same reason as in OnConnectionsChanged, since host
            // messages arrive on the server's threads.
            EventHandler<ObjectArgs> handler = RequestEvent;

            // Requests arriving with no subscriber are logged and lost, so the host gets no reply
            // to them.
            if (handler == null) 
            {
                DeviceAPI.WriteLog(StringTable.StringAt675(), false, false, false, StringTable.CachedString4(), false);
                return;
            }

            handler(this, e);
        }

        // Our TCP message server
        TcpMessageServer server = null;

        // Flag to end threads
        volatile bool stopRequested = false;

        // Our info
        DeviceInfo devinfo = null;

        // Our UDP broadcaster when we are responding
        DeviceDiscovery ubroad = null;

        // Port to talk to hosts to find us
        const int listenport = 9965;

        // Port to respond on
        const int respondport = 9970;

        /// <summary>
        /// Create a TCP server manager and start it listening to clients.
        /// </summary>
        /// <param name="timeoutms">Timeout in milliseconds passed to the server.</param>
        /// <param name="ip">IP address passed to the server.</param>
        /// <param name="port">Port passed to the server.</param>
        public TCPServerManager(int timeoutms = 5000, string ip = "", int port = listenport)
        {
            // The server is built before the handler is attached and the monitor starts, and every
            // Send method goes through it, so it must exist for the whole life of this object.
            server = new TcpMessageServer(ip, port, timeoutms);
            server.AddMessageReceivedHandler(new EventHandler<MessageEventArgs>(Server_MessageReceived));
            // The monitor thread starts straight from the constructor and is not a background
            // thread, so the process stays alive until Close is called.
            new Thread(ConnectionMonitor) { Name = StringTable.StringAt676() }.Start();
        }

        /// <summary>
        /// Start responding to hosts.
        /// </summary>
        /// <param name="dev">Information about the device.</param>
        public void StartResponding(DeviceInfo dev)
        {
            // devinfo is kept because every discovery reply built later is filled from this same
            // object, including the TCP fields set below.
            devinfo = dev;
            // The endpoint and local fields are cleared so that a reply carries only the device
            // address and port set here.
            dev.TCPDeviceIPEndPoint = null;
            dev.TCPDeviceIPString = server.MyIP();
            // The APIPA field is chosen by the prefix of the device address, so it follows the
            // address the server reports at this moment.
            dev.TCPDeviceIPApipaString = dev.TCPDeviceIPString.StartsWith(StringTable.StringAt677()) ? StringTable.StringAt678() : StringTable.CachedString4();
            // The port the server listens on is advertised.
            dev.TCPListPorts = new List<int>(new int[] { server.Port() });
            dev.TCPLocalIPEndPoint = null;
            dev.TCPLocalIPString = null; 
            // A new discovery object is created on each call. Calling this twice without
            // StopResponding stops the old one first.
            if (ubroad != null)
                ubroad.StopListening();
            ubroad = new DeviceDiscovery();
            ubroad.AddDeviceReceivedHandler(new EventHandler<MessageEventArgs>(UDPBroadcastMessageReceived));
            ubroad.StartListening(MyIP());
        }

        // Reply to host pings with our info
        void UDPBroadcastMessageReceived(object sender, MessageEventArgs e)
        {
            // if this is a Host Alive, reply with our info.
            if (e.GetMessage().TypeFromHeader() == Messages.HostAliveMessage)
            {
                HostAliveResponseMessage reply = new HostAliveResponseMessage();
                // The reply uses devinfo as it stands when the ping arrives, so later changes to
                // the same DeviceInfo object show up in later replies.
                reply.WriteDeviceInfo(devinfo);
                ubroad.SendMessage(reply);
            }
        }

        /// <summary>
        /// Stop responding to hosts.
        /// </summary>
        public void StopResponding()
        {
            // Must follow StartResponding. With no discovery object running, ubroad is null and
            // this call throws.
            ubroad.StopListening();
            // Cleared so that Close does not stop discovery a second time.
            ubroad = null;
        }

        /// <summary>
        /// Send the ball launch conditions to connected hosts.
        /// </summary>
        /// <param name="ball"><c cref="BallLaunch"/> struct containing the data to send.</param>
        public void SendBallLaunch(BallLaunch ball)
        {
            BallLaunchMessage message = new BallLaunchMessage();
            message.WriteBallLaunch(ball);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send the putting ball strike conditions to hosts.
        /// </summary>
        /// <param name="ball"><c cref="PuttBallLaunch"/> struct containing the data to send.</param>
        public void SendPuttBallLaunch(PuttBallLaunch ball)
        {
            PuttBallLaunchMessage2 message = new PuttBallLaunchMessage2();
            message.WritePuttBallLaunch(ball);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send the putting ball strike conditions to hosts.
        /// </summary>
        /// <param name="ball"><c cref="PuttBallData"/> struct containing the data to send.</param>
        public void SendPuttBallData(PuttBallData ball)
        {
            PuttBallDataMessage2 message = new PuttBallDataMessage2();
            message.WritePuttBallData(ball);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send the putting down swing data to hosts.
        /// </summary>
        /// <param name="data"><c cref="PuttDownSwingData"/> struct containing the data to send.</param>
        public void SendPuttDownSwing(PuttDownSwingData data)
        {
            PuttDownSwingMessage message = new PuttDownSwingMessage();
            message.WriteSwingData(data);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send the altimeter readings to hosts.
        /// </summary>
        /// <param name="alt"><c cref="AltimeterData"/> struct containing the data to send.</param>
        public void SendAltimeter(AltimeterData alt)
        {
            AltimeterMessage message = new AltimeterMessage();
            message.WriteAltimeterData(alt);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send the SwingTrackStatus object to hosts.
        /// </summary>
        /// <param name="data"><c cref="StatusData"/> struct containing the data to send.</param>
        public void SendStatus(StatusData data)
        {
            StatusMessage message = new StatusMessage();
            message.WriteStatus(data);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send the SwingTrackStatus object to hosts in response to a host request.
        /// </summary>
        /// <param name="data"><c cref="StatusData"/> struct containing the data to send.</param>
        public void SendStatusResponse(StatusData data)
        {
            StatusResponseMessage message = new StatusResponseMessage();
            message.WriteStatus(data);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send the firmware version to hosts.
        /// </summary>
        /// <param name="ver"><c cref="VersionData"/> object containing the data to send.</param>
        public void SendVersion(PRIBEVIO.Messaging.VersionData ver)
        {
            VersionDataResponse message = new VersionDataResponse();
            message.WriteVersion(ver);
            server.SendMessage(message);
        }

        /// <summary>
        /// This message must be sent on connection whether the host needs it or not.
        /// </summary>
        /// <param name="info"><c cref="DeviceInfo"/> object containing the data to send.</param>
        public void SendInfo(DeviceInfo info)
        {
            // Connection handling lives in the server, so the caller must call this when a host
            // connects.
            DeviceInfoMessage message = new DeviceInfoMessage();
            message.WriteDeviceInfo(info);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send the spin data to hosts.
        /// </summary>
        /// <param name="data"><c cref="SpinData"/> object containing the data to send.</param>
        public void SendSpinData(SpinData data)
        {
            SpinDataMessage2 message = new SpinDataMessage2();
            message.WriteSpinData(data);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send the club data to hosts.
        /// </summary>
        /// <param name="data"><c cref="ClubData"/> object containing the data to send.</param>
        public void SendClubData(ClubData data)
        {
            ClubDataMessage2 message = new ClubDataMessage2();
            message.WriteClubData(data);
            server.SendMessage(message);
        }

        /// <summary>
        /// Returns the response to a GetHandedness message.
        /// </summary>
        /// <param name="right">Right = true, left = false.</param>
        public void SendHandednessResponse(bool right)
        {
            HandednessReader message = new HandednessReader();
            message.SetHandedness(right);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send the last ball launch to hosts.
        /// </summary>
        /// <param name="launch">Launch data to transfer over network</param>
        public void SendLastBall(BallLaunch launch)
        {
            LastBallMessage message = new LastBallMessage();
            message.WriteBallLaunch(launch);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send changes in handedness to hosts.
        /// </summary>
        /// <param name="right">Right = true, left = false.</param>
        public void SendHandednessChange(bool right)
        {
            HandednessChangeMessage message = new HandednessChangeMessage();
            message.SetHandedness(right);
            server.SendMessage(message);
        }

        /// <summary>
        /// How many hosts are connected?
        /// </summary>
        /// <returns>Number of hosts.</returns>
        public int NumConnections()
        {
            return server.NumConnections();
        }

        /// <summary>
        /// What local IP address is the server listening on?
        /// </summary>
        /// <returns>String containing our local IP address.</returns>
        public string MyIP()
        {
            return server.MyIP();
        }

        /// <summary>
        /// What local port is the server listening on?
        /// </summary>
        /// <returns>Integer containing our local port.</returns>
        public int CurrentPort()
        {
            return server.Port();
        }

        /// <summary>
        /// Release any resources so the server may be restarted with different parameters.
        /// </summary>
        public void Close()
        {
            // Setting the flag first lets the monitor loop leave on its next check. The server is
            // closed while the monitor may still be sleeping, so its next ping and count read
            // reach a closed server.
            stopRequested = true;
            server.Close();
            // Discovery runs only between StartResponding and StopResponding, so it may be absent
            // here.
            if (ubroad != null)
                ubroad.StopListening();
        }

        // Monitor the number of connections and send a message when a change happens
        void ConnectionMonitor()
        {
            // Starts at zero, so the first cycle raises ConnectionsChanged only if a host is
            // already connected.
            int nc = 0;

            // The loop runs until Close sets stopRequested to true; the flag is volatile so this
            // thread sees the change without locking. Close does not wait for the loop, so one
            // more ping and one more change check can follow Close.
            while (stopRequested == false)
            {
                // A ping goes out every cycle, before the count is read, so the server can notice
                // hosts that have gone away and the count read next reflects them.
                server.SendMessage(new PingRequest2());
                // The five-second sleep is what limits ConnectionsChanged to at most one event per
                // interval, however many hosts connect or drop in between.
                Thread.Sleep(5000);
                // The count is read once, so the count stored is the one the event reported.
                int count = server.NumConnections();
                if (count != nc)
                {
                    OnConnectionsChanged(new EventArgs());
                    nc = count;
                }
            }
        }

        /// <summary>
        /// Send a ping to the host.
        /// </summary>
        /// <param name="data">Just a 32-bit ID to keep track of messages.</param>
        public void SendPing(uint data)
        {
            PingMessage message = new PingMessage();
            message.WriteToken(data);
            server.SendMessage(message);
        }


        /// <summary>
        /// Set the firmware version on the device.
        /// </summary>
        /// <param name="major">Major revision of firmware.</param>
        /// <param name="minor">Minor revision of firmware.</param>
        /// <param name="release">Release revision of firmware</param>
        /// <param name="build">Build number of firmware.</param>
        public void SendVersion(uint major, uint minor, uint release, uint build)
        {
            VersionDataResponse message = new VersionDataResponse();
            // The four zeros are overwritten at once by the initializer, so only the arguments
            // reach the host.
            PRIBEVIO.Messaging.VersionData vdata = new PRIBEVIO.Messaging.VersionData(0u, 0u, 0u, 0u) { FirmwareMajorNumber = major, FirmwareMinorNumber = minor, FirmwareReleaseNumber = release, FirmwareBuildNumber = build };
            message.WriteVersion(vdata);
            server.SendMessage(message);
        }

        /// <summary>
        /// Unlock command for host.
        /// </summary>
        /// <param name="appkey">true if the application may use the mat, false if the application is locked out.</param>
        /// <param name="locale">true if the device is in a locale which is valid, false if the device may not be used.</param>
        /// <param name="days">number of days remaining before device must connect to the internet.</param>
        public void SendUnlock(bool appkey, bool locale, float days)
        {
            RawResponse v = new RawResponse();
            v.WriteState(appkey, locale, days);
            server.SendMessage(v);
        }

        /// <summary>
        /// Send the signature of the device to the host.
        /// </summary>
        /// <param name="sig">Signature bytes to send.</param>
        public void SendSignature(byte[] sig)
        {
            ConnectResponse message = new ConnectResponse();
            message.SetSignature(sig);
            server.SendMessage(message);
        }

        /// <summary>
        /// Send the hitting zone of the device to the host.
        /// </summary>
        /// <param name="hittingZone"><c cref="HitZoneData"/> object containing the data to send.</param>
        public void SendHittingZone(HitZoneData hittingZone)
        {
            HitZoneReader message = new HitZoneReader();
            message.SetHitZone(hittingZone);
            server.SendMessage(message);
        }

        /// <summary>
        /// SendSetPuttingModeResponse
        /// </summary>
        /// <param name="result">Result code to send.</param>
        public void SendSetPuttingModeResponse(uint result)
        {
            SetPuttingModeReader message = new SetPuttingModeReader();
            message.SetResponseCode(result);
            server.SendMessage(message);
        }

        /// <summary>
        /// SendGetPuttingModeResponse
        /// </summary>
        /// <param name="isPuttingEnabled">true if putting mode is enabled.</param>
        public void SendGetPuttingModeResponse(bool isPuttingEnabled)
        {
            GetPuttingModeResponseMessage message = new GetPuttingModeResponseMessage();
            message.SetPuttingMode(isPuttingEnabled);
            server.SendMessage(message);
        }

        /// <summary>
        /// SendSetClubModeResponse
        /// </summary>
        /// <param name="result">Result code to send.</param>
        public void SendSetClubModeResponse(uint result)
        {
            SetClubModeReader message = new SetClubModeReader();
            message.SetResponseCode(result);
            server.SendMessage(message);
        }

        // Message Received Callback Handler
        void Server_MessageReceived(object sender, MessageEventArgs e)
        {
            Messages mt = e.GetMessage().TypeFromHeader();
            // Message types not listed here fall through with no event and no reply.
            switch (mt)
            {
                case Messages.GetHandednessMessage:
                    // Handedness requests carry true as their argument; most other get requests
                    // carry 0.
                    OnRequestEvent(new ObjectArgs(RequestType.Handedness, true));
                    break;
                case Messages.PingRequest:
                    // The ping ID is read from the payload and handed on, so a subscriber can echo
                    // it back through SendPing.
                    PingRequest2 pingRequest = new PingRequest2(e.GetMessage().Data());
                    uint num = pingRequest.ReadPingToken();
                    OnRequestEvent(new ObjectArgs(RequestType.Ping, num));
                    break;
                case Messages.GetLastShotMessage:
                    BallLaunchRequest lastShotRequest = new BallLaunchRequest(e.GetMessage().Data());
                    OnRequestEvent(new ObjectArgs(RequestType.LastShot, 0));
                    break;
                case Messages.GetVersionMessage:
                    OnRequestEvent(new ObjectArgs(RequestType.Version, 0));
                    break;
                case Messages.GetDeviceInfoMessage:
                    OnRequestEvent(new ObjectArgs(RequestType.Info, 0));
                    break;
                case Messages.GetHitZoneMessage:               
                    OnRequestEvent(new ObjectArgs(RequestType.HittingZone, 0));
                    break;
                case Messages.GetAltimeterMessage:
                    OnRequestEvent(new ObjectArgs(RequestType.Altimeter, 0));
                    break;
                case Messages.GetDeviceSignatureMessage:
                    BytesPayloadReader phex = new BytesPayloadReader(e.GetMessage().Data());
                    byte[] pdata = phex.GetChallenge();
                    // The payload bytes are read as UTF-8 text before being passed on; bytes that
                    // are not valid UTF-8 come out as replacement characters.
                    string psig = Encoding.UTF8.GetString(pdata);
                    OnRequestEvent(new ObjectArgs(RequestType.Signature, psig));
                    break;
                case Messages.UnlockDeviceMessage:
                    BytesPayloadReader hex = new BytesPayloadReader(e.GetMessage().Data());
                    byte[] data = hex.GetChallenge();
                    // Decoded the same way as the signature request, so the subscriber gets text
                    // rather than raw bytes.
                    string sig = Encoding.UTF8.GetString(data);
                    OnRequestEvent(new ObjectArgs(RequestType.Unlock, sig));
                    break;
                case Messages.SetPuttingModeMessage:
                    SetPuttingModeRequest puttingModeRequest = new SetPuttingModeRequest(e.GetMessage().Data());
                    OnRequestEvent(new ObjectArgs(RequestType.SetPuttingMode, puttingModeRequest.GetPuttingMode()));
                    break;
                case Messages.GetPuttingModeMessage:
                    OnRequestEvent(new ObjectArgs(RequestType.GetPuttingMode, 0));
                    break;
                case Messages.SetClubModeMessage:
                    SetClubModeRequest clubModeRequest = new SetClubModeRequest(e.GetMessage().Data());
                    bool ballAndClub = clubModeRequest.GetClubMode();
                    OnRequestEvent(new ObjectArgs(RequestType.SetClubMode, ballAndClub));
                    break;
                case Messages.SetTrackModeMessage:
                    SetTrackingModeRequest trackingModeRequest = new SetTrackingModeRequest(e.GetMessage().Data());
                    OnRequestEvent(new ObjectArgs(RequestType.SetTrackingMode, trackingModeRequest.TrackingMode));
                    break;
                case Messages.GetTrackModeMessage:
                    TrackModeMessage trackModeRequest = new TrackModeMessage(e.GetMessage().Data());
                    OnRequestEvent(new ObjectArgs(RequestType.GetTrackingMode, 0));
                    break;
                case Messages.SetSleepModeMessage:
                    SetSleepModeRequest sleepModeRequest = new SetSleepModeRequest(e.GetMessage().Data());
                    OnRequestEvent(new ObjectArgs(RequestType.SetSleepMode, sleepModeRequest.SleepMode));
                    break;
                case Messages.GetStatusMessage:
                    GetStatusRequest statusRequest = new GetStatusRequest(e.GetMessage().Data());
                    // The parsed request object itself is passed on, not a value read from it.
                    OnRequestEvent(new ObjectArgs(RequestType.GetStatusMessage, statusRequest));
                    break;
            }
        }
    }
}
