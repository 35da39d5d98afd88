/*
 * Ping reply with an 8-byte payload: a 4-byte status and a 4-byte token. IsPingValid passes only
 * when the status equals 1 and the token equals ExpectedToken. WriteToken fills both fields,
 * always with status 1.
 */
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class PingMessage : Message
    {
        public const Messages MessageId = Messages.PingResponse;

        private const uint ExpectedToken = 4294945360u;

        public PingMessage() : this(null)
        {
            Initialize(Messages.PingResponse, 8u);
        }

        public PingMessage(byte[] data) : base(data, 0)
        {
        }

        public bool IsPingValid()
        {
            int offset = 6;
            bool statusOk = ToUInt32(offset) == 1;
            offset += 4;
            bool tokenOk = ToUInt32(offset) == ExpectedToken;
            offset += 4;
            // Both fields must match; a status of 1 with any other token is invalid.
            return statusOk & tokenOk;
        }

        public void WriteToken(uint token)
        {
            int offset = 6;
            SetField(1, offset);
            offset += 4;
            SetField(token, offset);
            offset += 4;
        }
    }
}
