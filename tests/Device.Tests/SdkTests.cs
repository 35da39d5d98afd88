using System;
using System.IO;
using System.Threading.Tasks;
using PRIBEVIO;
using Xunit;

namespace Device.Tests
{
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
            string[] files = Directory.GetFiles(sdk.Folder);
            Assert.Single(files);
            Assert.NotEqual(0, new FileInfo(files[0]).Length);
        }

        [Fact]
        public async Task InitializeChecksKeyAndModuleThenTheLicenceServiceRefuses()
        {
            Assert.Throws<Exception>(() => DeviceAPI.Initialize("short"));
            Assert.Throws<Exception>(() => DeviceAPI.Initialize(null));
            Assert.Throws<Exception>(() => DeviceAPI.Initialize("0123456789ABCDEF", 3));
            Assert.Throws<Exception>(() => DeviceAPI.Initialize("0123456789ABCDEF", -1));
            Exception refused = Assert.Throws<Exception>(() => DeviceAPI.Initialize("0123456789ABCDEF", 0, true));
            Assert.Contains("Licence refused", refused.Message);

            await Assert.ThrowsAsync<Exception>(() => sdk.Api.GetDevicesAsync(100));
            Assert.Throws<Exception>(() => sdk.Api.GetDevicesBlock(100));
        }
    }
}
