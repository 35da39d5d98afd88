using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Discovery;
using Payloads;
using PRIBEVIO;
using PRIBEVIO.Messaging;
using UsbHid;
using Xunit;
using VersionData = PRIBEVIO.Messaging.VersionData;

namespace Device.Tests
{
    /// <summary>
    /// Finding devices (discovery on loopback, the fetcher and its sources) and the device side
    /// (TCPServerManager).
    /// </summary>
    [Collection("SDK")]
    public class DiscoveryTests
    {
        private readonly SdkFixture sdk;
        private readonly DeviceInfo info = new DeviceInfo { Name = "Bay 3", Serial = "SN000042", Model = "M2", ConnectionType = ConnectionType.Wifi, Features = DeviceInfo.DeviceFeature.Handedness };

        public DiscoveryTests(SdkFixture sdk)
        {
            this.sdk = sdk;
        }

        private static void SetLicence(bool licensed)
        {
            ((bool[])typeof(DeviceAPI).GetField("g_hformLicense", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))[0] = licensed;
        }

        [Fact]
        public async Task GetDevicesFindsTheDeviceSideByDiscoveryAndItsDeviceConnects()
        {
            var manager = new TCPServerManager(2000, "127.0.0.1", 9975);
            manager.RequestEvent += (s, e) =>
            {
                if (e.Type == RequestType.Info)
                {
                    manager.SendInfo(info);
                }
            };
            int timeout = DeviceAPI.MessageTimeout;
            SetLicence(true);
            try
            {
                manager.StartResponding(info);
                var device = Assert.IsType<TcpConnection>(Assert.Single(await sdk.Api.GetDevicesAsync()));
                Assert.Equal(("SN000042", ConnectionType.Wifi, new IPEndPoint(IPAddress.Loopback, 9975)), (device.Serial, device.ConnectionType, device.Info.TCPDeviceIPEndPoint));
                Assert.Single(sdk.Api.GetDevicesBlock());

                DeviceAPI.MessageTimeout = 200;
                await Behind.Licence(device);
                Assert.Equal("SN000042", (await device.GetDeviceInfoAsync()).Serial.TrimEnd('\0'));
                device.Disconnect("done");
            }
            finally
            {
                SetLicence(false);
                DeviceAPI.MessageTimeout = timeout;
                manager.Close();
            }
        }

        /// <summary>
        /// On Linux a stopped listener's port is released only once its blocked receive returns.
        /// </summary>
        private static void WaitUntilPortIsFree()
        {
            Assert.True(SpinWait.SpinUntil(() =>
            {
                try
                {
                    new UdpClient(new IPEndPoint(IPAddress.Loopback, 9965)).Dispose();
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }, 2000));
        }

        [Fact]
        public async Task DiscoverySkipsMalformedRepliesKeepsDuplicatesOnceAndEndsWhenNoneAnswer()
        {
            var query = new Message(Messages.HostAliveMessage, 0);
            // A device side that stopped listening and started again still hears the query.
            // On Linux a closed listener's receive can return an empty datagram, so only queries count.
            var heard = new SemaphoreSlim(0);
            var listener = new DeviceDiscovery();
            listener.AddDeviceReceivedHandler((s, e) =>
            {
                if (e.GetMessage().TypeFromHeader() == Messages.HostAliveMessage)
                {
                    heard.Release();
                }
            });
            listener.StartListening("127.0.0.1");
            listener.StopListening();
            WaitUntilPortIsFree();
            listener.StartListening("127.0.0.1");
            Assert.Empty(await new DeviceDiscovery().DiscoverAsync(query, 300));
            Assert.True(heard.Wait(2000));
            listener.StopListening();
            WaitUntilPortIsFree();

            var alive = new HostAliveResponseMessage();
            info.TCPListPorts = new List<int> { 9000 };
            alive.WriteDeviceInfo(info);
            using (var responder = new UdpClient(new IPEndPoint(IPAddress.Loopback, 9965)))
            {
                Task answer = Task.Run(async () =>
                {
                    UdpReceiveResult received = await responder.ReceiveAsync();
                    Assert.Equal(Messages.HostAliveMessage, Message.TypeFromHeader(received.Buffer, 0));
                    foreach (byte[] reply in new[] { new byte[] { 1 }, new NotSupportedReader().Data(), alive.Data(), alive.Data() })
                    {
                        await responder.SendAsync(reply, reply.Length, received.RemoteEndPoint);
                    }
                });
                var found = Assert.Single(await new DeviceDiscovery().DiscoverAsync(query, 300));
                await answer;
                Assert.Equal((info.Serial, 9000, "127.0.0.1"), (found.Serial, found.TCPDeviceIPEndPoint.Port, found.TCPDeviceIPString));
            }
        }

        [Fact]
        public async Task FetcherMergesTheSourcesThatAnswerInTime()
        {
            Assert.Empty(await new DefaultDevicesSource().GetDevicesAsync(500));
            var fetcher = new DeviceFetcher(new IDevicesSource[] { new Source(0), new Source(5000), new Source(-1), new Source(0) });
            var started = DateTime.Now;
            Assert.Equal(2, (await fetcher.getDevicesBlockAsync(500)).Count);
            Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(3));
            fetcher.Shutdown();
            await Assert.ThrowsAsync<ObjectDisposedException>(() => fetcher.getDevicesBlockAsync(500));
        }

        private sealed class Source : IDevicesSource
        {
            private readonly int delay;

            public Source(int delay)
            {
                this.delay = delay;
            }

            public async Task<List<PRIBEVIO.Device>> GetDevicesAsync(int timeoutms = 5000)
            {
                if (delay < 0)
                {
                    throw new InvalidOperationException("source failed");
                }
                await Task.Delay(delay);
                return new List<PRIBEVIO.Device> { new TcpConnection(new DeviceInfo()) };
            }

            public void SetAppKey(string appKey_)
            {
            }
        }

        [Fact]
        public async Task ServerManagerRoutesHostRequestsAndSendsRepliesAndShots()
        {
            var requests = new List<(RequestType, object)>();
            var manager = new TCPServerManager(2000, "127.0.0.1");
            var shot = new BallLaunch { ShotNumber = 4, BallSpeedMPH = 120 };
            manager.RequestEvent += (s, e) =>
            {
                lock (requests)
                {
                    requests.Add((e.Type, e.Data is GetStatusRequest ? null : e.Data));
                }
                switch (e.Type)
                {
                    case RequestType.Handedness: manager.SendHandednessResponse(false); break;
                    case RequestType.Ping: manager.SendPing(~(uint)e.Data); break;
                    case RequestType.LastShot: manager.SendLastBall(shot); break;
                    case RequestType.Version: manager.SendVersion(3, 2, 1, 0); break;
                    case RequestType.Altimeter: manager.SendAltimeter(new AltimeterData { AltitudeFt = 300 }); break;
                    case RequestType.Unlock: manager.SendUnlock(true, true, 20); break;
                    case RequestType.SetPuttingMode: manager.SendSetPuttingModeResponse(1); break;
                    case RequestType.GetPuttingMode: manager.SendGetPuttingModeResponse(true); break;
                    case RequestType.SetClubMode: manager.SendSetClubModeResponse(1); break;
                    case RequestType.GetStatusMessage: manager.SendStatusResponse(new StatusData { Status = StatusData.BallStatus.OneOrMoreBalls, Balls = new List<HitZoneData.PixelPoint>() }); break;
                }
            };
            int timeout = DeviceAPI.MessageTimeout;
            try
            {
                var host = new DeviceInfo { Serial = "SN000042", Features = DeviceInfo.DeviceFeature.Handedness, TCPDeviceIPEndPoint = new IPEndPoint(IPAddress.Loopback, manager.CurrentPort()) };
                DeviceAPI.MessageTimeout = 200;
                var device = await Behind.Licence(new TcpConnection(host));
                DeviceAPI.MessageTimeout = 2000;
                Assert.Equal(("127.0.0.1", 9965, 1), (manager.MyIP(), manager.CurrentPort(), manager.NumConnections()));
                lock (requests)
                {
                    requests.Clear();
                }

                Assert.False(await device.GetHandednessAsync());
                Assert.True(await device.PingResponseAsync());
                Assert.Equal(120, (await device.GetLatestShotAsync()).BallSpeedMPH);
                Assert.Equal(new VersionData(3, 2, 1, 0), await device.GetVersionAsync());
                Assert.Equal(300, (await device.GetAltimeterAsync()).AltitudeFt);
                Assert.True((await device.SendRawDataAsync(Encoding.UTF8.GetBytes("0123456789abcdef"))).Accepted());
                Assert.Equal(1u, await device.SetPuttingModeAsync(true));
                Assert.True(await device.GetPuttingModeAsync());
                Assert.True(await device.SetClubModeAsync(true));
                Assert.Equal(StatusData.BallStatus.OneOrMoreBalls, (await device.GetStatusAsync()).Status);
                Assert.Equal(new (RequestType, object)[] { (RequestType.Handedness, true), (RequestType.Ping, 21935u), (RequestType.LastShot, 0), (RequestType.Version, 0), (RequestType.Altimeter, 0), (RequestType.Unlock, "0123456789abcdef"), (RequestType.SetPuttingMode, true), (RequestType.GetPuttingMode, 0), (RequestType.SetClubMode, true), (RequestType.GetStatusMessage, null) }, requests);

                Assert.Equal(4u, (await Behind.Event<BallLaunchArgs>(h => device.OnBallLaunch += h, () => manager.SendBallLaunch(shot))).Data.ShotNumber);
                Assert.Equal(50, (await Behind.Event<SpinDataArgs>(h => device.OnSpinData += h, () => manager.SendSpinData(new SpinData { SideSpinRPM = 50 }))).Data.SideSpinRPM);
                Assert.Equal(90, (await Behind.Event<ClubDataArgs>(h => device.OnClubData += h, () => manager.SendClubData(new ClubData { ClubSpeedMPH = 90 }))).Data.ClubSpeedMPH);
                Assert.Equal(4, (await Behind.Event<PuttBallLaunchArgs>(h => device.OnPuttBallLaunch += h, () => manager.SendPuttBallLaunch(new PuttBallLaunch { BallSpeedMPH = 4 }))).Data.BallSpeedMPH);
                Assert.Equal(9, (await Behind.Event<PuttBallDataArgs>(h => device.OnPuttBallData += h, () => manager.SendPuttBallData(new PuttBallData { StimpFt = 9 }))).Data.StimpFt);
                Assert.Equal(2, (await Behind.Event<PuttDownSwingDataArgs>(h => device.OnPuttDownSwingData += h, () => manager.SendPuttDownSwing(new PuttDownSwingData { LieDeg = 2 }))).Data.LieDeg);
                Assert.Equal(StatusData.BallStatus.BallLaunched, (await Behind.Event<StatusDataArgs>(h => device.OnStatusData += h, () => manager.SendStatus(new StatusData { Status = StatusData.BallStatus.BallLaunched, Balls = new List<HitZoneData.PixelPoint>() }))).Data.Status);
                manager.SendHandednessChange(false);
                SpinWait.SpinUntil(() => device.Hand == StatusData.ShotDirection.LeftHanded, 5000);
                Assert.Equal(StatusData.ShotDirection.LeftHanded, device.Hand);

                manager.Close();
                SpinWait.SpinUntil(() => !device.IsHardwareReady(), 5000);
                Assert.False(device.IsHardwareReady());
                Assert.Equal(0, manager.NumConnections());
            }
            finally
            {
                DeviceAPI.MessageTimeout = timeout;
                manager.Close();
            }
            // Close released the port.
            new TCPServerManager(2000, "127.0.0.1").Close();
        }
    }
}
