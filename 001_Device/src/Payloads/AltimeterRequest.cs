using PRIBEVIO.Messaging;

namespace Payloads
{
  /// <summary>
  /// Header-only request for an altimeter reading; it carries no payload fields.
  /// </summary>
  internal class AltimeterRequest : Message
  {
    public const Messages MessageKind = Messages.GetAltimeterMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public AltimeterRequest(byte[] data)
      : base(data, 0)
    {
    }

    public AltimeterRequest()
      : this(null)
    {
      this.Initialize(Messages.GetAltimeterMessage, 0U);
    }
  }
}
