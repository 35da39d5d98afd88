using PRIBEVIO.Messaging;

namespace Device.Messages2
{
    /// <summary>
    /// Request with payload length 0, so the message is only its header.
    /// </summary>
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
