using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
    /// <summary>
    /// The payload is four 4-byte fields from offset 6 (4 x 4 = 16): contact time, shot number,
    /// back spin and side spin.
    /// </summary>
    internal class SpinDataMessage2 : Message
    {
        public const Messages MessageId = Messages.SpinDataMessage;

        public SpinDataMessage2() : this(null)
        {
            // Four fields at offsets 6, 10, 14 and 18. The last one ends at byte 21, so the
            // message is 22 bytes.
            Initialize(Messages.SpinDataMessage, 16u);
        }

        public SpinDataMessage2(byte[] data) : base(data, 0)
        {
        }

        public SpinData ReadSpinData()
        {
            SpinData result = new SpinData();
            result.TimeSinceContact_ms = ToUInt32(6);
            result.ShotNumber = ToUInt32(10);
            result.BackSpinRPM = ToFloat(14);
            result.SideSpinRPM = ToFloat(18);
            return result;
        }

        /// <summary>
        /// Writes into the existing buffer without resizing it. The buffer needs at least 22 bytes,
        /// as the parameterless constructor gives.
        /// </summary>
        public void WriteSpinData(SpinData spin)
        {
            SetField(spin.TimeSinceContact_ms, 6);
            SetField(spin.ShotNumber, 10);
            SetField(spin.BackSpinRPM, 14);
            SetField(spin.SideSpinRPM, 18);
        }
    }
}
