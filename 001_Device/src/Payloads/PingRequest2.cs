/*
 * Ping request with an 8-byte payload of status 1 and the pingToken value, written by the
 * parameterless constructor; ReadPingToken reads the token back from byte 10.
 */
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class PingRequest2 : Message
    {
        public const Messages MessageId = Messages.PingRequest;

        public PingRequest2() : this(null)
        {
            Initialize(Messages.PingRequest, 8u);
            // pingToken is already set here because its initializer runs in the byte-array
            // constructor reached through this(null).
            int offset = 6;
            SetField(1, offset);
            offset += 4;
            SetField(pingToken, offset);
            offset += 4;
        }

        private uint pingToken = 21935u;

        public PingRequest2(byte[] data) : base(data, 0)
        {
        }

        public uint ReadPingToken()
        {
            return ToUInt32(10);
        }
    }
}
