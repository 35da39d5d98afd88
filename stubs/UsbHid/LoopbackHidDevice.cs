// Stand-in for a USB HID device, which is not attached here. It subclasses HidSharp's own abstract
// HidDevice and HidStream, and the stream hands every written 64-byte report back as the next read
// report, so the SDK's USB class can run its framing against it.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using HidSharp;

namespace Stubs
{
    internal sealed class LoopbackHidDevice : HidDevice
    {
        public readonly List<byte[]> Written = new List<byte[]>();

        public override string DevicePath => "loopback";
        public override int ProductID => 0x120;
        public override int VendorID => 0x2C91;
        public override int ReleaseNumberBcd => 0;
        public override int GetMaxInputReportLength() => 64;
        public override int GetMaxOutputReportLength() => 64;
        public override int GetMaxFeatureReportLength() => 0;
        public override string GetFileSystemName() => DevicePath;
        public override string GetFriendlyName() => DevicePath;

        protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig)
        {
            return new LoopbackStream(this);
        }

        private sealed class LoopbackStream : HidStream
        {
            private readonly LoopbackHidDevice device;
            private readonly BlockingCollection<byte[]> reports = new BlockingCollection<byte[]>();

            public LoopbackStream(LoopbackHidDevice device) : base(device)
            {
                this.device = device;
            }

            public override int ReadTimeout { get; set; } = Timeout.Infinite;
            public override int WriteTimeout { get; set; } = Timeout.Infinite;

            public override void Write(byte[] buffer, int offset, int count)
            {
                byte[] report = new byte[count];
                System.Buffer.BlockCopy(buffer, offset, report, 0, count);
                lock (device.Written)
                {
                    device.Written.Add(report);
                }
                reports.Add(report);
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (!reports.TryTake(out byte[] report, ReadTimeout))
                {
                    return 0;
                }
                System.Buffer.BlockCopy(report, 0, buffer, offset, report.Length);
                return report.Length;
            }

            public override void GetFeature(byte[] buffer, int offset, int count)
            {
            }

            public override void SetFeature(byte[] buffer, int offset, int count)
            {
            }

            protected override void Dispose(bool disposing)
            {
                reports.CompleteAdding();
                base.Dispose(disposing);
            }
        }
    }
}
