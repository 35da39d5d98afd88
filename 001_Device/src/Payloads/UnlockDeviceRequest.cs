/*
 * Unlock request whose 16-byte key payload is copied in by WriteUnlockKey.
 */
using PRIBEVIO.Messaging;
using System;

namespace Payloads
{
    internal class UnlockDeviceRequest : Message
    {
        public const Messages MessageId = Messages.UnlockDeviceMessage;

        public UnlockDeviceRequest() : this(null)
        {
            Initialize(Messages.UnlockDeviceMessage, 16u);
        }

        public UnlockDeviceRequest(byte[] data) : base(data, 0)
        {
        }

        public void WriteUnlockKey(byte[] key)
        {
            // Exactly 16 bytes are copied to byte 6: extra key bytes are ignored, and a shorter
            // array makes Buffer.BlockCopy throw.
            Buffer.BlockCopy(key, 0, _buffer, 6, 16);
        }
    }
}
