namespace PRIBEVIO
{
    /// <summary>
    /// What the device handed over in its key exchange.
    /// </summary>
    public class DeviceKeyExchange
    {
        public DeviceKeyExchange(byte[] publicKey, byte[] secret, string certificate)
        {
            PublicKey = publicKey;
            Secret = secret;
            Certificate = certificate;
        }

        public byte[] PublicKey { get; }
        public byte[] Secret { get; }
        public string Certificate { get; }
    }
}
