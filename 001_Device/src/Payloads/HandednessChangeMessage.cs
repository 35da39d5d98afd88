/*
 * Holds a one-byte handedness flag at byte 6, where true is stored as 0 and false as 1.
 * GetHandedness reverses that mapping and logs any other byte value before returning.
 */
using App.Text;
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class HandednessChangeMessage : Message
    {
        public const Messages MessageId = Messages.HandednessChangedMessage;

        public HandednessChangeMessage() : this(null)
        {
            Initialize(Messages.HandednessChangedMessage, 1u);
        }

        public HandednessChangeMessage(byte[] data) : base(data, 0)
        {
        }

        public void SetHandedness(bool value)
        {
            // True is written as 0 and false as 1, the inverse of the usual boolean encoding.
            _buffer[6] = (byte)((!value) ? 1 : 0);
        }

        public bool GetHandedness()
        {
            byte raw = _buffer[6];
            // Only 0 reads as true; any other byte, including an unexpected value such as 7, reads
            // as false after being logged.
            bool flag = raw == 0;
            if (raw != 0 && raw != 1)
            {
                DeviceAPI.WriteLog(string.Format(StringTable.CachedString1062(), raw, flag ? StringTable.StringAt395() : StringTable.StringAt394()), false, false, false, StringTable.CachedString4(), false);
            }
            return flag;
        }

        public override string ToString()
        {
            return $"{StringTable.CachedString1063()}{(GetHandedness() ? StringTable.StringAt395() : StringTable.StringAt394())}{StringTable.GetString1056()}";
        }
    }
}
