using System;
using System.Threading;
using System.Threading.Tasks;
using Payloads;
using PRIBEVIO;
using PRIBEVIO.Messaging;
using Stubs;
using UsbHid;
using Xunit;

namespace Device.Tests
{
    [Collection("SDK")]
    public class UsbTests
    {
        [Fact]
        public async Task ConnectAsyncDoesNotDeadlockOnTheRequestLimiter()
        {
            int timeout = DeviceAPI.MessageTimeout;
            try
            {
                // A 100 ms timeout makes the loopback connect attempt fail quickly.
                DeviceAPI.MessageTimeout = 100;
                var usb = new UsbHidConnection(new DeviceInfo { UsbHidDevice = new LoopbackHidDevice(), ConnectionType = ConnectionType.USB });
                Task<bool> connect = usb.ConnectAsync();
                // Racing the task against 10 s catches a deadlock without hanging the run.
                Assert.Same(connect, await Task.WhenAny(connect, Task.Delay(10000)));
                Assert.False(await connect);
                // The limiter must be released after the failed connect, or every later request
                // would wait on it.
                Assert.Equal(1, DeviceAPI.requestLimiter.CurrentCount);
            }
            finally
            {
                DeviceAPI.MessageTimeout = timeout;
            }
        }

        [Fact]
        public async Task LongMessagesTravelAsMultiPacketFragments()
        {
            var loopback = new LoopbackHidDevice();
            var usb = new UsbHidConnection(new DeviceInfo { UsbHidDevice = loopback, ConnectionType = ConnectionType.USB });
            usb.Info.UsbHidStream = loopback.Open();
            // The connected state, the writer thread and the first 64-byte read are set up by
            // reflection, without ConnectAsync.
            typeof(UsbHidConnection).GetField("isValid", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(usb, true);
            Behind.SetState(usb, "Connected");
            new Thread(() => Behind.Run(usb, typeof(UsbHidConnection), "WriterThreadExecute")) { IsBackground = true }.Start();
            var receive = (AsyncCallback)Delegate.CreateDelegate(typeof(AsyncCallback), usb, "ReceiveCallback");
            usb.Info.UsbHidStream.BeginRead((byte[])Behind.Get(usb, typeof(UsbHidConnection), "readBuffer"), 0, 64, receive, null);

            // A report of type 0 is dropped and the reports after it are still read.
            usb.Send(new Message((Messages)0, 0));
            var putt = new PuttBallData { ShotNumber = 12, BallSpeedMPH = 7.5f, StimpFt = 10, TimeToFullRollSec = 1.25f };
            var message = new PuttBallDataMessage2();
            message.WritePuttBallData(putt);
            var received = await Behind.Event<PuttBallDataArgs>(h => usb.OnPuttBallData += h, () => usb.Send(message));
            Assert.Equivalent(putt, received.Data);

            // After the type-0 report, 66 bytes: a 57-byte fragment and a padded 9-byte one, each a
            // MultiPacket report.
            Assert.Equal(3, loopback.Written.Count);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(Messages.MultiPacket, Message.TypeFromHeader(loopback.Written[i + 1], 1));
                // The fragment index at offset 3 counts up from 0 in sending order.
                Assert.Equal((uint)i, BitConverter.ToUInt32(loopback.Written[i + 1], 3));
            }
            // The last fragment's data starts at offset 7, so offset 16 is the first byte after
            // its 9 data bytes, which holds the padding value.
            Assert.Equal(0xFE, loopback.Written[2][7 + 9]);
            usb.Disconnect("done");
        }
    }
}
