/*
 * Message subclasses that each tie one Messages type to a fixed payload layout and convert between
 * raw buffer bytes and typed results. Each class has a parameterless constructor that chains to
 * the byte-array constructor with null and then calls Initialize with its type and a payload size,
 * which is how outgoing messages are built. The byte-array constructor wraps bytes that were
 * received. Fields are read and written at fixed offsets through the base class helpers (ToByte,
 * ToUInt16, ToUInt32, ToFloat, SetField), and the payload starts at byte 6. The tracking-status
 * and public-key readers also check the received length or contents, and they log through
 * DeviceAPI when these don't match.
 */
namespace Payloads
{
    using System;
    using System.Collections.Generic;
    using PRIBEVIO;
    using PRIBEVIO.Messaging;
    using App.Text;
    using System.Diagnostics;

    internal class TrackingStatusReader : Message
    {
        public const Messages TrackModeResponseType = Messages.GetTrackModeResponse;

        /// <summary>
        /// Bit masks tested by ToModeList; each set bit maps to one TrackingMode, and any other
        /// bits are ignored.
        /// </summary>
        private const uint SeekFlag = 1;
        private const uint ReacquireFlag = 2;
        private const uint TrackFlag = 4;

        public TrackingStatusReader() : this(null)
        {
            // A size of 13 covers the mode byte and three 32-bit masks only, so a message built
            // this way carries no per-mode trial counts.
            Initialize(TrackModeResponseType, 1 + 4 * 3);
        }

        public TrackingStatusReader(byte[] data) : base(data, 0)
        {
        }

        /// <summary>
        /// Decodes the mode byte at 6 and the supported, enabled and trial masks at 7, 11 and 15.
        /// It then pairs each mode set in the trial mask with a ushort trial count that follows
        /// from byte 19.
        /// </summary>
        public TrackingStatus GetTrackingStatus()
        {
            var status = new TrackingStatus();
            var currentMode = ToByte(6);
            var supportedFlags = ToUInt32(7);
            var enabledFlags = ToUInt32(7 + 4);
            var trialFlags = ToUInt32(7 + 4 + 4);
            status.CurrentTrackingMode = (TrackingMode)currentMode;
            status.SupportedTrackingModes = ToModeList(supportedFlags);
            status.EnabledTrackingModes = ToModeList(enabledFlags);
            var trialModes = ToModeList(trialFlags);
            // Byte 19 is where the trial counts begin, one ushort per trial mode, in the Seek,
            // Reacquire, Track order that ToModeList produces.
            var offset = 7 + 4 * 3;
            var count = trialModes.Count;
            // A mismatch is logged, and if fewer counts are present the loop is clipped to them.
            // For example, trialFlags 5 gives [Seek, Track] so count is 2; with a 21-byte buffer
            // available is (21-19)/2 = 1, so only Seek gets a TrialStatus. If extra counts are
            // present, only count of them are read.
            var available = (_buffer.Length - offset) / 2;
            if (count != available)
            {
                DeviceAPI.WriteLog(string.Format(StringTable.GetString1042(), count, available), false, false, false, StringTable.CachedString4(), false);
                if (available < count)
                {
                    count = available;
                }
            }

            for (var index = 0; index < count; index++)
            {
                var mode = trialModes[index];
                var trials = ToUInt16(offset);
                status.TrialStatuses.Add(new TrialStatus(mode, trials));
                offset += 2;
            }

            return status;
        }

        /// <summary>
        /// Builds the list in a fixed order regardless of bit position. Flags 6 gives [Reacquire,
        /// Track], and flags 0 gives an empty list.
        /// </summary>
        private static List<TrackingMode> ToModeList(uint flags)
        {
            var modes = new List<TrackingMode>();
            if ((flags & SeekFlag) != 0)
            {
                modes.Add(TrackingMode.Seek);
            }

            if ((flags & ReacquireFlag) != 0)
            {
                modes.Add(TrackingMode.Reacquire);
            }

            if ((flags & TrackFlag) != 0)
            {
                modes.Add(TrackingMode.Track);
            }

            return modes;
        }
    }

    class ByteArrayRequest : PRIBEVIO.Messaging.Message
    {
        public const Messages HostPublicKeyRequestType = Messages.HostPublicKeyRequest;

        /// <summary>
        /// Initialize sizes the payload for 128 bytes of key data.
        /// </summary>
        public ByteArrayRequest()
            : this(null)
            {
                Initialize(HostPublicKeyRequestType, 128);
            }

        public ByteArrayRequest(byte[] data)
            : base(data, 0)
            {
            }

        /// <summary>
        /// Copies the key in at byte 6 and zero-fills the rest of the buffer, so a shorter key
        /// never leaves stale bytes from earlier content behind it. Buffer.BlockCopy throws
        /// ArgumentException if the key is longer than the space from offset 6 to the end of the
        /// buffer.
        /// </summary>
        internal void SetHostPublicKeyPayload(byte[] key)
        {
            var offset = 6;
            Buffer.BlockCopy(key, 0, _buffer, offset, key.Length);
            offset += key.Length;
            for (var index = offset; index < _buffer.Length; ++index)
            {
                Buffer.SetByte(_buffer, index, 0);
            }
        }
    }

    class ByteArrayResponse : PRIBEVIO.Messaging.Message
    {
        public const Messages HostPublicKeyResponseType = Messages.HostPublicKeyResponse;

        private byte[] hostPublicKey;
        /// <summary>
        /// When set, and only while a debugger is attached, an all-zero received key stops
        /// execution at Debugger.Break.
        /// </summary>
        private static bool breakOnEmptyKey;

        public ByteArrayResponse()
            : this(null)
            {
                Initialize(HostPublicKeyResponseType, 64);
            }

        /// <summary>
        /// With null data (the parameterless path) no key is read, so GetHostPublicKey returns
        /// null.
        /// </summary>
        public ByteArrayResponse(byte[] data)
            : base(data, 0)
            {
                if (data == null)
                {
                    return;
                }

                // Copies exactly 64 bytes starting at byte 6 of the received data. BlockCopy
                // throws if data holds fewer than 70 bytes.
                var keyLength = 64;
                SetHostPublicKey(new byte[keyLength]);
                Buffer.BlockCopy(data, 6, GetHostPublicKey(), 0, keyLength);
                // Any nonzero byte means a real key was received, and the constructor returns with
                // the key kept.
                for (var index = 0; index < 64; ++index)
                {
                    if (GetHostPublicKey()[index] != 0)
                    {
                        return;
                    }
                }
                // All 64 bytes were zero: this is logged, and the key is then cleared so that
                // callers see null rather than a zero key.
                DeviceAPI.WriteLog(StringTable.GetString1043(), false, false, false, StringTable.CachedString4(), false);
                if (breakOnEmptyKey && Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                SetHostPublicKey(null);
            }

        private void SetHostPublicKey(byte[] value)
        {
            this.hostPublicKey = value;
        }

        public byte[] GetHostPublicKey() => hostPublicKey;
    }
    
    class NotSupportedReader : PRIBEVIO.Messaging.Message
    {
        public const Messages NotSupportedMessageType = Messages.NotSupportedMessage;

        public NotSupportedReader()
            : this(null)
            {
                Initialize(NotSupportedMessageType, 2);
            }

        public NotSupportedReader(byte[] data)
            : base(data, 0)
            {
            }

        /// <summary>
        /// The two-byte error code is the whole payload and sits at byte 6.
        /// </summary>
        public ushort GetErrorCode()
        {
            var offset = 6;
            return ToUInt16(offset);
        }

        public void SetErrorCode(ushort errorCode)
        {
            var offset = 6;
            SetField(errorCode, offset);
            offset += 2;
        }
    }

    class PuttBallDataMessage2 : PRIBEVIO.Messaging.Message
    {
        public const Messages PuttBallDataMessageType = Messages.PuttBallDataMessage;

        public PuttBallDataMessage2()
            : this(null)
            {
                // 60 bytes: one 4-byte slot for each of the 15 fields in the read and write
                // methods below.
                Initialize(PuttBallDataMessageType, 4 + 4 * 14);
            }

        public PuttBallDataMessage2(byte[] data)
            : base(data, 0)
            {
            }

        /// <summary>
        /// Reads two uint32 values and then thirteen floats, each 4 bytes wide, in sequence from
        /// byte 6. The order here has to match WritePuttBallData exactly, since neither side stores
        /// field tags.
        /// </summary>
        public PuttBallData ReadPuttBallData()
        {
            var putt = new PuttBallData();
            var offset = 6;
            putt.TimeSinceContact_ms = ToUInt32(offset);
            offset += 4;
            putt.ShotNumber = ToUInt32(offset);
            offset += 4;
            putt.BallSpeedMPH = ToFloat(offset);
            offset += 4;
            putt.LaunchAngleDeg = ToFloat(offset);
            offset += 4;
            putt.LaunchSpinTotalRPM = ToFloat(offset);
            offset += 4;
            putt.LaunchSpinAxisDeg = ToFloat(offset);
            offset += 4;
            putt.CarryDistance_mm = ToFloat(offset);
            offset += 4;
            putt.IdealBallSpinRPM = ToFloat(offset);
            offset += 4;
            putt.SkidDistance_mm = ToFloat(offset);
            offset += 4;
            putt.FullRollSpinRPM = ToFloat(offset);
            offset += 4;
            putt.TotalEstimatedDistance_mm = ToFloat(offset);
            offset += 4;
            putt.AzimuthDeflectionDeg = ToFloat(offset);
            offset += 4;
            putt.DecelerationAfterRoll_mpss = ToFloat(offset);
            offset += 4;
            putt.StimpFt = ToFloat(offset);
            offset += 4;
            putt.TimeToFullRollSec = ToFloat(offset);
            offset += 4;
            return putt;
        }

        /// <summary>
        /// Writes the fields in the same order and at the same offsets that ReadPuttBallData reads
        /// them, so a written message reads back field for field.
        /// </summary>
        public void WritePuttBallData(PuttBallData putt)
        {
            var offset = 6;
            SetField(putt.TimeSinceContact_ms, offset);
            offset += 4;
            SetField(putt.ShotNumber, offset);
            offset += 4;
            SetField(putt.BallSpeedMPH, offset);
            offset += 4;
            SetField(putt.LaunchAngleDeg, offset);
            offset += 4;
            SetField(putt.LaunchSpinTotalRPM, offset);
            offset += 4;
            SetField(putt.LaunchSpinAxisDeg, offset);
            offset += 4;
            SetField(putt.CarryDistance_mm, offset);
            offset += 4;
            SetField(putt.IdealBallSpinRPM, offset);
            offset += 4;
            SetField(putt.SkidDistance_mm, offset);
            offset += 4;
            SetField(putt.FullRollSpinRPM, offset);
            offset += 4;
            SetField(putt.TotalEstimatedDistance_mm, offset);
            offset += 4;
            SetField(putt.AzimuthDeflectionDeg, offset);
            offset += 4;
            SetField(putt.DecelerationAfterRoll_mpss, offset);
            offset += 4;
            SetField(putt.StimpFt, offset);
            offset += 4;
            SetField(putt.TimeToFullRollSec, offset);
            offset += 4;
        }
    }

    class PuttBallLaunchMessage2 : PRIBEVIO.Messaging.Message
    {
        public const Messages PuttBallLaunchMessageType = Messages.PuttBallLaunchMessage;

        public PuttBallLaunchMessage2()
            : this(null)
            {
                // 32 bytes: two uint32 values and six floats, each 4 bytes wide.
                Initialize(PuttBallLaunchMessageType, 4 + 4 * 7);
            }

        public PuttBallLaunchMessage2(byte[] data)
            : base(data, 0)
            {
            }

        /// <summary>
        /// Reads from byte 6 using the same sequential 4-byte layout as the putt data message,
        /// ending with the world start X, Y and Z coordinates.
        /// </summary>
        public PuttBallLaunch ReadPuttBallLaunch()
        {
            var launch = new PuttBallLaunch();
            var offset = 6;
            launch.TimeSinceContact_ms = ToUInt32(offset);
            offset += 4;
            launch.ShotNumber = ToUInt32(offset);
            offset += 4;
            launch.BallSpeedMPH = ToFloat(offset);
            offset += 4;
            launch.LaunchAngleDeg = ToFloat(offset);
            offset += 4;
            launch.AzimuthDeg = ToFloat(offset);
            offset += 4;
            launch.WorldStartXmm = ToFloat(offset);
            offset += 4;
            launch.WorldStartYmm = ToFloat(offset);
            offset += 4;
            launch.WorldStartZmm = ToFloat(offset);
            offset += 4;
            return launch;
        }

        /// <summary>
        /// Mirrors ReadPuttBallLaunch offset for offset; any change to one method's order must be
        /// made in the other as well.
        /// </summary>
        public void WritePuttBallLaunch(PuttBallLaunch launch)
        {
            var offset = 6;
            SetField(launch.TimeSinceContact_ms, offset);
            offset += 4;
            SetField(launch.ShotNumber, offset);
            offset += 4;
            SetField(launch.BallSpeedMPH, offset);
            offset += 4;
            SetField(launch.LaunchAngleDeg, offset);
            offset += 4;
            SetField(launch.AzimuthDeg, offset);
            offset += 4;
            SetField(launch.WorldStartXmm, offset);
            offset += 4;
            SetField(launch.WorldStartYmm, offset);
            offset += 4;
            SetField(launch.WorldStartZmm, offset);
            offset += 4;
        }
    }

};
