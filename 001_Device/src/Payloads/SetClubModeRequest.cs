using System;
using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class SetClubModeRequest : Message
  {
    public const Messages MessageKind = Messages.SetClubModeMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public SetClubModeRequest(byte[] data)
      : base(data, 0)
    {
    }

    public SetClubModeRequest()
      : this(null)
    {
      this.Initialize(Messages.SetClubModeMessage, 4U);
    }

    public bool GetClubMode()
    {
      // Read with BitConverter in machine byte order; only exactly 1 means enabled.
      return BitConverter.ToUInt32(this._buffer, 6) == 1U;
    }

    public void SetClubMode(bool enabled)
    {
      // Written as a full 4-byte value, 1 or 0.
      uint value = enabled ? 1U : 0U;
      this.SetField(value, 6);
    }
  }
}
