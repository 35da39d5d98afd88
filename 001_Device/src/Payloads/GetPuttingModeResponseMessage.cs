using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class GetPuttingModeResponseMessage : Message
  {
    public const Messages MessageKind = Messages.GetPuttingModeResponse;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public GetPuttingModeResponseMessage(byte[] data)
      : base(data, 0)
    {
    }

    public GetPuttingModeResponseMessage()
      : this(null)
    {
      this.Initialize(Messages.GetPuttingModeResponse, 1U);
    }

    public bool GetPuttingMode()
    {
      // The mode is one byte at offset 6; only exactly 1 reads as on.
      return this._buffer[6] == 1;
    }

    public void SetPuttingMode(bool enabled)
    {
      // Writes 1 or 0 so the value round-trips through GetPuttingMode.
      this._buffer[6] = (byte) (enabled ? 1 : 0);
    }
  }
}
