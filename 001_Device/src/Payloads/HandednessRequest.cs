using PRIBEVIO.Messaging;

namespace Payloads
{
  /// <summary>
  /// Header-only request; no payload fields are defined, so the message kind is the whole request.
  /// </summary>
  internal class HandednessRequest : Message
  {
    public const Messages MessageKind = Messages.GetHandednessMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public HandednessRequest(byte[] data)
      : base(data, 0)
    {
    }

    public HandednessRequest()
      : this(null)
    {
      this.Initialize(Messages.GetHandednessMessage, 0U);
    }
  }
}
