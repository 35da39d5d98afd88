using System;
using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class DeviceDocketMessage : Message
  {
    public const Messages MessageKind = Messages.DeviceDocketMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public DeviceDocketMessage(byte[] data)
      : base(data, 0)
    {
    }

    public DeviceDocketMessage()
      : this(null)
    {
      // The payload defaults to 1024 bytes until SetDocket resizes it.
      this.Initialize(Messages.DeviceDocketMessage, 1024U);
    }

    /// <summary>
    /// Stores the device docket as the inner data.
    /// </summary>
    public void SetDocket(byte[] docket)
    {
      // The header size is reset to the docket length so exactly those bytes are sent; a null
      // docket throws.
      this.Initialize(Messages.DeviceDocketMessage, (uint) docket.Length);
      Buffer.BlockCopy(docket, 0, this._buffer, 6, docket.Length);
    }
  }
}
