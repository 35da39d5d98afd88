using System;
using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class BytesPayloadReader : Message
  {
    public const Messages MessageKind = Messages.GetDeviceSignatureMessage;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public BytesPayloadReader(byte[] data)
      : base(data, 0)
    {
    }

    public BytesPayloadReader()
      : this(null)
    {
      this.Initialize(Messages.GetDeviceSignatureMessage, 16U);
    }

    /// <summary>
    /// Stores the "challenge" for the device signature.
    /// </summary>
    public void SetChallenge(byte[] challenge)
    {
      // Copies exactly 16 bytes to offset 6. A shorter challenge throws ArgumentException; extra
      // bytes are ignored.
      Buffer.BlockCopy(challenge, 0, this._buffer, 6, 16);
    }

    /// <summary>
    /// Returns the "challenge" for the device signature.
    /// </summary>
    public byte[] GetChallenge()
    {
      // Always returns a new 16-byte copy, so callers may modify it without touching the buffer.
      byte[] challenge = new byte[16];
      Buffer.BlockCopy(this._buffer, 6, challenge, 0, 16);
      return challenge;
    }
  }
}
