namespace PRIBEVIO
{
    /// <summary>
    /// Backed by byte, values run 0 to 5; NumConnectionTypes equals 4, the count of real types
    /// before it.
    /// </summary>
    public enum ConnectType : byte { USB = 0, Ethernet, Wifi, Bluetooth, NumConnectionTypes, ConnectionUndefined }
}
