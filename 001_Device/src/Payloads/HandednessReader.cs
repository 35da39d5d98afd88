/*
 * Uses the same one-byte handedness layout under the GetHandednessResponse id: byte 6 holds 0 for
 * true and 1 for false. GetHandedness logs any other value, choosing the wording by whether the
 * byte is 255.
 */
using App.Text;
using PRIBEVIO;
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class HandednessReader : Message
    {
        public const Messages MessageId = Messages.GetHandednessResponse;

        public HandednessReader() : this(null)
        {
            Initialize(Messages.GetHandednessResponse, 1u);
        }

        public HandednessReader(byte[] data) : base(data, 0) { }

        public void SetHandedness(bool value)
        {
            this._buffer[6] = (byte)((!value) ? 1 : 0);
        }

        public bool GetHandedness()
        {
            byte raw = this._buffer[6];
            // Unlike HandednessChangeMessage, only 1 reads as false here; 0, 255 or any other
            // value such as 7 all read as true.
            bool result = raw != 1;
            if (raw != 0 && raw != 1)
            {
                string text = string.Empty;
                string sideText = result ? StringTable.StringAt395() : StringTable.StringAt394();
                // 255 gets its own log wording, while other out-of-range values are formatted with
                // the raw byte.
                if (raw == 255)
                {
                    text = $"{StringTable.GetString1055()}{sideText}{StringTable.GetString1056()}";
                }
                else
                {
                    text = $"{string.Format(StringTable.GetString1057(), raw, sideText)}{StringTable.GetString1058()}";
                }
                DeviceAPI.WriteLog(text, false, false, false, StringTable.CachedString4(), false);
            }
            return result;
        }
    }
}
