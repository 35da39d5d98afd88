using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIBEVIO;

namespace UsbHid
{
    /// <summary>
    /// Lists the devices attached over USB.
    /// </summary>
    internal class DefaultDevicesSource : IDevicesSource
    {
        private string appKey;

        public async Task<List<Device>> GetDevicesAsync(int timeoutms = 5000)
        {
            List<DeviceInfo> infos = await UsbHidConnection.GetDevicesAsync().ConfigureAwait(false);
            // Each info becomes a new UsbHidConnection. No connect is called here.
            return infos.Select(info => (Device)new UsbHidConnection(info)).ToList();
        }

        public void SetAppKey(string appKey_)
        {
            appKey = appKey_;
        }
    }
}
