/*
 * Builds a header-only request tagged GetHitZoneMessage, with a zero-length payload and nothing to
 * read or write.
 */
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class HitZoneRequest : Message
    {
        public const Messages MessageId = Messages.GetHitZoneMessage;

        public HitZoneRequest() : this(null)
        {
            Initialize(Messages.GetHitZoneMessage, 0u);
        }

        public HitZoneRequest(byte[] data) : base(data, 0)
        {
        }
    }
}
