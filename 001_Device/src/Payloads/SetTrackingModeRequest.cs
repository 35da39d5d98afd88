/*
 * Tracking-mode request whose mode travels as a 4-byte unsigned field at byte 6, of which only the
 * low byte is used.
 */
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class SetTrackingModeRequest : Message
    {
        public const Messages MessageId = Messages.SetTrackModeMessage;

        public SetTrackingModeRequest() : this(null)
        {
            Initialize(Messages.SetTrackModeMessage, 4u);
        }

        public SetTrackingModeRequest(byte[] data) : base(data, 0)
        {
        }

        public TrackingMode TrackingMode
        {
            get
            {
                // The cast to byte keeps only the low eight bits, so a stored 0x0102 reads as mode
                // 2.
                return (TrackingMode)(byte)ToUInt32(6);
            }
            set
            {
                SetField((uint)(byte)value, 6);
            }
        }
    }
}
