using System;
using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class SetPuttingModeRequest : Message
  {
    public const Messages MessageKind = Messages.SetPuttingModeMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public SetPuttingModeRequest(byte[] data)
      : base(data, 0)
    {
    }

    public SetPuttingModeRequest()
      : this(null)
    {
      // One-byte payload at offset 6.
      this.Initialize(Messages.SetPuttingModeMessage, 1U);
    }

    public bool GetPuttingMode()
    {
      // Only a byte of exactly 1 reads as enabled.
      return this._buffer[6] == 1;
    }

    public void SetPuttingMode(bool enabled)
    {
      // Convert.ToByte maps true to 1 and false to 0.
      this._buffer[6] = Convert.ToByte(enabled);
    }
  }
}
