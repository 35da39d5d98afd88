using System;
using Newtonsoft.Json;
using static PRIBEVIO.DeviceInfo;

namespace TORTELIO.Middleware.Models;

public class DeviceModel
{
    /// <summary>
    /// The null! initializers only quiet nullable warnings, so these can still be null after
    /// deserialization.
    /// </summary>
    public string Serial { get; set; } = null!;
    public PRIBEVIO.ConnectionType ConnectionType { get; set; }
    public string Model { get; set; } = null!;
    public DeviceTypes Type { get; set; }
    /// <summary>
    /// Kept out of JSON so the native device handle is never sent to clients.
    /// </summary>
    [JsonIgnore]
    public PRIBEVIO.Device DeviceInfo { get; set; }

    /// <summary>
    /// This is a convenience object that returns the full name
    /// of the device and its type.
    /// </summary>
    public string FullName
    {
        get
        {
            // For example, serial "A1" and a type named Radar give "A1 Radar". A value that is not
            // a defined enum member adds nothing after the space.
            return Serial + " " + Enum.GetName(typeof(DeviceTypes), Type);
        }
    }

}
