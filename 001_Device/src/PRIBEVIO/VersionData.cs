namespace PRIBEVIO
{
    /// <summary>
    /// Plain holder of four unsigned version fields; every setter accepts any uint without checks,
    /// so 0 through uint.MaxValue are all kept as given.
    /// </summary>
    public class VersionData
    {
        private uint majorNumber = 0;
        private uint minorNumber = 0;
        private uint releaseNumber = 0;
        private uint buildNumber = 0;

        public uint FirmwareMajorNumber
        {
            get
            {
                return majorNumber;
            }
            set
            {
                majorNumber = value;
            }
        }

        public uint FirmwareMinorNumber
        {
            get
            {
                return minorNumber;
            }
            set
            {
                minorNumber = value;
            }
        }

        public uint FirmwareReleaseNumber
        {
            get
            {
                return releaseNumber;
            }
            set
            {
                releaseNumber = value;
            }
        }

        public uint FirmwareBuildNumber
        {
            get
            {
                return buildNumber;
            }
            set
            {
                buildNumber = value;
            }
        }

        public override string ToString()
        {
            return FirmwareMajorNumber + "." + FirmwareMinorNumber + "." + FirmwareReleaseNumber + "." + FirmwareBuildNumber;
        }
    }
}
