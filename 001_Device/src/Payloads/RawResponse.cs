/*
 * Decodes an unlock-device response payload made of one accepted byte, one confirmed byte and a
 * 4-byte angle. The byte-array constructor reads all three and logs a trace of them when any check
 * fails. The accessor methods return these cached values. WriteState fills the same layout but
 * does not update the cached values.
 */
using App.Text;
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class RawResponse : Message
    {
        public const Messages MessageId = Messages.UnlockDeviceResponse;

        private bool accepted;

        private bool confirmed;

        private float angle;

        public RawResponse() : this(null)
        {
        }

        public RawResponse(byte[] data) : base(data, 0)
        {
            if (data == null)
            {
                // With no data, a 6-byte payload buffer is created, and parsing still runs on it
                // instead of returning.
                Initialize(Messages.UnlockDeviceResponse, 6u);
            }
            int offset = 6;
            byte acceptedByte = ToByte(offset);
            // Only a byte of exactly 1 counts as true; 2 or 255 read as false.
            accepted = acceptedByte == 1;
            string text = string.Format(StringTable.GetString1059(), offset, accepted, acceptedByte);
            offset++;
            byte confirmedByte = ToByte(offset);
            confirmed = confirmedByte == 1;
            text += string.Format(StringTable.GetString1039(), offset, confirmed, confirmedByte);
            offset++;
            angle = ToFloat(offset);
            text += string.Format(StringTable.GetString1040(), offset, angle);
            offset += 4;
            // The trace is logged unless both flags are set and the angle lies in (0, 45]: an
            // angle of 0 or 46 triggers it, 45 does not.
            if (!accepted || !confirmed || angle <= 0.0 || angle > 45.0)
            {
                DeviceAPI.WriteLog(text, false, false, false, StringTable.CachedString4(), false);
            }
        }

        public void WriteState(bool isAccepted, bool isConfirmed, float angleValue)
        {
            int offset = 6;
            _buffer[offset] = ((!isAccepted) ? ((byte)0) : ((byte)1));
            offset++;
            _buffer[offset] = ((!isConfirmed) ? ((byte)0) : ((byte)1));
            offset++;
            SetField(angleValue, offset);
            offset += 4;
        }

        public bool Accepted()
        {
            return accepted;
        }

        public bool Confirmed()
        {
            return confirmed;
        }

        public float Angle()
        {
            return angle;
        }
    }
}
