using System;
using PRIBEVIO.Messaging;

namespace Payloads
{
  internal class ConnectResponse : Message
  {
    public const Messages MessageKind = Messages.GetDeviceSignatureResponse;

    /// <summary>
    /// Constructor.  Uses the byte array containing the data to be sent.
    /// </summary>
    /// <param name="data">The byte array containing the data to be sent.</param>
    public ConnectResponse(byte[] data)
      : base(data, 0)
    {
    }

    public ConnectResponse()
      : this(null)
    {
      // 1024-byte default; SetSignature shrinks the size to the real signature length.
      this.Initialize(Messages.GetDeviceSignatureResponse, 1024U);
    }

    /// <summary>
    /// Sets the device signature.
    /// </summary>
    public void SetSignature(byte[] signature)
    {
      int length = signature.Length;
      this.Initialize(Messages.GetDeviceSignatureResponse, (uint) length);
      Buffer.BlockCopy(signature, 0, this._buffer, 6, length);
    }

    /// <summary>
    /// Gets the device signature.
    /// </summary>
    public byte[] GetSignature()
    {
      // The length comes from the header, so the returned array is exactly the size set by
      // SetSignature or carried in received bytes.
      uint length = this.SizeFromHeader();
      byte[] signature = new byte[(int) length];
      Buffer.BlockCopy(this._buffer, 6, signature, 0, (int) length);
      return signature;
    }
  }
}
