// Stand-in for the device (the launch-monitor hardware), which is not available here. It listens
// on 127.0.0.1 with the SDK's own device-side TcpMessageServer, answers each request the SDK
// sends with the reply built by the SDK's own message classes from the values its caller set, and
// pushes any message its caller hands it (shots, status, asserts, handedness changes). Replies can
// be sent encrypted with the session key, and chosen requests can be left unanswered.
using System;
using System.Collections.Generic;
using System.Net;
using App.Messaging;
using Discovery;
using KeyExchangeAndAesWrapper;
using Payloads;
using PRIBEVIO;
using PRIBEVIO.Messaging;
using Signatures;
using VersionData = PRIBEVIO.Messaging.VersionData;

namespace Stubs
{
    internal sealed class DeviceStandIn : IDisposable
    {
        private readonly TcpMessageServer server;
        private readonly EcDiffieHellman keys = new EcDiffieHellman();
        private byte[] hostPublicKey;

        public DeviceInfo Info = new DeviceInfo();
        public StatusData Status = new StatusData { Balls = new List<HitZoneData.PixelPoint>() };
        public HitZoneData HitZone = new HitZoneData();
        public AltimeterData Altimeter = new AltimeterData();
        public DeviceTimeData Time = new DeviceTimeData();
        public BallLaunch LastShot = new BallLaunch();
        public VersionData Version = new VersionData();
        public TrackingStatus Tracking = new TrackingStatus();
        public string SubscriptionJson = "{}";
        public byte[] Signature = new byte[32];
        public bool RightHanded = true;
        public bool PuttingMode;
        public SleepMode Sleep;
        public uint ResultCode = (uint)Response.Success;
        public (bool accepted, bool confirmed, float angle) Unlock = (true, true, 10f);

        /// <summary>
        /// Requests the device leaves unanswered.
        /// </summary>
        public readonly HashSet<Messages> Unanswered = new HashSet<Messages>();
        public bool EncryptReplies;

        /// <summary>
        /// Every request received, decrypted when it came encrypted.
        /// </summary>
        public readonly List<Message> Received = new List<Message>();

        public DeviceStandIn()
        {
            server = new TcpMessageServer("127.0.0.1", 0, 2000);
            server.AddMessageReceivedHandler(OnRequest);
        }

        /// <summary>
        /// The device as the host finds it: this device's info with its TCP endpoint.
        /// </summary>
        public DeviceInfo Endpoint()
        {
            DeviceInfo host = new HostAliveResponseMessage(Alive()).ReadDeviceInfo();
            host.TCPDeviceIPEndPoint = new IPEndPoint(IPAddress.Loopback, server.Port());
            return host;
        }

        private byte[] Alive()
        {
            HostAliveResponseMessage alive = new HostAliveResponseMessage();
            alive.WriteDeviceInfo(Info);
            return alive.Data();
        }

        public List<Messages> ReceivedTypes()
        {
            lock (Received)
            {
                return Received.ConvertAll(m => m.TypeFromHeader());
            }
        }

        public void Push(Message message)
        {
            server.SendMessage(EncryptReplies ? Encrypt(message) : message);
        }

        private void OnRequest(object sender, MessageEventArgs e)
        {
            Message request = e.GetMessage();
            if (request.IsEncrypted())
            {
                byte[] plain = keys.DecryptGCQ(hostPublicKey, request.Data(), Message.HeaderLength, (int)request.SizeFromHeader());
                Message decrypted = new Message(request.TypeFromHeader() & Messages.EncryptedMask, (uint)plain.Length);
                Buffer.BlockCopy(plain, 0, decrypted.Data(), Message.HeaderLength, plain.Length);
                request = decrypted;
            }
            lock (Received)
            {
                Received.Add(request);
            }
            Messages type = request.TypeFromHeader();
            if (type == Messages.HostPublicKeyRequest)
            {
                hostPublicKey = new byte[64];
                Buffer.BlockCopy(request.Data(), 6, hostPublicKey, 0, 64);
            }
            if (Unanswered.Contains(type))
            {
                return;
            }
            Message reply = Reply(request);
            if (reply != null)
            {
                server.SendMessage(EncryptReplies && type != Messages.HostPublicKeyRequest ? Encrypt(reply) : reply);
            }
        }

        private Message Reply(Message request)
        {
            switch (request.TypeFromHeader())
            {
                case Messages.HostPublicKeyRequest:
                    ByteArrayResponse key = new ByteArrayResponse();
                    Buffer.BlockCopy(keys.GetPublicKeyBytes("device"), 0, key.Data(), 6, 64);
                    return key;
                case Messages.GetDeviceSignatureMessage:
                    ConnectResponse signature = new ConnectResponse();
                    signature.SetSignature(Signature);
                    return signature;
                case Messages.GetDeviceSignatureDHMessage:
                    return new DeviceSignatureDHReader();
                case Messages.PingRequest:
                    PingMessage pong = new PingMessage();
                    pong.WriteToken(~new PingRequest2(request.Data()).ReadPingToken());
                    return pong;
                case Messages.GetStatusMessage:
                    DeviceReplies.StatusResponseMessage status = new DeviceReplies.StatusResponseMessage();
                    status.WriteStatus(Status);
                    return status;
                case Messages.GetHitZoneMessage:
                    HitZoneReader zone = new HitZoneReader();
                    zone.SetHitZone(HitZone);
                    return zone;
                case Messages.GetDeviceInfoMessage:
                    DeviceInfoMessage info = new DeviceInfoMessage();
                    info.WriteDeviceInfo(Info);
                    return info;
                case Messages.GetVersionMessage:
                    VersionDataResponse version = new VersionDataResponse();
                    version.WriteVersion(Version);
                    return version;
                case Messages.GetSubscriptionInfoMessage:
                    SubscriptionReader subscription = new SubscriptionReader();
                    subscription.SetData(SubscriptionJson);
                    return subscription;
                case Messages.GetAltimeterMessage:
                    AltimeterMessage altimeter = new AltimeterMessage();
                    altimeter.WriteAltimeterData(Altimeter);
                    return altimeter;
                case Messages.GetDeviceTimeMessage:
                    DeviceTimeReader time = new DeviceTimeReader();
                    time.SetData(Time);
                    return time;
                case Messages.GetLastShotMessage:
                    LastBallMessage last = new LastBallMessage();
                    last.WriteBallLaunch(LastShot);
                    return last;
                case Messages.GetPuttingModeMessage:
                    GetPuttingModeResponseMessage putting = new GetPuttingModeResponseMessage();
                    putting.SetPuttingMode(PuttingMode);
                    return putting;
                case Messages.GetSleepModeMessage:
                    SleepModeReader sleep = new SleepModeReader();
                    sleep.Data()[6] = (byte)(Sleep == SleepMode.SleepModeOffAndPeripheralsPoweredOn ? 1 : 2);
                    return sleep;
                case Messages.GetTrackModeMessage:
                    return TrackingReply();
                case Messages.GetHandednessMessage:
                    HandednessReader hand = new HandednessReader();
                    hand.SetHandedness(RightHanded);
                    return hand;
                case Messages.SetHandednessMessage:
                    RightHanded = new HandednessMessage(request.Data()).RightHanded;
                    HandednessPayload handSet = new HandednessPayload();
                    handSet.SetData(ResultCode == (uint)Response.Success);
                    return handSet;
                case Messages.SetClubModeMessage:
                    Status.BallClubMode = new SetClubModeRequest(request.Data()).GetClubMode() ? StatusData.ClubMode.BallAndClub : StatusData.ClubMode.BallOnly;
                    SetClubModeReader club = new SetClubModeReader();
                    club.SetResponseCode(ResultCode);
                    return club;
                case Messages.SetPuttingModeMessage:
                    PuttingMode = new SetPuttingModeRequest(request.Data()).GetPuttingMode();
                    SetPuttingModeReader puttingSet = new SetPuttingModeReader();
                    puttingSet.SetResponseCode(ResultCode);
                    return puttingSet;
                case Messages.SetSleepModeMessage:
                    Sleep = new SetSleepModeRequest(request.Data()).SleepMode;
                    SetSleepModeResponseMessage sleepSet = new SetSleepModeResponseMessage();
                    sleepSet.Data()[6] = (byte)ResultCode;
                    return sleepSet;
                case Messages.SetTrackModeMessage:
                    Tracking.CurrentTrackingMode = new SetTrackingModeRequest(request.Data()).TrackingMode;
                    Payloads.TrackModeResponse track = new Payloads.TrackModeResponse();
                    track.SetField(ResultCode, 6);
                    return track;
                case Messages.SetNetworkInfoMessage:
                    SetNetworkInfoResponse network = new SetNetworkInfoResponse();
                    network.SetField(ResultCode, 6);
                    return network;
                case Messages.UnlockDeviceMessage:
                    RawResponse unlock = new RawResponse();
                    unlock.WriteState(Unlock.accepted, Unlock.confirmed, Unlock.angle);
                    return unlock;
                case Messages.UnlockDeviceDHMessage:
                    RawDataResponse unlockDh = new RawDataResponse();
                    unlockDh.WriteState(Unlock.accepted, Unlock.confirmed, Unlock.angle);
                    return unlockDh;
                default:
                    NotSupportedReader notSupported = new NotSupportedReader();
                    notSupported.SetErrorCode((ushort)request.TypeFromHeader());
                    return notSupported;
            }
        }

        /// <summary>
        /// Current mode byte, the supported, enabled and trial flag words, then one count per
        /// trial mode, as TrackingStatusReader reads them.
        /// </summary>
        private Message TrackingReply()
        {
            uint Flags(List<TrackingMode> modes) => (modes.Contains(TrackingMode.Seek) ? 1u : 0u) | (modes.Contains(TrackingMode.Reacquire) ? 2u : 0u) | (modes.Contains(TrackingMode.Track) ? 4u : 0u);
            byte[] data = new byte[19 + 2 * Tracking.TrialStatuses.Count];
            Buffer.BlockCopy(new TrackingStatusReader().Data(), 0, data, 0, Message.HeaderLength);
            Message.SetField((uint)(data.Length - Message.HeaderLength), data, 2);
            data[6] = (byte)Tracking.CurrentTrackingMode;
            Message.SetField(Flags(Tracking.SupportedTrackingModes), data, 7);
            Message.SetField(Flags(Tracking.EnabledTrackingModes), data, 11);
            Message.SetField(Flags(Tracking.TrialStatuses.ConvertAll(t => t.Mode)), data, 15);
            for (int i = 0; i < Tracking.TrialStatuses.Count; i++)
            {
                Message.SetField(Tracking.TrialStatuses[i].Trials, data, 19 + 2 * i);
            }
            return new TrackingStatusReader(data);
        }

        private Message Encrypt(Message message)
        {
            byte[] cipher = keys.EncryptGCQ(hostPublicKey, message.Data(), Message.HeaderLength, -1);
            Message encrypted = new Message(message.TypeFromHeader() | Messages.Encrypted, (uint)cipher.Length);
            Buffer.BlockCopy(cipher, 0, encrypted.Data(), Message.HeaderLength, cipher.Length);
            return encrypted;
        }

        public void Dispose()
        {
            server.Close();
        }
    }
}
