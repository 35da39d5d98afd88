using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Messaging;
using Discovery;
using Payloads;
using PRIBEVIO;
using PRIBEVIO.Messaging;
using Stubs;
using Xunit;
using VersionData = PRIBEVIO.Messaging.VersionData;

namespace Device.Tests
{
    /// <summary>
    /// The SDK's TCP device against the device stand-in on 127.0.0.1.
    /// </summary>
    [Collection("SDK")]
    public class DeviceJobsTests : IDisposable
    {
        private readonly DeviceStandIn standIn = new DeviceStandIn();

        public DeviceJobsTests()
        {
            standIn.Info = new DeviceInfo { Name = "Range", Serial = "SN000001", Model = "M1", ConnectionType = ConnectionType.Ethernet, Features = (DeviceInfo.DeviceFeature)0x3F, TCPListPorts = new List<int> { 0 } };
        }

        public void Dispose()
        {
            standIn.Dispose();
        }

        private Task<TcpConnection> Connected()
        {
            return Behind.Licence(new TcpConnection(standIn.Endpoint()));
        }

        private static void WaitFor(Func<bool> condition, int ms = 5000)
        {
            SpinWait.SpinUntil(condition, ms);
            Assert.True(condition());
        }

        [Fact]
        public async Task ConnectRunsTheKeyExchangeAndAppKeyThenTheLicenceServiceRefuses()
        {
            var device = new TcpConnection(standIn.Endpoint());
            Assert.False(device.Connect());
            Assert.Equal(new[] { Messages.HostPublicKeyRequest, Messages.GetDeviceSignatureMessage }, standIn.ReceivedTypes());
            Assert.False(device.IsStateConnected());
            Assert.False(device.IsHardwareReady());
            var worker = (DeviceWorker)Behind.Get(device, typeof(PRIBEVIO.Device), "protocolWorker");
            Assert.Throws<InvalidOperationException>(() => worker.Enqueue(() => Task.CompletedTask));

            Assert.False(await device.ConnectAsync());
            Assert.Equal(4, standIn.ReceivedTypes().Count);
            Assert.False(device.IsStateConnected());
        }

        [Fact]
        public async Task RequestsReturnWhatTheDeviceAnswers()
        {
            standIn.Status.Status = StatusData.BallStatus.LockedOnBall;
            standIn.Status.Balls.Add(new HitZoneData.PixelPoint { X = 5, Y = 6 });
            for (ushort i = 0; i < 5; i++)
            {
                if (i < 4)
                {
                    standIn.HitZone.BallOnlyZonePoints.Add(new HitZoneData.PixelPoint { X = i, Y = 1 });
                }
                standIn.HitZone.BallAndClubZonePoints.Add(new HitZoneData.PixelPoint { X = i, Y = 2 });
            }
            standIn.Altimeter = new AltimeterData { AltitudeFt = 100, PressureMbar = 1000, TemperatureDegC = 20, BarometerEnabled = 1 };
            standIn.Time.MillisecondsSinceBoot = 123456;
            standIn.LastShot = new BallLaunch { ShotNumber = 9, BallSpeedMPH = 140, LaunchAngleDeg = 14, BackSpinRPM = 3000 };
            standIn.PuttingMode = true;
            standIn.Sleep = SleepMode.SleepModeOnAndTrackerPoweredDown;
            standIn.SubscriptionJson = "{\"subscription\":{\"Name\":\"Pro\",\"Status\":\"active\"},\"trials\":[{\"Name\":\"Soccer\"}]}";
            standIn.Tracking = new TrackingStatus { CurrentTrackingMode = TrackingMode.Seek, SupportedTrackingModes = { TrackingMode.Seek, TrackingMode.Track }, EnabledTrackingModes = { TrackingMode.Seek } };
            standIn.Tracking.TrialStatuses.Add(new TrialStatus(TrackingMode.Track, 4));
            standIn.Version = new VersionData(3, 1, 7, 42);
            var device = await Connected();

            Assert.Equivalent(standIn.Status, await device.GetStatusAsync());
            Assert.Equal("SN000001", (await device.GetDeviceInfoAsync()).Serial.TrimEnd('\0'));
            Assert.Equivalent(standIn.HitZone, await device.GetHitZoneDataAsync());
            Assert.Equivalent(standIn.Altimeter, await device.GetAltimeterAsync());
            Assert.Equal(123456u, (await device.GetDeviceTimeAsync()).MillisecondsSinceBoot);
            Assert.Equivalent(standIn.LastShot, await device.GetLatestShotAsync());
            Assert.True(await device.GetPuttingModeAsync());
            Assert.Equal(SleepMode.SleepModeOnAndTrackerPoweredDown, await device.GetSleepModeAsync());
            var subscription = await device.GetSubscriptionInfoAsync();
            Assert.Equal(("Pro", "active", "Soccer"), (subscription.Subscription.Name, subscription.Subscription.Status, subscription.SubscriptionTrials.Single().Name));
            Assert.Equivalent(standIn.Tracking, await device.GetTrackModeAsync());
            Assert.Equal(standIn.Version, await device.GetVersionAsync());
            Assert.Equal(standIn.Version.ToString(false), device.Firmware);
            device.Disconnect("done");
        }

        [Fact]
        public async Task AnUnansweredRequestTimesOutAfterItsRetries()
        {
            int timeout = DeviceAPI.MessageTimeout;
            try
            {
                var device = await Connected();
                DeviceAPI.MessageTimeout = 200;
                standIn.Unanswered.Add(Messages.GetLastShotMessage);
                Assert.Null(await device.GetLatestShotAsync());
                Assert.Equal(3, standIn.ReceivedTypes().Count(t => t == Messages.GetLastShotMessage));

                // A value-type or a checked reply that never comes reads as a failure.
                standIn.Unanswered.Add(Messages.SetHandednessMessage);
                Assert.False(await device.SetHandednessAsync(false));
                standIn.Unanswered.Add(Messages.PingRequest);
                Assert.False(await device.PingResponseAsync());
                device.Disconnect("done");
            }
            finally
            {
                DeviceAPI.MessageTimeout = timeout;
            }
        }

        [Fact]
        public async Task FeatureChecksGateTheirRequests()
        {
            standIn.Info.Features = DeviceInfo.DeviceFeature.None;
            var device = await Connected();
            Assert.Empty((await device.GetTrackModeAsync()).SupportedTrackingModes);
            Assert.Equal(0u, (await device.GetDeviceTimeAsync()).MillisecondsSinceBoot);
            Assert.Null((await device.GetSubscriptionInfoAsync()).Subscription);
            Assert.False(await device.SetHandednessAsync(false));
            Assert.Equal(PRIBEVIO.Messaging.TrackModeResponse.InvalidParam, await device.SetTrackingModeAsync(TrackingMode.Track));
            Assert.Equal(new[] { Messages.HostPublicKeyRequest, Messages.GetDeviceSignatureMessage }, standIn.ReceivedTypes());
            device.Disconnect("done");
        }

        [Fact]
        public async Task SettersChangeTheDevice()
        {
            var device = await Connected();
            Assert.True(await device.SetHandednessAsync(false));
            Assert.Equal((false, StatusData.ShotDirection.LeftHanded), (standIn.RightHanded, device.Hand));
            Assert.True(await device.SetClubModeAsync(true));
            Assert.Equal(StatusData.ClubMode.BallAndClub, standIn.Status.BallClubMode);
            Assert.Equal((uint)Response.Success, await device.SetPuttingModeAsync(true));
            Assert.True(standIn.PuttingMode);
            Assert.Equal(SetSleepModeResponseResult.OK, await device.SetSleepModeAsync(SleepMode.SleepModeOnAndTrackerPoweredDown));
            Assert.Equal(SleepMode.SleepModeOnAndTrackerPoweredDown, standIn.Sleep);
            Assert.Equal(PRIBEVIO.Messaging.TrackModeResponse.Success, await device.SetTrackingModeAsync(TrackingMode.Track));
            Assert.Equal(TrackingMode.Track, standIn.Tracking.CurrentTrackingMode);
            Assert.NotNull(await device.SetNetworkInfoAsync(PRIBEVIO.Device.NetworkInterface.NetworkInterfaceWifi, true, "range-wifi", "secret", true));
            Message network = standIn.Received.Last();
            Assert.Equal(("range-wifi", "secret"), (Message.ByteArrayToString(network.Data(), 8, 32, true, false), Message.ByteArrayToString(network.Data(), 40, 64, true, false)));
            standIn.Unlock = (true, false, 30f);
            var raw = await device.SendRawDataAsync(new byte[16]);
            Assert.Equal((true, false, 30f), (raw.Accepted(), raw.Confirmed(), raw.Angle()));
            var unlock = await device.UnlockDeviceAsync(new byte[16]);
            Assert.Equal((true, false, 30f), (unlock.Accepted(), unlock.Confirmed(), unlock.Angle()));

            standIn.ResultCode = (uint)Response.Fail;
            Assert.False(await device.SetHandednessAsync(true));
            Assert.Equal(StatusData.ShotDirection.LeftHanded, device.Hand);
            Assert.False(await device.SetClubModeAsync(false));
            Assert.Equal(SetSleepModeResponseResult.ERROR, await device.SetSleepModeAsync(SleepMode.SleepModeOffAndPeripheralsPoweredOn));
            device.Disconnect("done");
        }

        [Fact]
        public async Task DeviceMessagesReachSubscribers()
        {
            var device = await Connected();
            var ball = new BallLaunch { ShotNumber = 1, BallSpeedMPH = 150, LaunchAngleDeg = 12, AzimuthDeg = 1, BackSpinRPM = 2500, SideSpinRPM = 100, TimeSinceContact_ms = 3 };
            var launch = new BallLaunchMessage();
            launch.WriteBallLaunch(ball);
            Assert.Equivalent(ball, (await Behind.Event<BallLaunchArgs>(h => device.OnBallLaunch += h, () => standIn.Push(launch))).Data);
            var spin = new SpinDataMessage2();
            spin.WriteSpinData(new SpinData { ShotNumber = 1, BackSpinRPM = 2600 });
            Assert.Equal(2600, (await Behind.Event<SpinDataArgs>(h => device.OnSpinData += h, () => standIn.Push(spin))).Data.BackSpinRPM);
            var club = new ClubDataMessage2();
            club.WriteClubData(new ClubData { ShotNumber = 1, ClubSpeedMPH = 101 });
            Assert.Equal(101, (await Behind.Event<ClubDataArgs>(h => device.OnClubData += h, () => standIn.Push(club))).Data.ClubSpeedMPH);
            var puttLaunch = new PuttBallLaunchMessage2();
            puttLaunch.WritePuttBallLaunch(new PuttBallLaunch { ShotNumber = 2, BallSpeedMPH = 5 });
            Assert.Equal(5, (await Behind.Event<PuttBallLaunchArgs>(h => device.OnPuttBallLaunch += h, () => standIn.Push(puttLaunch))).Data.BallSpeedMPH);
            var puttBall = new PuttBallDataMessage2();
            puttBall.WritePuttBallData(new PuttBallData { ShotNumber = 2, StimpFt = 11 });
            Assert.Equal(11, (await Behind.Event<PuttBallDataArgs>(h => device.OnPuttBallData += h, () => standIn.Push(puttBall))).Data.StimpFt);
            var swing = new PuttDownSwingMessage();
            swing.WriteSwingData(new PuttDownSwingData { ShotNumber = 2, LoftDeg = 3 });
            Assert.Equal(3, (await Behind.Event<PuttDownSwingDataArgs>(h => device.OnPuttDownSwingData += h, () => standIn.Push(swing))).Data.LoftDeg);
            var status = new StatusMessage();
            status.WriteStatus(new StatusData { Status = StatusData.BallStatus.BallLaunched, Balls = new List<HitZoneData.PixelPoint>() });
            Assert.Equal(StatusData.BallStatus.BallLaunched, (await Behind.Event<StatusDataArgs>(h => device.OnStatusData += h, () => standIn.Push(status))).Data.Status);
            var assert = new TrackModeReader();
            assert.SetData(new DeviceAssertData { Code = 17, Text = "tracker fault" });
            Assert.Equivalent(new DeviceAssertData { Code = 17, Text = "tracker fault" }, (await Behind.Event<DeviceAssertDataArgs>(h => device.OnDeviceAssertData += h, () => standIn.Push(assert))).Data);

            var hand = new HandednessChangeMessage();
            hand.SetHandedness(false);
            standIn.Push(hand);
            WaitFor(() => device.Hand == StatusData.ShotDirection.LeftHanded);

            // A handler that throws does not stop the events that follow.
            device.OnClubData += (s, e) => throw new InvalidOperationException("handler fault");
            standIn.Push(club);
            await Behind.Event<SpinDataArgs>(h => device.OnSpinData += h, () => standIn.Push(spin));

            // In speed training mode, ball launches are not raised; once it ends, they are again.
            status.WriteStatus(new StatusData { SpeedTrainingMode = true, Balls = new List<HitZoneData.PixelPoint>() });
            await Behind.Event<StatusDataArgs>(h => device.OnStatusData += h, () => standIn.Push(status));
            int launches = 0;
            device.OnBallLaunch += (s, e) => launches++;
            standIn.Push(launch);
            await Behind.Event<SpinDataArgs>(h => device.OnSpinData += h, () => standIn.Push(spin));
            Assert.Equal(0, launches);
            status.WriteStatus(new StatusData { SpeedTrainingMode = false, Balls = new List<HitZoneData.PixelPoint>() });
            await Behind.Event<StatusDataArgs>(h => device.OnStatusData += h, () => standIn.Push(status));
            await Behind.Event<BallLaunchArgs>(h => device.OnBallLaunch += h, () => standIn.Push(launch));
            device.Disconnect("done");
        }

        [Fact]
        public async Task DisconnectStopsWorkerAndPingLoopAndRaisesOnDisconnect()
        {
            var device = await Connected();
            new Thread(() => Behind.Run(device, typeof(PRIBEVIO.Device), "RunPingLoop")) { IsBackground = true }.Start();
            WaitFor(() => device.PingThreadExists_);
            var args = await Behind.Event<EventArgs>(h => device.OnDisconnect += h, () => device.Disconnect("user"));
            Assert.False(((DisconnectDataArgs)args).Data.Reconnect);
            WaitFor(() => !device.PingThreadExists_);
            Assert.False(device.IsStateConnected());
            Assert.False(device.IsHardwareReady());
            await Assert.ThrowsAsync<InvalidOperationException>(() => device.GetLatestShotAsync());
        }

        [Fact]
        public async Task PingsAreAnsweredThenTooManyMissedPingsDisconnect()
        {
            var device = await Connected();
            var disconnected = new TaskCompletionSource<bool>();
            device.OnDisconnect += (s, e) => disconnected.TrySetResult(true);
            new Thread(() => Behind.Run(device, typeof(PRIBEVIO.Device), "RunPingLoop")) { IsBackground = true }.Start();
            WaitFor(() => standIn.ReceivedTypes().Contains(Messages.PingRequest), 15000);
            await Task.Delay(500);
            Assert.True(device.IsStateConnected());

            standIn.Unanswered.Add(Messages.PingRequest);
            Assert.Same(disconnected.Task, await Task.WhenAny(disconnected.Task, Task.Delay(120000)));
            Assert.False(device.IsStateConnected());
            Assert.Equal(31, standIn.ReceivedTypes().Count(t => t == Messages.PingRequest));
        }

        [Fact]
        public async Task EncryptedRepliesAreDecryptedWithTheSessionKey()
        {
            Assert.Null(new TcpConnection(standIn.Endpoint()).EncryptMessage(new GetStatusRequest()));
            var device = await Connected();
            standIn.EncryptReplies = true;
            standIn.Status.Status = StatusData.BallStatus.OneOrMoreBalls;
            Assert.Equal(StatusData.BallStatus.OneOrMoreBalls, (await device.GetStatusAsync()).Status);

            // A message that does not decrypt is dropped and the next one is still handled.
            var broken = new Message(Messages.SpinDataMessageEnc, 40);
            standIn.EncryptReplies = false;
            standIn.Push(broken);
            var spin = new SpinDataMessage2();
            spin.WriteSpinData(new SpinData { BackSpinRPM = 1234 });
            standIn.EncryptReplies = true;
            Assert.Equal(1234, (await Behind.Event<SpinDataArgs>(h => device.OnSpinData += h, () => standIn.Push(spin))).Data.BackSpinRPM);
            device.Disconnect("done");
        }
    }
}
