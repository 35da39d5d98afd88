/*
 * Builds a header-only request tagged GetLastShotMessage, with a zero-length payload and nothing
 * to read or write.
 */
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class BallLaunchRequest : Message
    {
        public const Messages MessageId = Messages.GetLastShotMessage;

        public BallLaunchRequest() : this(null)
        {
            Initialize(Messages.GetLastShotMessage, 0u);
        }

        public BallLaunchRequest(byte[] data) : base(data, 0)
        {
        }
    }
}
