using PRIBEVIO.Messaging;

namespace Payloads
{
  /// <summary>
  /// Header-only request asking for device details; it carries no payload fields.
  /// </summary>
  internal class InfoRequest : Message
  {
    public const Messages MessageKind = Messages.GetDeviceInfoMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public InfoRequest(byte[] data)
      : base(data, 0)
    {
    }

    public InfoRequest()
      : this(null)
    {
      this.Initialize(Messages.GetDeviceInfoMessage, 0U);
    }
  }
}
