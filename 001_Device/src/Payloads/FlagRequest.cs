using PRIBEVIO.Messaging;

namespace Payloads
{
  /// <summary>
  /// Header-only request with no payload; the message kind alone asks the device to reset.
  /// </summary>
  internal class FlagRequest : Message
  {
    public const Messages MessageKind = Messages.ResetDeviceMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public FlagRequest(byte[] data)
      : base(data, 0)
    {
    }

    public FlagRequest()
      : this(null)
    {
      this.Initialize(Messages.ResetDeviceMessage, 0U);
    }
  }
}
