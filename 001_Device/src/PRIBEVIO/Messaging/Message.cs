using System;
using System.Text;

namespace PRIBEVIO.Messaging
{
    /// <summary>
    /// A device message: a 6-byte header with the ushort type at offset 0 and the uint payload
    /// size at offset 2 (the size leaves out the header), then the payload from offset 6. Fields
    /// are little-endian, as BitConverter reads them.
    /// </summary>
    public class Message
    {
        public const int HeaderLength = 6;

        /// <summary>
        /// The largest payload a message class reserves.
        /// </summary>
        public const int MaxPayloadLength = 1024;

        /// <summary>
        /// The whole message, header included. Data() hands out this same array.
        /// </summary>
        protected internal byte[] _buffer;

        /// <summary>
        /// Copies data from offset to its end. A null data gives a zeroed buffer with room for the
        /// largest payload, so a subclass may read its fields before it calls Initialize.
        /// </summary>
        public Message(byte[] data, int offset)
        {
            if (data == null)
            {
                _buffer = new byte[HeaderLength + MaxPayloadLength];
                return;
            }
            _buffer = new byte[data.Length - offset];
            Buffer.BlockCopy(data, offset, _buffer, 0, _buffer.Length);
        }

        public Message(Messages type, uint size)
        {
            Initialize(type, size);
        }

        /// <summary>
        /// Allocates a zeroed buffer for the header and size payload bytes and writes the header.
        /// </summary>
        protected void Initialize(Messages type, uint size)
        {
            _buffer = new byte[HeaderLength + size];
            SetField((ushort)type, 0);
            SetField(size, 2);
        }

        public byte[] Data()
        {
            return _buffer;
        }

        public Messages TypeFromHeader()
        {
            return TypeFromHeader(_buffer, 0);
        }

        public uint SizeFromHeader()
        {
            return SizeFromHeader(_buffer, 0);
        }

        public static Messages TypeFromHeader(byte[] data, int offset)
        {
            return data.Length < offset + 2 ? Messages.InvalidMessage : (Messages)BitConverter.ToUInt16(data, offset);
        }

        public static uint SizeFromHeader(byte[] data, int offset)
        {
            return data.Length < offset + HeaderLength ? 0u : BitConverter.ToUInt32(data, offset + 2);
        }

        public byte ToByte(int offset)
        {
            return _buffer[offset];
        }

        public ushort ToUInt16(int offset)
        {
            return BitConverter.ToUInt16(_buffer, offset);
        }

        public uint ToUInt32(int offset)
        {
            return BitConverter.ToUInt32(_buffer, offset);
        }

        public float ToFloat(int offset)
        {
            return BitConverter.ToSingle(_buffer, offset);
        }

        public void SetField(uint value, int offset)
        {
            SetField(value, _buffer, offset);
        }

        public void SetField(ushort value, int offset)
        {
            SetField(value, _buffer, offset);
        }

        public void SetField(float value, int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, _buffer, offset, 4);
        }

        public static void SetField(uint value, byte[] data, int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset, 4);
        }

        public static void SetField(ushort value, byte[] data, int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, offset, 2);
        }

        /// <summary>
        /// Writes text as UTF-8 into a fixed slot of length bytes, cut to fit and zero-padded.
        /// </summary>
        public void SetString(string text, byte[] data, int offset, int length)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            Array.Clear(data, offset, length);
            Buffer.BlockCopy(bytes, 0, data, offset, Math.Min(bytes.Length, length));
        }

        /// <summary>
        /// Reads length bytes at offset as UTF-8. trimNulls drops trailing zero bytes and
        /// trimPadding drops trailing white space.
        /// </summary>
        public static string ByteArrayToString(byte[] data, int offset, int length, bool trimNulls, bool trimPadding)
        {
            string text = Encoding.UTF8.GetString(data, offset, Math.Max(0, Math.Min(length, data.Length - offset)));
            if (trimNulls)
            {
                text = text.TrimEnd('\0');
            }
            if (trimPadding)
            {
                text = text.TrimEnd();
            }
            return text;
        }

        /// <summary>
        /// Hex dump of length bytes at offset (-1 for all that follow), with the printable
        /// characters after it when withText is set.
        /// </summary>
        public static string ByteArrayToStringAndHex(byte[] data, int offset, int length, bool withText)
        {
            if (length < 0 || offset + length > data.Length)
            {
                length = data.Length - offset;
            }
            string hex = BitConverter.ToString(data, offset, length);
            if (!withText)
            {
                return hex;
            }
            StringBuilder text = new StringBuilder(length);
            for (int i = offset; i < offset + length; i++)
            {
                text.Append(data[i] >= 0x20 && data[i] < 0x7F ? (char)data[i] : '.');
            }
            return hex + " " + text;
        }

        /// <summary>
        /// MultiPacket (0xF00D) also has the 0x8000 bit, but it is not an encrypted type.
        /// </summary>
        public static bool IsEncrypted(Messages type)
        {
            return type != Messages.MultiPacket && (type & Messages.Encrypted) != 0;
        }

        public bool IsEncrypted()
        {
            return IsEncrypted(TypeFromHeader());
        }

        public void SetEncrypted()
        {
            SetField((ushort)(TypeFromHeader() | Messages.Encrypted), 0);
        }

        public void ClearEncrypted()
        {
            SetField((ushort)(TypeFromHeader() & Messages.EncryptedMask), 0);
        }

        public static string ToString(Messages type)
        {
            return string.Format("{0} (0x{1:X4})", type, (ushort)type);
        }

        public static string ToString(byte[] data, int offset)
        {
            return string.Format("{0} size {1}", ToString(TypeFromHeader(data, offset)), SizeFromHeader(data, offset));
        }

        public override string ToString()
        {
            return ToString(_buffer, 0);
        }
    }
}
