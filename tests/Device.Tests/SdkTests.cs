using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PRIBEVIO;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// The SDK collection runs these classes one at a time, because they change static state in
    /// DeviceAPI.
    /// </summary>
    [Collection("SDK")]
    public class SdkTests
    {
        private readonly SdkFixture sdk;

        public SdkTests(SdkFixture sdk)
        {
            this.sdk = sdk;
        }

        [Fact]
        public void ConstructorSetsUpTheLogInItsFolder()
        {
            // The folder holds only the log the constructor created, and that log already has
            // content.
            string[] files = Directory.GetFiles(sdk.Folder);
            Assert.Single(files);
            Assert.NotEqual(0, new FileInfo(files[0]).Length);
        }

        [Fact]
        public async Task ADiscardedSecondInstanceLeavesTheSharedFetcherRunning()
        {
            // Creating the instance in a method that is never inlined leaves no reference to it
            // when the collector runs.
            Discard();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var fetcher = (DeviceFetcher)typeof(DeviceAPI).GetField("deviceFetcher", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // The static fetcher is shared with the fixture's instance, so it must still answer
            // once the second instance has been collected.
            Assert.Empty(await fetcher.getDevicesBlockAsync(100));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Discard()
        {
            new DeviceAPI();
        }

        [Fact]
        public void PruningDeletesArchivesWhileTheFolderIsAboveItsMaximum()
        {
            FieldInfo maximum = typeof(DeviceAPI).GetField("g_LogFileStorageMaxMB", BindingFlags.Static | BindingFlags.NonPublic);
            // The limit is static and shared by every test, so it is restored in the finally
            // block.
            object saved = maximum.GetValue(null);
            // The archive pattern is a hidden string, so the archive is named by its placeholder.
            string archive = Path.Combine(sdk.Folder, "[606]");
            File.WriteAllText(archive, "old log");
            try
            {
                // With a limit of 0 the folder is always above its maximum, so the archive must be
                // deleted.
                maximum.SetValue(null, 0u);
                typeof(DeviceAPI).GetMethod("StorageMaximumExceeded", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                Assert.False(File.Exists(archive));
            }
            finally
            {
                maximum.SetValue(null, saved);
                File.Delete(archive);
            }
        }

        [Fact]
        public async Task InitializeChecksKeyAndModuleThenTheLicenceServiceRefuses()
        {
            // A short key, a null key and module values 3 and -1 are all rejected before the
            // licence service is asked.
            Assert.Throws<Exception>(() => DeviceAPI.Initialize("short"));
            Assert.Throws<Exception>(() => DeviceAPI.Initialize(null));
            Assert.Throws<Exception>(() => DeviceAPI.Initialize("0123456789ABCDEF", 3));
            Assert.Throws<Exception>(() => DeviceAPI.Initialize("0123456789ABCDEF", -1));
            Exception refused = Assert.Throws<Exception>(() => DeviceAPI.Initialize("0123456789ABCDEF", 0, true));
            Assert.Contains("Licence refused", refused.Message);

            // After the refusal, device queries throw instead of returning an empty list.
            await Assert.ThrowsAsync<Exception>(() => sdk.Api.GetDevicesAsync(100));
            Assert.Throws<Exception>(() => sdk.Api.GetDevicesBlock(100));
        }
    }
}
