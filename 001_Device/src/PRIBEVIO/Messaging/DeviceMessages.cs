namespace PRIBEVIO.Messaging
{
    /// <summary>
    /// Codes are 16-bit. A response is usually its request plus 0x1000, e.g. GetVersionMessage
    /// 0x0203 gives GetVersionResponse 0x1203.
    /// </summary>
    public enum Messages : ushort
    {
        InvalidMessage = 0x0000, // Undefined/reserved.

        StatusChangedMessage = 0x0001,
        /// <summary>
        /// Encrypted variants are the plain code with bit 0x8000 set, e.g. 0x0001 | 0x8000 =
        /// 0x8001.
        /// </summary>
        StatusChangedMessageEnc = 0x8001,

        BallLaunchedMessage = 0x0002, // Sent on ball launch or approximately 23 seconds after launch to help identify this as a shot rather than a trackman ball detect.
        BallLaunchedMessageEnc = 0x8002,

        SpinDataMessage = 0x0003, // Sent ~23 seconds after ball launch when shot dots have been processed.
        SpinDataMessageEnc = 0x8003,

        ClubDataMessage = 0x0005, // Sent ~23 seconds after ball launch when shot dots have been processed.
        ClubDataMessageEnc = 0x8005,

        ClubModeChangedMessage = 0x000a, //Club Mode Status, see BallFlightClubMode.h for bit definitions
        HandednessChangedMessage = 0x000c, // CBTMessage containing updated handedness
        HostAliveMessage = 0x0021,
        DeviceAliveMessage = 0x0020,

        DeviceDocketMessage = 0x0027, // Sent in response to GetDeviceInfoMessage.

        NotSupportedMessage = 0x0028, // RPC did not recieve a message type that it understands

        HostPublicKeyRequest = 0x0037,
        /// <summary>
        /// This does not follow the plus 0x1000 pattern next to HostPublicKeyResponse, so match
        /// both codes explicitly.
        /// </summary>
        HostPublicKeyResponseX = 0x1037,
        HostPublicKeyResponse = 0x0038,

        PuttBallLaunchMessage = 0x0039,
        PuttBallLaunchMessageEnc = 0x8039,

        PuttDownSwingDataMessage = 0x003a,
        PuttDownSwingDataMessageEnc = 0x803a,

        PuttBallDataMessage = 0x003b,
        PuttBallDataMessageEnc = 0x803b,

        DeviceAssertMessage = 0x003e,
        BatteryUpdateEvent = 0x0042,

        SetDeviceLocaleMessage = 0x004d,
        SetDeviceLocaleResponse = 0x104d,

        SetHandednessMessage = 0x0104, //Set RightHanded Preference, 0=RightHanded, 1=LeftHanded
        SetHandednessResponse = 0x1104,
        GetHandednessMessage = 0x0105,
        GetHandednessResponse = 0x1105,
        SetClubModeMessage = 0x010a,
        SetClubModeResponse = 0x110a,
        GetClubModeMessage = 0X0110,
        GetClubModeResponse = 0x1110,
        SetPuttingModeMessage = 0x0111,
        SetPuttingModeResponse = 0x1111,
        GetPuttingModeMessage = 0x0112,
        GetPuttingModeResponse = 0x1112,
        SetSleepModeMessage = 0x0119,
        SetSleepModeResponse = 0x1119,
        GetSleepModeMessage = 0x011a,
        GetSleepModeResponse = 0x111a,
        SetTrackModeMessage = 0x011c ,
        SetTrackModeResponse = 0x111c,
        GetTrackModeMessage = 0x011d ,
        GetTrackModeResponse = 0x111d,

        PingRequest = 0x0200,
        PingResponse = 0x1200,
        GetDeviceInfoMessage = 0x0202,
        GetDeviceInfoResponse = 0x1202,
        GetVersionMessage = 0x0203,
        GetVersionResponse = 0x1203,
        ResetDeviceMessage = 0x0204,
        ResetDeviceResponse = 0x1204,
        GetHitZoneMessage = 0x0206,
        GetHitZoneResponse = 0x1206,
        GetLastShotMessage = 0x0207,
        GetLastShotResponse = 0x1207,
        GetAltimeterMessage = 0x0210,
        GetAltimeterResponse = 0x1210,
        UnlockDeviceMessage = 0x0211,
        UnlockDeviceResponse = 0x1211,
        GetDeviceSignatureMessage = 0x0212,
        GetDeviceSignatureResponse = 0x1212,
        UnlockDeviceDHMessage = 0x0213,
        UnlockDeviceDHResponse = 0x1213,
        GetDeviceSignatureDHMessage = 0x0215,
        GetDeviceSignatureDHResponse = 0x1215,
        GetStatusMessage = 0x0222,
        GetStatusResponse = 0x1222,
        SetNetworkInfoMessage = 0x0234,
        SetNetworkInfoResponse = 0x1234,
        GetDeviceKeyExchangeMessage = 0x0235,
        GetDeviceKeyExchangeResponse = 0x1235,
        GetDeviceTimeMessage = 0x0236,
        GetDeviceTimeResponse = 0x1236,
        /// <summary>
        /// Written without leading zeros, this is the same value as 0x0237.
        /// </summary>
        GetSubscriptionInfoMessage = 0x237,
        GetSubscriptionInfoResponse = 0x1237,
        GetDeviceSignatureWithSessionMessage = 0x1238,

        /// <summary>
        /// The top bit is set here (0xF00D &amp; 0x8000 != 0), so check for MultiPacket before
        /// reading that bit as the encryption flag.
        /// </summary>
        MultiPacket = 0xF00D,
        /// <summary>
        /// This is a flag bit, not a message of its own. Test it with (code &amp; Encrypted) != 0.
        /// </summary>
        Encrypted = 0x8000,
        /// <summary>
        /// This clears the encryption bit to recover the plain code, e.g. 0x803b &amp; 0x7FFF =
        /// 0x003b.
        /// </summary>
        EncryptedMask = 0x7FFF,
    };

    /// <summary>
    /// Values 6 to 9 and 11 are undefined. Casting such a number still gives a Response, just with
    /// no name.
    /// </summary>
    public enum Response : ushort
    {
        Fail = 0,
        Success = 1,
        Error = 2,
        ModeAlreadySet = 3,
        FeatureDisabled = 4,
        DeviceBusy = 5,

        RPUNotAlive = 10,
        Timeout = 12,
        InvalidParam = 13,
        TivaOutOfMem = 14,
        ErrorNoFile = 15,
        FileOpenFail = 16,
        ReqEncryption = 17,
        NotSupported = 18,
    }

    public enum SetSleepModeResponseResult : byte
    {
        ERROR = 0,
        OK = 1
    }

    public enum SleepMode : int
    {
        SleepModeOffAndPeripheralsPoweredOn = 0,
        SleepModeOnAndTrackerPoweredDown = 1
    }

    /// <summary>
    /// The names at the end share values 1, 4 and 13 with earlier members, so ToString on those
    /// values may return either name.
    /// </summary>
    public enum TrackModeResponse : ushort
    {
        Fail = 0,
        Success = 1,
        Error = 2,
        ModeAlreadySet = 3,
        FeatureDisabled = 4,
        DeviceBusy = 5,

        RPUNotAlive = 10,
        Timeout = 12,
        InvalidParam = 13,
        TivaOutOfMem = 14,
        ErrorNoFile = 15,
        FileOpenFail = 16,
        ReqEncryption = 17,
        NotSupported = 18,

        // These are subsets to the above values (ie, they are the same response values).
        // For in-function ref only.  Don't need to transmit or receive.
        TRACK_MODE_SET_SUCCESSFULLY = 1,
        REQUESTED_TRACK_MODE_NOT_ENABLED = 4,
        INVALID_TRACK_MODE_REQUESTED = 13,
    }
}
