/*
 * Builds a header-only request tagged GetVersionMessage, with a zero-length payload and no fields
 * to read or write.
 */
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class VersionDataRequest : Message
    {
        public const Messages MessageId = Messages.GetVersionMessage;

        public VersionDataRequest() : this(null)
        {
            Initialize(Messages.GetVersionMessage, 0u);
        }

        public VersionDataRequest(byte[] data) : base(data, 0)
        {
        }
    }
}
