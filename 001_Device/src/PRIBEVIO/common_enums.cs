namespace PRIBEVIO
{
    /// <summary>
    /// Different types of data communication that can be made with a Device.
    /// </summary>
    public enum ConnectionType : byte
    {
        Ethernet = 0,
        Wifi = 1,
        WifiDirect = 2,
        Bluetooth = 3,
        USB = 4,
        /// <summary>
        /// This is the count of the real connection types above it. It must stay right after USB
        /// and be raised if a type is added.
        /// </summary>
        NumConnectionTypes = 5,
        /// <summary>
        /// This lies past NumConnectionTypes, so a range from 0 to NumConnectionTypes leaves it
        /// out.
        /// </summary>
        ConnectionUndefined = 6
    }

    /// <summary>
    /// Command types possible to send to devices.  Depending on the connection type of the device, not all commands may be supported.
    /// </summary>
    public enum RequestType
    {
        /// <summary>
        /// Current user's handedness.  Data is one byte: 0 = Right-handed, 1 = Left-handed.
        /// </summary>
        Handedness = 0,

        /// <summary>
        /// Status request, generallyfor sustaining a device connection.  Data is one byte: echo value of 0x02.
        /// </summary>
        Ping,

        /// <summary>
        /// Final data for most recent hit.  Data is 1 byte for send and up to 31 bytes for an expected response.
        /// </summary>
        LastShot,

        /// <summary>
        /// Device electronic serial number and versions information.  Data is one byte: result echo value of 0x04.
        /// </summary>
        Version,

        /// <summary>
        /// Current barometer reading.  Data is one byte: result echo value of 0x05.
        /// </summary>
        Altimeter,

        /// <summary>
        /// Device information.  Data is 2 bytes: echo value of 0x08 and handedness.
        /// </summary>
        Info,

        /// <summary>
        /// Elliptic curve digital signature.  Data is 17 bytes.
        /// </summary>
        Signature,

        /// <summary>
        /// Device unlock.  Data is 17 bytes.
        /// </summary>
        Unlock,

        /// <summary>
        /// For the different types of zone shape types, these are different Hit Zone types.  Data is 2 bytes.
        /// </summary>
        HittingZone,

        /// <summary>
        /// Data is one byte: 0 = Disable putting mode, 1 = Enable putting mode.
        /// </summary>
        SetPuttingMode,

        /// <summary>
        /// Members take implicit values counting up from Handedness = 0, so inserting one shifts
        /// every later value.
        /// </summary>
        GetPuttingMode,

        SetClubMode,

        /// <summary>
        /// Formerly TrackModeMessage.  For Gen4, data is one byte (value of 8 to 10), and return response command is 2 bytes.  If any of the byte value cases don't work out, command just returns false value for ACK.
        /// </summary>
        SetTrackingMode,

        GetTrackingMode,

        SetSleepMode,

        /// <summary>
        /// For Gen4, returns a 2-byte response command with the courier's status after your byte value is sent in basic command.
        /// </summary>
        GetStatusMessage
    }

    /// <summary>
    /// The alternate tracking mode categories for Gen4.
    /// </summary>
    public enum TrackingMode : byte
    {
        /// <summary>
        /// These values differ from the 8 to 10 byte range given for SetTrackingMode on Gen4.
        /// </summary>
        Golf = 0,
        Soccer = 1,
        BiDirectionalSoccer = 2,
        NotSupported = 3,

        /// <summary>
        /// The Gen4 tracking states, in the 8 to 10 byte range of SetTrackingMode.
        /// </summary>
        Seek = 8,
        Reacquire = 9,
        Track = 10,
    }
}
