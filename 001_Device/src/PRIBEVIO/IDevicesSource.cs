using System.Collections.Generic;
using System.Threading.Tasks;

namespace PRIBEVIO
{
    /// <summary>
    /// The public facing interface for device discovery.
    /// </summary>
	public interface IDevicesSource
	{
        /// <summary>
        /// Run device discovery for the specified amount of time and fill the internal list of devices.
        /// </summary>
        /// <param name="timeoutms">Maximum time to listen for devices, in milliseconds.</param>
        /// <returns>Contents of the internally managed device list.</returns>
		Task<List<Device>> GetDevicesAsync(int timeoutms = 5000);
        
        /// <summary>
        /// For this to be valid, the AppKey needs to be a valid AppKeycode that was generated for the current local MAC address.
        /// </summary>
        /// <param name="appKey_"></param>
        void SetAppKey(string appKey_);
	}
}
