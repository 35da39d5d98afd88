using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class SetPuttingModeReader : Message
  {
    public const Messages MessageKind = Messages.SetPuttingModeResponse;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public SetPuttingModeReader(byte[] data)
      : base(data, 0)
    {
    }

    public SetPuttingModeReader()
      : this(null)
    {
      this.Initialize(Messages.SetPuttingModeResponse, 4U);
    }

    /// <summary>
    /// Raw 4-byte code at offset 6. Unlike SetClubModeReader, no success check or logging happens
    /// here.
    /// </summary>
    public uint GetResponseCode()
    {
      return this.ToUInt32(6);
    }

    public void SetResponseCode(uint code)
    {
      this.SetField(code, 6);
    }
  }
}
