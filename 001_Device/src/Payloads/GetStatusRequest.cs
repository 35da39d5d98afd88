using PRIBEVIO.Messaging;

namespace Payloads
{
  /// <summary>
  /// Request with an empty payload; the message kind alone asks the device for its status.
  /// </summary>
  internal class GetStatusRequest : Message
  {
    public const Messages MessageKind = Messages.GetStatusMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public GetStatusRequest(byte[] data)
      : base(data, 0)
    {
    }

    public GetStatusRequest()
      : this(null)
    {
      this.Initialize(Messages.GetStatusMessage, 0U);
    }
  }
}
