using System;

namespace TORTELIO.Middleware.Models;

/// <summary>
/// Data model for a client service connection
/// </summary>
public class ConnectionModel
{
    public string Id { get; set; }
    /// <summary>
    /// Set to null when the client has not chosen a device.
    /// </summary>
    public DeviceModel SelectedDevice { get; set; }
    public DateTime LastActive { get; set; }
}
