using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class ResetDeviceReader : Message
  {
    public const Messages MessageKind = Messages.ResetDeviceResponse;
    public const uint PayloadLength = 4;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public ResetDeviceReader(byte[] data)
      : base(data, 0)
    {
    }

    public ResetDeviceReader()
      : this(null)
    {
      this.Initialize(Messages.ResetDeviceResponse, PayloadLength);
    }

    /// <summary>
    /// Gets the response code of the reset.
    /// </summary>
    public uint GetResult()
    {
      // The result code is a 4-byte value at offset 6, matching PayloadLength; its meaning is not
      // interpreted here.
      int index = 6;
      return this.ToUInt32(index);
    }
  }
}
