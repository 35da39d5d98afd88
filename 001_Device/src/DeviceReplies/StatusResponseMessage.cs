using Payloads;
using PRIBEVIO.Messaging;

namespace DeviceReplies
{
  internal class StatusResponseMessage : StatusMessage
  {
    public const Messages MessageKind = Messages.GetStatusResponse;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array that was received.</param>
    public StatusResponseMessage(byte[] data)
      : base(data)
    {
      // Status fields are parsed during construction.
      this.ReadStatus();
    }

    public StatusResponseMessage()
      : this(null)
    {
      this.Initialize(Messages.GetStatusResponse, 46U);
      // PayloadSize is copied from the header so the two agree.
      this.PayloadSize = this.SizeFromHeader();
    }
  }
}
