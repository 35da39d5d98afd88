using System;
using System.IO;
using System.Reflection;
using System.Threading;
using PRIBEVIO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Device.Tests
{
    /// <summary>
    /// The SDK keeps its state in statics: one DeviceAPI serves every test, logging into its own
    /// folder, and is shut down when the tests are done.
    /// </summary>
    public sealed class SdkFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "device-tests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        public readonly DeviceAPI Api;

        public SdkFixture()
        {
            Api = new DeviceAPI(Folder);
            Discovery.DeviceDiscovery.MulticastGroup = "127.0.0.1";
            // Discovery waits for replies on a pool thread; on a two-core machine the pool would
            // otherwise be too small to also complete the receive it waits for.
            ThreadPool.SetMinThreads(16, 16);
        }

        /// <summary>
        /// Shutdown stops the fetcher and ends the watchdog, so the process can exit.
        /// </summary>
        public void Dispose()
        {
            Api.Shutdown();
            var fetcher = (DeviceFetcher)typeof(DeviceAPI).GetField("deviceFetcher", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.ThrowsAsync<ObjectDisposedException>(() => fetcher.getDevicesBlockAsync(10)).GetAwaiter().GetResult();
            FieldInfo watchdog = typeof(DeviceAPI).GetField("g_hformwatchdog", BindingFlags.Static | BindingFlags.NonPublic);
            SpinWait.SpinUntil(() => !(bool)watchdog.GetValue(null), 5000);
            Assert.False((bool)watchdog.GetValue(null));
        }
    }

    [CollectionDefinition("SDK")]
    public class SdkCollection : ICollectionFixture<SdkFixture>
    {
    }
}
