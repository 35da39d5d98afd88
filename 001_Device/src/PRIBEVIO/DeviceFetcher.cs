using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Text;

namespace PRIBEVIO
{
    /// <summary>
    /// Asks every device source for its devices and merges what they find. After Shutdown, a
    /// fetch in progress is cut short and new fetches are refused.
    /// </summary>
    internal class DeviceFetcher
    {
        /// <summary>
        /// The application key accepted by the licence check, handed to devices when they connect.
        /// </summary>
        internal static string g_appKey = string.Empty;

        private readonly IDevicesSource[] sources;
        private readonly CancellationTokenSource shutdown = new CancellationTokenSource();

        internal DeviceFetcher(IDevicesSource[] sources)
        {
            this.sources = sources;
        }

        /// <summary>
        /// Runs all sources at once for at most timeoutms. A source that fails or has not
        /// finished in time adds no devices.
        /// </summary>
        internal async Task<List<Device>> getDevicesBlockAsync(int timeoutms)
        {
            if (shutdown.IsCancellationRequested)
            {
                throw new ObjectDisposedException(nameof(DeviceFetcher));
            }
            List<Task<List<Device>>> fetches = sources.Select(source => Task.Run(() => source.GetDevicesAsync(timeoutms))).ToList();
            await Task.WhenAny(Task.WhenAll(fetches), Task.Delay(timeoutms, shutdown.Token).ContinueWith(t => { })).ConfigureAwait(false);
            List<Device> devices = new List<Device>();
            foreach (Task<List<Device>> fetch in fetches)
            {
                if (fetch.IsCompletedSuccessfully)
                {
                    devices.AddRange(fetch.Result);
                }
                else
                {
                    DeviceAPI.WriteLog(string.Format("Device source gave no devices: {0}", fetch.IsFaulted ? Tools.getExceptionInformation(fetch.Exception) : "timed out"), false, false, false, StringTable.CachedString4(), false);
                }
            }
            return devices;
        }

        internal void Shutdown()
        {
            shutdown.Cancel();
        }
    }
}
