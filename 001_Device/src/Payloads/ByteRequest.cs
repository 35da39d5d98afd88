using PRIBEVIO.Messaging;

namespace Payloads
{
  /// <summary>
  /// Header-only request for the putting mode; the kind alone carries the request.
  /// </summary>
  internal class ByteRequest : Message
  {
    public const Messages MessageKind = Messages.GetPuttingModeMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public ByteRequest(byte[] data)
      : base(data, 0)
    {
    }

    public ByteRequest()
      : this(null)
    {
      this.Initialize(Messages.GetPuttingModeMessage, 0U);
    }
  }
}
