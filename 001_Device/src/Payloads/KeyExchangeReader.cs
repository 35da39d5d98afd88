/*
 * Parses a key-exchange response whose payload starts with a 16-bit length, a 32-byte public key,
 * and 64-byte label and description texts, followed by a JSON document. The JSON is cut to the
 * smaller of the declared and available sizes, has a fixed substring removed, and is parsed to
 * pull out a token. A parse failure is logged and leaves a fallback token. Everything is decoded
 * once in the byte-array constructor and exposed through properties with private setters.
 */
using App.Text;
using PRIBEVIO;
using PRIBEVIO.Messaging;
using Newtonsoft.Json.Linq;
using System;

namespace Payloads
{
    internal class KeyExchangeReader : Message
    {
        public const Messages MessageId = Messages.GetDeviceKeyExchangeResponse;

        private ushort payloadLength;

        private byte[] publicKey;

        private byte[] sessionKey;

        private string label;

        private byte[] reserved;

        private string description;

        private byte[] signature;

        private string jsonPayload;

        private string token;

        public ushort PayloadLength
        {
            get { return payloadLength; }
            private set { payloadLength = value; }
        }

        public byte[] PublicKey
        {
            get { return publicKey; }
            private set { publicKey = value; }
        }

        public byte[] SessionKey
        {
            get { return sessionKey; }
            private set { sessionKey = value; }
        }

        public string Label
        {
            get { return label; }
            private set { label = value; }
        }

        public byte[] Reserved
        {
            get { return reserved; }
            private set { reserved = value; }
        }

        public string Description
        {
            get { return description; }
            private set { description = value; }
        }

        public byte[] Signature
        {
            get { return signature; }
            private set { signature = value; }
        }

        public string JsonPayload
        {
            get { return jsonPayload; }
            private set { jsonPayload = value; }
        }

        public string Token
        {
            get { return token; }
            private set { token = value; }
        }

        public KeyExchangeReader() : this(null)
        {
            Initialize(Messages.GetDeviceKeyExchangeResponse, 1024u);
        }

        public KeyExchangeReader(byte[] data) : base(data, 0)
        {
            // A null buffer, as from the parameterless constructor, leaves every property null and
            // the length at 0.
            if (data == null)
            {
                return;
            }
            // The fixed fields sit at 6 (length), 8 (public key), 40 (label) and 104
            // (description), so the JSON starts at 168.
            int offset = 6;
            int fieldSize = 2;
            PayloadLength = ToUInt16(offset);
            offset += fieldSize;
            fieldSize = 32;
            PublicKey = new byte[fieldSize];
            Buffer.BlockCopy(data, offset, PublicKey, 0, fieldSize);
            offset += fieldSize;
            fieldSize = 64;
            Label = ByteArrayToString(data, offset, fieldSize, trimNulls: true, trimPadding: false);
            offset += fieldSize;
            fieldSize = 64;
            Description = ByteArrayToString(data, offset, fieldSize, trimNulls: true, trimPadding: false);
            offset += fieldSize;
            // The available JSON bytes exclude the final byte of the buffer: a 300-byte buffer
            // gives 300 - 168 - 1 = 131.
            fieldSize = data.Length - offset - 1;
            if (PayloadLength != fieldSize)
            {
                DeviceAPI.WriteLog(string.Format(StringTable.CachedString1064(), PayloadLength, fieldSize), false, false, false, StringTable.CachedString4(), false);
                // Against 131 available bytes, a declared length of 100 shrinks the read to 100,
                // while a declared 150 is logged and the read stays at 131.
                if (PayloadLength < fieldSize)
                {
                    fieldSize = PayloadLength;
                }
            }
            JsonPayload = ByteArrayToString(data, offset, fieldSize, trimNulls: true, trimPadding: false);
            // A fixed substring from the string table is stripped before parsing.
            JsonPayload = JsonPayload.Replace(StringTable.CachedString1065(), string.Empty);
            try
            {
                JObject jObject = JObject.Parse(JsonPayload);
                // A missing key makes the JObject indexer return null and the ToObject call throw,
                // which lands in the catch just like a malformed document.
                Token = jObject[StringTable.CachedString230()].ToObject<string>();
            }
            catch (Exception ex)
            {
                DeviceAPI.WriteLog(StringTable.CachedString1066() + ex, false, false, false, StringTable.CachedString4(), false);
                Token = StringTable.CachedString4();
            }
        }
    }
}
