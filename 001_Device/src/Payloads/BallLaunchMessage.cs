/*
 * Carries one ball-launch record as a fixed 44-byte payload. ReadBallLaunch unpacks eleven
 * consecutive 4-byte fields into a BallLaunch, and WriteBallLaunch packs them back in the same
 * order, so the two methods must stay in step field by field. The parameterless constructor builds
 * an empty outgoing message. The byte-array constructor wraps received bytes for reading.
 */
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class BallLaunchMessage : Message
    {
        public const Messages MessageId = Messages.BallLaunchedMessage;

        public BallLaunchMessage() : this(null)
        {
            // 44 bytes is eleven 4-byte fields, which matches the reads below and covers offsets 6
            // through 49.
            Initialize(Messages.BallLaunchedMessage, 44u);
        }

        public BallLaunchMessage(byte[] data) : base(data, 0)
        {
        }

        public PRIBEVIO.BallLaunch ReadBallLaunch()
        {
            PRIBEVIO.BallLaunch result = new PRIBEVIO.BallLaunch();
            // Payload fields begin at byte 6, and each field moves the offset on by 4, so
            // WorldStartZmm sits at 46.
            int offset = 6;
            result.TimeSinceContact_ms = ToUInt32(offset);
            offset += 4;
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
            result.WorldStartXmm = ToFloat(offset);
            offset += 4;
            result.WorldStartYmm = ToFloat(offset);
            offset += 4;
            result.WorldStartZmm = ToFloat(offset);
            offset += 4;
            return result;
        }

        public void WriteBallLaunch(PRIBEVIO.BallLaunch launch)
        {
            // The order and the 4-byte steps mirror ReadBallLaunch exactly; reordering one side
            // without the other swaps fields on the wire.
            int offset = 6;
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
            SetField(launch.BackSpinRPM, offset);
            offset += 4;
            SetField(launch.SideSpinRPM, offset);
            offset += 4;
            SetField(launch.LaunchFlags, offset);
            offset += 4;
            SetField(launch.WorldStartXmm, offset);
            offset += 4;
            SetField(launch.WorldStartYmm, offset);
            offset += 4;
            SetField(launch.WorldStartZmm, offset);
            offset += 4;
        }
    }
}
