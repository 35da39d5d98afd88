/*
 * Firmware version reply. A packed 4-byte word at byte 6 holds the major, minor and release
 * numbers. The build number and three spare 4-byte values follow at 10, 14, 18 and 22, ending at
 * byte 26 to fill the 20-byte payload. ReadVersion and WriteVersion mirror each other, and
 * FormatVersion renders what ReadVersion returns.
 */
using PRIBEVIO.Messaging;

namespace Payloads
{
    internal class VersionDataResponse : Message
    {
        public const Messages MessageId = Messages.GetVersionResponse;

        public const uint PayloadLength = 20u;

        public VersionDataResponse() : this(null)
        {
            Initialize(Messages.GetVersionResponse, PayloadLength);
        }

        public VersionDataResponse(byte[] data, int offset = 0) : base(data, offset)
        {
        }

        public VersionData ReadVersion()
        {
            VersionData result = new VersionData(0u, 0u, 0u, 0u);
            // Major is the top byte, minor the next byte and release the low 16 bits, so
            // 0x01020003 reads as 1, 2, 3.
            uint packed = ToUInt32(6);
            result.FirmwareMajorNumber = (packed >> 24) & 0xFFu;
            result.FirmwareMinorNumber = (packed >> 16) & 0xFFu;
            result.FirmwareReleaseNumber = packed & 0xFFFFu;
            result.FirmwareBuildNumber = ToUInt32(10);
            result.FirmwareSpare1 = ToUInt32(14);
            result.FirmwareSpare2 = ToUInt32(18);
            result.FirmwareSpare3 = ToUInt32(22);
            return result;
        }

        public void WriteVersion(VersionData version)
        {
            // A round trip needs major and minor below 256 and release below 65536; otherwise
            // their bits overlap in the packed word.
            uint packed = ((version.FirmwareMajorNumber << 24) | (version.FirmwareMinorNumber << 16)) | version.FirmwareReleaseNumber;
            SetField(packed, 6);
            SetField(version.FirmwareBuildNumber, 10);
            SetField(version.FirmwareSpare1, 14);
            SetField(version.FirmwareSpare2, 18);
            SetField(version.FirmwareSpare3, 22);
        }

        public string FormatVersion(bool detailed = false)
        {
            return ReadVersion().ToString(detailed, isNewFormat: false);
        }
    }
}
