// Replacement for the key-exchange and AES wrapper library that the SDK links to, which is not
// available here. It is written from what the SDK needs, on System.Security.Cryptography: an
// elliptic-curve Diffie-Hellman key pair (P-256) per instance, and AES-GCM with the key derived
// from this instance's private key and the peer's public key.
using System;
using System.Security.Cryptography;

namespace KeyExchangeAndAesWrapper
{
    public class EcDiffieHellman
    {
        private const int NonceLength = 12;
        private const int TagLength = 16;

        private readonly ECDiffieHellman key = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256);

        /// <summary>
        /// This instance's public key as X followed by Y, 64 bytes. The name is not used by this
        /// replacement.
        /// </summary>
        public byte[] GetPublicKeyBytes(string name)
        {
            ECParameters parameters = key.ExportParameters(false);
            byte[] result = new byte[64];
            Buffer.BlockCopy(parameters.Q.X, 0, result, 0, 32);
            Buffer.BlockCopy(parameters.Q.Y, 0, result, 32, 32);
            return result;
        }

        /// <summary>
        /// Encrypts length bytes of data from offset (-1: to the end) for the holder of the peer
        /// public key. The result is the nonce, the tag, then the ciphertext.
        /// </summary>
        public byte[] EncryptGCQ(byte[] peerPublicKey, byte[] data, int offset, int length)
        {
            if (length < 0)
            {
                length = data.Length - offset;
            }
            byte[] result = new byte[NonceLength + TagLength + length];
            RandomNumberGenerator.Fill(result.AsSpan(0, NonceLength));
            using (AesGcm aes = new AesGcm(SharedKey(peerPublicKey), TagLength))
            {
                aes.Encrypt(result.AsSpan(0, NonceLength), data.AsSpan(offset, length), result.AsSpan(NonceLength + TagLength), result.AsSpan(NonceLength, TagLength));
            }
            return result;
        }

        /// <summary>
        /// Reverses EncryptGCQ for length bytes of data from offset (-1: to the end). Data that
        /// was not encrypted for this key pair, or was changed, gives an empty array.
        /// </summary>
        public byte[] DecryptGCQ(byte[] peerPublicKey, byte[] data, int offset, int length)
        {
            if (length < 0)
            {
                length = data.Length - offset;
            }
            if (length < NonceLength + TagLength)
            {
                return new byte[0];
            }
            byte[] result = new byte[length - NonceLength - TagLength];
            try
            {
                using (AesGcm aes = new AesGcm(SharedKey(peerPublicKey), TagLength))
                {
                    aes.Decrypt(data.AsSpan(offset, NonceLength), data.AsSpan(offset + NonceLength + TagLength, result.Length), data.AsSpan(offset + NonceLength, TagLength), result);
                }
            }
            catch (AuthenticationTagMismatchException)
            {
                return new byte[0];
            }
            return result;
        }

        private byte[] SharedKey(byte[] peerPublicKey)
        {
            ECParameters parameters = new ECParameters
            {
                Curve = ECCurve.NamedCurves.nistP256,
                Q = new ECPoint { X = peerPublicKey.AsSpan(0, 32).ToArray(), Y = peerPublicKey.AsSpan(32, 32).ToArray() }
            };
            using (ECDiffieHellman peer = ECDiffieHellman.Create(parameters))
            {
                return key.DeriveKeyFromHash(peer.PublicKey, HashAlgorithmName.SHA256);
            }
        }
    }
}
