/*
 * Describes one firmware release for a device type: its identifier, version, file name, size in
 * bytes and release date as text. The constructor sets all six fields together, and ToString
 * renders them through a format string from nx.rf.
 */
namespace PRIBEVIO
{
  public struct FirmwareInfo
  {
    public DeviceInfo.DeviceTypes DeviceType;
    public string Id;
    public string Version;
    public string FileName;
    public ulong FileSizeBytes;
    public string ReleaseDate;

    public FirmwareInfo(DeviceInfo.DeviceTypes deviceType, string id, string version, string fileName, ulong fileSizeBytes, string releaseDate)
    {
      DeviceType = deviceType;
      Id = id;
      Version = version;
      FileName = fileName;
      FileSizeBytes = fileSizeBytes;
      ReleaseDate = releaseDate;
    }

    public override string ToString()
    {
      return string.Format(nx.rf.Ex(), (object) DeviceType, (object) Id, (object) Version, (object) FileName, (object) FileSizeBytes, (object) ReleaseDate);
    }
  }
}
