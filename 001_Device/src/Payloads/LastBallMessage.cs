/*
 * Holds a shorter ball-launch record for the last-shot response: seven 4-byte fields from byte 6,
 * starting at the shot number. Time since contact and the world-start position are not on the
 * wire. ReadBallLaunch and WriteBallLaunch must keep the same field order.
 */
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class LastBallMessage : Message
    {
        public const Messages MessageId = Messages.GetLastShotResponse;

        public LastBallMessage() : this(null)
        {
            // 28 bytes is seven 4-byte fields, covering offsets 6 through 33.
            Initialize(Messages.GetLastShotResponse, 28u);
        }

        public LastBallMessage(byte[] data) : base(data, 0)
        {
        }

        public BallLaunch ReadBallLaunch()
        {
            BallLaunch result = new BallLaunch();
            int offset = 6;
            // This payload does not carry the value, so it is set to 0; the world-start fields are
            // not assigned here at all.
            result.TimeSinceContact_ms = 0u;
            result.ShotNumber = ToUInt32(offset);
            offset += 4;
            result.BallSpeedMPH = ToFloat(offset);
            offset += 4;
            result.LaunchAngleDeg = ToFloat(offset);
            offset += 4;
            result.AzimuthDeg = ToFloat(offset);
            offset += 4;
            result.BackSpinRPM = ToFloat(offset);
            offset += 4;
            result.SideSpinRPM = ToFloat(offset);
            offset += 4;
            result.LaunchFlags = ToUInt32(offset);
            offset += 4;
            return result;
        }

        public void WriteBallLaunch(BallLaunch launch)
        {
            // TimeSinceContact_ms and the world-start fields are not written, so a round trip
            // through this message drops them.
            int offset = 6;
            SetField(launch.ShotNumber, offset);
            offset += 4;
            SetField(launch.BallSpeedMPH, offset);
            offset += 4;
            SetField(launch.LaunchAngleDeg, offset);
            offset += 4;
            SetField(launch.AzimuthDeg, offset);
            offset += 4;
            SetField(launch.BackSpinRPM, offset);
            offset += 4;
            SetField(launch.SideSpinRPM, offset);
            offset += 4;
            SetField(launch.LaunchFlags, offset);
            offset += 4;
        }
    }
}
