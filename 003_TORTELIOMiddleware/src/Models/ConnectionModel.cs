using System;

namespace TORTELIO.Middleware.Models;

/// <summary>
/// Data model for a client service connection
/// </summary>
public class ConnectionModel
{
    /// <summary>
    /// Set to null when the client has not chosen a device.
    /// </summary>
    public string Id { get; set; }
    public DeviceModel SelectedDevice { get; set; }
    public DateTime LastActive { get; set; }
}
