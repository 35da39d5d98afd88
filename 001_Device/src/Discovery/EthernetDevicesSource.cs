using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Discovery
{
    /// <summary>
    /// Finds devices on the network by UDP discovery and makes a TCP device of each answer.
    /// </summary>
    internal class EthernetDevicesSource : IDevicesSource
    {
        private string appKey;

        public async Task<List<Device>> GetDevicesAsync(int timeoutms = 5000)
        {
            List<DeviceInfo> infos = await new DeviceDiscovery().DiscoverAsync(new Message(Messages.HostAliveMessage, 0u), timeoutms).ConfigureAwait(false);
            return infos.Select(info => (Device)new TcpConnection(info)).ToList();
        }

        public void SetAppKey(string appKey_)
        {
            appKey = appKey_;
        }
    }
}
