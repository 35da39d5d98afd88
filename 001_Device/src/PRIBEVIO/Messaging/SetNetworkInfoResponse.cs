namespace PRIBEVIO.Messaging
{
    /// <summary>
    /// The device's answer to the network settings request; a 4-byte response code.
    /// </summary>
    internal class SetNetworkInfoResponse : Message
    {
        public SetNetworkInfoResponse() : this(null)
        {
            Initialize(Messages.SetNetworkInfoResponse, 4u);
        }

        public SetNetworkInfoResponse(byte[] data) : base(data, 0)
        {
        }
    }
}
